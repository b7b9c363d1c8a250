/*
 * The base class for timed unit effects. A factory creates an instance, then Init stores giver,
 * bearer, config and duration, shows drift text, attaches a persistent VFX when GetVFX returns
 * one, and calls OnApply. StartNewTurn runs OnStartTurn and then counts down only on turns
 * matching ClearOnMyTurn, removing itself through the unit once the count reaches zero. Subclasses
 * override the virtual hooks, whose defaults pass values through unchanged.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public abstract class IModifier {
	public enum ModType {
		Armor,
		TargetArmor,
		DamageTaken,
		MovementRange,
		AttackRange,
		Health,
		SkillCooldown,
		Level
	}

	public enum BuffType {
		None,
		StatBuff,
		StatDebuff,
		MoveRestrict,
		DoT,
		Regen
	}

	private int _expiresIn;
	private int _priority;
	protected Unit _giver;
	protected Unit _unit;
	/// <summary>
	/// Captured at Init before OnApply runs, so it keeps the bearer's original player even if
	/// OnApply changes ownership.
	/// </summary>
	protected int _player;
	protected JObject _config;

	private object _vfx;

	public void Init(Unit giver, Unit unit, JObject config, int expiresIn) {
		_giver = giver;
		_unit = unit;
		_player = _unit.GetPlayer();
		_config = config;
		_expiresIn = expiresIn;

		// Defaults to 1 when the config has no "priority" key.
		_priority = Utils.JSONGet( config, "priority", 1 );

		ScreenManager.Instance.HUDScreen.SpawnInfoDriftText( _unit, GetDriftText() );

		var vfx = GetVFX();
		if (vfx != null) {
			// Persist visual effect while modifier lasts
			_vfx = UnityInterface.AddPersistentFX( _unit.GameObject, vfx );
		}

		OnApply();
	}

	public void End() {
		if (_vfx != null) {
			UnityInterface.RemovePersistentFX( _unit.GameObject, _vfx );
		}
		OnEnd();
	}

	public bool StartNewTurn(bool myTurn) {
		OnStartTurn( myTurn );

		// With ClearOnMyTurn true, only the bearer's own turns count down. For example, expiresIn
		// 2 drops to 1 on the first own turn and hits 0, which removes the modifier, on the
		// second. OnStartTurn has already run by then.
		if (myTurn == ClearOnMyTurn) {
			_expiresIn--;

			if (_expiresIn <= 0) {
				// RemoveModifier runs End, which removes any persistent VFX and calls OnEnd.
				_unit.RemoveModifier( this );
				// False tells the caller that this modifier has been removed.
				return false;
			}
		}

		return true;
	}

	public abstract string GetText();
	public virtual string GetVFX() { return null; }

	public virtual void OnApply() {}
	public virtual void OnEnd() {}
	public virtual void OnStartTurn(bool myTurn) {}
	public virtual void PostStartNewTurn(bool myTurn) {}
    public virtual void OnApplyStartEffects(bool myTurn) {}

	/// <summary>
	/// Defaults return the input unchanged, so a subclass that overrides one stat leaves every
	/// other stat alone.
	/// </summary>
	public virtual int Modify(ModType modifier, int amount) { return amount; }
	public virtual int ModifyDamage(int damage, Unit target) { return damage; }
	public virtual void OnAttack(Unit target, int damageTaken, bool fromAttack) {}
	public virtual void OnAttacked(Unit originator, int damageTaken, bool fromAttack) {}
	public virtual bool OnSkillAction(ActionDelegate action) { return true; }
	public virtual bool OnAddModifier(IModifier mod) { return true; }

	public virtual void OnGameEnd(bool success) {}
	public virtual void OnDeath(Unit unit) {}

	public virtual string GetDriftText() { return GetText(); }

	public int Priority { get { return _priority; } }
	public virtual BuffType Type {
		get { return BuffType.None; }
	}
	public virtual bool IsGlobal {
		get { return false; }
	}
	public virtual bool ClearOnMyTurn {
		get { return true; }
	}
	public int ExpiresIn { get { return _expiresIn; }}
}
