/*
 * Three seconds after Start, calls FadeSpriteUtility.FadeOut on spriteTest with a null last
 * argument.
 */
using UnityEngine;

public class MemoryHoldingTest : MonoBehaviour {
    public PackedSprite spriteTest;

    // Use this for initialization
    void Start() {
        Invoke("DoTest", 3);
    }
	
    void DoTest()
    {
        FadeSpriteUtility.FadeOut(spriteTest, 3, null);
    }
}
