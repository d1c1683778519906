/*
 * Display counterpart to LiveTileUndefeatedItem; Initialize takes the item and sets no labels.
 */
using UnityEngine;

public class LiveTileUndefeatedDisplayItem : MonoBehaviour
{
    public void Initialize(LiveTileUndefeatedItem item)
    {
    }
}
