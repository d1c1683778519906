/*
 * Keyboard test for an ExtNavMeshAgent: Z sends it to the first target and X to the second. C
 * stops it only about half the time, since Random.Range(0, 2) returns 0 or 1.
 */
using System;
using UnityEngine;

public class TestNavMeshAgent : MonoBehaviour
{
    public ExtNavMeshAgent agent;
    public Transform moveHere;
    public Transform moveHere2;
    public Transform moveHere3;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            agent.MoveTo(moveHere.position);
        }

        if (Input.GetKeyDown(KeyCode.X))
        {
            agent.MoveTo(moveHere2.position);
        }

        if (Input.GetKeyDown(KeyCode.C) && UnityEngine.Random.Range(0, 2) == 0)
        {
            agent.StopMoving();
        }
    }
}
