/*
 * Editor-creatable asset holding an ordered list of match rules, which the quality manager tests
 * top to bottom, stopping at the first match.
 */
using System;
using UnityEngine;
using Malee;

[Serializable]
[CreateAssetMenu(fileName="RuleSet", menuName="Dortelor/Rendering/Quality Settings Rule Set")]
public class QualitySettingsMatchRuleSet : ScriptableObject
{
    [Reorderable(elementNameProperty = "Name")]
    public MatchRuleList RulesInOrder = new MatchRuleList();
    
    [Serializable] public class MatchRuleList : ReorderableArray<QualitySettingsMatchRule>{}
}
