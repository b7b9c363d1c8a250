/*
 * Drives a unit's on-board avatar by queueing move, attack and skill requests and playing them one
 * at a time, with Update and animation coroutines, then reporting back through callbacks.
 * DoNextAction is the central step: it settles any pending hit, fires the finished action's
 * callback, then pops the next request and sets the state that Update acts on. Attacks and skills
 * mark a hit as pending. The hit is resolved by an animation event, or by the next action, stop or
 * destroy, whichever comes first. Resolving asks the hit callback whether the target died, then
 * tells the target to die or react and hands it the attacker's callback. The avatar also keeps a
 * screen-space HUD placed over the unit, greys its materials when it is out of moves, and owns
 * lingering effects that are destroyed along with it.
 */
using System;
using System.Collections;
using FMODUnity;
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

public class UnitAvatar : MonoBehaviour
{
	/// <summary>
	/// Movement speed handed to Pathing.Follow every frame, together with the frame time and the
	/// two turning rates.
	/// </summary>
	public float _speed = 3f;
	public float _turningSpeed = 3f;
	public float _orientSpeed = 20f;
	/// <summary>
	/// Turn rate toward the original facing when idle and toward the target in FaceTarget;
	/// FaceTarget does nothing when this is zero or negative.
	/// </summary>
	public float _orientSpeedArrival = 20f;
	/// <summary>
	/// Seconds DieCoroutine waits after the Die state is reached (or at once if there is no Die
	/// parameter) before firing the callback and destroying the object.
	/// </summary>
	public float _deathTime = 2f;
	public Vector2 _hudOffset = Vector2.zero;
	/// <summary>
	/// Applied as local position and rotation every frame once SetUIMode has been called, replacing
	/// all gameplay behaviour.
	/// </summary>
	public Vector3 UIPosition = Vector3.zero;
	public Vector3 UIRotation = Vector3.zero;
	public Vector3 HeadOffset = new Vector3(0f, 2f, 0f);

	// Makes hit particles ignore self rotation. Use for local space particles
	public GameObject _hitParticlesPrefab;
	public bool _hitParticlesWorldAligned = false;

	public GameObject _skillHitParticlesPrefab;
	public bool _skillHitParticlesWorldAligned = false;

	// Only for attack effects that are static in the scene
	public GameObject _attackParticles;

	/// <summary>
	/// Completion callback of the current action; either fired and cleared by DoNextAction,
	/// StopAllCurrentActions or DieCoroutine, or handed to the target when the hit lands.
	/// </summary>
	private UnityInterface.UnitActionCallback _cb;
	/// <summary>
	/// Returns true when the hit killed the target, which selects Die over TakeHit.
	/// </summary>
	private UnityInterface.UnitHitCallback _hitCb;
	private Coroutine _coroutine;
	private System.Collections.Generic.List<Pathing.Node> _path;
	/// <summary>
	/// Reset to -1 when a move starts, before Pathing.Follow advances it by ref.
	/// </summary>
	private int _pathSegment = -1;
	private Vector3 _origPos;
	/// <summary>
	/// Flattened, normalized facing the unit turns back to while idle.
	/// </summary>
	private Vector3 _origFacing;
	private UnitAvatar _target;
	private Vector3 _targetPos;
	private bool _haveTargetPos;
	/// <summary>
	/// Set when an attack or skill starts and cleared by ApplyHit, so the hit lands once even if
	/// the animation event never fires.
	/// </summary>
	private bool _hitPending;
	private bool _friendly;
	private UnitHUD _hud;
	private bool _uiMode;
	private Animator _animator;

	private bool _movesDone = false;

