/*
 * Holds one shared SpawnPoolsDict in a static field, with thin helpers that set or read a
 * GameObject's active state.
 */
using UnityEngine;


namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

	}



	public static class PoolManagerUtils
	{
		internal static void SetActive(GameObject obj, bool state)
		{
			obj.SetActive(state);
		}

		internal static bool activeInHierarchy(GameObject obj)
		{
			return obj.activeInHierarchy;
		}
	}
}
