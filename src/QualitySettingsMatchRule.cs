/*
 * Serializable description of one device class: its quality profiles, the index applied by default
 * and a list of conditions on the GPU reported by SystemInfo. The quality manager checks rules in
 * order and takes the first whose conditions all pass.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Serialization;
using Malee;

[System.Serializable]
public class QualitySettingsMatchRule
{
    public string Name = "MatchRuleName";
    
    [Reorderable(elementNameOverride = "Profile ", singleLine = true)]
    public QualityProfileList QualityProfiles = new QualityProfileList();
    [Serializable] public class QualityProfileList : ReorderableArray<QualitySettingsProfile>{}
    /// <summary>
    /// Index into QualityProfiles applied on a match; an out-of-range value makes the manager apply
    /// nothing.
    /// </summary>
    public int DefaultProfileIndex = 0;

    [Reorderable(elementNameProperty = "Pattern", sortable = false, singleLine = true)]
    public MatchRuleList MatchRules = new MatchRuleList();
    [Serializable] public class MatchRuleList : ReorderableArray<MatchRule>{}

    public enum RuleCompareType
    {
        Equal,
        NotEqual,
        Regex,
    }

    public enum CompareField
    {
        DeviceName,
        DeviceVendor,
        DeviceVersion,
        DeviceType,
        ShaderLevel,
        MemorySize,
    }
    [Serializable]
    public struct MatchRule
    {
        public string Pattern;
        public RuleCompareType CompareType;
        public CompareField CompareField;
    }


    /// <summary>
    /// Conditions are ANDed: the first failing one returns false. A rule with no conditions matches
    /// every device, so it works as a catch-all at the end of a rule set.
    /// </summary>
    public virtual bool IsMatchForCurrentPlatform()
    {
        foreach (MatchRule rule in MatchRules)
        {
            string value = "";
            switch (rule.CompareField)
            {
                case CompareField.DeviceName:
                    value = SystemInfo.graphicsDeviceName;
                    break;
                case CompareField.DeviceVendor:
                    value = SystemInfo.graphicsDeviceVendor;
                    break;
                case CompareField.DeviceVersion:
                    value = SystemInfo.graphicsDeviceVersion;
                    break;
                case CompareField.DeviceType:
                    value = SystemInfo.graphicsDeviceType.ToString();
                    break;
                // Numbers and the device type enum are compared as text, so shader level 45
                // becomes "45" and a range has to be written as a Regex.
                case CompareField.ShaderLevel:
                    value = SystemInfo.graphicsShaderLevel.ToString();
                    break;
                case CompareField.MemorySize:
                    value = SystemInfo.graphicsMemorySize.ToString();
                    break;
            }

            Debug.LogFormat("Quality Settings: Testing field '{0}' = '{1}' with pattern '{2}' with comparison '{3}'",
                rule.CompareField.ToString(), value, rule.Pattern, rule.CompareType.ToString());
            switch (rule.CompareType)
            {
                // Equal and NotEqual use ordinal, case-sensitive string equality.
                case RuleCompareType.Equal:
                    if (!value.Equals(rule.Pattern))
                    {
                        return false;
                    }

                    break;
                case RuleCompareType.NotEqual:
                    if (value.Equals(rule.Pattern))
                    {
                        return false;
                    }

                    break;
                case RuleCompareType.Regex:
                    // Regex.Match finds the pattern anywhere in the value, so "abc" matches
                    // "xabcx"; anchor with ^ and $ to match the whole value. An invalid pattern
                    // throws ArgumentException.
                    if (!Regex.Match(value, rule.Pattern).Success)
                    {
                        return false;
                    }

                    break;
            }
        }

        return true;
    }
}