	private static Color COLOR_OUT_OF_MOVES = new Color(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// The facing is flattened to the ground plane so idle turning happens only around the vertical
	/// axis.
	/// </summary>
	private void Start()
	{
		_origPos = transform.position;
		_animator = GetComponent<Animator>();
		_origFacing = transform.forward;
		_origFacing.y = 0f;
		_origFacing.Normalize();

		if(_animator != null)
		{
			// Randomize idle
			_animator.SetFloat("IdleStartOffset", UnityEngine.Random.Range(0f, 1f));
		}

		if(_attackParticles != null)
		{
			// Kept hidden until OnAnimAttackVFX shows and plays it.
			_attackParticles.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		// Can be null if enemy was never seen for the first time
		if(_hud != null)
		{
			Destroy(_hud.gameObject);
		}

		for(int i = 0; i < _persistentFX.Count; ++i)
		{
			Destroy(_persistentFX[i]);
		}
		_persistentFX.Clear();

		// Only during a live match does destruction settle a pending hit and fire the callback, so
		// whoever awaits this unit's action still hears back.
		if(!BoardLogic.Instance.IsInGameplay() ||
			BoardLogic.Instance.HasMatchEnded())
		{
			return;
		}

		ResolveHitPending();
		_cb?.Invoke();
	}

	/// <summary>
	/// One queued request: data holds the path list for Move or the target avatar for Attack and
	/// Skill, and x and y are used only by Skill.
	/// </summary>
	private struct Action
	{
		public Actions type;
		public object data;
		public int x, y;
		public string info;  // Skill action: "f" if friendly fire

		public UnityInterface.UnitActionCallback cb;
		public UnityInterface.UnitHitCallback hitCb;

		public Action(Actions t, int x_, int y_, object d, string info_, UnityInterface.UnitActionCallback cb_, UnityInterface.UnitHitCallback hitCb_)
		{
			type = t;
			x = x_;
			y = y_;
			data = d;
			info = info_;
			cb = cb_;
			hitCb = hitCb_;
		}
	}

	private enum Actions
	{
		Move,
		Attack,
		Skill
	}

	private enum State
	{
		Idle,
		Moving,
		Attacking,
		UsingSkill,
		HitReacting,
		Dying
	}

	/// <summary>
	/// FIFO queue; DoNextAction always takes index 0.
	/// </summary>
	private System.Collections.Generic.List<Action> _actions = new System.Collections.Generic.List<Action>(4);

	private void Update()
	{
		if(_uiMode)
		{
			transform.localPosition = UIPosition;
			transform.localEulerAngles = UIRotation;
			return;
		}
		else
		{
			if(!BoardLogic.Instance.IsInGameplay() || BoardLogic.Instance.HasMatchEnded())
			{
				return;
			}
		}

		if(_hud != null)
		{
			Vector3 screenPos = GameBoard.Instance.Camera.WorldToScreenPoint(transform.position);
			_hud.transform.position = screenPos;
		}

		// Idle calls DoNextAction every frame, so a newly queued action starts on the next Update.
		switch(_state)
		{
			case State.Idle:
				DoNextAction();
				AdjustFacing(_origFacing, _orientSpeedArrival);
				break;

			case State.Moving:
				Vector3 pos = transform.position;
				Vector3 forward = transform.forward;
				forward.y = 0f;

				// Follow moves pos and forward by ref and returns true at the end of the path,
				// which triggers the next action.
				bool done = Pathing.Follow(_path, ref _pathSegment, Time.deltaTime, _speed, _orientSpeed, _turningSpeed, ref pos, ref forward);

				transform.position = pos;
				transform.forward = forward;

				if(done)
				{
					_path = null;
					_animator?.SetBool("Walk", false);
					DoNextAction();
				}
				break;

			case State.Attacking:
			case State.UsingSkill:
			case State.HitReacting:
				// The unit keeps turning toward the stored target position while attacking, using
				// a skill or reacting to a hit.
				FaceTarget();
				break;

			case State.Dying:
				break;
		}

		// The glide snaps to its goal when within one frame's step so it never overshoots; for
		// example, speed 4 and deltaTime 0.02 give a step of 0.08, so a remaining 0.05 snaps.
		if(_teleporting)
		{
			float remainingDist = Vector3.Distance(transform.position, _teleportPos);
			float speed = _teleportSpeed * Time.deltaTime;
			if(remainingDist <= speed)
			{
				transform.position = _teleportPos;
				_teleporting = false;
			}
			else
			{
				Vector3 dir = (_teleportPos - transform.position).normalized;
				transform.position += dir * speed;
			}
		}
	}

	public void SetUIMode()
	{
		_uiMode = true;
	}

	public void SetDefaultRotation(Quaternion q)
	{
		// Not flattened here, unlike the facing captured in Start.
		_origFacing = q * Vector3.forward;
	}

	private void AdjustFacing(Vector3 desiredFacing, float speed)
	{
		Vector3 forward = transform.forward;
		forward.y = 0f;
		forward.Normalize();

		// The current facing is flattened first, and the turn step scales with frame time.
		Vector3 newForward = Pathing.AdjustFacing(
			forward,
			desiredFacing,
			speed * Time.deltaTime);

		transform.forward = newForward;
	}

	private void FaceTarget()
	{
		if(_haveTargetPos && (_orientSpeedArrival > 0f))
		{
			Vector3 dir = (_targetPos - gameObject.transform.position);
			dir.y = 0f;
			dir.Normalize();

			AdjustFacing(dir, _orientSpeedArrival);
		}
	}

	public static int IDLE_HASH = Animator.StringToHash("Idle");
	public static int ATTACK_HASH = Animator.StringToHash("Attack");
	public static int SKILL_HASH = Animator.StringToHash("Skill");
	public static int HIT_HASH = Animator.StringToHash("Hit");
	public static int DIE_HASH = Animator.StringToHash("Die");

	/// <summary>
	/// Fires the trigger, waits until layer 0 enters that state and then returns to Idle, then
	/// advances the queue; without the parameter or an Animator it advances at once, which still
	/// resolves the pending hit.
	/// </summary>
	private System.Collections.IEnumerator ActionCoroutine(string trigger, int hash)
	{
		if(HasParameter(trigger))
		{
			_animator.SetTrigger(trigger);
			while(_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != hash)
			{
				yield return null;
			}
			while(_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != IDLE_HASH)
			{
				yield return null;
			}
		}
		DoNextAction();
	}

	/// <summary>
	/// Linear scan of the parameters; returns false when there is no Animator, so the coroutines
	/// skip animation.
	/// </summary>
	private bool HasParameter(string param)
	{
		if(_animator == null)
		{
			return false;
		}
		for(int i = 0; i < _animator.parameters.Length; ++i)
		{
			if(_animator.parameters[i].name == param)
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerator DieCoroutine()
	{
		if(HasParameter("Die"))
		{
			_animator.SetTrigger("Die");
			// Waits only until the Die state is entered, not until it ends.
			while(_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != DIE_HASH)
			{
				yield return null;
			}
		}

		float t = 0f;
		while(t < _deathTime)
		{
			t += Time.deltaTime;
			yield return null;
		}

		// The callback is cleared before Destroy so OnDestroy does not fire it a second time.
		_cb?.Invoke();
		_cb = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Always yields at least one frame before advancing.
	/// </summary>
	private IEnumerator TimeCoroutine(float seconds)
	{
		while(seconds > 0f)
		{
			yield return null;
			seconds -= Time.deltaTime;
		}
		DoNextAction();
	}

	private void ResolveHitPending()
	{
		if(_hitPending)
		{
			HandleAnimHitInternal();
		}
	}

	private void DoNextAction()
	{
		// Order matters: resolving the hit may pass _cb to the target and null it, so only a
		// callback still left here fires now.
		ResolveHitPending();

		if(_cb != null)
		{
			_cb();
			_cb = null;
		}

		// An empty queue returns to Idle and drops all callbacks.
		if(_actions.Count == 0)
		{
			_coroutine = null;
			_cb = null;
			_hitCb = null;
			_state = State.Idle;
			return;
		}

		Action action = _actions[0];
		_actions.RemoveAt(0);

		if(_animator != null)
		{
			// Undoes FreezeAnimation.
			_animator.enabled = true;
		}

		// A glide still in progress snaps to its goal so the new action starts from the final
		// spot.
		if(_teleporting)
		{
			_teleporting = false;
			transform.position = _teleportPos;
		}

		switch(action.type)
		{
			case Actions.Move:
				_path = action.data as System.Collections.Generic.List<Pathing.Node>;

				if(_path != null)
				{
					_state = State.Moving;
					_pathSegment = -1;
					_cb = action.cb;
					_hitCb = action.hitCb;
					_hitPending = false;
					_coroutine = null;
					_animator?.SetBool("Walk", true);
					return;
				}
				// A Move whose data is not a path list is dropped without changing state.
				break;

			case Actions.Attack:
				_state = State.Attacking;
				StoreTargetPosition(action.data as UnitAvatar);
				if(_target != null)
				{
					// PrepareForHit makes the target drop its own work and face the attacker until
					// the hit arrives.
					_target.PrepareForHit(this);
				}
				_cb = action.cb;
				_hitCb = action.hitCb;
				_hitPending = true;
				_friendly = false;
				_coroutine = StartCoroutine(ActionCoroutine("Attack", ATTACK_HASH));
				return;

			case Actions.Skill:
				_state = State.UsingSkill;
				// Skills aim at the tile, not the unit; a self-targeted skill skips facing and
				// PrepareForHit.
				_targetPos = GameBoard.Instance.Tile2World(action.x, action.y);
				_target = action.data as UnitAvatar;
				if((_target != null) && (_target != this))
				{
					_target.PrepareForHit(this);
				}
				_haveTargetPos = _target != this;
				_cb = action.cb;
				_hitCb = action.hitCb;
				_hitPending = true;
				_friendly = (action.info == "f");
				_coroutine = StartCoroutine(ActionCoroutine("Skill", SKILL_HASH));
				break;
		}
	}

	/// <summary>
	/// Fires _cb without clearing it; every caller then overwrites _cb.
	/// </summary>
	private void StopAllCurrentActions()
	{
		if(_coroutine != null)
		{
			StopCoroutine(_coroutine);
			_coroutine = null;
		}
		ResolveHitPending();
		_cb?.Invoke();
	}

	public void GoTo(System.Collections.Generic.List<Tile> tiles, UnityInterface.UnitActionCallback cb)
	{
		System.Collections.Generic.List<Pathing.Node> path = new System.Collections.Generic.List<Pathing.Node>();
		// The path is only queued here; it starts once DoNextAction reaches it.
		Pathing.Convert(GameBoard.Instance, tiles, ref path);

		_actions.Add(new Action(Actions.Move, 0, 0, path, null, cb, null));
	}

	public void Attack(UnitAvatar target, UnityInterface.UnitActionCallback cb, UnityInterface.UnitHitCallback hitCb)
	{
		_actions.Add(new Action(Actions.Attack, 0, 0, target, null, cb, hitCb));
	}

	public void UseSkill(int x, int y, UnitAvatar target, bool friendly, UnityInterface.UnitActionCallback cb, UnityInterface.UnitHitCallback hitCb)
	{
		_actions.Add(new Action(Actions.Skill, x, y, target, friendly ? "f" : "e", cb, hitCb));
	}

	private bool _teleporting = false;
	private Vector3 _teleportPos;
	private float _teleportSpeed = 1f;

	public void Teleport(Vector3 pos, float speed)
	{
		_teleporting = true;
		_teleportPos = pos;
		// The destination is pinned to height zero.
		_teleportPos.y = 0f;
		_teleportSpeed = speed;
	}

	/// <summary>
	/// Snapshots the target's position at call time; self or null gives no facing target.
	/// </summary>
	private void StoreTargetPosition(UnitAvatar target)
	{
		_target = target;
		_haveTargetPos = (_target != null) && (_target != this);
		// haveTargetPos can be false when target is self
		_targetPos = (_target != null) ? _target.transform.position : Vector3.zero;
	}

	public void PrepareForHit(UnitAvatar giver)
	{
		StopAllCurrentActions();
		StoreTargetPosition(giver);
		// The interrupted callback has already fired inside StopAllCurrentActions, and clearing it
		// keeps it from firing again. Queued actions are kept.
		_cb = null;
		_state = State.HitReacting;
	}

	private State _state;

	/// <summary>
	/// Uses the attacker's prefab at this unit's position. It needs a ParticleLifetimeController
	/// with a ParticleSystem on the same object; otherwise the error is logged and the instance
	/// destroyed. Looping is turned off and the stop action set to Callback so the end of playback
	/// can be reported.
	/// </summary>
	private void PlayHitEffect(UnitAvatar giver, bool skill)
	{
		// show particle effect
		GameObject particleObj = null;
		if(giver != null)
		{
			if(skill)
			{
				if(giver._skillHitParticlesPrefab != null)
				{
					Quaternion rot = giver._skillHitParticlesWorldAligned ? Quaternion.identity : transform.rotation;
					particleObj = Instantiate(giver._skillHitParticlesPrefab, transform.position, rot);
				}
			}
			else
			{
				if(giver._hitParticlesPrefab != null)
				{
					Quaternion rot = giver._hitParticlesWorldAligned ? Quaternion.identity : transform.rotation;
					particleObj = Instantiate(giver._hitParticlesPrefab, transform.position, rot);
				}
			}
		}

		if(particleObj != null)
		{
			ParticleLifetimeController plc = particleObj.GetComponentInChildren<ParticleLifetimeController>();
			ParticleSystem ps = (plc != null) ? plc.GetComponent<ParticleSystem>() : null;
			if((plc == null) || (ps == null))
			{
				Debug.LogError("Particle system doesn't have a ParticleLifetimeController");
				Destroy(particleObj);
			}
			else
			{
				var main = ps.main;
				main.loop = false;
				main.stopAction = ParticleSystemStopAction.Callback;
				plc.SetUnit(this, particleObj);
			}
		}
	}

	public void ParticleSystemStopped(GameObject ps)
	{
		Destroy(ps);
	}

	public void TakeHit(UnitAvatar giver, bool skill, UnityInterface.UnitActionCallback cb)
	{
		StopAllCurrentActions();

		StoreTargetPosition(giver);

		// The attacker's callback becomes this unit's and fires when the hit animation returns to
		// Idle and DoNextAction runs.
		_cb = cb;
		_state = State.HitReacting;

		_coroutine = StartCoroutine(ActionCoroutine("Hit", HIT_HASH));

		PlayHitEffect(giver, skill);
	}

	/// <summary>
	/// Friendly skill target: plays the skill effect and waits a fixed second instead of animating.
	/// </summary>
	public void SkillReaction(UnitAvatar giver, UnityInterface.UnitActionCallback cb)
	{
		StopAllCurrentActions();

		StoreTargetPosition(giver);

		_cb = cb;
		_state = State.HitReacting;

		PlayHitEffect(giver, true);
		_coroutine = StartCoroutine(TimeCoroutine(1f));
	}

	public void Die(UnitAvatar giver, bool skill, UnityInterface.UnitActionCallback cb)
	{
		StopAllCurrentActions();
		_cb = cb;
		_state = State.Dying;
		// This coroutine is not stored in _coroutine, so later StopAllCurrentActions calls leave
		// it running.
		StartCoroutine(DieCoroutine());
		PlayHitEffect(giver, skill);
	}

	/// <summary>
	/// Creates the HUD lazily under the HUD screen; if that screen is absent, a later call retries.
	/// </summary>
	public void SetInfo(int minDamage, int maxDamage, int health, int maxHealth, string skillIcon, int cooldown)
	{
		// HUDScreen gets instantiated and destroyed, so check here whether it exists.
		if((_hud == null) && (ScreenManager.Instance != null))
		{
			HUDScreen hs = ScreenManager.Instance.HUDScreen;
			if(hs != null)
			{
				Vector3 screenPos = GameBoard.Instance.Camera.WorldToScreenPoint(transform.position);
				GameObject prefab = hs.UnitHUDPrefab;
				GameObject go = Instantiate<GameObject>(prefab, screenPos, Quaternion.identity, hs.transform);
				_hud = go.GetComponent<UnitHUD>();
				if(_hud == null)
				{
					Debug.LogError("UnitHUD doesn't have the right component");
					Destroy(go);
				}
			}
		}

		_hud?.SetUnitInfo(minDamage, maxDamage, health, maxHealth, skillIcon, cooldown);
	}

	private IEnumerator FreezeAnimation()
	{
		float start = Time.time;
		// Disables the Animator after 0.2 seconds; DoNextAction turns it back on.
		float freeze = start + 0.2f;

		while(Time.time < freeze)
		{
			yield return null;
		}

		if(_animator != null)
		{
			_animator.enabled = false;
		}
	}

	public void SetMovesDone(bool done)
	{
		// Acts only on a change. Reading .material gives each renderer its own material instance,
		// which is then desaturated where the shader supports it and tinted 0.5 grey, or white
		// when moves are restored.
		if(_movesDone != done)
		{
			// Apply to all in case it has child objects
			SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
			for(int i = 0; i < smrs.Length; ++i)
			{
				Material mat = smrs[i].material;

				if(mat.HasProperty(DESATURATION_PROPERTY))
				{
					mat.SetFloat(DESATURATION_PROPERTY, done ? 1f : 0f);
				}

				if(done)
				{
					mat.SetColor(COLOR_PROPERTY, COLOR_OUT_OF_MOVES);
				}
				else
				{
					mat.SetColor(COLOR_PROPERTY, Color.white);
				}
			}
			_movesDone = done;
		}
	}

	public bool GetMovesDone()
	{
		return _movesDone;
	}

	private System.Collections.Generic.List<GameObject> _persistentFX = new System.Collections.Generic.List<GameObject>();

	public void AddPersistentFX(GameObject fx)
	{
		// Null and duplicate entries are ignored; tracked effects are destroyed in OnDestroy.
		if((fx != null) && !_persistentFX.Contains(fx))
		{
			_persistentFX.Add(fx);
		}
	}

	public void RemovePersistentFX(GameObject fx)
	{
		if(fx != null)
		{
			// Destroys the object even when it was not tracked.
			Destroy(fx);
		}
		_persistentFX.Remove(fx);
	}

	private const string DESATURATION_PROPERTY = "_DesaturationAmount";
	private const string COLOR_PROPERTY = "_Color";

	public void OnAnimStep()
	{
		Debug.Log("Step");
	}

	private bool ApplyHit()
	{
		// Cleared before the callback so a re-entrant call cannot apply the hit twice; with no
		// callback the target counts as alive.
		_hitPending = false;

		// Only one hit event sent so passing both hit and death back
		bool dead = false;
		if(_hitCb != null)
		{
			dead = _hitCb();
		}

		return dead;
	}

	/// <summary>
	/// Passes this unit's callback to the target and clears it, so it fires when the target
	/// finishes reacting or dying; without a target the callback stays for DoNextAction.
	/// </summary>
	private void HandleAnimHitInternal()
	{
		if(_state == State.UsingSkill)
		{
			bool dead = ApplyHit();

			if(_target != null)
			{
				if(dead)
				{
					_target.Die(this, true, _cb);
				}
				else
				{
					if(_friendly)
					{
						_target.SkillReaction(this, _cb);
					}
					else
					{
						_target.TakeHit(this, true, _cb);
					}
				}
				_cb = null;
			}
		}
		else
		{
			bool dead = ApplyHit();

			if(_target != null)
			{
				if(dead)
				{
					_target.Die(this, false, _cb);
				}
				else
				{
					_target.TakeHit(this, false, _cb);
				}
				_cb = null;
			}
		}
	}

	public void OnAnimHit()
	{
		HandleAnimHitInternal();
	}

	public void OnAnimAttackVFX()
	{
		if(_attackParticles != null)
		{
			_attackParticles.SetActive(true);
			_attackParticles.GetComponent<ParticleSystem>().Play();
		}
	}

	public void OnAnimSkill()
	{
		HandleAnimHitInternal();
	}

	public void OnPlaySound(string name)
	{
		// Does nothing when audio is absent or no event matches the name.
		FMODEventWrapper evt = ScreenManager.Audio?.gameplaySFX.FindAnimationEvent(name);
		if(evt != null)
		{
			evt.Play();
		}
	}
}
