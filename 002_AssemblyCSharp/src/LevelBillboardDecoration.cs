using UnityEngine;

/// <summary>
/// Little wrapper that tries to orient the sprite to
/// the current screen.
/// </summary>
public class LevelBillboardDecoration : MonoBehaviour {

	public PackedSprite sprite;

	public Transform depthCalculationPoint;

	public bool layDownFlat = false;

	// Use this for initialization
	void Start () {
        // Flat decorations get the ground depth, and standing ones the depth above ground, both
        // measured at depthCalculationPoint.
        if (!layDownFlat)
        {
            SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround, depthCalculationPoint.position);
        }
        else
        {
            SceneDepths.SetSceneDepth(transform, SceneDepth.OnGround, depthCalculationPoint.position);
        }
	}

	public void OnSetup() {
		transform.position = new Vector3(transform.position.x, 0.1f, 
		                                 transform.position.z);
	}
	
}
