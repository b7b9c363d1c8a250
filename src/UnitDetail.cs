/*
 * Fills a unit detail panel from either a live Unit or a unit type's tuning. Both public SetUnit
 * overloads gather values and pass them to the private SetUnit, which finds the child widgets on
 * first use, then writes the stats, skill, portrait and modifier text. _isRealUnit records which
 * overload was used last.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UnitDetail : MonoBehaviour
{
	private TextMeshProUGUI _healthText;

	private TextMeshProUGUI _damageText;

	private TextMeshProUGUI _armorText;

	private TextMeshProUGUI _moveText;

	private TextMeshProUGUI _rangeText;

	private GameObject _skill;

	private TextMeshProUGUI _skillText;

	private TextMeshProUGUI _skillLabel;

	private TextMeshProUGUI _skillReady;

	private TextMeshProUGUI _level;

	private TextMeshProUGUI _spawnCost;

	private UnityEngine.UI.Image _unitImage;

	private GameObject _playerImage;

	private GameObject _spawnWidget;

	private TextMeshProUGUI _buffs;

	private UnityEngine.UI.Image _skillIcon;

	private bool _isRealUnit;

	public bool IsRealUnit()
	{
		return _isRealUnit;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetUnit(Unit unit)
	{
		// A null unit only hides the panel and leaves _isRealUnit as it was.
		if (unit == null)
		{
			gameObject.SetActive(false);
			return;
		}
		_isRealUnit = true;
		bool isPlayer = unit.IsPlayer();
		string unitName = null;
		string iconName = null;
		int spawnCost = 0;
		// The player has no tuning entry, so name and icon stay null and the spawn cost stays 0.
		if (!isPlayer)
		{
			JObject unitTuning = BoardLogic.Instance.GetUnitTuning(unit.GetUnitType());
			unitName = Utils.JSONGet(unitTuning, "name", unit.GetUnitType());
			iconName = Utils.JSONGet(unitTuning, "icon", "");
			spawnCost = unit.GetSpawnCost();
		}
		// The last argument marks the unit as an enemy when it belongs to any player other than 1.
		SetUnit(spawnCost, unit.GetMoveRange(), unit.GetBonusMoves(), unit.GetAttackRange(), unit.GetBonusAttackRange(), unit.GetLevel(), unit.GetBonusLevel(), unit.GetHealth(), unit.GetMaxHealth(), unit.GetMinDamage(), unit.GetMaxDamage(), unit.GetBonusDamage(), unit.GetArmor(), unit.GetBonusArmor(), unit.GetSkillConfig(), unit.GetSkillCooldown(), isPlayer, unitName, iconName, unit.CanFly(), unit.GetModifiers(), unit.GetPlayer() != 1);
	}

	public void SetUnit(string unitType, bool enemy)
	{
		if (unitType == null)
		{
			gameObject.SetActive(false);
			return;
		}
		_isRealUnit = false;
		JObject unitTuning = BoardLogic.Instance.GetUnitTuning(unitType);
		// Tuning-only units show at level 1 with no bonuses. A maxHealth of 0 shows health alone,
		// cooldown 0 shows the skill as READY, and null modifiers leave the buffs text empty.
		int level = 1;
		int minDamage = (int)unitTuning["mindmg"];
		int maxDamage = Utils.JSONGet(unitTuning, "maxdmg", minDamage);
		SetUnit((int)unitTuning["spawn"], (int)unitTuning["move"], 0, (int)unitTuning["attack"], 0, level, 0, (int)unitTuning["health"], 0, minDamage, maxDamage, 0, Utils.JSONGet(unitTuning, "armor", 0), 0, unitTuning["skill"] as JObject, 0, false, Utils.JSONGet(unitTuning, "name", unitType), Utils.JSONGet(unitTuning, "icon", ""), Utils.JSONGet(unitTuning, "fly", false), null, enemy);
	}

	private void SetUnit(int spawnCost, int moveRange, int bonusMoveRange, int attackRange, int bonusAttackRange, int level, int bonusLevels, int health, int maxHealth, int minDamage, int maxDamage, int bonusDamage, int armor, int bonusArmor, JObject skillConfig, int skillCooldown, bool isThePlayer, string unitName, string iconName, bool canFly, List<IModifier> mods, bool enemy)
	{
		gameObject.SetActive(true);
		// Lookups run once, keyed on the unit image still being unset.
		if (_unitImage == null)
		{
			_healthText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Health");
			_damageText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Damage");
			_armorText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Armor");
			_moveText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Move");
			_rangeText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Range");
			_skill = (GameObject)UnityInterface.FindChild(gameObject, "Skill");
			_skillText = UnityInterface.FindChild<TextMeshProUGUI>(_skill, "SkillDescription");
			_skillLabel = UnityInterface.FindChild<TextMeshProUGUI>(_skill, "SkillName");
			_skillIcon = UnityInterface.FindChild<UnityEngine.UI.Image>(_skill, "SkillIcon");
			_skillReady = UnityInterface.FindChild<TextMeshProUGUI>(_skill, "SkillReady");
			_buffs = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Buffs");
			_unitImage = UnityInterface.FindChild<UnityEngine.UI.Image>(gameObject, "Image");
			_spawnWidget = (GameObject)UnityInterface.FindChild(gameObject, "spawn_bg");
			_level = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitLevel");
			_playerImage = (GameObject)UnityInterface.FindChild(gameObject, "Player");
			_spawnCost = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "spawn_bg/SpawnCost");
		}
		// Movement is scaled by ten and shown by integer division: 35 shows as 3.
		_moveText.SetText((moveRange / 10).ToString());
		_rangeText.SetText(attackRange.ToString());
		_level.SetText(level.ToString());
		_spawnCost.SetText(spawnCost.ToString());
		// A live unit shows health over maximum, for example "7/10".
		if (maxHealth > 0)
		{
			_healthText.SetText(health + "/" + maxHealth);
		}
		else
		{
			_healthText.SetText(health.ToString());
		}
		// Bonus damage shifts both ends: 2-4 with bonus 1 shows "3-5".
		minDamage += bonusDamage;
		maxDamage += bonusDamage;
		if (minDamage == maxDamage)
		{
			_damageText.SetText(minDamage.ToString());
		}
		else
		{
			_damageText.SetText(minDamage.ToString() + "-" + maxDamage.ToString());
		}
		_armorText.SetText(armor.ToString());
		// A null skill config hides the skill block; otherwise its ui entry must give name, text
		// and icon.
		if (skillConfig == null)
		{
			_skill.SetActive(false);
		}
		else
		{
			_skill.SetActive(true);
			string skillName = ((string)skillConfig["ui"]["name"]).ToUpper();
			_skillLabel.SetText(skillName);
			// A cooldown of zero or below shows READY, and any other value shows the turns left.
			if (skillCooldown <= 0)
			{
				_skillReady.SetText("READY");
			}
			else
			{
				_skillReady.SetText(skillCooldown.ToString());
			}
			string skillText = (string)skillConfig["ui"]["text"];
			_skillText.SetText(skillText);
			_skillIcon.sprite = Resources.Load<Sprite>((string)skillConfig["ui"]["icon"]);
		}
		UnityEngine.UI.Image image = UnityInterface.FindChild<UnityEngine.UI.Image>(gameObject, "Image");
		if (isThePlayer)
		{
			_unitImage.gameObject.SetActive(false);
			_spawnWidget.gameObject.SetActive(false);
			_playerImage.SetActive(true);
		}
		else
		{
			_unitImage.gameObject.SetActive(true);
			_playerImage.SetActive(false);
			// The spawn cost badge shows only for non-enemy units.
			_spawnWidget.gameObject.SetActive(!enemy);
			Sprite icon = LoadIcon(iconName);
			// If the icon fails to load, the image keeps its previous sprite.
			if (icon != null)
			{
				image.sprite = icon;
			}
		}
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		if (mods != null)
		{
			for (int i = 0; i < mods.Count; i++)
			{
				if (i > 0)
				{
					stringBuilder.Append(", ");
				}
				int expiresIn = mods[i].ExpiresIn;
				string modText = mods[i].GetText();
				stringBuilder.Append(modText);
				// Modifiers are comma separated, and only an ExpiresIn below 1000 adds a turn
				// count: text A with ExpiresIn 2 gives "A (2 turns)".
				if (expiresIn < 1000)
				{
					stringBuilder.Append(" (");
					stringBuilder.Append(expiresIn);
					stringBuilder.Append(" turns)");
				}
			}
		}
		_buffs.SetText(stringBuilder.ToString());
	}

	private Sprite LoadIcon(string icon)
	{
		return Resources.Load<Sprite>(icon);
	}
}
