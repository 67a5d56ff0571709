using UnityEngine;

/// <summary>
/// Pooled objects are kept disabled until they are used again.
/// </summary>
public static class PoolManager
{
    public static void ReturnObject(GameObject obj)
    {
        obj.transform.SetParent(null);
        obj.SetActive(false);
    }
}
