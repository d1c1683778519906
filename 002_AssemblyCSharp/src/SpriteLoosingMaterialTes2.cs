/*
 * Keyboard test hooks: K passes the assigned material to
 * MelneVelManager.DynamicallyLoadTextureForMaterial, and H calls Reinitialize on the PackedSprite
 * of the linked test object.
 */
using UnityEngine;

public class SpriteLoosingMaterialTes2 : MonoBehaviour
{
    public SpriteLoosingMaterialTes testGubbe;
    public Material loadThisMaterial;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.K))
        {
            MelneVelManager.DynamicallyLoadTextureForMaterial(loadThisMaterial, false, this);
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            testGubbe.GetComponent<PackedSprite>().Reinitialize();
        }
    }
}
