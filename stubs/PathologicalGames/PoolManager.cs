// Stand-in for PathologicalGames' PoolManager (a Unity pooling asset): spawn pools found by name, each
// reusing despawned instances of a prefab before it makes new ones.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key] { get { return pools[key]; } }

		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
	}

	public sealed class SpawnPool : MonoBehaviour
	{
		public string poolName;
		readonly List<KeyValuePair<Transform, Transform>> despawned = new List<KeyValuePair<Transform, Transform>>();
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

		void Awake()
		{
			PoolManager.Pools.Add(this);
		}

		/// <summary>An active instance of the prefab: a despawned one again, or a new copy.</summary>
		public Transform Spawn(Transform prefab)
		{
			for (int i = 0; i < despawned.Count; i++)
			{
				if (despawned[i].Key != prefab || despawned[i].Value == null) continue;
				Transform reused = despawned[i].Value;
				despawned.RemoveAt(i);
				reused.gameObject.SetActive(true);
				return reused;
			}
			Transform made = Instantiate(prefab);
			made.parent = transform;
			made.gameObject.SetActive(true);
			prefabOf[made] = prefab;
			return made;
		}

		/// <summary>Deactivates the instance, kept for the next Spawn of its prefab.</summary>
		public void Despawn(Transform instance)
		{
			instance.gameObject.SetActive(false);
			Transform prefab;
			if (prefabOf.TryGetValue(instance, out prefab))
				despawned.Add(new KeyValuePair<Transform, Transform>(prefab, instance));
		}
	}
}
