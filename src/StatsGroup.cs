/*
 * Fills a group of stat labels and a skill widget from a unit's JSON config. SetStats finds the
 * child labels on its first call, then PopulateStats formats each value.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StatsGroup : MonoBehaviour
{
	private TextMeshProUGUI _damageText;

	private TextMeshProUGUI _attackRangeText;

	private TextMeshProUGUI _healthText;

	private TextMeshProUGUI _armorText;

	private TextMeshProUGUI _moveRange;

	private TextMeshProUGUI _moveType;

	private SkillName _skill;

	public void SetStats(JObject config)
	{
		// Lookups happen once, keyed on the first label still being unset.
		if (_damageText == null)
		{
			_damageText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Damage/stat");
			_attackRangeText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "AttackRange/stat");
			_healthText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Health/stat");
			_armorText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Armor/stat");
			_moveRange = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "MovementRange/text");
			_moveType = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "MovementType/text");
			_skill = UnityInterface.FindChild<SkillName>(gameObject, "Skill");
		}
		PopulateStats(config);
	}

	private void PopulateStats(JObject config)
	{
		int minDamage = (int)config["mindmg"];
		// maxdmg defaults to mindmg, so a single value shows alone; mindmg 3 with maxdmg 5 shows
		// "3-5".
		int maxDamage = Utils.JSONGet(config, "maxdmg", minDamage);
		if (minDamage == maxDamage)
		{
			_damageText.SetText(minDamage.ToString());
		}
		else
		{
			_damageText.SetText(string.Concat(minDamage, "-", maxDamage));
		}
		_attackRangeText.SetText(((int)config["attack"]).ToString());
		_healthText.SetText(((int)config["health"]).ToString());
		_armorText.SetText(Utils.JSONGet(config, "armor", 0).ToString());
		// Movement is stored scaled by ten and shown by integer division: 35 shows as 3.
		_moveRange.SetText(((int)config["move"] / 10).ToString());
		bool canFly = Utils.JSONGet(config, "fly", false);
		_moveType.SetText(canFly ? "Air" : "Ground");
		_skill.SetSkill(config["skill"] as JObject);
	}
}
