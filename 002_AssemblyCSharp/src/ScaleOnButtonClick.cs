/*
 * Enlarges a transform by scaleFactor while its button is pressed and restores the stored scale on
 * release, release-off or tap. The button defaults to a UIButton on the same object and the target
 * to the button's own transform. The input delegate is attached in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine; 

public class ScaleOnButtonClick : MonoBehaviour {
  public UIButton button;
  public Transform transformToScale;

  public float scaleFactor = 1.02f;

  void Start() {
    FetchUIButton();
  }

  private Vector3 _originalSize;
  private Vector3 _scaledSize;
  private void FetchUIButton() {
    if (button == null) {
      button = gameObject.GetComponent<UIButton>();
      if (button == null) {
        return;
      }
    }
      
    // Both sizes come from the button's scale, not the target's. With scaleFactor 1.02, a scale of
    // (1,1,1) becomes (1.02,1.02,1.02). They are read again on every enable and in Start.
    _originalSize = button.transform.localScale;
    _scaledSize = scaleFactor * _originalSize;

    if (transformToScale == null) {
      transformToScale = button.transform;
    }
  }

  private void OnEnable() {
    FetchUIButton();

    if (button != null) {
      button.AddInputDelegate(ButtonInputDelegate);
    }
  }
  
  private void OnDisable() {
    if (button != null) {
      button.RemoveInputDelegate(ButtonInputDelegate);
    }
  }

  void ButtonInputDelegate(ref POINTER_INFO ptr) {
    if (button != null) {
      if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
        transformToScale.localScale = _scaledSize;
      } else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || 
                 ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
        transformToScale.localScale = _originalSize;
      }
    }
  }
}
