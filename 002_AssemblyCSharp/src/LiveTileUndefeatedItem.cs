/*
 * Carries no data; its constructor takes no arguments and sets nothing.
 */
using UnityEngine;

public class LiveTileUndefeatedItem
{
    public LiveTileUndefeatedItem()
    {
    }
}
