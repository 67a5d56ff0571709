/*
 * Plays host and client in turn within one process. The host's part runs first; then StartGame
 * with another user rebuilds the scene as that peer, which reads only the packets addressed to it
 * during its first frame. NetworkTests checks that creatures, players, world state and world
 * shifts set on the host reach the client. It also checks that what the client does reaches the
 * host when the host's part is built again with the same setup, since the rebuilt objects get the
 * same indices. DamageRuleTests covers how damage is applied or refused on the host, and shows
 * that a client runs none of the host's paths.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// A client is played by signing in as another user after the host's part: it reads the packets
/// the host's game sent it.
/// </summary>
public class NetworkTests : GameTest
{
    [Fact]
    public void ClientStoneBirdFollowsTheHostAndDropsTheStoneItIsTold()
    {
        StartGame();
        Join(Client);
        Run(0.1f);
        // The host's bird carries a stone and is flagged as flying. After 1 s it drops the stone
        // at its current position.
        AI_NetworkBehaviour_StoneBird bird = (AI_NetworkBehaviour_StoneBird)Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f));
        AI_State_StoneBird_DropStone drop = bird.stateMachineStoneBird.dropStoneState;
        drop.SetStoneModelState(true);
        bird.stateMachineStoneBird.animController.SetBool("Flying", true);
        Run(1f);
        Vector3 hostPosition = bird.transform.position;
        drop.DropStone(hostPosition);
        uint birdIndex = bird.BehaviourIndex;

        // As the client, the copy is found by its behaviour index. The dropped stone exists, the
        // copy holds no stone and its Flying flag has arrived. It runs no state of its own, and
        // within 4 s it sits within 1 of where the host left it.
        StartGame(Client);
        AI_NetworkBehaviour_StoneBird copy = Find<AI_NetworkBehaviour_StoneBird>(b => b.BehaviourIndex == birdIndex);
        Assert.NotNull(copy);
        Assert.NotNull(Object.FindObjectOfType<StoneDrop>());
        Assert.False(copy.stateMachineStoneBird.dropStoneState.HasStone);
        Assert.True(copy.stateMachineStoneBird.animController.GetBool("Flying"));
        Assert.Null(copy.stateMachineStoneBird.currentState);
        Run(4f);
        Assert.InRange(Vector3.Distance(copy.transform.position, hostPosition), 0f, 1f);

        // The spawn goes in setup, before the first frame, and the removal message goes only to
        // the other peer. The rebuilt client then has neither the bird nor its entity in the index
        // registry.
        StartGame(Host, () => Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f)));
        Network_Player client = Join(Client);
        Run(0.1f);
        AI_NetworkBehaviour_StoneBird removed = Object.FindObjectOfType<AI_NetworkBehaviour_StoneBird>();
        GameScene.Network.RPC(new Message_NetworkBehaviour(Messages.RemoveNetworkBehaviour, removed), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        uint entityIndex = removed.networkEntity.ObjectIndex;
        StartGame(Client);
        Assert.Null(Object.FindObjectOfType<AI_NetworkBehaviour_StoneBird>());
        Assert.Null(Network_Host_Entities.GetEntityFromIndex(entityIndex));
    }

    [Fact]
    public void ClientPufferFishFollowsTheHostsPose()
    {
        StartGame();
        Join(Client);
        Run(0.1f);
        AI_NetworkBehaviour fish = Spawn(AI_NetworkBehaviourType.PufferFish, new Vector3(60f, -5f, 60f));
        Run(1f);
        // The host moves the fish after 1 s and gives it 0.2 s to send that pose. After 5 s on the
        // client, the copy is within 0.5 of that position and within 10 degrees of its yaw.
        fish.transform.position = new Vector3(63f, -7f, 58f);
        Run(0.2f);
        Vector3 hostPosition = fish.transform.position;
        float hostYaw = fish.transform.eulerAngles.y;

        StartGame(Client);
        AI_NetworkBehaviour_PufferFish copy = Object.FindObjectOfType<AI_NetworkBehaviour_PufferFish>();
        Run(5f);
        Assert.InRange(Vector3.Distance(copy.transform.position, hostPosition), 0f, 0.5f);
        Assert.InRange(Mathf.DeltaAngle(copy.transform.eulerAngles.y, hostYaw), -10f, 10f);
    }

    [Fact]
    public void DamageFromAClientReachesTheHostAndIsPassedOn()
    {
        AI_NetworkBehaviour charger = null;
        // charger is assigned inside setup, so the spawned creature is still reachable after
        // StartGame returns.
        StartGame(Host, () => charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 1.5f, 60f)));
        Join(Client);
        Run(0.1f);
        uint index = charger.networkEntity.ObjectIndex;

        StartGame(Client);
        Network_Entity copy = Network_Host_Entities.GetEntityFromIndex(index);
        // The client's 3 damage leaves its own copy at 10 health; the damage is passed on to the
        // host instead.
        world.host.DamageEntity(copy, null, 3f, copy.transform.position, Vector3.up, EntityType.Player);
        Run(0.1f);
        Assert.Equal(10f, copy.stat_health.Value);

        // Rebuilding the host with the same spawn and join before the first frame gives the
        // charger the same index, so the client's queued damage lands on it: 10 - 3 = 7. The
        // client, rebuilt again, also sees 7.
        StartGame(Host, () =>
        {
            charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 1.5f, 60f));
            Join(Client);
        });
        Assert.Equal(index, charger.networkEntity.ObjectIndex);
        Assert.Equal(7f, charger.networkEntity.stat_health.Value);

        StartGame(Client);
        Assert.Equal(7f, Network_Host_Entities.GetEntityFromIndex(index).stat_health.Value);
    }

    [Fact]
    public void CreaturesCreatedOnTheHostAreCreatedOnTheClientWithTheSameIndicesAndHealth()
    {
        StartGame();
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f));
        // 3 damage on the host before the client joins leaves the bird at 7, and the client's copy
        // must show that value.
        world.host.DamageEntity(bird.networkEntity, null, 3f, bird.transform.position, Vector3.up, EntityType.Player);
        Shark shark = Object.FindObjectOfType<Shark>();
        Join(Client);
        Run(0.1f);
        // The seagull is created after the join with new indices from the host's counters. All
        // nine indices of the bird, the shark and the seagull must come out equal on the client.
        Seagull seagull = world.entities.CreateSeagull(new Vector3(5f, 8f, 5f), SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
        uint[] hostIndices = { bird.ObjectIndex, bird.BehaviourIndex, bird.networkEntity.ObjectIndex, shark.ObjectIndex, shark.BehaviourIndex, shark.entityComponent.ObjectIndex, seagull.ObjectIndex, seagull.BehaviourIndex, seagull.entityComponent.ObjectIndex };

        StartGame(Client);
        AI_NetworkBehaviour birdCopy = Object.FindObjectOfType<AI_NetworkBehaviour_StoneBird>();
        Shark sharkCopy = Object.FindObjectOfType<Shark>();
        Seagull seagullCopy = Object.FindObjectOfType<Seagull>();
        Assert.Equal(hostIndices, new[] { birdCopy.ObjectIndex, birdCopy.BehaviourIndex, birdCopy.networkEntity.ObjectIndex, sharkCopy.ObjectIndex, sharkCopy.BehaviourIndex, sharkCopy.entityComponent.ObjectIndex, seagullCopy.ObjectIndex, seagullCopy.BehaviourIndex, seagullCopy.entityComponent.ObjectIndex });
        Assert.Equal(7f, birdCopy.networkEntity.stat_health.Value);
        Assert.Same(birdCopy.networkEntity, Network_Host_Entities.GetEntityFromIndex(hostIndices[2]));
        Assert.Equal(new Vector3(5f, 8f, 5f), seagullCopy.transform.position);
    }

    [Fact]
    public void PlayersGetTheirIndicesFromTheHostAndReachEachOther()
    {
        Network_Player copy = null;
        // The client's player appears at the spot Join places it. The host then turns its view 30
        // degrees and deals 5 Enemy damage to the client's player, which the client later sees as
        // 95 health.
        StartGame(Host, () => copy = Join(Client));
        Run(1f);
        AssertNear(new Vector3(-2f, 1.52f, 0f), copy.transform.position);
        Look(30f, 0f);
        world.host.DamageEntity(copy.Stats, null, 5f, Vector3.zero, Vector3.up, EntityType.Enemy);
        Run(0.2f);

        Network_Player hostCopy = null;
        // The client rebuilds with the host's player joined, and after 2 s that copy faces yaw 30.
        // The client turns 45 degrees and walks for 0.3 s; its position relative to its parent is
        // what the host's side is compared against.
        StartGame(Client, () => hostCopy = Join(Host));
        Run(2f);
        Assert.Equal(30f, hostCopy.transform.eulerAngles.y, 1);
        Assert.Equal(95f, world.player.Stats.stat_health.Value);
        Look(45f, 0f);
        Input.SetAxis("Walk", 1f);
        Run(0.3f);
        Input.SetAxis("Walk", 0f);
        Run(0.2f);
        Vector3 sent = world.player.transform.localPosition;

        // Back on the host, the client's copy hangs under the locked pivot, within 0.05 of the
        // sent local position and facing yaw 45.
        StartGame(Host, () => copy = Join(Client));
        Run(2f);
        Assert.Same(world.lockedPivot, copy.transform.parent);
        AssertNear(sent, copy.transform.localPosition, 0.05f);
        Assert.Equal(45f, copy.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void AJoiningClientGetsTheWorldAndThenItsUpdates()
    {
        StartGame();
        // World state is set on the host before the client joins: the raft's pose, the sky time,
        // the weather, the day and shift counters, and a landmark item switched off.
        world.raftCollisionManager.transform.position = new Vector3(5f, 0f, 3f);
        world.raftCollisionManager.transform.eulerAngles = new Vector3(0f, 30f, 0f);
        world.sky.AzureSetTime(15.5f, 30f);
        world.weatherManager.SetWeather(2, true);
        WorldManager.DayCounter = 4;
        world.worldManager.shiftCounter = 2;
        world.landmark.items[0].gameObject.SetActive(false);
        Join(Client);
        Run(0.1f);
        Run(1f);
        Vector3 raftPosition = world.raftCollisionManager.transform.position;

        // The client rebuilt afterwards must match each of these values, with the shift count
        // arriving as recievedShiftCount. After 3 s its raft is within 0.05 of where the host's
        // raft was.
        StartGame(Client);
        Assert.Equal(30f, world.raftCollisionManager.transform.eulerAngles.y, 1);
        Assert.InRange(world.sky.Azure_Timeline, 15.5f, 15.6f);
        Assert.Equal(2, world.weatherManager.GetCurrentWeatherIndex());
        Assert.Equal(4, WorldManager.DayCounter);
        Assert.Equal(2, world.worldManager.recievedShiftCount);
        Assert.False(world.landmark.items[0].gameObject.activeSelf);
        Run(3f);
        Assert.InRange(Vector3.Distance(world.raft.transform.position, raftPosition), 0f, 0.05f);
    }

    [Fact]
    public void AWorldShiftMovesTheWorldOnTheHostAndTheClient()
    {
        StartGame();
        Join(Client);
        Run(0.1f);
        // Moving the raft to (2500, 0, 100) triggers an origin shift within 0.1 s by exactly that
        // offset. The raft comes back near the origin, and the landmark moves by minus the offset.
        world.raftCollisionManager.transform.position = new Vector3(2500f, 0f, 100f);
        Vector3 landmark = world.landmark.transform.position;
        Vector3 shifted = Vector3.zero;
        WorldManager.OnWorldOriginShiftEvent += s => shifted = s;
        Run(0.1f);
        Assert.Equal(new Vector3(2500f, 0f, 100f), shifted);
        Assert.Equal(1, world.worldManager.shiftCounter);
        Assert.InRange(world.raft.transform.position.magnitude, 0f, 1f);
        Assert.Equal(landmark - shifted, world.landmark.transform.position);

        // The client, built after the shift, shows one shift and the landmark at the same shifted
        // place.
        StartGame(Client);
        Assert.Equal(1, world.worldManager.shiftCounter);
        Assert.Equal(landmark - shifted, world.landmark.transform.position);
    }
}

/// <summary>
/// Checks how DamageEntity applies, scales or refuses damage, and how the entity index registry
/// finds and forgets entities.
/// </summary>
public class DamageRuleTests : GameTest
{
    /// <summary>
    /// Spawns a charger far from the raft; its entity starts at 10 health, as the assertions in
    /// these tests show.
    /// </summary>
    private Network_Entity Creature()
    {
        return Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 1.5f, 60f)).networkEntity;
    }

    [Fact]
    public void PlayersHurtEachOtherOnlyWithFriendlyFire()
    {
        StartGame();
        PlayerStats other = Join(Client).Stats;
        // With friendly fire off, damage from a Player source to a player is refused while Enemy
        // damage applies, taking health from 100 to 95. With friendly fire on, the Player hit
        // lands too, bringing health to 90.
        world.host.DamageEntity(other, null, 5f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.Equal(100f, other.stat_health.Value);
        world.host.DamageEntity(other, null, 5f, Vector3.zero, Vector3.up, EntityType.Enemy);
        Assert.Equal(95f, other.stat_health.Value);
        GameManager.FriendlyFire = true;
        world.host.DamageEntity(other, null, 5f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.Equal(90f, other.stat_health.Value);
    }

    [Fact]
    public void HeadAndChestHitsMultiplyTheDamage()
    {
        StartGame();
        Network_Entity creature = Creature();
        Transform head = new GameObject("Head") { tag = "Entity_Head" }.transform;
        Transform chest = new GameObject("Chest") { tag = "Entity_Chest" }.transform;
        // From 10 health, 1 damage on a Head-tagged transform takes 3 (to 7), on a Chest-tagged
        // one takes 2 (to 5), and on an untagged one takes 1 (to 4). Head hits are therefore
        // tripled and chest hits doubled.
        world.host.DamageEntity(creature, head, 1f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.Equal(7f, creature.stat_health.Value);
        world.host.DamageEntity(creature, chest, 1f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.Equal(5f, creature.stat_health.Value);
        world.host.DamageEntity(creature, creature.transform, 1f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.Equal(4f, creature.stat_health.Value);
    }

    [Fact]
    public void CreativeModeSparesCreaturesButNotPlayers()
    {
        // Creative mode is set before the game starts. The creature keeps 10 health after 5
        // damage, while the player drops to 95.
        GameManager.GameMode = GameMode.Creative;
        StartGame();
        Network_Entity creature = Creature();
        world.host.DamageEntity(creature, null, 5f, Vector3.zero, Vector3.up, EntityType.Player);
        world.host.DamageEntity(world.player.Stats, null, 5f, Vector3.zero, Vector3.up, EntityType.Enemy);
        Assert.Equal(10f, creature.stat_health.Value);
        Assert.Equal(95f, world.player.Stats.stat_health.Value);
    }

    [Fact]
    public void AClientRunsNoHostPaths()
    {
        // Built as the client with no host part: it is not the host, no creature can be created,
        // no shark spawns and the host behaviour index is 0. Damage is ignored, and a poison cloud
        // on the player does nothing over 2 s.
        StartGame(Client);
        Assert.False(Dravelin_Network.IsHost);
        Assert.Null(world.entities.CreateAINetworkBehaviour(AI_NetworkBehaviourType.Charger, Vector3.zero));
        Assert.Null(Object.FindObjectOfType<Shark>());
        Assert.Equal(0u, world.host.BehaviourIndex);
        Network_Entity entity = world.player.Stats;
        world.host.DamageEntity(entity, null, 5f, Vector3.zero, Vector3.up, EntityType.Enemy);
        Assert.Equal(100f, entity.stat_health.Value);
        Object.Instantiate(GameScene.PoisonCloudPrefab(), world.player.transform.position, Quaternion.identity);
        Run(2f);
        Assert.Equal(100f, entity.stat_health.Value);
    }

    [Fact]
    public void EntitiesAreFoundByIndexUntilRemoved()
    {
        StartGame();
        Network_Entity creature = Creature();
        Assert.Same(creature, Network_Host_Entities.GetEntityFromIndex(creature.ObjectIndex));
        // A damage message for index 999, which no entity has, fails to deserialize. Removing the
        // same entity twice is allowed, and the start of a scene change empties the registry.
        Message_NetworkEntity_Damage unknown = new Message_NetworkEntity_Damage(Messages.DamageEntity, world.entities, 999u, 5f, Vector3.zero, Vector3.up, EntityType.Player);
        Assert.False(world.entities.Deserialize(unknown, new CSteamID(Client)));
        Network_Host_Entities.RemoveNetworkEntity(creature);
        Network_Host_Entities.RemoveNetworkEntity(creature);
        Assert.Null(Network_Host_Entities.GetEntityFromIndex(creature.ObjectIndex));
        Network_Entity second = Creature();
        GameManager.SendSceneEvent(SceneEvent.SceneChange_Start);
        Assert.Null(Network_Host_Entities.GetEntityFromIndex(second.ObjectIndex));
    }
}
