/*
 * Shows one floating word. ShowText places the text flat, facing up with the given yaw, then fades
 * it in over 0.1 s while springing its scale from 1 to 1.2 and back. DestroyText stops that, fades
 * the text to transparent over 0.1 s and destroys the object when the fade ends.
 */
using UnityEngine;

using System.Collections;

public class CombatText : MonoBehaviour
{
    private const float UP_ANIMATION_DURATION = 0.2f;
    private SpriteText _text;
    private Color _invisibleColor;
    private readonly Vector3 SCALED_UP_SIZE = new Vector3(1.2f, 1.2f, 1.2f);

    private void Awake()
    {
        _text = gameObject.GetComponent<SpriteText>();
    }

    public void ShowText(string text, Vector3 position, float rotation, Color textColor)
    {
        _text.Text = text;
        transform.position = position;
        transform.rotation = Quaternion.Euler( new Vector3( 90, rotation, 0));

        StartCoroutine(ScaleAndFadeUpTextCR(textColor));
    }

    private IEnumerator ScaleAndFadeUpTextCR(Color textColor)
    {
        // Kept in a field because DestroyText fades to this colour: the text colour with alpha 0.
        _invisibleColor = textColor;
        _invisibleColor.a = 0;

        FadeText.Do(_text, EZAnimation.ANIM_MODE.FromTo, _invisibleColor, textColor, new EZAnimation.Interpolator(EZAnimation.linear), UP_ANIMATION_DURATION / 2, 0, null, null);
        AnimateScale.Do(_text.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.one,  SCALED_UP_SIZE, new EZAnimation.Interpolator(EZAnimation.spring), UP_ANIMATION_DURATION / 3, 0, null, null);

        // The scale-up takes about 0.067 s; this wait of about 0.133 s holds the enlarged text
        // before it shrinks back over 0.1 s.
        yield return new WaitForSeconds(UP_ANIMATION_DURATION * 2 / 3);
        AnimateScale.Do(_text.gameObject, EZAnimation.ANIM_MODE.FromTo, SCALED_UP_SIZE, Vector3.one  , new EZAnimation.Interpolator(EZAnimation.spring), UP_ANIMATION_DURATION / 2, 0, null, null);
        yield return new WaitForSeconds(UP_ANIMATION_DURATION / 3);
    }

    public void DestroyText()
    {
        StopAllCoroutines();

        FadeText.Do(_text, EZAnimation.ANIM_MODE.To, _invisibleColor, new EZAnimation.Interpolator(EZAnimation.linear), UP_ANIMATION_DURATION / 2, 0, null, delegate(EZAnimation anim0) {
            InstantiateUtility.Destroy(gameObject);
        });
    }
}
