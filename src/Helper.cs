/*
 * Static helpers used across the game. The player queries walk the network's remoteUsers, which
 * includes the local player, or use the registered local player. Alongside them are raycast
 * line-of-sight, layer-mask tests, type conversion, linear range mapping, lookups in a small
 * built-in term table and cursor setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Helper
{
    /// <summary>
    /// Term keys mapped to display text; GetTerm decides what a key missing from this table gives.
    /// </summary>
    private static readonly Dictionary<string, string> terms = new Dictionary<string, string>
    {
        { "Game/DropAnchor", "Drop anchor" },
        { "Game/WeighAnchor", "Weigh anchor" }
    };

    /// <summary>
    /// Every player of the session, the local one included, within range of the point.
    /// </summary>
    public static List<Network_Player> PlayersWithinRange(Vector3 point, float range)
    {
        List<Network_Player> players = new List<Network_Player>();
        Dravelin_Network network = ComponentManager<Dravelin_Network>.Value;
        // Without a network object there are no players, so the list is empty.
        if (network == null) return players;
        foreach (Network_Player player in network.remoteUsers.Values)
        {
            if (player != null && WithinDistance(point, player.transform.position, range))
            {
                players.Add(player);
            }
        }
        return players;
    }

    public static bool HasClearVision(Vector3 from, Vector3 to, LayerMask obstructionMask, float distance)
    {
        // The ray runs from 'from' toward 'to' for the given distance, not for the gap between the
        // two points; any collider in the mask along it blocks vision.
        return !Physics.Raycast(from, to - from, distance, obstructionMask);
    }

    public static bool IsValidTarget(Network_Player player)
    {
        // A target must exist and have a Player that is not dead.
        return player != null && !player.PlayerScript.IsDead;
    }

    public static bool IsValidWaterTarget(Network_Player player)
    {
        return IsValidTarget(player) && player.Controller.controllerType == ControllerType.Water;
    }

    public static bool WithinDistance(Vector3 a, Vector3 b, float distance)
    {
        // Inclusive: a point exactly at the distance counts as within it.
        return Vector3.Distance(a, b) <= distance;
    }

    public static bool LocalPlayerIsWithinDistance(Vector3 point, float distance)
    {
        Network_Player player = ComponentManager<Network_Player>.Value;
        return player != null && WithinDistance(point, player.transform.position, distance);
    }

    public static bool ObjectIsOnLayer(GameObject obj, LayerMask mask)
    {
        // The layer becomes a single bit: layer 10 is 1024, and ANDed with MASK_GroundMask (512 |
        // 1024) it is non-zero, so the test is true.
        return ((1 << obj.layer) & mask) != 0;
    }

    public static T ObjToValue<T>(object obj)
    {
        // Convert.ChangeType throws when the object cannot be converted to T.
        return (T)Convert.ChangeType(obj, typeof(T));
    }

    /// <summary>
    /// Maps value from the range fromMin..fromMax onto toMin..toMax.
    /// </summary>
    public static float MapValue(float fromMin, float fromMax, float value, float toMin, float toMax)
    {
        // Example: MapValue(0, 10, 5, 100, 200) = 100 + 5 / 10 × 100 = 150. The result is not
        // clamped, so a value of 20 gives 300, and equal fromMin and fromMax divide by zero.
        return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
    }

    /// <summary>
    /// The text of a term; a term without text gives the term itself when returnTermIfMissing.
    /// </summary>
    public static string GetTerm(string term, bool returnTermIfMissing)
    {
        string text;
        if (terms.TryGetValue(term, out text)) return text;
        // Example: an unknown key gives the key back when returnTermIfMissing is true, and
        // string.Empty when it is false.
        return returnTermIfMissing ? term : string.Empty;
    }

    public static void SetCursorVisibleAndLockState(bool visible, CursorLockMode lockMode)
    {
        Cursor.visible = visible;
        Cursor.lockState = lockMode;
    }
}
