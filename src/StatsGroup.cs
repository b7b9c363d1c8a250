using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stat block built from a unit's JSON config; child lookups are cached on the first call.
/// </summary>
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
		if ((Object)(object)_damageText == (Object)null)
		{
			_damageText = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "Damage/stat");
			_attackRangeText = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "AttackRange/stat");
			_healthText = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "Health/stat");
			_armorText = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "Armor/stat");
			_moveRange = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "MovementRange/text");
			_moveType = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "MovementType/text");
			_skill = UnityInterface.FindChild<SkillName>(base.gameObject, "Skill");
		}
		PopulateStats(config);
	}

	private void PopulateStats(JObject config)
	{
		// "mindmg", "attack", "health" and "move" are required keys. "maxdmg" defaults to mindmg,
		// so a single number is shown when there is no damage range.
		int minDamage = (int)config["mindmg"];
		int maxDamage = Utils.JSONGet(config, "maxdmg", minDamage);
		if (minDamage == maxDamage)
		{
			((TMP_Text)_damageText).SetText(((object)minDamage).ToString());
		}
		else
		{
			((TMP_Text)_damageText).SetText(string.Concat(minDamage, "-", maxDamage));
		}
		((TMP_Text)_attackRangeText).SetText(((object)(int)config["attack"]).ToString());
		((TMP_Text)_healthText).SetText(((object)(int)config["health"]).ToString());
		((TMP_Text)_armorText).SetText(Utils.JSONGet(config, "armor", 0).ToString());
		((TMP_Text)_moveRange).SetText(((int)config["move"] / 10).ToString());
		bool canFly = Utils.JSONGet(config, "fly", false);
		((TMP_Text)_moveType).SetText((string)(canFly ? "Air" : "Ground"));
		// A missing "skill" key passes null to SetSkill.
		_skill.SetSkill(config["skill"] as JObject);
	}
}
