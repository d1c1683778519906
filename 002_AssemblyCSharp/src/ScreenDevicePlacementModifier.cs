/*
 * Shifts its object once, in Awake, by the offsets of the first modifier whose device family
 * matches the running device type.
 */
using System;
using Pilgrims;

public class ScreenDevicePlacementModifier : UnityEngine.MonoBehaviour
{
    public DeviceModifier[] deviceModifiers;

    UnityEngine.Transform _transform;

    void OnEnable()
    {

    }

    void Awake()
    {
        _transform = this.transform;

        DeviceType deviceType = MelneVelManager.GetUsedDeviceType();

        foreach (DeviceModifier modifier in deviceModifiers)
        {
            if (GetDeviceFamilyNameFromDeviceType(deviceType) == modifier.deviceFamily.ToString())
            {
                _transform.position = new UnityEngine.Vector3(_transform.position.x + modifier.xOffset, _transform.position.y + modifier.yOffset, _transform.position.z + modifier.zOffset);
                break;
            }
        }
    }

    public static string GetDeviceFamilyNameFromDeviceType(DeviceType deviceType)
    {
        // Strips resolution tags from the enum name, so "PhoneHighRes" becomes "Phone" and every
        // resolution of one device shares a modifier.
        return deviceType.ToString().Replace("MediumRes", string.Empty).Replace("HighRes", string.Empty).Replace("LowRes", string.Empty);
    }
}
