/*
 * Saves and restores game state as binary .rgd files under a folder for each Steam account, which
 * Start sets up. SaveGame has the host snapshot the whole world through CreateRGDGame into the
 * world file, while every peer merges its own player record into a shared users file keyed by
 * world GUID and Steam ID. Load<T> reads the files back. RestoreRGDGame then rebuilds indices,
 * floating items, landmarks, blocks, entities and world state in a fixed order, and RestoreUser
 * applies the local player's record. Static fields carry the world GUID, file name, object index
 * counter and cached users across scenes, and some of them are reset on return to the lobby.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

public class SaveAndLoad : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// Raised at the end of RestoreRGDGame with the collected AI records. It is static, so the
    /// lobby event clears it to drop subscribers from the finished session.
    /// </summary>
    public static System.Action<List<RGD_AI_NetworkBehaviour>> LoadAINetworkBehavioursComplete;

    /// <summary>
    /// Name of the world file under WorldPath, without the .rgd suffix that Save adds. It is set
    /// from the loaded game and forced to "QuickStartGame" for quick-start sessions.
    /// </summary>
    public static string CurrentGameFileName;
    /// <summary>
    /// Key that separates each world's player records inside the shared users file; reset to
    /// Guid.Empty on return to the lobby.
    /// </summary>
    public static System.Guid WorldGuid;
    public static RGD_Game WorldToLoad;

    /// <summary>
    /// Set in Start to persistentDataPath/User/User_&lt;SteamID&gt;/. The other paths are built
    /// from it, so they are null until Start has run.
    /// </summary>
    public static string Path; 
    public static string WorldPath;
    public static string PlayerPath;
    public static string RGDUserPath;

    [HideInInspector]
    public UnityEngine.SceneManagement.Scene startScene;

    /// <summary>
    /// Last object index handed out. 0 means none yet, so the first GetUniqueObjectIndex call
    /// returns 1. It is saved as biggestObjectIndex and reloaded, so new indices keep climbing
    /// above the saved ones.
    /// </summary>
    private static uint globalObjectIndex = 0;
    /// <summary>
    /// Static, so it outlives scene loads: any later SaveAndLoad finds it set and destroys itself
    /// in Awake.
    /// </summary>
    private static bool initialized = false;

    private static Network_Player localPlayer;
    /// <summary>
    /// Cached users file, loaded lazily by whichever method needs it first and then reused for
    /// later saves and lookups.
    /// </summary>
    private static RGD_Users rgd_users;

    [Sirenix.OdinInspector.BoxGroup("AutoSave")]
    [SerializeField]
    private float autoSaveTimeDelay = 60 * 10;
    [Sirenix.OdinInspector.BoxGroup("AutoSave")]
    [SerializeField]
    [Sirenix.OdinInspector.ReadOnly]
    private float autoSaveTimer;

    private void Awake()
    {
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }

        initialized = true;
        ComponentManager<SaveAndLoad>.Value = this;

        // Taken from the scene that is active when the first instance wakes.
        startScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        // QuickStartGame is true when that scene has the network component's game scene name,
        // meaning play began directly in the game scene.
        GameManager.QuickStartGame = startScene.name == FindObjectOfType<Dravelin_Network>().gameSceneName;
        DontDestroyOnLoadManager.AddGameObject(gameObject);
    }


    private void Start()
    {
        // Uses the Steam ID, so Steam must already be initialised. With ID 42 the folder becomes
        // <persistentDataPath>/User/User_42/.
        Path = Application.persistentDataPath + "/User" + "/User_" + SteamUser.GetSteamID().m_SteamID + "/";
        WorldPath = Path + "World/";
        PlayerPath = Path + "Player/";
        RGDUserPath = PlayerPath + "RGD_Users.rgd";

        // Created parent before child. CreateDirectory only logs failures, so a missing folder
        // shows up later as a failing Save.
        CreateDirectory(Application.persistentDataPath + "/User");
        CreateDirectory(Path);
        CreateDirectory(WorldPath);
        CreateDirectory(PlayerPath);
    }

    private void Update()
    {
        // Runs every frame so the autosave timer can advance by Time.deltaTime.
        HandleAutoSave();
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        // Leaving for the lobby clears session state: AI subscribers are dropped, the world GUID
        // is emptied, object indices restart at 1 and the autosave countdown starts over.
        // CurrentGameFileName and the cached users are kept.
        if (sceneEvent == SceneEvent.ToLobby)
        {
            LoadAINetworkBehavioursComplete = null;
            WorldGuid = System.Guid.Empty;
            globalObjectIndex = 0;
            autoSaveTimer = 0;
        }
    }

    /// <summary>
    /// Pre-increments, so indices run 1, 2, 3 and so on. After uint.MaxValue the counter wraps to 0
    /// under C#'s default unchecked arithmetic.
    /// </summary>
    public static uint GetUniqueObjectIndex()
    {
        globalObjectIndex++;
        return globalObjectIndex;
    }

    /// <summary>
    /// Used on load to continue numbering from the saved maximum. The cast turns a negative int
    /// into a huge uint; for example, -1 gives uint.MaxValue.
    /// </summary>
    private void SetObjectIndex(int newIndex)
    {
        globalObjectIndex = (uint)newIndex;
    }

    /// <summary>
    /// Loads the existing users file before adding to it, so records for other worlds and players
    /// survive the rewrite. Nothing is saved while no local Network_Player is registered.
    /// </summary>
    private void SaveUser()
    {
        if(localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        if(localPlayer != null)
        {
            if(rgd_users == null)
            {
                LoadRGDUsers();
                // An unreadable users file leaves null here. The fresh set then replaces that file
                // on the Save below.
                if(rgd_users == null)
                {
                    rgd_users = new RGD_Users();
                }
            }

            if(rgd_users != null)
            {
                // Records this player under the current WorldGuid, then writes the whole set to
                // RGDUserPath.
                rgd_users.AddUser(WorldGuid, localPlayer);
                Save(RGDUserPath, rgd_users);
                Debug.Log("Saving User");
            }
        }
    }

    private void SaveWorld()
    {
        Debug.Log("Saving world");

        // Every quick-start session writes to the same QuickStartGame.rgd, whatever name was set
        // before.
        if (GameManager.QuickStartGame)
        {
            CurrentGameFileName = "QuickStartGame";
        }

        // Save appends .rgd, so a name "MyRaft" ends up as WorldPath + "MyRaft.rgd".
        Save(WorldPath + CurrentGameFileName, CreateRGDGame());
    }

    #region Saving
    /// <summary>
    /// Saves the game
    /// </summary>
    /// <param name="sendRemoteMessage">Should all other players should save too?</param>
    public void SaveGame(bool sendRemoteMessage)
    {
        #region Saving Icon
        CanvasHelper helper = ComponentManager<CanvasHelper>.Value;
        // The icon is optional; saving goes ahead when no CanvasHelper is registered.
        if(helper != null)
        {
            helper.SaveGameIcon(2f);    
        }
        #endregion

        // Only the host writes the world file. Every peer, the host included, then writes its own
        // player record.
        if (Dravelin_Network.IsHost)
        {
            SaveWorld();
        }
        
        SaveUser();
        // Pushes the local Steam stats and achievements to Steam alongside the save.
        SteamUserStats.StoreStats();

        // Passing false limits the save to this machine. Nothing is sent when no network component
        // is registered.
        if (sendRemoteMessage)
        {
            Dravelin_Network dravelin_Network = ComponentManager<Dravelin_Network>.Value;
            if (dravelin_Network != null)
            {
                if (Dravelin_Network.IsHost)
                {
                    // As host, send a RPC message to all other players telling them to save aswell.
                    dravelin_Network.RPC(new Message(Messages.Save), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
                else
                {
                    // As client, send message to host telling host to save.
                    dravelin_Network.SendP2P(dravelin_Network.HostID, new Message(Messages.Save), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
   
    /// <summary>
    /// True when the users file holds a record for this player's Steam ID in the current world. A
    /// null player or an unreadable users file gives false.
    /// </summary>
    public bool PlayerSaveExistsInWorld(Network_Player player)
    {
        if (player == null)
            return false;

        if (rgd_users == null)
        {
            LoadRGDUsers();
        }

        if (rgd_users != null)
        {
            RGD_User user = rgd_users.GetUser(WorldGuid, player.steamID.m_SteamID);
            return user != null;
        }

        return false;
    }

    /// <summary>
    /// File.Create truncates any existing file, so each save fully replaces the previous one. The
    /// finally block closes the stream even when serialisation throws, and that exception still
    /// reaches the caller.
    /// </summary>
    private void Save(string filename, RGD raftgamedata) 
	{
        // Adds the extension unless it is already there: "World/A" becomes "World/A.rgd", while
        // "RGD_Users.rgd" stays as it is.
        if (!filename.EndsWith(".rgd"))
            filename += ".rgd";

        BinaryFormatter bf = new BinaryFormatter();
        FileStream stream = File.Create(filename);
        try
        {
            bf.Serialize(stream, raftgamedata);
        }
        finally
        {
            stream.Close();
        }
 	}
    
    #endregion
    #region Loading
    /// <summary>
    /// Returns default(T), which is null for the reference types loaded here, when the file is
    /// missing or cannot be deserialised or cast to T. The exception is logged and not rethrown.
    /// </summary>
    public T Load<T>(string filename)
	{
        if (!filename.EndsWith(".rgd"))
            filename += ".rgd";

        if (File.Exists(filename))
        {   
            BinaryFormatter bf = new BinaryFormatter();
            FileStream stream = File.Open(filename, FileMode.Open);
            
            long length = stream.Length;

            T raftgamedata = default(T);
            bool failedToLoad = false;
            try
            {
                raftgamedata = (T)bf.Deserialize(stream);
            }
            catch (Exception e)
            {
                failedToLoad = true;
                Debug.Log(e);
                stream.Close();
            }
            stream.Close();

            if (!failedToLoad)
                return raftgamedata;
        }

        return default(T);
	}

    #endregion

    private void HandleAutoSave()
    {
        // Checked every frame. While any condition fails, the timer neither advances nor resets,
        // so it resumes where it stopped.
        if (!GeneralSettingsBox.AutoSave)
        {
            return;
        }
       
        if(!Dravelin_Network.IsHost)
        {
            // Dont save unless host saves since only host does save calculations.
            return;
        }

        // No autosave happens in the lobby or in quick-start sessions. For example, at 60 frames a
        // second, 600 seconds is about 36,000 frames before SaveGame(true) runs and also tells the
        // other peers to save.
        if(!Dravelin_Network.InLobbyScene && !GameManager.QuickStartGame)
        {
            autoSaveTimer += Time.deltaTime;

            if(autoSaveTimer >= autoSaveTimeDelay)
            {
                // Reset before saving, so a save that throws is not retried every frame but only
                // after another full delay.
                autoSaveTimer = 0;
                SaveGame(true);
            }
        }
    }

    /// <summary>
    /// Exceptions such as a denied path are logged as warnings and swallowed, so Start goes on with
    /// the remaining folders.
    /// </summary>
    private void CreateDirectory(string path)
    {
        try
        {
            if(!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.ToString() + " _|_ " + e.Message);
        }
    }
    
    /// <summary>
    /// Builds the world snapshot that SaveWorld writes. It reads live scene objects, so it reflects
    /// the moment of the call.
    /// </summary>
    private RGD_Game CreateRGDGame()
    {
        RGD_Game game = new RGD_Game();

        DateTime now = DateTime.Now;

        game.name = CurrentGameFileName;
        // Local time stored as ticks, which are 100-nanosecond units.
        game.lastPlayedDateTicks = now.Ticks;
        game.mode = GameManager.GameMode;
        // Both highest indices are stored so RestoreRGDGame can keep new indices above every saved
        // one. The uint counters are narrowed to int here.
        game.biggestNetworkIndex = (int)NetworkUpdateManager.GetCurrentBehaviourIndex();
        game.biggestObjectIndex = (int)globalObjectIndex;
        game.timePlayedSeconds = GameManager.TimePlayed;

        #region Remember Spawned Floating Objects       
        ObjectSpawnerManager spawnerManager = ComponentManager<ObjectSpawnerManager>.Value;

        // Every item currently held by every spawner becomes one floating item record.
        if (spawnerManager != null)
        {
            foreach (ObjectSpawner spawner in spawnerManager.spawners)
            {
                // Go through all individual spawned items.
                foreach (PickupItem_Networked pickupItem in spawner.spawnedObjects)
                {
                    RGD_FloatingItem floatingItem = new RGD_FloatingItem(pickupItem);
                    game.floatingItems.Add(floatingItem);
                }
            }
        }
        #endregion
        #region Landmarks
        for (int i = 0; i < WorldManager.AllLandmarks.Count; i++)
        {
            Landmark landmark = WorldManager.AllLandmarks[i];
             
            // Inactive landmarks are left out. A landmark with a RaftLandmark component gets the
            // raft-specific record; the others get the plain one.
            if(landmark.gameObject.activeInHierarchy)
            {
                RaftLandmark raftLandmark = landmark.GetComponent<RaftLandmark>();

                if(raftLandmark == null)
                    game.landmarks.Add(new RGD_Landmark(landmark));
                else
                    game.landmarks.Add(new RGD_Landmark_Raft(raftLandmark, landmark));
            }            
        }
        #endregion
        #region Remember Behaviours (Block_ID)
  
        // Unity's FindObjectsOfType skips inactive objects, so disabled ID behaviours are not
        // saved. A null from Serialize_Save lets an object stay out of the file.
        MonoBehaviour_ID[] monoBehavioursID = FindObjectsOfType<MonoBehaviour_ID>();

        foreach (var monoBehaviourID_Object in monoBehavioursID)
        {
            if (monoBehaviourID_Object == null)
                continue;

            RGD rgdObject = monoBehaviourID_Object.Serialize_Save();
            if (rgdObject == null)
                continue;

            game.behaviours.Add(rgdObject);
        }
        #endregion
        #region Network Blocks & Network Behaviours
        // RGD_Blocks are only Behaviours that are not ID_MonoBehaviours, they are NetworkBehaviours. Some things are directly saved by their RGD counterpart
        Network_Host host = ComponentManager<Network_Host>.Value;
        // Sky, raft, raft collision and weather state come from the registered Network_Host;
        // research table state is stored separately below.
        game.world = new RGD_World(host.skyController, host.raft, host.raftCollisionManager, host.weatherManager);

        RGD_ResearchTableWorld researchTableWorld = new RGD_ResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
        game.researchTableWorld = researchTableWorld;

        #endregion

        return game;
    }


    /// <summary>
    /// Order matters. Index counters come first, then floating items, landmarks, and saved
    /// behaviours sorted by sortingOrder. Bounds, collision and world state come only after all
    /// blocks exist.
    /// </summary>
    public void RestoreRGDGame(RGD_Game game)
    {
        CurrentGameFileName = game.name;
        GameManager.GameMode = game.mode;
        GameManager.TimePlayed = game.timePlayedSeconds;
        // Counters are set first so indices handed out after this continue above the highest saved
        // ones.
        NetworkUpdateManager.SetBehaviourIndex(game.biggestNetworkIndex);
        SetObjectIndex(game.biggestObjectIndex);

        #region Floating Items
        ObjectSpawnerManager spawnerManager = ComponentManager<ObjectSpawnerManager>.Value;

        // Populate floating objects, this is done before each ID object so the game doesnt call on awake before its ready
        if (spawnerManager != null && game.floatingItems != null)
        {
            foreach (var rgdItem in game.floatingItems)
            {
                // Items whose spawner or spawnable index matches nothing are dropped without
                // notice.
                ObjectSpawner spawner = spawnerManager.spawners.Find((s) => s.UniqueIndex == rgdItem.spawnerIndex);
                if(spawner != null)
                {
                    // Find spawnable
                    SpawnableFloatingObject spawnable = spawner.GetSpawnableFromIndex(rgdItem.uniqueSpawnableIndex);
                    if(spawnable != null)
                    {
                        // Respawns each item with its saved indices, so references to those
                        // indices still resolve after the load.
                        spawner.SpawnItem(rgdItem.Position.Value, rgdItem.Rotation.Value, spawnable, rgdItem.floatingObjectIndex, rgdItem.behaviourIndex, rgdItem.poolDuplicateIndex);
                    }
                }
            }
        }
        #endregion
        #region Landmarks
        if (game.landmarks != null)
        { 
            // Restore landmarks closable to the player
            for (int i = 0; i < game.landmarks.Count; i++)
            {
                RGD_Landmark rgdLandmark = game.landmarks[i];
                if(rgdLandmark != null)
                {
                    // Matched by uniqueLandmarkIndex; saved landmarks with no counterpart in the
                    // scene are skipped.
                    Landmark landmark = WorldManager.AllLandmarks.Find((l) => l.uniqueLandmarkIndex == rgdLandmark.uniqueLandmarkIndex);
                    if (landmark != null)
                    {
                        rgdLandmark.RestoreLandmark(landmark, true);
                    }
                }                
            }
        }
        #endregion
        #region Restore Behaviours (Block_ID)
        // Restore Components

        BedManager bedManager = FindObjectOfType<BedManager>();    
        Network_Host network_Host = ComponentManager<Network_Host>.Value;
        // Blocks are rebuilt through the local player's BlockCreator, and crop plots use the
        // player's PlantManager.
        Network_Player player = ComponentManager<Dravelin_Network>.Value.GetLocalPlayer();
        PickupObjectManager pickupObjectManager = ComponentManager<PickupObjectManager>.Value;
        Buoyancy buoyancy = FindObjectOfType<Buoyancy>();
        Network_Host_Entities entities = ComponentManager<Network_Host_Entities>.Value;

        // Cleared so AI records from an earlier load do not mix with this one.
        entities.rgdAINetworkBehaviour.Clear();

        if (game.behaviours != null)
        {
            // OrderBy is stable, so records with equal sortingOrder keep their saved order. The
            // sorted list replaces the game's own list.
            game.behaviours = game.behaviours.OrderBy(b => b.sortingOrder).ToList();

            for (int i = 0; i < game.behaviours.Count; i++)
            {
                var rgd = game.behaviours[i];

                // Types without a case fall through the switch and are ignored.
                switch (rgd.type)
                {
                    #region NetworkBehaviour (rgd still saved individually since some of their data is used to create blocks or entites)
                    case RGDType.NetworkBehaviour_NetworkHost:
                        var rgd_networkHost = rgd as RGD_NetworkBehaviour;
                        rgd_networkHost.RestoreBehaviour(network_Host);
                        break;

                    case RGDType.NetworkBehaviour_BedManager:
                        var rgd_bedmanager = rgd as RGD_NetworkBehaviour;
                        rgd_bedmanager.RestoreBehaviour(bedManager);
                        break;

                    case RGDType.NetworkBehaviour_NetworkEntities:
                        var rgd_networkEntities = rgd as RGD_NetworkBehaviour;
                        rgd_networkEntities.RestoreBehaviour(entities);
                        break;

                    case RGDType.NetworkBehaviour_ObjectSpawnerManager:
                        var rgd_floatingObjectSpawnerManager = rgd as RGD_NetworkBehaviour;
                        rgd_floatingObjectSpawnerManager.RestoreBehaviour(spawnerManager);
                        break;

                    case RGDType.NetworkBehaviour_PickupObjectManager:
                        var rgd_pickupObjectManager = rgd as RGD_NetworkBehaviour;
                        rgd_pickupObjectManager.RestoreBehaviour(pickupObjectManager);
                        break;

                    #endregion
                    #region Network_Blocks (Block_ID)
                    case RGDType.Block:
                        var rgd_block = rgd as RGD_Block;
                        // RestoreBlock creates the block with its saved indices and applies the
                        // base block data; the typed cases below then restore their own component
                        // on top.
                        RestoreBlock(player.BlockCreator, rgd_block);
                        break;

                    case RGDType.Block_Door:
                        var rgd_door = rgd as RGD_Door;
                        Block door_block = RestoreBlock(player.BlockCreator, rgd_door);
                        rgd_door.Restore(door_block.GetComponent<Door>());
                        break;
                        
                    case RGDType.Block_Cropplot:
                        var rgd_cropplot = rgd as RGD_Cropplot;
                        Block cropplot_block = RestoreBlock(player.BlockCreator, rgd_cropplot);
                        rgd_cropplot.RestoreCropplot(cropplot_block.GetComponent<Cropplot>(), player.PlantManager);
                        break;
                        
                    case RGDType.Block_CookingStand:
                        var rgd_cookingstand = rgd as RGD_CookingStand;
                        Block cookingStand_block = RestoreBlock(player.BlockCreator, rgd_cookingstand);
                        rgd_cookingstand.RestoreStand(cookingStand_block.GetComponent<CookingStand>());
                        break;
                        
                    case RGDType.Block_Storage:
                        var rgd_inventory = rgd as RGD_Storage;
                        Block storage_block = RestoreBlock(player.BlockCreator, rgd_inventory);
                        rgd_inventory.RestoreInventory(storage_block.GetComponent<Storage_Small>().GetInventoryReference());
                        break;
                        
                    case RGDType.Block_AnchorStationary:
                        var rgd_anchor = rgd as RGD_AnchorStationary;
                        Block anchor_block = RestoreBlock(player.BlockCreator, rgd_anchor);
                        rgd_anchor.RestoreAnchor(anchor_block.GetComponent<Anchor_Stationary>());
                        break;
                    case RGDType.Block_AnchorThrowable:
                        var rgd_anchorThrowable = rgd as RGD_AnchorThrowable;
                        Block anchored_thowable_block = RestoreBlock(player.BlockCreator, rgd_anchorThrowable);
                        rgd_anchorThrowable.RestoreAnchorThrowable(anchored_thowable_block.GetComponent<Anchor_Throwable_Stand>());
                        break;
                    case RGDType.Block_ItemCollector:
                        var rgd_itemCollector = rgd as RGD_ItemCollector;
                        Block itemCollector_block = RestoreBlock(player.BlockCreator, rgd_itemCollector);
                        // Searches the block's children as well as the block itself for the
                        // ItemCollector.
                        rgd_itemCollector.RestoreItemCollector(itemCollector_block.GetComponentInChildren<ItemCollector>());
                        break;
                        
                    case RGDType.Block_Scarecrow:
                        var rgd_scarecrown = rgd as RGD_Scarecrow;
                        Block scarecrow_block = RestoreBlock(player.BlockCreator, rgd_scarecrown);
                        rgd_scarecrown.RestoreScarecrow(scarecrow_block.GetComponent<Scarecrow>());
                        break;
                        
                    case RGDType.Block_Brick:
                        var rgd_wet_brick = rgd as RGD_Brick;
                        Block brick_block = RestoreBlock(player.BlockCreator, rgd_wet_brick);
                        // A cast replaces GetComponent here because the block object itself is
                        // expected to be the Brick_Wet; any other block type gives null.
                        rgd_wet_brick.RestoreBrick(brick_block as Brick_Wet);
                        break;
                        
                    case RGDType.Block_BirdsNest:
                        var rgd_birds_nest = rgd as RGD_Birdsnest;
                        Block birdsnest_block = RestoreBlock(player.BlockCreator, rgd_birds_nest);
                        rgd_birds_nest.RestoreBirdsNest(birdsnest_block.GetComponent<BirdsNest>());
                        break;
                        
                    case RGDType.Block_ResearchTable:
                        var rgd_research_table = rgd as RGD_ResearchTable;
                        Block researchTable_block = RestoreBlock(player.BlockCreator, rgd_research_table);
                        rgd_research_table.RestoreResearchTable(researchTable_block.GetComponent<ResearchTable>());
                        break;

                    case RGDType.Block_Sail:
                        var rgd_sail = rgd as RGD_Sail;
                        Block sail_block = RestoreBlock(player.BlockCreator, rgd_sail);
                        rgd_sail.RestoreSail(sail_block.GetComponent<Sail>());
                        break;

                    case RGDType.Block_Sharkbait:
                        var rgd_sharkBait = rgd as RGD_Sharkbait;
                        Block sharkBait_block = RestoreBlock(player.BlockCreator, rgd_sharkBait);
                        rgd_sharkBait.RestoreSharbait(sharkBait_block.GetComponent<SharkBait>());
                        break;
                        
                    case RGDType.Block_Reciever:
                        var rgd_reciever = rgd as RGD_Reciever;
                        Block reciever_block = RestoreBlock(player.BlockCreator, rgd_reciever);
                        // Receivers also need the shared receiver info from the host's world
                        // manager.
                        rgd_reciever.Restore(reciever_block.GetComponent<Reciever>(), network_Host.worldManager.recieverInfo);
                        break;

                    #endregion
                    #region Network_Entities
                    case RGDType.Entity_Shark:
                        var rgd_shark = rgd as RGD_Shark;
                        // Sharks and seagulls are created by Network_Host_Entities at their saved
                        // position with their saved indices, then given their remaining state.
                        Shark shark = entities.CreateShark(rgd_shark.Position.Value, rgd_shark.entityObjectIndex, rgd_shark.objectIndex, rgd_shark.behaviourIndex);
                        rgd_shark.RestoreShark(shark);
                        break;

                    case RGDType.Entity_Seagull:
                        var rgd_seagull = rgd as RGD_Seagull;
                        Seagull seagull = entities.CreateSeagull(rgd_seagull.Position.Value, rgd_seagull.entityObjectIndex, rgd_seagull.objectIndex, rgd_seagull.behaviourIndex);
                        rgd_seagull.RestoreSeagull(seagull);
                        break;

                    #endregion

                    case RGDType.ID_TextWriterObject:
                        var rgd_textWriter = rgd as RGD_TextWriterObject;
                        // A text writer attaches to an existing block found by object index, so
                        // that block must come earlier in sortingOrder. If the block is missing,
                        // the record is skipped.
                        Block textWriter_block = BlockCreator.GetBlockByObjectIndex(rgd_textWriter.blockObjectIndex);
                        if(textWriter_block != null)
                        {
                            rgd_textWriter.RestoreTextWriterObject(textWriter_block.GetComponent<TextWriterObject>());
                        }
                        break;

                    case RGDType.AI_NetworkBehaviour:
                        var rgd_ai_networkbehaviour = rgd as RGD_AI_NetworkBehaviour;
                        
                        if(rgd_ai_networkbehaviour != null)
                        {
                            // AI records are not instantiated here; they are collected and handed
                            // to LoadAINetworkBehavioursComplete subscribers after the loop.
                            entities.rgdAINetworkBehaviour.Add(rgd_ai_networkbehaviour);
                        }
                        
                        break;
                }
            }

            // Fires only when game.behaviours exists, after every record has been processed.
            if (LoadAINetworkBehavioursComplete != null)
            {
                LoadAINetworkBehavioursComplete(entities.rgdAINetworkBehaviour);
            }
        }

        #endregion
        #region World

        // Bounds and raft collision are initialised only after all blocks have been rebuilt.
        RaftBounds bounds = FindObjectOfType<RaftBounds>();
        if(bounds != null)
        {
            bounds.Initialize();
        }

        RaftCollisionManager coll = ComponentManager<RaftCollisionManager>.Value;
        if(coll != null)
        {
            coll.Initialize();
        }

        Network_Host host = ComponentManager<Network_Host>.Value;

        // A file without world or research table data leaves those systems unchanged.
        if (game.world != null)
        {
            game.world.RestoreWorld(host.skyController, host.raft, host.raftCollisionManager, host.weatherManager);
        }

        if(game.researchTableWorld != null)
        {
            game.researchTableWorld.RestoreResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
        }

        #endregion
    }

    /// <summary>
    /// Applies the saved record for the current WorldGuid to the local player; with no record, the
    /// player keeps its current state. The local variable hides the static localPlayer field.
    /// </summary>
    public void RestoreUser()
    {
        if(rgd_users == null)
        {
            LoadRGDUsers();
        }

        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        // An unreadable users file leaves rgd_users null; the player then starts as new.
        RGD_User player = rgd_users != null ? rgd_users.GetUser(WorldGuid, localPlayer.steamID.m_SteamID) : null;
        if (player != null)
        {
            player.rgdPlayer.RestorePlayer(localPlayer);
        }
    }
  
    /// <summary>
    /// Looks up the block item by index and passes the saved block, networked object and behaviour
    /// indices, so later records that refer to those indices still match. The RGD then restores its
    /// own state on the new block.
    /// </summary>
    private Block RestoreBlock(BlockCreator blockCreator, RGD_Block rgdBlock)
    {
        Block block = blockCreator.CreateBlock(ItemManager.GetItemByIndex(rgdBlock.blockIndex), rgdBlock.LocalBlockPosition.Value, rgdBlock.LocalBlockRotation.Value, rgdBlock.dpsType, true, rgdBlock.blockObjectIndex, rgdBlock.networkedObjectIndex, rgdBlock.networkedBehaviourIndex);
        rgdBlock.RestoreBlock(block);
        return block;
    }

    private void LoadRGDUsers()
    {
        // A missing file gives an empty set; an unreadable one leaves null, because Load returns
        // default.
        if (File.Exists(RGDUserPath))
        {
            rgd_users = Load<RGD_Users>(RGDUserPath);
        }
        else
        {
            rgd_users = new RGD_Users();
        }
    }
}
