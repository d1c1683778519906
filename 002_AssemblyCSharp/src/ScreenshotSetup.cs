using UnityEngine;

public class ScreenshotSetup : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        // Needs a PlayerHUDManager in the scene, or the next line throws.
        PlayerHUDManager hmm = FindObjectOfType(typeof(PlayerHUDManager)) as PlayerHUDManager;

        hmm.transform.position = VectorUtility.undefined;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
