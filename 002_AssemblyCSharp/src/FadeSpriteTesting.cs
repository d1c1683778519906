/*
 * Keyboard harness for a SpriteFader: keypad 8 starts a three-second fade in and keypad 9 a
 * three-second fade out, each logging the status its callback receives.
 */
using UnityEngine;

public class FadeSpriteTesting : MonoBehaviour
{
    public SpriteFader spriteFader;

    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            spriteFader.FadeIn(3f, arg =>
            {
                Debug.Log("FADE IN DONE->" + arg);
            });
        }
        else if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            spriteFader.FadeOut(3f, arg =>
            {
                Debug.Log("FADE OUT DONE->" + arg);
            });
        }
    }
}
