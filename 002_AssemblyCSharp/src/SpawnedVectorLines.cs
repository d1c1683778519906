using UnityEngine;

/// <summary>
/// Pool entry; isFree marks it as reusable, and an id of -1 means unassigned.
/// </summary>
public class SpawnedVectorLines
{
    public Vectrosity.VectorLine vectorLine; //the actual vectorline instance
    public int id = -1;
    public bool isFree = true;
}
