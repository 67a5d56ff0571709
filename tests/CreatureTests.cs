/*
 * Drives stone birds, puffer fish and chargers frame by frame inside a started game and checks
 * what they do to the player and to themselves: drops, landings, explosions, rams, deaths,
 * cooldowns and obstacle steering. State components are reached with GetComponentInChildren,
 * inactive objects included, and private fields through reflection, so the tests read the same
 * objects the state machines use. RecordingState is a probe state that writes each enter and exit
 * to a shared static log, which lets one test check the order in which a state machine swaps
 * states. Each test begins with StartGame and advances time only through Run, RunUntil or single
 * engine frames, so positions and health are checked at known simulated times.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatureTests : GameTest
{
    /// <summary>
    /// Searches the creature's whole hierarchy including inactive children, so a state that is not
    /// running yet is still found; Unity returns null when the creature has no component of that
    /// type.
    /// </summary>
    private static T State<T>(AI_NetworkBehaviour creature) where T : AI_State
    {
        return creature.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Walks from the runtime type up through each base type, asking only for fields declared on
    /// that type, because a private field declared on a base class is not returned when it is
    /// looked up on a derived type. The first match wins, so a field that hides a same-named base
    /// field is the one read; an unknown name throws ArgumentException carrying the name.
    /// </summary>
    private static T Field<T>(object target, string name)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new System.ArgumentException(name);
    }

    [Fact]
    public void StoneBirdDropsItsStoneOnThePlayerBelow()
    {
        StartGame();
        // The bird starts carrying a stone, so it is expected to make its way over the player and
        // drop it.
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(6f, 10f, 0f));
        State<AI_State_StoneBird_DropStone>(bird).SetStoneModelState(true);

        // The drop costs the player 20 health, taking it from 100 to 80, and afterwards the bird
        // no longer holds a stone.
        Assert.True(RunUntil(() => world.player.Stats.stat_health.Value < 100f, 20f));
        Assert.Equal(80f, world.player.Stats.stat_health.Value);
        Assert.False(State<AI_State_StoneBird_DropStone>(bird).HasStone);
    }

    [Fact]
    public void StoneBirdWithoutStoneLandsOnTheIslandAndFetchesOne()
    {
        StartGame();
        // Spawned without a stone, the bird is expected to land on the island between 30 and 50
        // along x at a height of 2. It should then pick a stone up within 5 s and switch to its
        // dropping state.
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(12f, 10f, 0f));
        AI_State_AirLand_AwayFromPlayer land = State<AI_State_AirLand_AwayFromPlayer>(bird);

        Assert.True(RunUntil(() => land.fullyLanded, 20f));
        Assert.InRange(bird.transform.position.x, 30f, 50f);
        Assert.Equal(2f, bird.transform.position.y, 2);
        Assert.True(RunUntil(() => State<AI_State_StoneBird_DropStone>(bird).HasStone, 5f));
        Assert.True(RunUntil(() => bird.GetComponent<AI_StateMachine>().currentState is AI_State_StoneBird_DropStone, 5f));
    }

    [Fact]
    public void PufferFishExplodesByAPlayerInTheWaterAndItsCloudKeepsHurting()
    {
        StartGame();
        PutInWater(world.player, PlayerInWater);
        // The player is unparented and put in the water, and the fish starts 1 below and 4 ahead
        // of it, close enough to start chasing within 5 s.
        AI_NetworkBehaviour fish = Spawn(AI_NetworkBehaviourType.PufferFish, PlayerInWater + new Vector3(0f, -1f, 4f));
        AI_Movement movement = fish.GetComponent<AI_Movement>();

        Assert.True(RunUntil(() => fish.GetComponent<AI_StateMachine>().currentState is AI_State_Chase_Water, 5f));
        // After 0.3 s of chasing, its movement speed has settled at 3.
        Run(0.3f);
        Assert.Equal(3f, movement.movementSpeed);
        // Unity's overloaded null comparison turns true once the fish object is destroyed, which
        // is how the explosion is detected here.
        Assert.True(RunUntil(() => fish == null, 15f));
        // The explosion takes 3 health. The cloud it leaves takes 4 more within the next 2.1 s,
        // from 97 to 93, and it is gone 3 s after that.
        Assert.Equal(97f, world.player.Stats.stat_health.Value);
        Assert.NotNull(Object.FindObjectOfType<PufferFishParticleCloud>());
        Run(2.1f);
        Assert.Equal(93f, world.player.Stats.stat_health.Value);
        Run(3f);
        Assert.Null(Object.FindObjectOfType<PufferFishParticleCloud>());
    }

    [Fact]
    public void ChargerRamsItsTarget()
    {
        StartGame();
        // The charger starts 5 units from the player on the raft. Its first hit takes 2 health,
        // and its state machine's target is the local player.
        AI_NetworkBehaviour charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(-5f, 1.5f, 0f));

        Assert.True(RunUntil(() => world.player.Stats.stat_health.Value < 100f, 10f));
        Assert.Equal(98f, world.player.Stats.stat_health.Value);
        Assert.Same(world.player, charger.GetComponent<AI_StateMachine_Charger>().target);
    }
}

/// <summary>
/// Probe state that appends one line to the static Log per enter and per exit. Each line names the
/// state's game object; an enter also names the previous state, and an exit records whether the
/// machine still held this state as current. Log is static and shared by every instance, so a test
/// clears it before use.
/// </summary>
public class RecordingState : AI_State
{
    public static System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();

    public override void EnterState()
    {
        base.EnterState();
        // Reads previousState as the machine holds it while this state enters, writing "none" when
        // there is none.
        Log.Add("enter " + name + " after " + (stateMachine.previousState == null ? "none" : stateMachine.previousState.name));
    }

    public override void ExitState()
    {
        base.ExitState();
        // A logged True shows that the machine calls ExitState before it replaces currentState.
        Log.Add("exit " + name + " while current " + (stateMachine.currentState == this));
    }
}

/// <summary>
/// Checks narrower rules of the creature code: when a state machine starts and in what order it
/// swaps states, where random target and landing points fall, how the drop cooldown runs, how
/// obstacles are steered around, and what dying does.
/// </summary>
public class CreatureRuleTests : GameTest
{
    private static T State<T>(AI_NetworkBehaviour creature) where T : AI_State
    {
        return creature.GetComponentInChildren<T>(true);
    }

    /// <summary>
    /// Reads the private targetPoint field declared on AI_State_CirculateSpawn itself. Because the
    /// lookup is made on that base type, it also works for the air and water subclass instances.
    /// </summary>
    private static Vector3 TargetPoint(AI_State_CirculateSpawn state)
    {
        return (Vector3)typeof(AI_State_CirculateSpawn).GetField("targetPoint", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(state);
    }

    /// <summary>
    /// Builds a bare box collider on the obstruction layer, used as an obstacle for movement and as
    /// a blocker between an explosion and a player.
    /// </summary>
    private static GameObject Wall(Vector3 position, Vector3 size)
    {
        GameObject wall = new GameObject("Wall") { layer = LayerMasks.Layer_Obstruction };
        wall.transform.position = position;
        wall.AddComponent<BoxCollider>().size = size;
        return wall;
    }

    [Fact]
    public void StateMachineStartsLateOnlyWhenNoStateWasSetAndSwapsInOrder()
    {
        StartGame();
        AI_NetworkBehaviour charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 1.5f, 60f));
        AI_StateMachine machine = charger.GetComponent<AI_StateMachine>();
        // The machine picks its starting state late: it still has none 0.4 s after the spawn, and
        // is circulating by 0.6 s.
        Run(0.4f);
        Assert.Null(machine.currentState);
        Run(0.2f);
        Assert.IsType<AI_State_CirculateSpawn>(machine.currentState);

        RecordingState.Log.Clear();
        RecordingState first = new GameObject("first").AddComponent<RecordingState>();
        RecordingState second = new GameObject("second").AddComponent<RecordingState>();
        first.transform.SetParent(charger.transform);
        second.transform.SetParent(charger.transform);
        // Awake is sent by hand only after both states are parented under the charger, so it runs
        // with the charger's machine above them.
        first.SendMessage("Awake");
        second.SendMessage("Awake");
        machine.ChangeState(first);
        machine.ChangeState(second);
        machine.ChangeToPreviousState();
        // Entering first records the circulating state as previous, and each swap logs the old
        // state's exit before the new state's enter. Going back to the previous state re-enters
        // first after second. The circulating state is not a probe, so its exit leaves no line.
        Assert.Equal(new[] { "enter first after AI_State_CirculateSpawn", "exit first while current True", "enter second after first", "exit second while current True", "enter first after second" }, RecordingState.Log);

        AI_NetworkBehaviour late = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(-60f, 1.5f, 60f));
        AI_StateMachine lateMachine = late.GetComponent<AI_StateMachine>();
        // A state set at 0.1 s, before the late start, is kept: 0.6 s later the machine is still
        // chasing. The late start therefore only fills an empty current state.
        Run(0.1f);
        lateMachine.ChangeState(State<AI_State_Chase>(late));
        Run(0.6f);
        Assert.IsType<AI_State_Chase>(lateMachine.currentState);
    }

    [Fact]
    public void CirculatePointsKeepTheirRulesInTheAirAndInTheWater()
    {
        StartGame();
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f));
        AI_NetworkBehaviour fish = Spawn(AI_NetworkBehaviourType.PufferFish, new Vector3(60f, -5f, -60f));
        Run(0.1f);
        AI_State_CirculateSpawn_Air_StoneBird air = State<AI_State_CirculateSpawn_Air_StoneBird>(bird);
        AI_State_CirculateSpawn_Water water = State<AI_State_CirculateSpawn_Water>(fish);
        // Target points are random, so each state is entered 30 times. In the air, every point
        // must lie within 5 vertically of the bird, at least 4 away from it and no lower than 6.
        // In the water, every point must lie below -1.
        for (int i = 0; i < 30; i++)
        {
            air.EnterState();
            Vector3 p = TargetPoint(air);
            Assert.InRange(Mathf.Abs(p.y - bird.transform.position.y), 0f, 5f);
            Assert.True(Vector3.Distance(p, bird.transform.position) >= 4f);
            Assert.True(p.y >= 6f);
            water.EnterState();
            Assert.True(TargetPoint(water).y < -1f);
        }
    }

    [Fact]
    public void LandPositionIsOnHighGroundAwayFromPlayersOrNotFound()
    {
        StartGame();
        // The player is taken off the raft so that the position set next is in world space, 3 up
        // on the island at x 40.
        world.player.transform.SetParent(null);
        world.player.transform.position = new Vector3(40f, 3f, 0f);
        AI_NetworkBehaviour overIsland = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(40f, 8f, 0f));
        AI_NetworkBehaviour overSea = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(-150f, 8f, -150f));
        Run(0.1f);
        AI_State_AirLand_AwayFromPlayer land = State<AI_State_AirLand_AwayFromPlayer>(overIsland);
        // Ten random landing points must all sit at height 2 and more than 3 from the player. Over
        // open sea at -150, -150, no point is found and the call returns false.
        for (int i = 0; i < 10; i++)
        {
            Assert.True(land.SetRandomLandPosition());
            Assert.Equal(2f, land.landPosition.y, 3);
            Assert.True(Vector3.Distance(land.landPosition, world.player.transform.position) > 3f);
        }
        Assert.False(State<AI_State_AirLand_AwayFromPlayer>(overSea).SetRandomLandPosition());
    }

    [Fact]
    public void DroppingAStoneStartsTheCooldownThatKeepsTheBirdCircling()
    {
        StartGame();
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(6f, 10f, 0f));
        AI_State_StoneBird_DropStone drop = State<AI_State_StoneBird_DropStone>(bird);
        drop.SetStoneModelState(true);
        Assert.True(RunUntil(() => !drop.HasStone, 20f));
        // Right after the drop, the cooldown is running with between 9.5 and 10 s left.
        Assert.False(drop.CanDropStone);
        Assert.InRange(drop.DropStoneTimer, 9.5f, 10f);

        AI_StateMachine machine = bird.GetComponent<AI_StateMachine>();
        // For the next 9 s the bird never leaves its circling state. Within 1.5 s more, the
        // cooldown ends with the timer at exactly 0.
        Assert.False(RunUntil(() => !(machine.currentState is AI_State_CirculateSpawn_Air_StoneBird), 9f));
        Assert.True(RunUntil(() => drop.CanDropStone, 1.5f));
        Assert.Equal(0f, drop.DropStoneTimer);
    }

    [Fact]
    public void MovementTurnsAwayFromAnObstructionAheadAndGoesStraightWhenClear()
    {
        StartGame();
        AI_Movement movement = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 5f, 60f)).GetComponent<AI_Movement>();
        // Disabling the state machine leaves MoveLookObstruction as the only thing steering this
        // charger.
        movement.GetComponent<AI_StateMachine>().enabled = false;
        Transform self = movement.transform;
        // The wall is 1 thick and centred 1.5 ahead, so its near face is at z 61. After 20 frames
        // the charger must have pitched up and must not have reached that face.
        Wall(new Vector3(60f, 5f, 61.5f), new Vector3(6f, 6f, 1f));
        Vector3 target = new Vector3(60f, 5f, 70f);
        for (int i = 0; i < 20; i++)
        {
            movement.MoveLookObstruction(self, target, 2f, 2f);
            Engine.RunFrame(GameScene.DeltaTime);
        }
        Assert.True(self.forward.y > 0.1f);
        Assert.True(self.position.z < 61f);

        Transform turned = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 5f, -60f)).transform;
        turned.GetComponent<AI_StateMachine>().enabled = false;
        // This charger faces +x and meets a wall the same way along x. It is moved through the
        // first charger's movement component, which shows that the call acts on whichever
        // transform it is given.
        turned.rotation = Quaternion.Euler(0f, 90f, 0f);
        Wall(new Vector3(61.5f, 5f, -60f), new Vector3(1f, 6f, 6f));
        for (int i = 0; i < 20; i++)
        {
            movement.MoveLookObstruction(turned, new Vector3(70f, 5f, -60f), 2f, 2f);
            Engine.RunFrame(GameScene.DeltaTime);
        }
        Assert.True(turned.forward.y > 0.1f);
        Assert.True(turned.position.x < 61f);

        Transform clear = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(-60f, 5f, 60f)).transform;
        clear.GetComponent<AI_StateMachine>().enabled = false;
        Vector3 clearTarget = new Vector3(-60f, 5f, 70f);
        // With nothing ahead and no frames run in between, the calls alone move the charger
        // straight toward its target: x stays at -60 while z grows.
        for (int i = 0; i < 20; i++)
        {
            movement.MoveLookObstruction(clear, clearTarget, 2f, 2f);
        }
        Assert.Equal(-60f, clear.position.x, 3);
        Assert.True(clear.position.z > 60f);
    }

    [Fact]
    public void KilledStoneBirdDropsItsStoneAndBecomesAPickup()
    {
        StartGame();
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(60f, 10f, 60f));
        State<AI_State_StoneBird_DropStone>(bird).SetStoneModelState(true);
        Run(0.6f);
        // 100 damage kills a bird that carries a stone. It enters its dead state and its machine
        // stops. The stone falls as a StoneDrop, the body becomes a pickup, the ragdoll stops
        // being kinematic and the leaning component is disabled.
        world.host.DamageEntity(bird.networkEntity, null, 100f, bird.transform.position, Vector3.up, EntityType.Player);

        AI_StateMachine_StoneBird machine = bird.GetComponent<AI_StateMachine_StoneBird>();
        Assert.IsType<AI_State_Dead_StoneBird>(machine.currentState);
        Assert.False(machine.enabled);
        Assert.NotNull(Object.FindObjectOfType<StoneDrop>());
        Assert.False(machine.dropStoneState.HasStone);
        Assert.True(machine.pickupItem.canBePickedUp);
        Assert.False(bird.GetComponentInChildren<RagdollManager>().GetComponent<Rigidbody>().isKinematic);
        Assert.False(bird.GetComponent<AI_Movement_Lean>().enabled);

        AI_NetworkBehaviour grabbing = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(-60f, 10f, 60f));
        Run(0.6f);
        AI_StateMachine_StoneBird grabMachine = grabbing.GetComponent<AI_StateMachine_StoneBird>();
        // A second bird is killed 1.5 s into grabbing a stone and still ends up in its dead state
        // 1 s later.
        grabMachine.ChangeState(State<AI_State_StoneBird_GrabStone>(grabbing));
        Run(1.5f);
        world.host.DamageEntity(grabbing.networkEntity, null, 100f, grabbing.transform.position, Vector3.up, EntityType.Player);
        Run(1f);
        Assert.IsType<AI_State_Dead_StoneBird>(grabMachine.currentState);
    }

    [Fact]
    public void KilledPufferFishStopsAndNeverExplodes()
    {
        StartGame();
        PutInWater(world.player, PlayerInWater);
        AI_NetworkBehaviour fish = Spawn(AI_NetworkBehaviourType.PufferFish, PlayerInWater + new Vector3(0f, -1f, 4f));
        Run(0.6f);
        // 10 damage kills the fish. Five seconds later the fish object still exists and the player
        // has lost nothing, so its death means it never explodes.
        world.host.DamageEntity(fish.networkEntity, null, 10f, fish.transform.position, Vector3.up, EntityType.Player);
        AI_StateMachine_PufferFish machine = fish.GetComponent<AI_StateMachine_PufferFish>();
        Assert.IsType<AI_State_Dead_PufferFish>(machine.currentState);
        Assert.False(machine.enabled);
        Assert.True(machine.pickupItem.canBePickedUp);
        Run(5f);
        Assert.True(fish != null);
        Assert.Equal(100f, world.player.Stats.stat_health.Value);
    }

    [Fact]
    public void ExplosionSparesOnlyAPlayerBehindAnObstruction()
    {
        StartGame();
        PutInWater(world.player, PlayerInWater);
        // A second player stands 4 ahead of the local player, with the fish at 2 and a wall at 3
        // between them. Another wall stands behind the local player, which is not between that
        // player and the fish.
        Network_Player hidden = GameScene.AddPlayer(new Steamworks.CSteamID(Client), PlayerInWater + new Vector3(0f, 0f, 4f));
        AI_NetworkBehaviour fish = Spawn(AI_NetworkBehaviourType.PufferFish, PlayerInWater + new Vector3(0f, 0f, 2f));
        Wall(PlayerInWater + new Vector3(0f, 0f, 3f), new Vector3(4f, 4f, 0.2f));
        Wall(PlayerInWater + new Vector3(0f, 0f, -0.6f), new Vector3(4f, 4f, 0.2f));
        Run(0.6f);
        AI_StateMachine_PufferFish machine = fish.GetComponent<AI_StateMachine_PufferFish>();
        // After the explode state is forced, the shielded player keeps 100 while the local player
        // loses 3. Only the wall on the line to the fish protects.
        machine.ChangeState(machine.state_explode);
        Assert.True(RunUntil(() => fish == null, 2f));
        Assert.Equal(100f, hidden.Stats.stat_health.Value);
        Assert.Equal(97f, world.player.Stats.stat_health.Value);
    }
}
