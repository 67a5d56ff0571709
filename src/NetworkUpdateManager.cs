/*
 * Keeps a static map from behaviour index to behaviour, along with the counter that hands out new
 * indices. The host numbers its behaviours from the counter. A peer that adopts a sender's indices
 * re-registers through AddBehaviour. Clear, called when a scene change starts, empties the map and
 * resets the counter.
 */
using System.Collections.Generic;

/// <summary>
/// Gives behaviours their network indices and finds a behaviour by its index.
/// </summary>
public static class NetworkUpdateManager
{
    private static readonly Dictionary<uint, MonoBehaviour_Network> behaviours = new Dictionary<uint, MonoBehaviour_Network>();
    private static uint behaviourIndex;

    public static void SetIndexForBehaviour(MonoBehaviour_Network behaviour)
    {
        behaviour.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        behaviour.BehaviourIndex = GetUniqueBehaviourIndex();
    }

    public static void AddBehaviour(MonoBehaviour_Network behaviour)
    {
        // A re-indexed behaviour's old entry is removed first so it is not reachable under two
        // keys; the copy lets entries be removed while iterating.
        foreach (KeyValuePair<uint, MonoBehaviour_Network> pair in new List<KeyValuePair<uint, MonoBehaviour_Network>>(behaviours))
        {
            if (ReferenceEquals(pair.Value, behaviour)) behaviours.Remove(pair.Key);
        }
        // Any other behaviour already holding this index is replaced.
        behaviours[behaviour.BehaviourIndex] = behaviour;
    }

    public static MonoBehaviour_Network GetBehaviourFromIndex(uint index)
    {
        MonoBehaviour_Network behaviour;
        behaviours.TryGetValue(index, out behaviour);
        return behaviour;
    }

    public static uint GetUniqueBehaviourIndex()
    {
        // Pre-increment: after Clear the first index handed out is 1, which leaves 0 meaning no
        // index.
        behaviourIndex++;
        return behaviourIndex;
    }

    public static uint GetCurrentBehaviourIndex()
    {
        return behaviourIndex;
    }

    public static void SetBehaviourIndex(int index)
    {
        behaviourIndex = (uint)index;
    }

    public static void Clear()
    {
        behaviours.Clear();
        behaviourIndex = 0;
    }
}
