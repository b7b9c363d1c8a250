using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset holding a base quality tier and setting values. Values of ParentProfile apply first and
/// this profile's own values override them.
/// </summary>
[Serializable]
public class QualitySettingsProfile : ScriptableObject
{
    public QualitySettingsProfile ParentProfile;
    public QualityTier BaseQualityTier;
    public List<QualitySetting> QualitySettings = new List<QualitySetting>();

    // The project's quality levels, in index order.
    public enum QualityTier
    {
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh,
        Ultra,
    }

    public enum SettingType
    {
        ScreenResolution,
        ShadowsEnabled,
        ShadowResolution,
        ShadowNumCascades,
        PostBloomEnabled,
        PostColorGradingEnabled,
    }

    [Serializable]
    public struct QualitySetting
    {
        public SettingType Setting;
        public string Value;
    }
}
