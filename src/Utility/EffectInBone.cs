/*
 * Spawns effect prefabs at named child transforms of this object and tracks which ones are live,
 * so they can be replayed or removed. Awake spawns each usable AwakeEffects entry once and does
 * not track it. The play methods look up entries in Effects by index, find and cache each entry's
 * transform by name on first use, and spawn the prefab as its child. Each instance is stored in
 * _curEffect at the same index, and _curIds records the requested ids. The stop methods destroy
 * instances by index and drop their ids, and a play call with delCurEffects true first clears
 * everything.
 */
using UnityEngine;
using CommonScripts.Common;
using System.Collections.Generic;
using System.Linq;

namespace CommonScripts.Utility{

	public class EffectInBone : MonoBehaviour {

		public ObjInTrans[] 	AwakeEffects;
		public ObjInTrans[] 	Effects;
		/// <summary>
		/// Holds one slot per Effects index for the live instance. It is created lazily with
		/// Effects' length and stays null when Effects is empty.
		/// </summary>
		private GameObject[]	_curEffect;

		void Awake() {
			if (AwakeEffects == null || AwakeEffects.Length == 0) {
				return;
			}
				
			for (int i = 0; i < AwakeEffects.Length; i ++) {
				Transform trans = AwakeEffects[i].Trans;

				if (trans == null) {
					trans = GetBoneTransWithName(AwakeEffects[i].TransName);
					// Caching the found transform lets later calls skip the child search. A failed
					// lookup stores null, so the search runs again next time.
					AwakeEffects[i].Trans = trans;
				}

				// A missing bone or prefab skips only that entry.
				if (trans == null || AwakeEffects[i].Obj == null) {
					continue;
				}

				// Passing setIsCur false keeps awake effects out of _curEffect, so the stop and
				// clear methods never destroy them.
				PPlayEffect(i, AwakeEffects[i].Obj, trans, false);
			}
		}
		/// <summary>
		/// Records the ids requested by play calls, even when nothing spawned. It can hold the same
		/// id more than once, and each stop removes one occurrence.
		/// </summary>
		readonly List<int> _curIds = new List<int>();

		/// <summary>
		/// Returns true only if every id is in _curIds, so an empty array gives true and a null
		/// array gives false.
		/// </summary>
		public bool IsCurEffectIds(int[] ids) {
			if (_curIds != null && ids != null) {
				for (int i = 0; i < ids.Length; i ++) {
					if (!IsCurId(ids[i])) {
						return false;
					}
				}
				return true;
			}

			return false;
		}

		bool IsCurId(int id) {
			return _curIds.Contains(id);
		}

		void InitCurEffectArray() {
			if (_curEffect != null) {
				return;
			}

			if (Effects != null && Effects.Length != 0) {
				_curEffect = new GameObject[Effects.Length];
			}
		}

		/// <summary>
		/// Requires a live instance for each id. An id at or past the slot count gives false.
		/// </summary>
		public bool IsHasCurEffects(int[] ids) {

			if (ids == null) {
				return false;
			}

			if (_curEffect == null) {
				InitCurEffectArray();
			}

			for (int i = 0; i < ids.Length; i ++) {
				if (_curEffect.Length <= ids[i]) {
					return false;
				}

				if (_curEffect[ids[i]] == null) {
					return false;
				}
			}

			return true;

		}

		public void PlayEffectDontDelCur(int id) {
			PlayEffectIds(new int[]{id}, false);
		}

		public void PlayEffectsDontDelCur(string ids) {
			// Splits on commas, so "0,2" becomes {0, 2}. An empty piece, such as one from a
			// trailing comma, makes int.Parse throw FormatException.
			int[] idsArray = System.Array.ConvertAll (ids.Split (','), s => int.Parse (s));
			PlayEffectIds (idsArray, false);
		}

		public void PlayEffectId(int id) {
			PlayEffectIds(new int[]{id});
		}

		public void PlayEffectsId(string ids) {
			int[] idsArray = System.Array.ConvertAll (ids.Split (','), s => int.Parse (s));
			PlayEffectIds (idsArray);
		}

