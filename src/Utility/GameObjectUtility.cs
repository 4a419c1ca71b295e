using UnityEngine;

namespace CommonScripts.Utility{

	public static class GameObjectUtility  {

		/// <summary>
		/// Clone a gameobject and get the specfied Component on the cloned gameobject
		/// </summary>
		/// <param name="obj">the gameobject need to cload</param>
		/// <param name="parent">the parent transfrom for the cloned gameobject</param>
		/// <param name="resetRPS">if set true, reset the localPosition = Vector3.zero, localScale = Vector3.one</param>
		/// <typeparam name="T">The type of component return from the cloned gameobject</typeparam>
		public static T Clone<T>(this GameObject obj, Transform parent = null, bool resetRPS = true) where T : Component
		{
			// SetParent keeps the world position, so resetRPS is what zeroes the local position
			// and sets unit scale. Rotation is left unchanged.
			GameObject goClone = UnityEngine.Object.Instantiate(obj);
			if (null != parent)
			{
				goClone.transform.SetParent(parent.transform);
			}
			if (resetRPS)
			{
				goClone.transform.localPosition = Vector3.zero;
				goClone.transform.localScale = Vector3.one;
			}
			// The clone is active even if the source was inactive. Returns null if the clone lacks
			// T.
			goClone.SetActive (true);
			return goClone.GetComponent(typeof(T)) as T;
		}


	}

}
