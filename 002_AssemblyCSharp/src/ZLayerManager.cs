/*
 * Maps each ZLayer to a z depth from entries set in the inspector, built into a dictionary once
 * per instance. Awake registers the instance as the static current one and OnDestroy clears it.
 * Outside play mode, Current searches the scene when none is registered, and it calls Initialize
 * before returning. GetZDepth reads the dictionary, so a layer with no entry throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ZLayerSetting
{
    public ZLayer zLayer;
    public float zDepth;
}

/// <summary>
/// Stores which z-depth should be used on which z-layer.
/// </summary>
public class ZLayerManager : MonoBehaviour
{
    public ZLayerSetting[] zLayerSettings;

    private Dictionary<ZLayer, ZLayerSetting> _zLayerSettingsDictionary;
    private bool _initialized;

    private static ZLayerManager _current = null;

    /// <summary>
    /// Returns a reference to the singleton instance.
    /// </summary>
    public static ZLayerManager Current
    {
        get
        {
            if (_current == null && !Application.isPlaying)
                _current = FindObjectOfType(typeof (ZLayerManager)) as ZLayerManager;
            _current.Initialize();
            return _current;
        }
    }

    /// <summary>
    /// Setup all static variables with data from inspector
    /// </summary>
    public void Initialize()
    {
        if (!_initialized)
        {
            if (_zLayerSettingsDictionary == null)
                _zLayerSettingsDictionary = new Dictionary<ZLayer, ZLayerSetting>();
             foreach (var zLayerSetting in zLayerSettings)
            {
                // Dictionary.Add throws on a repeated key, so each zLayer may appear only once in
                // zLayerSettings.
                _zLayerSettingsDictionary.Add(zLayerSetting.zLayer, zLayerSetting);
            }

            // Later calls from Awake and Current then skip the rebuild.
            _initialized = true;
        }
       
    }

    private void Awake()
    {
        _current = this;
        Initialize();
    }

    private void OnDestroy()
    {
        _current = null;
    }

    public float GetZDepth(ZLayer zLayer)
    {
        return _zLayerSettingsDictionary[zLayer].zDepth;
    }
}
