/*
 * Lines up transforms along local X from the right. The first item is centred half an itemWidth
 * left of the panel origin, and each next one a further itemWidth plus itemSpacing to the left.
 * The inspector array seeds the list once, and each add or remove re-lays out every item.
 */
using UnityEngine;
using System.Collections.Generic;

public class StackPanel : MonoBehaviour {
  public StackPanelDirection layoutDirection;

  public float itemSpacing = 1;
  public float itemWidth = 0.5f;

  public Transform[] items;

  private bool _initialized;

  private List<Transform> _items = new List<Transform>();

  public void Initialize() {
    if (!_initialized) {
      // Copying the array means AddItem and RemoveItem leave items itself untouched.
      _items = new List<Transform>(items);
      _initialized = true;
    }
    UpdatePositions();
  }

  void Awake() {
    Initialize();
  }

  public void AddItem(Transform item) {
    _items.Add(item);
    UpdatePositions();
  }

  public void RemoveItem(Transform item) {
    _items.Remove(item);
    UpdatePositions();
  }

  void UpdatePositions() {

    float halfWidth = itemWidth / 2;
      if( layoutDirection == StackPanelDirection.RightToLeft ) {
        float offset = 0;
        // Start in the right, which is the topmost widget.
        //       halfWidth
        // _____o_____

        offset -= halfWidth;
        foreach( Transform item in _items ) {
          item.localPosition = new Vector3( offset, 0, 0 );
          // With itemWidth 0.5 and itemSpacing 1, items sit at x = -0.25, -1.75 and -3.25.
          offset -= ( itemWidth + itemSpacing );
        }
        
      } else {
        MsgBox.Show( "TODO: Implement this layout direction! " + layoutDirection );
      }
  }
}
