using UnityEngine;

public class ParticleSystemTester : MonoBehaviour {
	

    public ParticleSystem particleSystem; // Your particle system
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetMouseButtonDown(0)){
			Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// ScreenToWorldPoint keeps the camera's depth, so the burst is moved onto the z = 0
			// plane.
			position.z = 0;
			particleSystem.transform.position = position;
			particleSystem.Play();
		}
    }
}