		public void PlayEffectIds(int[] ids, bool delCurEffects = true) {
			if (Effects == null || Effects.Length == 0) {
				return;
			}

			// Returns early when all requested ids are current and still have instances, so
			// repeated calls do not respawn. A destroyed instance compares equal to null, which
			// lets it play again.
			if (IsCurEffectIds (ids) && IsHasCurEffects (ids)) {
				return;
			}

			if (delCurEffects) {
				DestroyCurEffects();
			}

			for (int i = 0; i < ids.Length; i ++) {
				_curIds.Add(ids[i]);
				ShowEffect(ids[i]);
			}
		}

		void ShowEffect(int id) {
			Transform trans = Effects[id].Trans;

			if (trans == null) {
				trans = GetBoneTransWithName(Effects[id].TransName);
				Effects[id].Trans = trans;
			}

			if (Effects[id].Obj == null) {
				return;
			}

			// trans may still be null here, and then the effect spawns at this object's own pose
			// with no parent.
			PPlayEffect(id, Effects[id].Obj, trans);
		}

		public void StopEffect() {
			// Passes a copy because StopEffectIds removes ids from _curIds while it loops.
			StopEffectIds(_curIds.ToArray());
		}

		public void StopEffectId(int id) {
			if (Effects == null || Effects.Length == 0) {
				return;
			}

			StopEffectIds(new int[]{id});
		}

		public void StopEffectsId(string ids) {
			int[] idsArray = System.Array.ConvertAll (ids.Split (','), s => int.Parse (s));
			StopEffectIds (idsArray);
		}

		public void StopEffectIds(int[] ids) {
			if (Effects == null || Effects.Length == 0) {
				return;
			}
			for (int i = 0; i < ids.Length; i ++) {
				DestroyEffect(ids[i]);
				DestoyCurId(ids[i]);
			}
		}

		void DestoyCurId (int id) {
			if (_curIds.Contains (id)) {
				_curIds.Remove (id);
			}
		}

		void DestroyEffect(int id) {
			if (_curEffect == null) {
				InitCurEffectArray();
			}

			if (id < _curEffect.Length) {
				// Unity's bool conversion also treats already-destroyed objects as absent.
				if (_curEffect[id]) {
					Spawner_c.Destroy(ref _curEffect[id]);
				}
				// The slot is cleared even when it was already empty, so IsHasCurEffects reports
				// false for this id.
				_curEffect[id] = null;
			}
		}
			
		void DestroyCurEffects() {
			if (_curEffect == null) {
				InitCurEffectArray();
			}

			for (int i = 0; i < _curEffect.Length; i++) {
				if (_curEffect [i]) {
					Spawner_c.Destroy(ref _curEffect[i]);
				}
				_curEffect [i] = null;
			}

			// Clears every id, including ids that never spawned an instance.
			_curIds.Clear ();
		}
			
		void PPlayEffect(int id, GameObject effectObj, Transform trans, bool setIsCur = true) {
			// Uses the bone's position and rotation, or this object's when no bone was found.
			GameObject effectGO = Spawner_c.Spawn(effectObj, 
				trans == null ? this.transform.position : trans.position,
				trans == null ? this.transform.rotation : trans.rotation);

			if (trans != null) {
				effectGO.transform.parent = trans;
			}

			if (_curEffect == null) {
				InitCurEffectArray();
			}

			if (setIsCur && id < _curEffect.Length) {
				_curEffect[id] = effectGO;
			}
		}
			
		Transform GetBoneTransWithName(string boneName) {
			if (string.IsNullOrEmpty(boneName)) {
				return null;
			}

			// The results include this object itself and, by default, only active children. The
			// first name match in hierarchy order wins.
			Transform[] transformChildren = this.GetComponentsInChildren<Transform>();

			foreach (Transform child in transformChildren) {

				if (child.name.Equals(boneName)) {
					return child;
				}
			}
			return null;
		}
}
}
