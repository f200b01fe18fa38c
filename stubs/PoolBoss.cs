// Small replacement for PoolBoss (Core GameKit): a spawn is a new copy of the prefab, as nothing here despawns.
using UnityEngine;

public static class PoolBoss
{
    public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation) => Object.Instantiate(transToSpawn, position, rotation);
}
