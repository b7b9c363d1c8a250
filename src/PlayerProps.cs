using System.Collections.Generic;
using UnityEngine;

//This component is attached to a player and augments and links together its various props
public class PlayerProps : MonoBehaviour
{
	//The mesh renderers that define each skin to be used should be listed in this list
	public List<SkinnedMeshRenderer> Skins;
	//one animator runtime controller for each logical animation controller is also necessary.
	public RuntimeAnimatorController BareAnimator;
	/// <summary>
	/// Each controller is mapped to a name key in CacheAnimControllers. SetAnimator falls back to
	/// BareAnimator for unknown names.
	/// </summary>
	public RuntimeAnimatorController SwordAnimator;
	public RuntimeAnimatorController SwordMagicAnimator;
	public RuntimeAnimatorController ShieldAnimator;
	public RuntimeAnimatorController HammerAnimator;
	public RuntimeAnimatorController HammerPushAnimator;
	public RuntimeAnimatorController StaffAnimator;
	public RuntimeAnimatorController BowAnimator;

	/// <summary>
	/// Paths below the player's root, passed to UnityInterface.FindChild. A weapon is parented to
	/// the mount joint at the end.
	/// </summary>
	const string LEFT_HAND = "skeleton/root_JNT/spineMid_JNT/ribs_JNT/Lclav_JNT/Lshoulder_JNT/Lelbow_JNT/Lhand_JNT/Lmount_JNT";
	const string RIGHT_HAND = "skeleton/root_JNT/spineMid_JNT/ribs_JNT/Rclav_JNT/Rshoulder_JNT/Relbow_JNT/Rhand_JNT/Rmount_JNT";
	//The animator of the prop
	Animator _animator;
	//the list of current prop objects on the player
	List<PropEntry> _props;
	//any character sub objects hidden due to props shows
	List<Hidden> _hidden;
	//The main weapon, for attaching props to the character's hand
	GameObject _mainWeapon;
	//The offhand weapon, for attaching props to the character's hand
	GameObject _offWeapon;

	[System.Serializable]
	public struct AnimEntry
	{
		public string name;
		public RuntimeAnimatorController controller;
	}

	struct PropEntry
	{
		public string slot;
		public GameObject prop;

		public PropEntry(string slot_, GameObject prop_)
		{
			slot = slot_;
			prop = prop_;
		}
	}

	struct Hidden
	{
		public string slot;
		public GameObject subObject;

		public Hidden(string slot_, GameObject subObject_)
		{
			slot = slot_;
			subObject = subObject_;
		}
	}

