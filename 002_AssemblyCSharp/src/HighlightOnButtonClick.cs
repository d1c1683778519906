/*
 * Tints a sprite, plus any extra sprites, while a button is held down. PRESS applies
 * highlightColor, and RELEASE, RELEASE_OFF or TAP restore the color read from the main sprite. The
 * button and sprite default to components on the same object, looked up in Awake and again in
 * OnEnable if still missing. The input delegate is attached on enable and detached on disable, so
 * a disabled object gets no callbacks.
 */
using UnityEngine;

public class HighlightOnButtonClick : MonoBehaviour {
  public UIButton uiButton;
  public AutoSpriteBase spriteToHighlight;
  public AutoSpriteBase[] additionalSpritesToHighlight;

  public Color highlightColor = new Color(0.6f, 0.6f, 0.6f, 1f);
  private Color _originalColor;

  private void Awake() {
    FetchUIButton();
  }

  private void FetchUIButton() {
    if (uiButton == null) {
      uiButton = gameObject.GetComponent<UIActionBtn>();
    }
    if (spriteToHighlight == null) {
      spriteToHighlight = gameObject.GetComponent<AutoSpriteBase>();
    }
    if (spriteToHighlight != null) {
      // Read only when the sprite is fetched; the extra sprites are also restored to this color
      // rather than their own.
      _originalColor = spriteToHighlight.Color;
    }
  }

  private void OnEnable() {
    if (uiButton == null || spriteToHighlight == null) {
      FetchUIButton();
    }

    if (uiButton != null) {
      uiButton.AddInputDelegate(ButtonInputDelegate);
    }
  }

  private void OnDisable() {
    if (uiButton != null) {
      uiButton.RemoveInputDelegate(ButtonInputDelegate);
    }
  }
  
  void ButtonInputDelegate(ref POINTER_INFO ptr) {
    // Without a main sprite nothing happens, even if additional sprites are set.
    if (spriteToHighlight != null) {
      if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
        spriteToHighlight.SetColor(highlightColor);
        if (additionalSpritesToHighlight != null) {
          foreach (AutoSpriteBase spriteBase in additionalSpritesToHighlight) {
            spriteBase.SetColor(highlightColor);
          }
        }
      } else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || 
                 ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
        spriteToHighlight.SetColor(_originalColor);
        if (additionalSpritesToHighlight != null) {
          foreach (AutoSpriteBase spriteBase in additionalSpritesToHighlight) {
            spriteBase.SetColor(_originalColor);
          }
        }
      }
    }
  }
}
