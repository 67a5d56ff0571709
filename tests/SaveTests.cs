/*
 * Checks that game state survives saving and loading. Tests build state in a running game, write
 * it with GameScene.Saving.SaveGame, then either reload it with LoadSavedGame or restore single
 * RGD records and compare the results. SaveTests covers full round trips, the different save roles
 * of host and client, and the key-check components. SaveRuleTests covers records with missing
 * keys, day counting, landmark matching, world shifts, autosave and unreadable files. Several
 * tests share Test.rgd under SaveAndLoad.WorldPath and delete it before checking whether a save
 * wrote it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void ASavedWorldComesBackWithItsCreaturesAnchorRaftAndPlayer()
    {
        // Read before StartGame; after the reload the world must report this same Guid.
        Guid worldGuid = SaveAndLoad.WorldGuid;
        StartGame();
        // The anchor has to reach the bottom before its rope length is recorded, because the
        // reload must restore both AtBottom and this JointDistance.
        Anchor_Stationary anchor = UseNewAnchor();
        Assert.True(RunUntil(() => anchor.AtBottom, 6f));
        float rope = anchor.JointDistance;
        AI_NetworkBehaviour_StoneBird bird = (AI_NetworkBehaviour_StoneBird)Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f));
        Run(0.6f);
        // Gives the bird a stone and a 4-second drop timer. After loading, the timer may have run
        // down to no less than 3.5.
        bird.stateMachineStoneBird.dropStoneState.SetStoneModelState(true);
        bird.stateMachineStoneBird.dropStoneState.DropStoneTimer = 4f;
        // The loaded raft must sit exactly at the position set here through the collision manager.
        world.raftCollisionManager.transform.position = new Vector3(12f, 0f, -4f);
        Run(0.1f);
        world.player.Stats.stat_hunger.Value = 40f;
        Vector3 playerOnRaft = world.player.transform.localPosition;
        Vector3 birdPosition = bird.transform.position;
        GameScene.Saving.SaveGame(true);

        LoadSavedGame();
        Assert.Equal(worldGuid, SaveAndLoad.WorldGuid);
        Assert.Equal(new Vector3(12f, 0f, -4f), world.raft.transform.position);
        Assert.Same(world.lockedPivot, world.player.transform.parent);
        Assert.InRange(Vector3.Distance(playerOnRaft, world.player.transform.localPosition), 0f, 0.05f);
        Assert.Equal(40f, world.player.Stats.stat_hunger.Value);
        AI_NetworkBehaviour_StoneBird loadedBird = UnityEngine.Object.FindObjectOfType<AI_NetworkBehaviour_StoneBird>();
        // The reloaded bird is matched by BehaviourIndex. It must still carry the stone, be back
        // in its circling state and be within 1 unit of its saved position.
        Assert.Equal(bird.BehaviourIndex, loadedBird.BehaviourIndex);
        Assert.True(loadedBird.stateMachineStoneBird.dropStoneState.HasStone);
        Assert.InRange(loadedBird.stateMachineStoneBird.dropStoneState.DropStoneTimer, 3.5f, 4f);
        Assert.IsType<AI_State_CirculateSpawn_Air_StoneBird>(loadedBird.stateMachineStoneBird.currentState);
        Assert.InRange(Vector3.Distance(birdPosition, loadedBird.transform.position), 0f, 1f);
        Anchor_Stationary loadedAnchor = UnityEngine.Object.FindObjectOfType<Anchor_Stationary>();
        Assert.True(loadedAnchor.AtBottom);
        Assert.Equal(rope, loadedAnchor.JointDistance);
        // The loaded anchor is unparented, and after a second of play the raft must have zero
        // velocity.
        Assert.Null(loadedAnchor.GetAnchorTransform().parent);
        Run(1f);
        Assert.Equal(Vector3.zero, world.raft.Velocity);
    }

    [Fact]
    public void TheHostTellsTheOthersToSaveAndAClientAsksTheHost()
    {
        StartGame();
        File.Delete(SaveAndLoad.WorldPath + "Test.rgd");
        // As host with a client joined, SaveGame writes the world file.
        Join(Client);
        Run(0.1f);
        GameScene.Saving.SaveGame(true);
        Assert.True(File.Exists(SaveAndLoad.WorldPath + "Test.rgd"));

        // As a client, SaveGame writes no world file. After a short run, the user records hold the
        // client's thirst of 30 under this world and client.
        StartGame(Client);
        world.player.Stats.stat_thirst.Value = 30f;
        File.Delete(SaveAndLoad.WorldPath + "Test.rgd");
        GameScene.Saving.SaveGame(true);
        Assert.False(File.Exists(SaveAndLoad.WorldPath + "Test.rgd"));
        Run(0.1f);
        RGD_Users users = GameScene.Saving.Load<RGD_Users>(SaveAndLoad.RGDUserPath);
        Assert.Equal(30f, users.GetUser(SaveAndLoad.WorldGuid, Client).rgdPlayer.thirst);
        Assert.True(GameScene.Saving.PlayerSaveExistsInWorld(world.player));

        // Starting again as host, the world file exists again.
        StartGame(Host);
        Assert.True(File.Exists(SaveAndLoad.WorldPath + "Test.rgd"));
    }

    [Fact]
    public void TheKeyCheckHasNoKeysToCheckAgainst()
    {
        GameObject go = new GameObject("Keys");
        SteamKeyValidity validity = go.AddComponent<SteamKeyValidity>();
        // The same key is checked twice to show that repeated checks both return NoKeysAvailable.
        Assert.Equal(SteamKeyResult.NoKeysAvailable, validity.CheckKey("ABCDE-FGHIJ-KLMNO"));
        Assert.Equal(SteamKeyResult.NoKeysAvailable, validity.CheckKey("ABCDE-FGHIJ-KLMNO"));
        SteamKeyJumper.STEAMKEY = null;
        GameObject label = new GameObject("Label");
        // The label is inactive while SteamKeyJumper is added, so textComponent is assigned before
        // the component's enable callbacks run. With STEAMKEY null, the label then switches itself
        // off.
        label.SetActive(false);
        SteamKeyJumper jumper = label.AddComponent<SteamKeyJumper>();
        jumper.textComponent = label.AddComponent<UnityEngine.UI.Text>();
        label.SetActive(true);
        Run(0.1f);
        Assert.False(label.activeSelf);
    }
}

public class SaveRuleTests : GameTest
{
    /// <summary>
    /// Writes the record with some of its keys left out, as an older or damaged file would hold it.
    /// </summary>
    private class Without : ISerializationSurrogate
    {
        /// <summary>
        /// Entry names to leave out, matched by exact string equality through Array.IndexOf.
        /// </summary>
        private readonly string[] keys;

        public Without(string[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// Asks the record for its full data through its own ISerializable.GetObjectData, then
        /// copies every entry not listed in keys, with its declared type. The cast means the record
        /// type must implement ISerializable.
        /// </summary>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            SerializationInfo full = new SerializationInfo(obj.GetType(), new FormatterConverter());
            ((ISerializable)obj).GetObjectData(full, context);
            foreach (SerializationEntry entry in full)
            {
                if (Array.IndexOf(keys, entry.Name) < 0) info.AddValue(entry.Name, entry.Value, entry.ObjectType);
            }
        }

        /// <summary>
        /// Only the writing side goes through this surrogate; RoundTrip deserialises with a
        /// formatter that has no selector.
        /// </summary>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Serialises into memory through the surrogate, rewinds, then deserialises with a plain
    /// formatter, so the record's own reading code sees only the kept keys. With no keys listed
    /// this is an ordinary round trip.
    /// </summary>
    private static T RoundTrip<T>(T record, params string[] missingKeys)
    {
        SurrogateSelector selector = new SurrogateSelector();
        selector.AddSurrogate(typeof(T), new StreamingContext(StreamingContextStates.All), new Without(missingKeys));
        MemoryStream stream = new MemoryStream();
        new BinaryFormatter { SurrogateSelector = selector }.Serialize(stream, record);
        stream.Position = 0;
        return (T)new BinaryFormatter().Deserialize(stream);
    }

    [Fact]
    public void RecordsFallBackToTheirDefaultsForMissingKeys()
    {
        StartGame();
        RGD_World rgdWorld = new RGD_World(world.sky, world.raft, world.raftCollisionManager, world.weatherManager);
        // A NaN raft x position comes back as 0. The dropped WeatherIndex and DayCounter read as
        // -1 and 0, and the dropped WorldGuid leaves an empty Guid after RestoreWorld.
        rgdWorld.raftXPos = float.NaN;
        rgdWorld = RoundTrip(rgdWorld, "WeatherIndex", "DayCounter", "WorldGuid");
        Assert.Equal(0f, rgdWorld.raftXPos);
        Assert.Equal(-1, rgdWorld.weatherIndex);
        Assert.Equal(0, rgdWorld.dayCounter);
        rgdWorld.RestoreWorld(world.sky, world.raft, world.raftCollisionManager, world.weatherManager);
        Assert.Equal(Guid.Empty, SaveAndLoad.WorldGuid);

        // The record is made at health 70, but Health and Hunger are dropped, so restoring keeps
        // the live values of 55 and 20. Without Position, the player is placed on the raft at
        // local height 1.4 to 1.5. A missing ObjectIndex reads as -1.
        world.player.Stats.stat_health.Value = 70f;
        RGD_Player rgdPlayer = RoundTrip(new RGD_Player(world.player), "Position", "Health", "Hunger", "ObjectIndex");
        world.player.Stats.stat_health.Value = 55f;
        world.player.Stats.stat_hunger.Value = 20f;
        rgdPlayer.RestorePlayer(world.player);
        Assert.Equal(55f, world.player.Stats.stat_health.Value);
        Assert.Equal(20f, world.player.Stats.stat_hunger.Value);
        Assert.Same(world.lockedPivot, world.player.transform.parent);
        Assert.InRange(world.player.transform.localPosition.y, 1.4f, 1.5f);
        Assert.Equal(-1, rgdPlayer.objectIndex);

        // Once an object tagged RespawnPointBed exists, restoring a player saved without a
        // position puts them exactly at the bed's position. The controller is disabled first so
        // the exact transform position can be compared.
        GameObject bed = new GameObject("Bed") { tag = "RespawnPointBed" };
        bed.transform.position = new Vector3(-2f, 3f, 1f);
        Run(0.1f);
        world.player.Controller.controller.enabled = false;
        rgdPlayer.RestorePlayer(world.player);
        Assert.Equal(new Vector3(-2f, 3f, 1f), world.player.transform.position);
    }

    [Fact]
    public void OnlyADayThatPassesInPlayIsCounted()
    {
        StartGame();
        RGD_World rgdWorld = new RGD_World(world.sky, world.raft, world.raftCollisionManager, world.weatherManager);
        // Restoring day 2 at time 0.175 leaves the counter at 2 after a short run. Setting the
        // clock to 23.999 and running 0.2 seconds crosses midnight in play, which raises it to 3.
        rgdWorld.dayCounter = 2;
        rgdWorld.timeOfDay = 0.175f;
        rgdWorld.RestoreWorld(world.sky, world.raft, world.raftCollisionManager, world.weatherManager);
        Run(0.1f);
        Assert.Equal(2, WorldManager.DayCounter);
        world.sky.AzureSetTime(23.999f, world.sky.Azure_DayCycle);
        Run(0.2f);
        Assert.Equal(3, WorldManager.DayCounter);
    }

    [Fact]
    public void AFloatingItemItsSpawnerLacksIsSkippedAndTheRestLoads()
    {
        StartGame();
        // The spawned item is given spawnableIndex 99, an index the test treats as one the spawner
        // lacks, so the reload skips it and spawnedObjects ends up empty. The deactivated landmark
        // item still comes back inactive, showing the rest of the save was applied.
        world.spawner.SpawnItem(new Vector3(5f, 0f, 5f), Vector3.zero, world.spawner.spawnables[0], SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex(), 0).spawnableIndex = 99;
        world.landmark.items[0].gameObject.SetActive(false);
        GameScene.Saving.SaveGame(true);
        LoadSavedGame();
        Assert.Empty(world.spawner.spawnedObjects);
        Assert.False(world.landmark.items[0].gameObject.activeSelf);
    }

    [Fact]
    public void LandmarkItemsAreMatchedByPositionAndTheirYieldOnlyTrimmed()
    {
        StartGame();
        PickupItem barrel = world.landmark.items[0];
        RGD_Landmark rgdLandmark = new RGD_Landmark(world.landmark);
        // The saved entry is made inactive, with yield 1 and index 77.
        rgdLandmark.rgdLandmarkItems[0].active = false;
        rgdLandmark.rgdLandmarkItems[0].yieldCount = 1;
        rgdLandmark.rgdLandmarkItems[0].index = 77;
        rgdLandmark = RoundTrip(rgdLandmark);
        // Restoring with true applies the inactive state and trims the yield to one entry, but the
        // barrel's ObjectIndex is not set to 77.
        rgdLandmark.RestoreLandmark(world.landmark, true);
        Assert.False(barrel.gameObject.activeSelf);
        Assert.Single(barrel.yield);
        Assert.NotEqual(77u, barrel.networkID.ObjectIndex);

        rgdLandmark.rgdLandmarkItems[0].yieldCount = 5;
        rgdLandmark.rgdLandmarkItems[0].active = true;
        // Restoring with false takes index 77 and reactivates the barrel, while a saved yield of 5
        // does not grow the single remaining entry back.
        rgdLandmark.RestoreLandmark(world.landmark, false);
        Assert.True(barrel.gameObject.activeSelf);
        Assert.Single(barrel.yield);
        Assert.Equal(77u, barrel.networkID.ObjectIndex);

        // Moved one unit, the barrel no longer matches the saved entry's position, so the inactive
        // flag is not applied.
        barrel.transform.position += Vector3.right;
        rgdLandmark.rgdLandmarkItems[0].active = false;
        rgdLandmark.RestoreLandmark(world.landmark, true);
        Assert.True(barrel.gameObject.activeSelf);
    }

    [Fact]
    public void APlayerSavedBeforeAWorldShiftComesBackBesideTheRaft()
    {
        StartGame();
        // The player is recorded off the raft at world (10, 1, 10), before any shift.
        world.player.transform.SetParent(null);
        world.player.transform.position = new Vector3(10f, 1f, 10f);
        RGD_Player rgdPlayer = new RGD_Player(world.player);

        // After one received shift with the raft at (-20, 0, 5), the player comes back at (10, 1,
        // 10) + (-20, 0, 5) = (-10, 1, 15), and shiftCounter becomes 1.
        world.worldManager.recievedShiftCount = 1;
        world.raftCollisionManager.transform.position = new Vector3(-20f, 0f, 5f);
        Run(0.05f);
        world.player.Controller.controller.enabled = false;
        rgdPlayer.RestorePlayer(world.player);
        AssertNear(new Vector3(-10f, 1f, 15f), world.player.transform.position);
        Assert.Equal(1, world.worldManager.shiftCounter);

        // Once the record's shift count matches, the saved position is used unchanged.
        rgdPlayer.shiftCount = 1;
        rgdPlayer.RestorePlayer(world.player);
        Assert.Equal(new Vector3(10f, 1f, 10f), world.player.transform.position);
    }

    [Fact]
    public void AutosaveRunsOnlyOnTheHostInAGameWithTheSettingOn()
    {
        string file = SaveAndLoad.WorldPath + "Test.rgd";
        // Shortens the autosave delay to 1 second so that 1.2 seconds of running covers one
        // interval; the finally block puts back 600 and AutoSave on.
        GameScene.Set(GameScene.Saving, "autoSaveTimeDelay", 1f);
        try
        {
            File.Delete(file);
            // With no game started yet, no autosave file appears.
            Run(1.2f);
            Assert.False(File.Exists(file));

            // A host game with AutoSave off writes nothing.
            GeneralSettingsBox.AutoSave = false;
            StartGame();
            File.Delete(file);
            Run(1.2f);
            Assert.False(File.Exists(file));

            // Turning AutoSave on lets the host write the file within 1.2 seconds.
            GeneralSettingsBox.AutoSave = true;
            Run(1.2f);
            Assert.True(File.Exists(file));

            // A client with AutoSave on still writes no file.
            StartGame(Client);
            File.Delete(file);
            Run(1.2f);
            Assert.False(File.Exists(file));
        }
        finally
        {
            GameScene.Set(GameScene.Saving, "autoSaveTimeDelay", 600f);
            GeneralSettingsBox.AutoSave = true;
        }
    }

    [Fact]
    public void ABrokenFileLoadsAsNothing()
    {
        StartGame();
        string file = SaveAndLoad.WorldPath + "Broken.rgd";
        File.WriteAllText(file, "not a save");
        // Both a file holding non-save text and a path with no file load as null.
        Assert.Null(GameScene.Saving.Load<RGD_Game>(file));
        Assert.Null(GameScene.Saving.Load<RGD_Game>(SaveAndLoad.WorldPath + "Missing"));

        world.player.Stats.stat_health.Value = 60f;
        GameScene.Saving.SaveGame(true);
        // The user file is overwritten with junk, and the cached static rgd_users is cleared by
        // reflection so the load must read that file. The saved health of 60 is then not applied
        // and health reads 100; the finally block deletes the broken user file.
        File.WriteAllText(SaveAndLoad.RGDUserPath, "not a save");
        typeof(SaveAndLoad).GetField("rgd_users", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        try
        {
            LoadSavedGame();
            Assert.Equal(100f, world.player.Stats.stat_health.Value);
        }
        finally
        {
            File.Delete(SaveAndLoad.RGDUserPath);
        }
    }
}