	/// <summary>
	/// Looks up a bone by name across all skins and returns the first match in list order. Returns
	/// null when no skin has it.
	/// </summary>
	Transform FindTransform(string boneName)
	{
		for (int i=0; i<Skins.Count; ++i) {
			int index = System.Array.FindIndex(Skins[i].bones, t => t.name == boneName);
			if (index >= 0) {
				return Skins[i].bones[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Runs after animation each frame, so the prop bones copy the already-animated pose of
	/// same-named character bones. Each bone is found by a linear name search every frame.
	/// </summary>
	void LateUpdate()
	{
		if (_props != null && Skins != null) {
			for (int i = 0; i < _props.Count; ++i) {
				// Entries whose prop was destroyed elsewhere but is still listed would throw here.
				// ClearProps removes the entry along with the prop.
				SkinnedMeshRenderer skin = _props[i].prop.GetComponentInChildren<SkinnedMeshRenderer>();
				if (skin != null) {
					// prop might not have a skin, the original prop model does, 
					// and if the prop has a skeleton, it will match the original anyway
					for (int j = 0; j < skin.bones.Length; ++j) {
						Transform boneMatch = FindTransform(skin.bones[j].name);
						if (boneMatch != null) {
							skin.bones[j].position = boneMatch.position;
							skin.bones[j].rotation = boneMatch.rotation;
							skin.bones[j].localScale = boneMatch.localScale;
						}
					}
				}
			}
		}
	}

	void OnDestroy()
	{
		if (_props != null) {
			for (int i = 0; i < _props.Count; ++i) {
				Destroy(_props[i].prop);
			}
			_props.Clear();
		}
		if (_mainWeapon != null) {
			Destroy(_mainWeapon);
		}
		if (_offWeapon != null) {
			Destroy(_offWeapon);
		}
	}

	Dictionary<string, RuntimeAnimatorController> _animControllers = new Dictionary<string, RuntimeAnimatorController>();

	void CacheAnimControllers()
	{
		_animControllers["bare"] = BareAnimator;
		_animControllers["sword"] = SwordAnimator;
		_animControllers["sword_magic"] = SwordMagicAnimator;
		_animControllers["shield"] = ShieldAnimator;
		_animControllers["hammer"] = HammerAnimator;
		_animControllers["hammer_push"] = HammerPushAnimator;
		_animControllers["staff"] = StaffAnimator;
		_animControllers["bow"] = BowAnimator;
	}

	public void ClearProps(string slot)
	{
		if (_props == null) {
			return;
		}
		// The index only advances when nothing was removed, so consecutive matches are all taken.
		for (int i=0; i<_props.Count;) {
			if (_props[i].slot == slot) {
				Destroy(_props[i].prop);
				_props.RemoveAt(i);
			} else {
				++i;
			}
		}
	}

	public void AddProp(string slot, GameObject prop)
	{
		if (_props == null) {
			_props = new List<PropEntry>();
		}
		_props.Add(new PropEntry(slot, prop));
	}

	public void HideSubObject(string slot, GameObject subObject)
	{
		if (_hidden == null) {
			_hidden = new List<Hidden>();
		}
		_hidden.Add(new Hidden(slot, subObject));
		// The hidden object is kept so UnhideSlot can reactivate it. Hiding the same object twice
		// makes two entries.
		subObject.SetActive(false);
	}

	public void UnhideSlot(string slot)
	{
		if (_hidden == null) {
			return;
		}
		for (int i=0; i<_hidden.Count; ) {
			if (_hidden[i].slot == slot) {
				_hidden[i].subObject.SetActive(true);
				_hidden.RemoveAt(i);
			} else {
				++i;
			}
		}
	}

	/// <summary>
	/// The previous weapon in the same hand is destroyed and replaced. Passing null only clears the
	/// hand. pos, rot and scale are set as local values before parenting with worldPositionStays
	/// false, so they end up relative to the hand mount.
	/// </summary>
	public void AddWeapon(GameObject weapon, bool main, ref Vector3 pos, ref Vector3 rot, float scale)
	{
		string whichHand;
		if (main) {
			if (_mainWeapon != null) {
				Destroy(_mainWeapon);
			}
			_mainWeapon = weapon;
			whichHand = RIGHT_HAND;
		} else {
			if (_offWeapon != null) {
				Destroy(_offWeapon);
			}
			_offWeapon = weapon;
			whichHand = LEFT_HAND;
		}
		if (weapon != null) {
			GameObject hand = (GameObject)UnityInterface.FindChild(gameObject, whichHand);
			weapon.transform.localPosition = pos;
			weapon.transform.localEulerAngles = rot;
			weapon.transform.localScale = new Vector3(scale, scale, scale);
			weapon.transform.SetParent(hand.transform, false);
		}
	}

	public void SetAnimator(string animator)
	{
		//need to cache base controllers first
		if (_animator == null) {
			_animator = GetComponent<Animator>();
		}
		// Filled lazily because SetAnimator may run before any other setup. Controllers assigned
		// after the first call are not seen.
		if (_animControllers.Count == 0) {
			CacheAnimControllers();
		}

		RuntimeAnimatorController target;
		if (_animControllers.TryGetValue(animator, out target)) {
			_animator.runtimeAnimatorController = target;
		} else {
			_animator.runtimeAnimatorController = BareAnimator;
		}
	}

	//called via animation
	public void OnAnimDrawstring(int attach)
	{
		// Only the off-hand weapon is checked for a Bow. A positive attach ties the string to the
		// right-hand mount, and any other value releases it.
		if (_offWeapon != null) {
			Bow bow = _offWeapon.GetComponent<Bow>();
			if (bow != null) {
				if (attach > 0) {
					bow.AttachString((GameObject)UnityInterface.FindChild(gameObject, RIGHT_HAND));
				} else {
					bow.DetachString();
				}
			}
		}
	}
}
