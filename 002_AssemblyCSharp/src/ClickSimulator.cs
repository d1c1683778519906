/*
 * For each configured key, on the frame it is pressed or released, casts a ray straight down from
 * the entry's transform for up to 100 units against clickMask. If the hit collider has a UIButton,
 * the button gets a synthetic pointer event placed at that transform's screen position. A key
 * press sends PRESS and a release sends TAP, so holding and letting go acts like a click.
 */
using UnityEngine;


[System.Serializable]
public class SimulatedClick
{
    public Transform clickPosition;
    public KeyCode triggeredBy;
}

/// <summary>
/// Simulates a mouse click on UIButtons from a desired 3D position on keypress/release.
/// </summary>
public class ClickSimulator : MonoBehaviour
{
    public SimulatedClick[] simulatedClicks;
    public LayerMask clickMask;

    void Update()
    {
        foreach (var simulatedClick in simulatedClicks)
        {
            // Key-down and key-up both trigger the raycast; the check at the branch below picks
            // the event type.
            if (
                Input.GetKeyDown(simulatedClick.triggeredBy) || 
                Input.GetKeyUp(simulatedClick.triggeredBy))
            {
                RaycastHit hit;
                if (Physics.Raycast(
                        simulatedClick.clickPosition.position, 
                        Vector3.down,
                        out hit,
                        100,
                        clickMask.value))
                {
                    var myButton = hit.collider.GetComponent<UIButton>();

                    var pointerInfo = new POINTER_INFO();
                    if(Input.GetKeyDown(simulatedClick.triggeredBy))
                    {
                        pointerInfo.evt = POINTER_INFO.INPUT_EVENT.PRESS;
                    }
                    else
                    {
                        pointerInfo.evt = POINTER_INFO.INPUT_EVENT.TAP;
                    }

                    var pos = Camera.main.WorldToScreenPoint(simulatedClick.clickPosition.position);
                    // WorldToScreenPoint puts the distance from the camera in z, so z is zeroed to
                    // leave a flat screen point.
                    pos.z = 0;

                    if (myButton != null)
                    {
                        pointerInfo.origPos = pos;
                        pointerInfo.devicePos = pos;
                        myButton.OnInput(pointerInfo);
                    }
                }
            }
        }
    }
}
