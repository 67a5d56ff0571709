using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: a new game as the menu starts it, a minute of play with three creatures around the
/// raft, then a save and a load of that world. What it prints is the game's own doing, watched
/// from outside.
/// </summary>
public static class Program
{
    private static readonly Dictionary<AI_StateMachine, AI_State> states = new Dictionary<AI_StateMachine, AI_State>();
    private static readonly HashSet<StoneDrop> stones = new HashSet<StoneDrop>();
    private static World world;

    public static void Main()
    {
        UnityEngine.Random.InitState(7);
        GameScene.LoadMenu();
        GameManager.IsInNewGame = true;
        SaveAndLoad.CurrentGameFileName = "ExampleWorld";
        SaveAndLoad.WorldGuid = Guid.NewGuid();
        world = GameScene.Build();
        world.player.transform.position = new Vector3(1f, 1.52f, 0f);
        Network_Player player = world.player;
        player.Stats.OnDamageTakenEvent += (damage, point, normal, type) => Print($"player takes {damage} damage from {type}, health {player.Stats.stat_health.Value}");
        Run(0.1f);

        Anchor_Stationary anchor = world.PlaceAnchor();
        AI_NetworkBehaviour bird = Spawn(AI_NetworkBehaviourType.StoneBird, new Vector3(14f, 10f, 0f));
        Spawn(AI_NetworkBehaviourType.PufferFish, new Vector3(0f, -3f, 9f));

        Print("the player looks at the anchor and presses Interact");
        Look(90f, -40f);
        Press(KeyCode.E);
        Run(6f, () => anchor.AtBottom);
        Print($"anchor at the bottom: {anchor.AtBottom}, rope {anchor.JointDistance:0.0} m, raft speed {world.raft.Velocity.magnitude}");
        Look(-90f, 40f);

        Run(10f, () => stones.Count > 0);
        Run(1.5f);
        AI_NetworkBehaviour charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(-6f, 1.5f, 0f));
        Run(10f, () => charger.GetComponent<AI_StateMachine>().currentState is AI_State_Charger_Charge);
        Print("the player shoots an arrow at the charger");
        Vector3 aim = (charger.transform.position - player.CameraTransform.position).normalized;
        Arrow arrow = UnityEngine.Object.Instantiate(world.arrowPrefab, player.CameraTransform.position + aim, Quaternion.identity);
        arrow.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
        arrow.Shoot(aim * 60f, player);
        Run(1f);
        Print($"arrow stuck to {(arrow.transform.parent != null ? arrow.transform.parent.name : "nothing")}, charger health {charger.networkEntity.stat_health.Value}");

        Run(2f);
        Print("the player walks off the raft into the water");
        Input.SetAxis("Walk", 1f);
        Run(1.5f);
        Input.SetAxis("Walk", 0f);
        Run(20f);

        Print("the player spears the stone bird");
        world.host.DamageEntity(bird.networkEntity, null, 100f, bird.transform.position, Vector3.up, EntityType.Player);
        Run(15f);

        Print("saving");
        GameScene.Saving.SaveGame(true);
        Vector3 raftPosition = world.raft.transform.position;
        Print($"saved: raft at {raftPosition}, player at {player.transform.position} with health {player.Stats.stat_health.Value}");

        GameManager.ExitGame();
        GameScene.LoadMenu();
        SaveAndLoad.WorldToLoad = GameScene.Saving.Load<RGD_Game>(SaveAndLoad.WorldPath + SaveAndLoad.CurrentGameFileName);
        GameManager.IsInNewGame = false;
        Print($"loading {SaveAndLoad.WorldToLoad.name}: {SaveAndLoad.WorldToLoad.behaviours.Count} records");
        states.Clear();
        world = GameScene.Build();
        Run(1f);
        Print($"loaded: raft at {world.raft.transform.position}, player at {world.player.transform.position} with health {world.player.Stats.stat_health.Value}");
        foreach (AI_NetworkBehaviour creature in UnityEngine.Object.FindObjectsOfType<AI_NetworkBehaviour>())
        {
            AI_StateMachine machine = creature.GetComponent<AI_StateMachine>();
            Print($"loaded {creature.behaviourType} at {creature.transform.position}, health {creature.networkEntity.stat_health.Value}, state {Name(machine.currentState)}");
        }
        foreach (Anchor_Stationary loaded in UnityEngine.Object.FindObjectsOfType<Anchor_Stationary>())
        {
            Print($"loaded anchor: at the bottom {loaded.AtBottom}, rope {loaded.JointDistance:0.0} m");
        }
        Print(Engine.Exceptions.Count == 0 ? "done" : $"done, {Engine.Exceptions.Count} script errors");
    }

    private static AI_NetworkBehaviour Spawn(AI_NetworkBehaviourType type, Vector3 position)
    {
        AI_NetworkBehaviour creature = world.entities.CreateAINetworkBehaviour(type, position);
        Network_Entity entity = creature.networkEntity;
        entity.OnDamageTakenEvent += (damage, point, normal, damageType) => Print($"{type} takes {damage} damage, health {entity.stat_health.Value}");
        Print($"{type} spawned at {position}");
        return creature;
    }

    private static void Look(float yaw, float pitch)
    {
        Input.SetAxis("Mouse X", yaw);
        Input.SetAxis("Mouse Y", pitch);
        Engine.RunFrame(GameScene.DeltaTime);
        Input.SetAxis("Mouse X", 0f);
        Input.SetAxis("Mouse Y", 0f);
    }

    private static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.RunFrame(GameScene.DeltaTime);
        Input.SetKey(key, false);
    }

    private static void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0f; t < seconds && (until == null || !until()); t += GameScene.DeltaTime)
        {
            Engine.RunFrame(GameScene.DeltaTime);
            Watch();
        }
    }

    private static void Watch()
    {
        foreach (AI_StateMachine machine in UnityEngine.Object.FindObjectsOfType<AI_StateMachine>())
        {
            AI_State previous;
            states.TryGetValue(machine, out previous);
            if (machine.currentState != previous)
            {
                states[machine] = machine.currentState;
                Print($"{machine.name}: {Name(previous)} -> {Name(machine.currentState)}");
            }
        }
        foreach (StoneDrop stone in UnityEngine.Object.FindObjectsOfType<StoneDrop>().Where(s => stones.Add(s)))
        {
            Print($"a stone is dropped at {stone.transform.position}");
        }
    }

    private static string Name(AI_State state)
    {
        return state == null ? "none" : state.GetType().Name.Replace("AI_State_", string.Empty);
    }

    private static void Print(string text)
    {
        Console.WriteLine($"[{Time.time,6:0.00}s] {text}");
    }
}
