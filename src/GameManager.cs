/*
 * Holds session-wide static settings and the time played, which Update adds up every frame and a
 * new game resets in Awake. The Start coroutine restores a pending saved world and user, runs the
 * late-world callback, gives the host's local player indices if it still has none, and then
 * announces JoinGame. SendSceneEvent delivers events to every MonoBehaviour that implements
 * SceneEventInterface, and ExitGame sends the three leave events in a fixed order.
 */
using System.Collections;
using UnityEngine;

public class GameManager : SingletonGeneric<GameManager>
{
    /// <summary>
    /// Defaults to true, so TimePlayed restarts at zero unless a loaded game clears this first.
    /// </summary>
    public static bool IsInNewGame = true;
    public static bool QuickStartGame;
    public static bool FriendlyFire;
    public static GameMode GameMode = GameMode.Normal;
    public static float TimePlayed;
    public static bool UseCheats;
    public static float OceanBottom = -50f;

    public Transform lockedPivot;
    public bool loadGameQuickStart;

    protected override void Awake()
    {
        base.Awake();
        if (IsInNewGame)
        {
            TimePlayed = 0f;
        }
    }

    /// <summary>
    /// The game scene's start: once every behaviour has started, a saved world is put back, and
    /// then everyone hears that the game is joined.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        SaveAndLoad saveAndLoad = ComponentManager<SaveAndLoad>.Value;
        if (SaveAndLoad.WorldToLoad != null)
        {
            saveAndLoad.RestoreRGDGame(SaveAndLoad.WorldToLoad);
            saveAndLoad.RestoreUser();
            // Clearing the pending world keeps a later scene start from restoring it again.
            SaveAndLoad.WorldToLoad = null;
            if (Dravelin_Network.OnWorldReceivedLate != null)
            {
                Dravelin_Network.OnWorldReceivedLate();
            }
        }
        Network_Player player = ComponentManager<Network_Player>.Value;
        // GetUniqueBehaviourIndex starts counting at 1, so an index of 0 means the player has not
        // been given one yet.
        if (Dravelin_Network.IsHost && player != null && player.BehaviourIndex == 0)
        {
            player.SetIndexLocalPlayer();
        }
        SendSceneEvent(SceneEvent.JoinGame);
    }

    private void Update()
    {
        TimePlayed += Time.deltaTime;
    }

    public static void SendSceneEvent(SceneEvent sceneEvent)
    {
        // Passing true includes objects on inactive game objects, so disabled listeners hear the
        // event too.
        foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>(true))
        {
            SceneEventInterface listener = behaviour as SceneEventInterface;
            if (listener != null)
            {
                listener.OnSceneEvent(sceneEvent);
            }
        }
    }

    /// <summary>
    /// Leaving the game scene for the lobby.
    /// </summary>
    public static void ExitGame()
    {
        SendSceneEvent(SceneEvent.ExitGame);
        // SceneChange_Start comes after ExitGame, so listeners still see the session before
        // Dravelin_Network clears the index registry.
        SendSceneEvent(SceneEvent.SceneChange_Start);
        SendSceneEvent(SceneEvent.ToLobby);
    }
}
