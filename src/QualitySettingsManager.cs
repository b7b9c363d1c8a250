/*
 * Picks a platform rule set at startup, finds the first rule whose device conditions match the
 * GPU, and applies that rule's default quality profile. Profiles can inherit from a parent.
 * Applying one merges the whole parent chain into a shared settings table, sets Unity's base
 * quality level, then pushes each merged setting to the engine or the screen. Other components
 * read profile counts and names, and switch profiles by index, through the singleton instance.
 * Public entry points return quietly when no rule matched or an index is out of range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QualitySettingsManager : Singleton<QualitySettingsManager>
{
    public QualitySettingsMatchRuleSet AndroidRules;
    public QualitySettingsMatchRuleSet IOSRules;
    public QualitySettingsMatchRuleSet DefaultRules;

    protected QualitySettingsMatchRule MatchedRule;
    protected int CurrentQualityLevelIndex = 0;
    protected Resolution OriginalScreenResolution;

    void Awake()
    {
        // Turns off stack traces for all later Log-level messages, not just the hardware report
        // below.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        Debug.LogFormat("========== GRAPHICS HARDWARE ===========:" +
                        "\nplatform: {0}" +
                        "\ngraphicsDeviceName: {1}" +
                        "\ngraphicsDeviceVendor: {2}" +
                        "\ngraphicsDeviceVersion: {3}" +
                        "\ngraphicsDeviceType: {4}" +
                        "\ngraphicsDeviceID: {5}" +
                        "\ngraphicsDeviceVendorID: {6}" +
                        "\ngraphicsMultiThreaded: {7}" +
                        "\ngraphicsShaderLevel: {8}" +
                        "\ngraphicsMemorySize: {9}" +
                        "", Application.platform, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVendor,
            SystemInfo.graphicsDeviceVersion, SystemInfo.graphicsDeviceType, SystemInfo.graphicsDeviceID,
            SystemInfo.graphicsDeviceVendorID, SystemInfo.graphicsMultiThreaded, SystemInfo.graphicsShaderLevel,
            SystemInfo.graphicsMemorySize);


        // Captured once, before any profile resizes the screen, so every later resize is computed
        // from the native size.
        OriginalScreenResolution = Screen.currentResolution;
        MatchedRule = FindMatchingQualitySettings();
        if (MatchedRule != null)
        {
            CurrentQualityLevelIndex = MatchedRule.DefaultProfileIndex;
            ApplyQualityProfileByIndex(CurrentQualityLevelIndex);
        }
    }

    protected QualitySettingsMatchRule FindMatchingQualitySettings()
    {
        // Default rules are the fallback for other platforms, and for iOS or Android when their
        // own set is unassigned.
        QualitySettingsMatchRuleSet ruleSet = DefaultRules;
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                if (IOSRules != null)
                {
                    ruleSet = IOSRules;
                }

                break;
            case RuntimePlatform.Android:
                if (AndroidRules != null)
                {
                    ruleSet = AndroidRules;
                }

                break;
            default:
                break;
        }

        if (ruleSet == null)
        {
            return null;
        }

        // The first rule whose conditions all pass wins, so broad rules belong at the end; no
        // match returns null and nothing is applied.
        foreach (QualitySettingsMatchRule rule in ruleSet.RulesInOrder)
        {
            if (rule.IsMatchForCurrentPlatform())
            {
                Debug.LogFormat("Quality Settings: Found Rule Match: {0}", rule.Name);
                return rule;
            }
        }

        return null;
    }

    /// <summary>
    /// Zero when no rule matched, which the button list relies on.
    /// </summary>
    public int GetNumQualityProfiles()
    {
        if (MatchedRule != null)
        {
            return MatchedRule.QualityProfiles.Count;
        }
        else
        {
            return 0;
        }
    }

    public QualitySettingsProfile GetQualityProfileByIndex(int qualityProfileIndex)
    {
        if (MatchedRule == null)
        {
            return null;
        }

        if (qualityProfileIndex < 0 || qualityProfileIndex >= MatchedRule.QualityProfiles.Count)
        {
            return null;
        }

        return MatchedRule.QualityProfiles[qualityProfileIndex];
    }

    public void ApplyQualityProfileByIndex(int qualityProfileIndex)
    {
        if (MatchedRule == null)
        {
            return;
        }

        if (qualityProfileIndex < 0 || qualityProfileIndex >= MatchedRule.QualityProfiles.Count)
        {
            return;
        }

        CurrentQualityLevelIndex = qualityProfileIndex;
        QualitySettingsProfile profile = MatchedRule.QualityProfiles[CurrentQualityLevelIndex];
        ApplyQualityProfile(profile);
    }

    /// <summary>
    /// Merged values keyed by setting type. The table is never cleared, so a key set by an earlier
    /// profile keeps its value when a later chain leaves it unset.
    /// </summary>
    protected Dictionary<QualitySettingsProfile.SettingType, string> m_currentQualitySettings =
        new Dictionary<QualitySettingsProfile.SettingType, string>();

    // Iterate up the inheritance chain to gather up the full set of quality settings
    // Then apply the flattened set of quality settings
    public void ApplyQualityProfile(QualitySettingsProfile profile)
    {
        if (profile == null)
        {
            return;
        }

        QualitySettingsProfile currentProfile = profile;
        Debug.LogFormat("Quality Settings: Applying profile: {0}", profile.name);
        // The stack starts with the requested profile and gains ancestors toward the root, and a
        // parent already on it stops the walk. Example: A's parent is B and B's parent is A; A and
        // B are pushed, then the loop stops with a warning.
        Stack<QualitySettingsProfile> chain = new Stack<QualitySettingsProfile>();
        chain.Push(currentProfile);
        while (currentProfile.ParentProfile != null)
        {
            if (chain.Contains(currentProfile.ParentProfile))
            {
                Debug.LogWarningFormat("Quality Settings: circular reference: {0} references {1}", currentProfile.name,
                    currentProfile.ParentProfile.name);
                break;
            }

            currentProfile = currentProfile.ParentProfile;
            chain.Push(currentProfile);
        }

        // Popping starts at the root, so each child overwrites its ancestors and the requested
        // profile wins; do-while is fine because the stack holds at least the requested profile.
        do
        {
            currentProfile = chain.Pop();
            foreach (QualitySettingsProfile.QualitySetting setting in currentProfile.QualitySettings)
            {
                m_currentQualitySettings[setting.Setting] = setting.Value;
            }
        } while (chain.Count > 0);

        Debug.LogFormat("Quality Settings: Setting base quality tier {0}:{1}", profile.BaseQualityTier,
            (int) profile.BaseQualityTier);
        // Only the requested profile's BaseQualityTier is used, not a parent's; it is set before
        // the individual settings so they apply on top of it instead of being reset by it.
        QualitySettings.SetQualityLevel((int) profile.BaseQualityTier);
        foreach (var setting in m_currentQualitySettings)
        {
            ApplyQualitySetting(setting.Key, setting.Value);
        }
    }
    
    /// <summary>
    /// Values are stored as text and converted per type. Convert.ToInt32 and Convert.ToBoolean
    /// throw FormatException on text they cannot parse, such as "yes", which stops the remaining
    /// settings in ApplyQualityProfile. Types without a case are logged and ignored.
    /// </summary>
    public void ApplyQualitySetting(QualitySettingsProfile.SettingType setting, string value)
    {
        Debug.LogFormat("Quality Settings: Applying setting '{0}' to '{1}'", setting.ToString(), value);
        switch (setting)
        {
            case QualitySettingsProfile.SettingType.ScreenResolution:
                SetScreenResolution(System.Convert.ToInt32(value));
                break;
            case QualitySettingsProfile.SettingType.ShadowsEnabled:
                SetShadowsEnabled(System.Convert.ToBoolean(value));
                break;
            case QualitySettingsProfile.SettingType.ShadowResolution:
                SetShadowResolution(System.Convert.ToInt32(value));
                break;
            case QualitySettingsProfile.SettingType.ShadowNumCascades:
                SetShadowNumCascades(System.Convert.ToInt32(value));
                break;
            case QualitySettingsProfile.SettingType.PostBloomEnabled:
                SetPostBloomEnabled(System.Convert.ToBoolean(value));
                break;
            case QualitySettingsProfile.SettingType.PostColorGradingEnabled:
                SetPostColorGradingEnabled(System.Convert.ToBoolean(value));
                break;
        }
    }

    /// <summary>
    /// In portrait, sets the width and scales the height to the original aspect ratio; otherwise
    /// sets the height and scales the width. It only lowers resolution, so a value at or above the
    /// matching original side does nothing and leaves any earlier reduction in place.
    /// </summary>
    public void SetScreenResolution(int resolution)
    {
        // Only ScreenOrientation.Portrait takes this branch; upside-down portrait and
        // auto-rotation use the landscape branch.
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            if (OriginalScreenResolution.width > resolution)
            {
                int newWidth = resolution;
                // Multiplying before dividing keeps integer precision: an original 1080x2340 with
                // 720 gives 720*2340/1080 = 1560.
                int newHeight =
                    resolution * (OriginalScreenResolution.height) / (OriginalScreenResolution.width);
                Debug.LogFormat("Quality Settings: Changing portrait resolution from {0}x{1} to {2}x{3}", 
                    Screen.currentResolution.width, Screen.currentResolution.height,
                    newWidth, newHeight);
                Screen.SetResolution(newWidth, newHeight, true);
            }
        }
        else
        {
            if (OriginalScreenResolution.height > resolution)
            {
                int newWidth =
                    resolution * (OriginalScreenResolution.width) / (OriginalScreenResolution.height);
                int newHeight = resolution;
                Debug.LogFormat("Quality Settings: Changing landscape resolution from {0}x{1} to {2}x{3}", 
                    Screen.currentResolution.width, Screen.currentResolution.height,
                    newWidth, newHeight);
                Screen.SetResolution(newWidth, newHeight, true);
            }
        }
    }

    public void SetShadowsEnabled(bool shadowsEnabled)
    {
        // True always selects ShadowQuality.All, whatever shadow quality the base level had.
        QualitySettings.shadows = shadowsEnabled ? ShadowQuality.All : ShadowQuality.Disable;
    }

    public void SetShadowResolution(int shadowResolution)
    {
    }

    public void SetShadowNumCascades(int numCascades)
    {
        QualitySettings.shadowCascades = numCascades;
    }

    public void SetPostBloomEnabled(bool enabled)
    {
    }

    public void SetPostColorGradingEnabled(bool enabled)
    {
    }

    /// <summary>
    /// Returns the merged value from the applied profile chains, or an empty string if no applied
    /// profile has set that type.
    /// </summary>
    public string GetSettingValue(QualitySettingsProfile.SettingType setting)
    {
        string value;
        if (m_currentQualitySettings.TryGetValue(setting, out value))
        {
            return value;
        }
        else
        {
            return "";
        }
    }
}
