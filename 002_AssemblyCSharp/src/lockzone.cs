/*
 * Marks a box-shaped zone that is locked for one side, both sides or neither, and opens once a
 * guarding unit dies.
 */
using UnityEngine;

public class LockZone : MonoBehaviour {

    public UnitBase[] lockedBy;

    public PlayerSide lockedForSide = PlayerSide.Both;

    private BoxCollider _collider;

    // Use this for initialization
    void Awake()
    {
        _collider = gameObject.GetComponent<BoxCollider>();
    }

    public bool IsLocked(PlayerSide playerSideToCheck)
    {
        bool isLocked = true;
        if (lockedForSide == PlayerSide.None)
        {
            isLocked = false;
        }
        else if (lockedForSide == PlayerSide.Both || lockedForSide == playerSideToCheck)
        {
            // For an affected side the zone stays locked until any unit in lockedBy is killed, and
            // is always locked when lockedBy is empty; a zone locked for Left is open when checked
            // for Right.
            foreach(UnitBase unitBase in lockedBy)
            {
                if (unitBase.IsKilled)
                {
                    isLocked = false;
                    break;
                }
            }
        }
        else if (lockedForSide != playerSideToCheck)
        {
            isLocked = false;
        }

        return isLocked;
    }

    public bool ContainsPosition(Vector3 pos)
    {
        // Tests against the world-space axis-aligned bounds of the collider fetched in Awake.
        return _collider.bounds.Contains(pos);
    }
}
