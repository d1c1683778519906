using UnityEngine;

public class SpriteLoosingMaterialTes : MonoBehaviour
{
    PackedSprite ps;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (Input.GetKeyDown(KeyCode.J))
	    {
	        // Looked up on each J press, so this object must carry a PackedSprite.
	        ps = GetComponent<PackedSprite>();
	        ps.Reinitialize();
	    }
	}
}
