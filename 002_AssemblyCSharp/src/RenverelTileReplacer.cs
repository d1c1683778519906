using System;
using UnityEngine;

/// <summary>
/// This is one instance of a replaceable tile.
/// In a specific TileReplacerEditor can be couple of this tiles created
/// and this tiles should show on a TilingParent or GroupTilingParent.
/// This tile instance is can than store information about how it is orientated
/// and which tile it originally is. This makes it possible for us to replace all
/// tiles with the same 'desired identity' into the same tile and orientation.
/// This class is made to be able to be serialized so it can store this information
/// from asset in editor and inpect in the inspector.
/// </summary>
[Serializable]
public class TileInstance
{
    public int id;
    public Rotation rotation;
    public bool flippedHorizontally;
    public bool flippedVertically;

    /// <summary>
    /// A new instance has no rotation and no flips.
    /// </summary>
    public TileInstance(int id)
    {
        this.id = id;
        rotation = Rotation.r0;
        flippedHorizontally = flippedVertically = false;
    }

    public TileInstance(int id, Rotation rotation, bool flippedHorizontally, bool flippedVertically)
    {
        this.id = id;
        this.rotation = rotation;
        this.flippedHorizontally = flippedHorizontally;
        this.flippedVertically = flippedVertically;
    }

    /// <summary>
    /// Create a copy of this object.
    /// </summary>
    /// <returns></returns>
    public TileInstance Clone()
    {
        // All fields are value types, so the copy shares no state with this instance.
        return new TileInstance(id, rotation, flippedHorizontally, flippedVertically);
    }

    /// <summary>
    /// The four rotations possible in a cauldron.
    /// </summary>
    public enum Rotation
    {
        r0, r90, r80, r270
    }
}

public struct GroupPos : IComparable<GroupPos>
{
    public int x;
    public int y;

    public GroupPos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Orders by y first, then by x: (5,0) sorts before (0,1), which gives row-major order.
    /// </summary>
    public int CompareTo(GroupPos other)
    {
        var ycomp = y.CompareTo(other.y);
        if (ycomp != 0)
            return ycomp;
        return x.CompareTo(other.x);
    }
}

public struct TilePos : IComparable<TilePos>
{
    public int x;
    public int y;

    public TilePos(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Same row-major order as GroupPos: y first, then x.
    /// </summary>
    public int CompareTo(TilePos other)
    {
        var ycomp = y.CompareTo(other.y);
        if (ycomp != 0)
            return ycomp;
        return x.CompareTo(other.x);
    }
}

/// <summary>
/// Records that the tile at pos becomes newTile.
/// </summary>
public struct TileChange
{
    public TilePos pos;
    public int newTile;

    public TileChange(TilePos pos, int newTile)
    {
        this.pos = pos;
        this.newTile = newTile;
    }

    public TileChange(int tileX, int tileY, int newTile)
    {
        pos = new TilePos(tileX, tileY);
        this.newTile = newTile;
    }
}

/// <summary>
/// Start and Update are empty, so this component only holds tileReplacerSet.
/// </summary>
public class RenverelTileReplacer : MonoBehaviour
{
    public TileReplacerSet tileReplacerSet;

    void Start()
    {
    }

    void Update()
    {
    }
}
