/*
 * On Awake, sets this object's local scale from the first entry whose family name matches the
 * family of the device type in use; with no match, the scale stays as it was.
 */
using UnityEngine;

[System.Serializable]
public class DeviceModifierScaler {
  public DeviceFamily deviceFamily;
  public Vector3 scale;
}

public class DeviceScaler : MonoBehaviour {
  public DeviceModifierScaler[] deviceModifierScalers;

  private Transform _transform;

  void Awake() {
    _transform = transform;

    DeviceType type = MelneVelManager.GetUsedDeviceType();

    foreach (DeviceModifierScaler scaler in deviceModifierScalers) {
      if (ScreenDevicePlacementModifier.GetDeviceFamilyNameFromDeviceType(type) == scaler.deviceFamily.ToString()) {
        _transform.localScale = scaler.scale;
        break;
      }
    }
  }
}
