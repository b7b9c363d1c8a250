/*
 * Fills one pooled unit card in the spawn list and passes the unit's name to the callback given to
 * SetUnit when the card is clicked. The card is greyed out and its button disabled when the cost
 * exceeds PLAYER1's spawn points. RefreshGolem can override that state while the golem timer runs,
 * and restores it from the stored _canSpawn once the timer ends.
 */
using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UnitWidget : MonoBehaviour
{
	private UnitListWidget _widget;

	private TextMeshProUGUI _unitDamage;
	private TextMeshProUGUI _unitHealth;
	private TextMeshProUGUI _unitMoves;
	private TextMeshProUGUI _unitAttacks;
	private TextMeshProUGUI _unitArmor;
	private TextMeshProUGUI _golemCounter;

	private Image _skillBG;
	private Image _skillIcon;

	private Image _disabled;
	private Button _button;

	private string _unitName;
	private bool _canSpawn;

	private UnityAction<string> _onClick;
	
	
	public void SetUnit(UnityAction<string> onClick, string name, int cost, string skill, string skillIcon,
		int minDamage, int maxDamage, int health, int moves, int attacks, int armor, int level, int spawnCost, string unitIcon)
	{
		// _widget doubles as the flag that all children were cached.
		if (_widget == null)
		{
			_widget = UnityInterface.FindChild<UnitListWidget>(gameObject, "UnitListWidget");
			_unitDamage = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitDamage");
			_unitHealth = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitHealth");
			_unitMoves = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitMoves");
			_unitAttacks = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitAttacks");
			_unitArmor = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "UnitArmor");

			_golemCounter = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Disabled/golem");
			
			_skillBG = UnityInterface.FindChild<Image>(gameObject, "SkillBG");
			_skillIcon = UnityInterface.FindChild<Image>(gameObject, "SkillBG/skillIcon");
			_disabled = UnityInterface.FindChild<Image>(gameObject, "Disabled");
			_button = GetComponent<Button>();
		}

		// Cards are reused from a pool, so the countdown text is reset on each fill.
		_golemCounter.gameObject.SetActive(false);
		
		// Check spawn cost
		_canSpawn = (cost <= BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1));
		
		// Set disabled UI
		_disabled.gameObject.SetActive(!_canSpawn);
		// Spawning is allowed when the cost is at most the points, so equal values still enable
		// the button.
		_button.interactable = _canSpawn;

		_onClick = onClick;
		
		_unitName = name;

		_widget.SetUnit(_unitName);

		// Set the stats
		if (minDamage == maxDamage)
		{
			_unitDamage.SetText(minDamage.ToString());
		}
		else
		{
			_unitDamage.SetText(minDamage + "-" + maxDamage);
		}
		_unitHealth.SetText(health.ToString());
		// Moves are shown divided by 10 with integer division, so 25 displays as 2.
		_unitMoves.SetText((moves / 10).ToString());
		_unitAttacks.SetText(attacks.ToString());
		_unitArmor.SetText(armor.ToString());

		// Set the skill
		bool hasSkill = skill != "";

		// Only an empty skill name hides the skill badge.
		_skillBG.gameObject.SetActive(hasSkill);
		if (hasSkill)
		{
			_skillIcon.sprite = Resources.Load<Sprite>(skillIcon);
		}
	}


	public void RefreshGolem()
	{
		// UnitsSpawner.Update calls this every frame while the list is shown, so once the timer
		// reaches 0, GolemReady is called on each such frame.
		int golemIn = Inventory.SecondsToUnlockGolem();
		if (golemIn > 0)
		{
			_disabled.gameObject.SetActive(true);
			_button.interactable = false;
			
			_golemCounter.gameObject.SetActive(true);
			_golemCounter.SetText("Old Crag will be ready in " + Utils.FormatTime(golemIn));
		}
		else
		{
			ScreenManager.Instance.GolemReady();
			
			_disabled.gameObject.SetActive(!_canSpawn);
			_button.interactable = _canSpawn;
			
			_golemCounter.gameObject.SetActive(false);
		}
	}
	
	
	public string GetUnitType()
	{
		return _unitName;
	}


	public void OnClick()
	{
		// Sends the name stored by the last SetUnit.
		_onClick.Invoke(_unitName);
	}
}
