using System;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the menu with a new game on the host, as the start does; leaving the game
/// afterwards must not have thrown in any script.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const ulong Host = 76561198000000001UL;
    protected const ulong Client = 76561198000000002UL;

    protected World world;

    protected GameTest()
    {
        UnityEngine.Random.InitState(1);
        SteamNetworking.ClearPackets();
        SteamUser.SignedInUser = Host;
        GameScene.LoadMenu();
        GameScene.Network.HostID = new CSteamID(Host);
        Engine.Exceptions.Clear();
        GameManager.IsInNewGame = true;
        GameManager.GameMode = GameMode.Normal;
        GameManager.FriendlyFire = false;
        CanvasHelper.ActiveMenu = PanelType.HUD;
        Stat_WellBeing.Factor = WellBeing.Good;
        SaveAndLoad.CurrentGameFileName = "Test";
        SaveAndLoad.WorldGuid = Guid.NewGuid();
    }

    /// <summary>
    /// The game scene as the signed-in user sees it; the host's user hosts it. A second call plays
    /// another peer: the scene is left and built again, and only the packets sent to that user remain.
    /// Setup runs before the first frame, where the packets are read.
    /// </summary>
    protected World StartGame(ulong user = Host, Action setup = null)
    {
        if (world != null)
        {
            GameManager.ExitGame();
            GameScene.LoadMenu();
        }
        SteamUser.SignedInUser = user;
        world = GameScene.Build();
        setup?.Invoke();
        Run(0.1f);
        return world;
    }

    protected World LoadSavedGame()
    {
        GameManager.ExitGame();
        GameScene.LoadMenu();
        SaveAndLoad.WorldToLoad = GameScene.Saving.Load<RGD_Game>(SaveAndLoad.WorldPath + SaveAndLoad.CurrentGameFileName);
        GameManager.IsInNewGame = false;
        world = GameScene.Build();
        Run(0.1f);
        return world;
    }

    protected static Network_Player Join(ulong user)
    {
        return GameScene.AddPlayer(new CSteamID(user), new Vector3(-2f, 1.52f, 0f));
    }

    protected static T Find<T>(Func<T, bool> match) where T : UnityEngine.Object
    {
        return System.Linq.Enumerable.FirstOrDefault(UnityEngine.Object.FindObjectsOfType<T>(), match);
    }

    protected static void Run(float seconds)
    {
        Engine.RunSeconds(seconds, GameScene.DeltaTime);
    }

    protected static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0f; t < maxSeconds; t += GameScene.DeltaTime)
        {
            if (condition()) return true;
            Engine.RunFrame(GameScene.DeltaTime);
        }
        return condition();
    }

    protected AI_NetworkBehaviour Spawn(AI_NetworkBehaviourType type, Vector3 position)
    {
        return world.entities.CreateAINetworkBehaviour(type, position);
    }

    protected static Vector3 PlayerInWater = new Vector3(0f, -2f, 7f);

    protected void PutInWater(Network_Player player, Vector3 position)
    {
        player.transform.SetParent(null);
        player.transform.position = position;
        Run(0.1f);
    }

    /// <summary>
    /// The mouse's part: turns the local player's view by these degrees in one frame.
    /// </summary>
    protected static void Look(float yaw, float pitch)
    {
        Input.SetAxis("Mouse X", yaw);
        Input.SetAxis("Mouse Y", pitch);
        Engine.RunFrame(GameScene.DeltaTime);
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but was " + actual);
    }

    protected static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.RunFrame(GameScene.DeltaTime);
        Input.SetKey(key, false);
    }

    /// <summary>
    /// The local player, standing beside the anchor the world places, looks at it and uses it.
    /// </summary>
    protected Anchor_Stationary UseNewAnchor()
    {
        Anchor_Stationary anchor = world.PlaceAnchor();
        world.player.transform.position = new Vector3(1f, 1.52f, 0f);
        Run(0.1f);
        Look(90f, -40f);
        Press(KeyCode.E);
        return anchor;
    }

    public void Dispose()
    {
        GameManager.ExitGame();
        GameScene.LoadMenu();
        SteamUser.SignedInUser = Host;
        Assert.Empty(Engine.Exceptions);
    }
}
