/*
 * Starts a coroutine named Loopy that logs the time, calls StopCoroutine on itself by name, then
 * waits 0.1 seconds and logs again; pressing A also stops it by name.
 */
using UnityEngine;
using System.Collections;

public class CRBUGTEST : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine("Loopy");
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.A))
        {
            StopCoroutine("Loopy");
            
        }
	}

    IEnumerator Loopy()
    {
        while (true)
        {
            Debug.Log("JAG SKRIVER UT" + Time.time);
            StopCoroutine("Loopy");
            yield return new WaitForSeconds(0.1f);
            Debug.Log("AFTER WAIT");
        }
    }
}
