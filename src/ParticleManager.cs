/*
 * Keeps one particle system per name, creating a bare one on first use and reusing it after that.
 * A later play of the same name moves the system it played before.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named effects; each name has one system that is moved to where it plays.
/// </summary>
public static class ParticleManager
{
    private static readonly Dictionary<string, ParticleSystem> systems = new Dictionary<string, ParticleSystem>();

    public static ParticleSystem PlaySystem(string systemName, Vector3 position, bool autoPlay)
    {
        return PlaySystem(systemName, position, Quaternion.identity, autoPlay);
    }

    public static ParticleSystem PlaySystem(string systemName, Vector3 position, Quaternion rotation, bool autoPlay)
    {
        ParticleSystem system;
        // A destroyed system compares equal to null in Unity, so it is replaced rather than
        // reused.
        if (!systems.TryGetValue(systemName, out system) || system == null)
        {
            system = new GameObject(systemName).AddComponent<ParticleSystem>();
            systems[systemName] = system;
        }
        // Detaching first makes the position and rotation apply in world space.
        system.transform.SetParent(null);
        system.transform.position = position;
        system.transform.rotation = rotation;
        if (autoPlay)
        {
            system.Play();
        }
        return system;
    }
}
