/*
 * Keeps a game object alive across scene loads through Unity's DontDestroyOnLoad.
 */
using UnityEngine;

public static class DontDestroyOnLoadManager
{
    public static void AddGameObject(GameObject gameObject)
    {
        Object.DontDestroyOnLoad(gameObject);
    }
}
