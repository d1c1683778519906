/*
 * Holds per-level resource regeneration multipliers for two steps. Start makes a fresh
 * LevelGameSettingOverride, so both getters return its default of 1.
 */
using UnityEngine;

[System.Serializable]
public class LevelGameSettingOverride {

    public float overrideResourceRegenModifierStep1 = 1f;
    public float overrideResourceRegenModifierStep2 = 1f;
}

public class LevelGameSettingsOverride : MonoBehaviour {

    public LevelGameSettingOverride[] overrides;

    private LevelGameSettingOverride _activeOverride;

    private void Start()
    {
        // Start must run before either getter, since both read this object without a null check.
        _activeOverride = new LevelGameSettingOverride();
    }

    public float GetResourceRegenModifierStep1Override()
    {
        return _activeOverride.overrideResourceRegenModifierStep1;
    }

    public float GetResourceRegenModifierStep2Override()
    {
        return _activeOverride.overrideResourceRegenModifierStep2;
    }
}
