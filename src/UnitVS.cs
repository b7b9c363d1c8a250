/*
 * Fills a versus panel that compares an attacker with a target before an attack or skill:
 * portraits, levels, spawn cost and a predicted health change. On the first call SetUnits caches
 * its child widgets. It then picks what to show for each side, works out which action applies for
 * a skill, and passes the resulting damage to Attack, which writes the damage and the health
 * range. The enemy half is shown only when a distinct target is given.
 */
using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UnitVS : MonoBehaviour
{
	public Color AttackColor;
	public Color SkillColor;

	private Image _bg;
	private TextMeshProUGUI _spawnCostText;
	private TextMeshProUGUI _levelText;
	private TextMeshProUGUI _enemyLevelText;
	private TextMeshProUGUI _damageText;
	private TextMeshProUGUI _healthText;
	private TextMeshProUGUI _armorText;
	private TextMeshProUGUI _skillEffect;
	private TextMeshProUGUI _vs;

	private Image _damageIcon;
	private Image _healthIcon;
	private Image _armorIcon;

	private Image _unitImage;
	private Image _enemyUnitImage;

	private GameObject _playerImage;
	private GameObject _playerEnemyImage;

	private GameObject _spawnBG;
	private GameObject _enemyBG;
	private GameObject _enemyDiamond;
	

	public void SetUnits(Unit attacker, Unit target, bool skill)
	{
		// _unitImage doubles as the flag that all children were cached.
		if (_unitImage == null)
		{
			_bg = GetComponent<Image>();
			_unitImage = UnityInterface.FindChild<Image>(gameObject, "Image");
			_enemyUnitImage = UnityInterface.FindChild<Image>(gameObject, "Image_enemy");
			_spawnCostText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "spawn_bg/SpawnCost");
			_levelText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitLevel");
			_enemyLevelText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitLevel_enemy");
			_damageText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Damage");
			_healthText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Health");
			_armorText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Armor");
			_playerImage = (GameObject)UnityInterface.FindChild(gameObject, "Player");
			_playerEnemyImage = (GameObject)UnityInterface.FindChild(gameObject, "PlayerEnemy");
			_spawnBG = (GameObject) UnityInterface.FindChild(gameObject, "spawn_bg");
			_enemyBG = (GameObject) UnityInterface.FindChild(gameObject, "bg_enemy");
			_enemyDiamond = (GameObject) UnityInterface.FindChild(gameObject, "diamond_enemy");
			_damageIcon = UnityInterface.FindChild<Image>(gameObject, "DamageIcon");
			_healthIcon = UnityInterface.FindChild<Image>(gameObject, "HealthIcon");
			_armorIcon = UnityInterface.FindChild<Image>(gameObject, "ArmorIcon");
			_skillEffect = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "skillEffect");
			_vs = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "vs");
		}
		Color bgColor = skill ? SkillColor : AttackColor;
		_bg.color = bgColor;

		// A player attacker shows the player portrait instead of a unit icon and spawn cost.
		if (attacker.IsPlayer())
		{
			_playerImage.SetActive(true);
			_spawnBG.SetActive(false);
			_unitImage.gameObject.SetActive(false);
		}
		else
		{
			_playerImage.SetActive(false);
			_spawnBG.SetActive(true);
			_unitImage.gameObject.SetActive(true);
			_spawnCostText.SetText(attacker.GetSpawnCost().ToString());

			string icon = Utils.JSONGet(BoardLogic.Instance.GetUnitTuning(attacker.GetUnitType()), "icon", "");
			_unitImage.sprite = Resources.Load<Sprite>(icon);
		}

		_levelText.SetText(attacker.GetLevel().ToString());

		// same team or not
		bool showEnemy = (target != null && attacker != target);
		ShowEnemy(showEnemy);
		// ShowEnemy turned on both enemy portraits; one of them is switched back off below.
		if (showEnemy)
		{
			_enemyLevelText.SetText(target.GetLevel().ToString());
			if (target.IsPlayer())
			{
				_playerEnemyImage.SetActive(true);
				_enemyUnitImage.gameObject.SetActive(false);
			}
			else
			{
				_playerEnemyImage.SetActive(false);
				_enemyUnitImage.gameObject.SetActive(true);
				
				string icon = Utils.JSONGet(BoardLogic.Instance.GetUnitTuning(target.GetUnitType()), "icon", "");
				_enemyUnitImage.sprite = Resources.Load<Sprite>(icon);
			}
		}
		
		// Skill vs attack?
		if (skill)
		{
			JObject skillConfig = attacker.GetSkillConfig();

			bool valid = false;
			bool useDamage = false;

			// Actions are read in order, and the first action of a known type whose conditions
			// hold for the target decides the preview; an action that fails its conditions, or has
			// an unknown type, is skipped. Attack types keep the attacker's own damage range, heal
			// becomes negative damage, and line_aoe and damage give a fixed value.
			int damage = -1;
			if (target != null)
			{
				JArray actions = skillConfig["actions"] as JArray;
				if (actions != null)
				{
					for (int j = 0; j < actions.Count; j++)
					{
						string type = (string) actions[j]["id"];
						if (type == "attack" || type == "hitandrun" || type == "double_attack")
						{
							if (!attacker.CheckSkillConditions(actions[j]["?"] as JArray, target, target.GetX(), target.GetY()))
								continue;
							
							valid = true;
							break;
						}
						if (type == "heal")
						{
							if (!attacker.CheckSkillConditions(actions[j]["?"] as JArray, target, target.GetX(), target.GetY()))
								continue;
							
							valid = true;
							useDamage = true;
							damage = -((int) actions[j]["health"]);
							break;
						}
						if (type == "line_aoe")
						{
							if (!attacker.CheckSkillConditions(actions[j]["?"] as JArray, target, target.GetX(), target.GetY()))
								continue;
							
							damage = (int) actions[j]["damage"];
							useDamage = true;
							valid = true;
							break;
						}
						if (type == "damage")
						{
							if (!attacker.CheckSkillConditions(actions[j]["?"] as JArray, target, target.GetX(), target.GetY()))
								continue;

							// Damage is multiplied by hits, which defaults to 1; damage 3 with
							// hits 2 previews 6.
							damage = (int) actions[j]["damage"];
							int hits = Utils.JSONGet(actions[j] as JObject, "hits", 1);
							damage *= hits;
							useDamage = true;
							valid = true;
							break;
						}
					}
				}
			}

			// With no target or no matching action, the stat row is hidden and only the skill text
			// is shown.
			if (valid)
			{
				ShowStats(true);
				Attack(attacker, target, useDamage, damage);
			}
			else
			{
				ShowStats(false);
			}

			// Show skill text
			string skillText = (string) skillConfig["ui"]["text"];
			_skillEffect.SetText(skillText);

			_vs.gameObject.SetActive(false);
		}
		else
		{
			// This path passes target to Attack, which reads its health, so a plain attack needs a
			// target.
			ShowStats(true);
			Attack(attacker, target, false, 0);
			
			_skillEffect.SetText("");
			_vs.gameObject.SetActive(true);
		}
		
		gameObject.SetActive(true);
	}


	/// <summary>
	/// With useDamage false, the damage comes from the attacker's min/max range after the target's
	/// reduction; otherwise the fixed value is shown and taken after the same reduction (negative
	/// means a heal, taken as is).
	/// </summary>
	private void Attack(Unit attacker, Unit target, bool useDamage, int damage)
	{
		// health keeps the starting value, while minHealth and maxHealth become the two ends of
		// the predicted range.
		int health = target.GetHealth();
		int maxHealth = health;
		int minHealth = health;
		
		if (!useDamage)
		{
			int minDamage = attacker.GetMinDamage();
			int maxDamage = attacker.GetMaxDamage();

			int minTaken = 0;
			int maxTaken = 0;
			if (minDamage == maxDamage)
			{
				_damageText.SetText(minDamage.ToString());
				
				// Calculate damage taken to target from attack.
				minTaken = target.CalculateDamageTaken(attacker, minDamage);
				maxTaken = minTaken;
			}
			else
			{
				_damageText.SetText(minDamage + " - " + maxDamage);
				
				// Calculate damage taken to target from attack.
				minTaken = target.CalculateDamageTaken(attacker, minDamage);
				maxTaken = target.CalculateDamageTaken(attacker, maxDamage);
			}

			// The largest damage gives the lowest health: with health 10 and taken values of 1 and
			// 3, the range is 7-9.
			maxHealth -= minTaken;
			minHealth -= maxTaken;
		}
		else
		{
			// When useDamage is true and damage is 0, health stays unchanged and the damage text
			// keeps its old value.
			if (damage > 0)
			{
				_damageText.SetText(damage.ToString());
				// The health row takes the damage after the target's reduction, as the skill
				// applies it.
				minHealth -= target.CalculateDamageTaken(attacker, damage);
				maxHealth = minHealth;
			}
			else if (damage < 0)
			{
				// ShowStats(true) ran before this call, so hiding the damage row here sticks for
				// heals.
				_damageText.gameObject.SetActive(false);
				_damageIcon.gameObject.SetActive(false);

				int maxh = target.GetMaxHealth();
				// Subtracting the negative value heals, capped at max health: health 5, heal 4 and
				// max 8 give 8.
				minHealth -= damage;
				if (minHealth > maxh)
				{
					minHealth = maxh;
				}
				maxHealth = minHealth;
			}
		}
		// Both ends are floored at 0, so overkill shows 0 rather than a negative number.
		if (minHealth < 0)
			minHealth = 0;
		if (maxHealth < 0)
			maxHealth = 0;

		string rangeStr = null;
		if (minHealth == maxHealth)
		{
			rangeStr = minHealth.ToString();
		}
		else
		{
			rangeStr = minHealth + "-" + maxHealth;
		}

		// Green only when health rises; unchanged or lower health is shown in red.
		if (minHealth > health)
		{
			_healthText.SetText(health + " <sprite name=\"arrow\"> <color=#40ff40>" + rangeStr);
		}
		else
		{
			_healthText.SetText(health + " <sprite name=\"arrow\"> <color=#ff4040>" + rangeStr);
		}
		
		// Show armor
		_armorText.SetText(target.GetArmor().ToString());
	}
	
	
	/// <summary>
	/// Shows or hides the damage, health and armor values together with their icons.
	/// </summary>
	private void ShowStats(bool show)
	{
		_damageText.gameObject.SetActive(show);
		_damageIcon.gameObject.SetActive(show);
		
		_healthText.gameObject.SetActive(show);
		_healthIcon.gameObject.SetActive(show);
		
		_armorText.gameObject.SetActive(show);
		_armorIcon.gameObject.SetActive(show);
	}


	/// <summary>
	/// Turns the whole enemy half on or off, both portraits included.
	/// </summary>
	private void ShowEnemy(bool show)
	{
		_enemyBG.SetActive(show);
		_enemyLevelText.gameObject.SetActive(show);
		_enemyUnitImage.gameObject.SetActive(show);
		_playerEnemyImage.SetActive(show);
		_enemyDiamond.SetActive(show);
	}


	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
