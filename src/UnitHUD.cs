/*
 * Shows a unit's damage, health and skill icon over the unit, storing the values passed to
 * SetUnitInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitHUD : MonoBehaviour
{
    public TextMeshProUGUI _damageText;
    public TextMeshProUGUI _healthText;
    public Image _damageIcon;
    public Image _healthIcon;
    public Image _skillIcon;
    /// <summary>
    /// Path of the sprite loaded into the skill icon, kept so the same path isn't loaded again.
    /// </summary>
    private string _skill;
    private int _minDamage = -1;
    private int _maxDamage = -1;
    private int _health = -1;
    private int _maxHealth = -1;

    private void Start()
    {
    }

    public void SetUnitInfo(int minDamage, int maxDamage, int health, int maxHealth, string skillIcon, int cooldown)
    {
        _minDamage = minDamage;
        _maxDamage = maxDamage;
        _health = health;
        _maxHealth = maxHealth;
        // The skill icon shows only when the cooldown is 0, the icon path is not empty and the
        // damage is not a fixed 0.
        bool showSkill = cooldown == 0;
        _damageText.gameObject.SetActive(true);
        _damageIcon.gameObject.SetActive(true);
        if (minDamage == maxDamage)
        {
            // A fixed damage of 0 hides the damage text and icon shown above.
            if (minDamage == 0)
            {
                _damageText.gameObject.SetActive(false);
                _damageIcon.gameObject.SetActive(false);
                showSkill = false;
            }
            else
            {
                _damageText.SetText(minDamage.ToString());
            }
        }
        else
        {
            // A damage range shows as "min-max", for example "2-5".
            _damageText.SetText(minDamage.ToString() + "-" + maxDamage);
        }
        if (showSkill && skillIcon != "")
        {
            _skillIcon.gameObject.SetActive(true);
            // The sprite is reloaded only when the path differs from the one already loaded.
            if (skillIcon != _skill)
            {
                _skill = skillIcon;
                _skillIcon.sprite = Resources.Load<Sprite>(skillIcon);
            }
        }
        else
        {
            _skillIcon.gameObject.SetActive(false);
        }
        _healthText.SetText(health.ToString());
    }
}
