/*
 * Editor-created asset holding several spawner setting entries and picking the entry that matches
 * a player count.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "ObjectSpawnerAsset", menuName = "Dravelin/ObjectSpawnerAsset", order = 1)]
public class ObjectSpawnerAsset : ScriptableObject
{
    [SerializeField]
    private ObjectSpawnerAssetSettings[] settings;

    /// <summary>
    /// Get settings based on the current player count.
    /// </summary>
    public ObjectSpawnerAssetSettings GetSettings(int playerCount)
    {
        // Array order settles overlaps. The first non-fallback entry whose range holds the count
        // wins; otherwise the first fallback entry is used, and the result is null when there is
        // neither or the array is empty.
        ObjectSpawnerAssetSettings resultSettings = settings.FirstOrDefault(s => !s.fallback && s.PlayerCountWithinRange(playerCount));

        if (resultSettings == null)
        {
            // Get fallback.
            resultSettings = settings.FirstOrDefault(s => s.fallback);
        }

        return resultSettings;
    }
}
