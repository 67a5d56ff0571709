/*
 * Spawns and tracks networked creatures. The host creates sharks, seagulls and AI behaviours with
 * fresh object, behaviour and entity indices and broadcasts a create message, and receivers
 * rebuild the same objects from those messages with the given indices. Every created entity goes
 * into a static list, which is cleared when a scene change starts, and damage messages find their
 * target there by ObjectIndex. Saved AI behaviours are rebuilt when the loader raises its
 * completion event, and a host resuming a save spawns a shark after the late world event if none
 * exists.
 */
using Sirenix.OdinInspector;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Network_Host_Entities : MonoBehaviour_Network, SceneEventInterface
{
	[SerializeField] private AI_NetworkBehaviour[] AINetworkBehaviourPrefabs;
	[SerializeField] private Seagull seagullPrefab;
	[SerializeField] private Shark sharkPrefab;

	private Dravelin_Network network;
	[SerializeField] private bool spawnShark = true;
	public bool spawnSeagulls = true;

	[HideInInspector] public List<RGD_AI_NetworkBehaviour> rgdAINetworkBehaviour = new List<RGD_AI_NetworkBehaviour>();
	/// <summary>
	/// Static, so the list is shared by all instances and outlives this component; it is emptied
	/// only on SceneChange_Start.
	/// </summary>
	static List<Network_Entity> networkEntities = new List<Network_Entity>();
	private void Awake()
	{
		ComponentManager<Network_Host_Entities>.Value = this;

		if (Dravelin_Network.IsHost && !GameManager.IsInNewGame)
		{
			// Only a host resuming a saved game listens for this event; in a new game the shark is
			// spawned in Start instead.
			Dravelin_Network.OnWorldReceivedLate += CheckSharkRespawn;
		}
		SaveAndLoad.LoadAINetworkBehavioursComplete += RestoreAINetworkBehaviours;
	}

	private void OnDestroy()
	{
		// Unsubscribing stops later loads from invoking a destroyed component.
		SaveAndLoad.LoadAINetworkBehavioursComplete -= RestoreAINetworkBehaviours;
	}

	/// <summary>
	/// Saved creatures come back with their indices, and each gets its record.
	/// </summary>
	private void RestoreAINetworkBehaviours(List<RGD_AI_NetworkBehaviour> rgdBehaviours)
	{
		foreach (RGD_AI_NetworkBehaviour rgd in rgdBehaviours)
		{
			// The argument order here is object, behaviour, then entity index. A type with no
			// matching prefab returns null and is skipped, so OnRestore runs only on objects that
			// were created.
			AI_NetworkBehaviour created = CreateAINetworkBehaviour(rgd.behaviourType, rgd.Position.Value, rgd.objectIndex, rgd.behaviourIndex, rgd.entityObjectIndex);
			if (created != null)
			{
				created.OnRestore(rgd);
			}
		}
	}
	private void Start()
	{
		network = ComponentManager<Dravelin_Network>.Value;

		if (Dravelin_Network.IsHost)
		{
			if (GameManager.IsInNewGame)
			{
				NetworkUpdateManager.SetIndexForBehaviour(this);
				NetworkUpdateManager.AddBehaviour(this);
			}
			// The shark spawns for a new game, or for a quick start that is not loading a save.
			// The first two index arguments are the entity and object indices, and both are drawn
			// fresh.
			if (GameManager.IsInNewGame || (GameManager.QuickStartGame && !SingletonGeneric<GameManager>.Singleton.loadGameQuickStart))
			{
				if (spawnShark) CreateShark(GetSharkSpawnPosition(), SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
			}
		}
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.SceneChange_Start)
		{
			// Without this, entries from the old scene would still be returned by
			// GetEntityFromIndex after the switch.
			networkEntities.Clear();
		}
	}

	public static void AddNetworkEntity(Network_Entity entity)
	{
		networkEntities.Add(entity);
	}

	public static void RemoveNetworkEntity(Network_Entity entity)
	{
		// Null or unlisted entities are ignored. Remove drops only the first occurrence, so an
		// entity that was added twice stays listed once.
		if (networkEntities != null && entity != null && networkEntities.Contains(entity))
		{
			networkEntities.Remove(entity);
		}
	}

	public static Network_Entity GetEntityFromIndex(uint objectIndex)
	{
		// Returns the first entity whose index matches, or null when none does, so callers must
		// check for null.
		return networkEntities.Find((e) => e.ObjectIndex == objectIndex);
	}

	public Seagull CreateSeagull(Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
	{
		if (network == null)
		{
			network = ComponentManager<Dravelin_Network>.Value;
		}

		Seagull seagull = Instantiate(seagullPrefab, position, Quaternion.identity);
		seagull.ObjectIndex = objectIndex;
		seagull.BehaviourIndex = behaviourIndex;
		NetworkUpdateManager.AddBehaviour(seagull);

		// The entity and its pickup share the same entity index before the pickup is tracked.
		seagull.entityComponent.ObjectIndex = entityObjectIndex;
		seagull.pickupItem.networkID.ObjectIndex = entityObjectIndex;
		PickupObjectManager.StartTrackingPickup(seagull.pickupItem.networkID);

		AddNetworkEntity(seagull.entityComponent);

		// Only the host broadcasts; a client calling this from Deserialize creates the seagull
		// locally without sending anything.
		if (Dravelin_Network.IsHost)
		{
			network.RPC(new Message_Seagull_Create(Messages.Seagull_Create, this, seagull), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

		return seagull;
	}

	/// <summary>
	/// Waits timeDelay seconds and then spawns; it runs only when started as a coroutine.
	/// </summary>
	public IEnumerator CreateShark(float timeDelay, Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
	{
		yield return new WaitForSeconds(timeDelay);
		CreateShark(position, entityObjectIndex, objectIndex, behaviourIndex);
	}
	public Shark CreateShark(Vector3 position, uint entityObjectIndex, uint objectIndex, uint behaviourIndex)
	{
		// Vector3.zero means "no position given" and is replaced by a random spawn point.
		// CheckSharkRespawn relies on this, and it also means a shark cannot be placed exactly at
		// the origin.
		if (position == Vector3.zero) position = GetSharkSpawnPosition();

		if (network == null)
		{
			network = ComponentManager<Dravelin_Network>.Value;
		}

		GameObject sharkObj = Instantiate(sharkPrefab.gameObject, position, Quaternion.identity);
		Shark shark = sharkObj.GetComponent<Shark>();
		shark.ObjectIndex = objectIndex;
		shark.BehaviourIndex = behaviourIndex;
		NetworkUpdateManager.AddBehaviour(shark);

		shark.entityComponent.ObjectIndex = entityObjectIndex;

		AddNetworkEntity(shark.entityComponent);

		if (Dravelin_Network.IsHost)
		{
			network.RPC(new Message_Shark_Create(Messages.Shark_Create, this, shark), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}

		return shark;
	}

	private void CheckSharkRespawn()
	{
		if (!spawnShark) return;

		// A new shark is created only when no Shark exists anywhere in the scene.
		Shark shark = FindObjectOfType<Shark>();

		if (shark == null)
		{
			CreateShark(Vector3.zero, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());
		}
	}

	public AI_NetworkBehaviour CreateAINetworkBehaviour(AI_NetworkBehaviourType behaviourType, Vector3 position)
	{
		// On a client this returns null and creates nothing. The host draws fresh indices, builds
		// the behaviour locally, then sends its type, position, indices and current health.
		if (Dravelin_Network.IsHost)
		{
			AI_NetworkBehaviour createdEnemy = CreateAINetworkBehaviour(behaviourType, position, SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex(), SaveAndLoad.GetUniqueObjectIndex());

			if (createdEnemy == null) return null;

			Message_HostEntities_CreateAINetworkBehaviour msg = new Message_HostEntities_CreateAINetworkBehaviour(Messages.HostEntities_CreateAINetworkBehaviour, this, position, createdEnemy);

			if (network == null)
			{
				network = ComponentManager<Dravelin_Network>.Value;
			}

			network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			return createdEnemy;
		}

		return null;
	}

	/// <summary>
	/// Unlike CreateShark, which takes the entity index first, this takes object, behaviour, then
	/// entity index; its local variable network hides the field of the same name.
	/// </summary>
	private AI_NetworkBehaviour CreateAINetworkBehaviour(AI_NetworkBehaviourType behaviourType, Vector3 position, uint objectIndex, uint behaviourIndex, uint entityObjectIndex)
	{
		AI_NetworkBehaviour network = GetNetworkBehaviourPrefabFromType(behaviourType);

		if (network == null)
		{
			Debug.LogError("Could not find a networkbehaviour with type " + behaviourType + " in network entity list", gameObject);
			return null;
		}

		AI_NetworkBehaviour createdNetwork = (AI_NetworkBehaviour)Instantiate(network, position, Quaternion.identity);

		createdNetwork.SetNetworkIndexes(objectIndex, behaviourIndex, entityObjectIndex);

		NetworkUpdateManager.AddBehaviour(createdNetwork);
		AddNetworkEntity(createdNetwork.networkEntity);
		return createdNetwork;
	}

	private AI_NetworkBehaviour GetNetworkBehaviourPrefabFromType(AI_NetworkBehaviourType behaviourType)
	{
		if (AINetworkBehaviourPrefabs == null) return null;

		// A linear search that returns the first prefab whose type matches, so if types repeat,
		// only the earliest entry is used.
		for (int i = 0; i < AINetworkBehaviourPrefabs.Length; i++)
		{
			if (AINetworkBehaviourPrefabs[i].behaviourType == behaviourType)
			{
				return AINetworkBehaviourPrefabs[i];
			}
		}

		return null;
	}

	public Vector3 GetSharkSpawnPosition()
	{
		// Without a GameManager singleton the pivot falls back to the origin. With pivot (0,0,0)
		// and circle components 0.5 and -0.2, the point is (5, -10, -2); it is always 10 below the
		// pivot, and each horizontal offset stays within ±10.
		Vector3 lockedDivingPosition = SingletonGeneric<GameManager>.Singleton != null ? SingletonGeneric<GameManager>.Singleton.lockedPivot.position : Vector3.zero;
		Vector3 spawnPosition = lockedDivingPosition + Vector3.down * 10f + new Vector3(Random.insideUnitCircle.x, 0f, Random.insideUnitCircle.y) * 10f;

		return spawnPosition;
	}

	public override RGD Serialize_Save()
	{
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkEntities, this);
	}

	/// <summary>
	/// The joining-peer snapshot starts with the CreateHostNetworkEntities marker, followed by one
	/// create message for each Seagull and each Shark found in the scene.
	/// </summary>
	public override void Serialize_Create()
	{
		AddMessage(new Message_NetworkBehaviour(Messages.CreateHostNetworkEntities, this));

		Seagull[] seagulls = FindObjectsOfType<Seagull>();

		foreach (Seagull seagull in seagulls)
		{
			AddMessage(new Message_Seagull_Create(Messages.Seagull_Create, this, seagull));
		}

		Shark[] sharks = FindObjectsOfType<Shark>();

		foreach (Shark shark in sharks)
		{
			AddMessage(new Message_Shark_Create(Messages.Shark_Create, this, shark));
		}
	}

	/// <summary>
	/// Only a damage message whose entity is found returns true; every other path returns false.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.type)
		{
			case Messages.HostEntities_CreateAINetworkBehaviour:
				Message_HostEntities_CreateAINetworkBehaviour createAIMessage = msg as Message_HostEntities_CreateAINetworkBehaviour;
				AI_NetworkBehaviour createdAINetworkBehaviour = CreateAINetworkBehaviour(
					createAIMessage.behaviourType,
					createAIMessage.Position.Value,
					createAIMessage.behaviourObjectIndex,
					createAIMessage.behaviourBehaviourIndex,
					createAIMessage.behaviourEntityObjectIndex
				);

				if (createdAINetworkBehaviour != null)
				{
					// The host's health snapshot is copied so the receiver's copy starts with the
					// same health.
					createdAINetworkBehaviour.networkEntity.stat_health.Value = createAIMessage.entityHealth;
				}

				return false;
			case Messages.Seagull_Create:
				Message_Seagull_Create seagullMessage = msg as Message_Seagull_Create;
				CreateSeagull(seagullMessage.Position, seagullMessage.seagullEntityObjectIndex, seagullMessage.seagullObjectIndex, seagullMessage.seagullBehaviourIndex);
				return false;
			case Messages.Shark_Create:
				Message_Shark_Create sharkMessage = msg as Message_Shark_Create;
				Shark createdShark = CreateShark(sharkMessage.rgdShark.Position.Value, sharkMessage.rgdShark.entityObjectIndex, sharkMessage.rgdShark.objectIndex, sharkMessage.rgdShark.behaviourIndex);
				// The shark is built from the record's position and indices first, and the rest of
				// its saved state is applied afterwards.
				sharkMessage.rgdShark.RestoreShark(createdShark);
				return false;
			case Messages.DamageEntity:
				Message_NetworkEntity_Damage networkDamageMessage = msg as Message_NetworkEntity_Damage;
				// An index with no matching entity applies no damage and returns false.
				Network_Entity entity = GetEntityFromIndex(networkDamageMessage.entityObjectIndex);
				if (entity != null)
				{
					entity.Damage(networkDamageMessage.damage, networkDamageMessage.HitPosition, networkDamageMessage.HitNormal, networkDamageMessage.damageType);
					return true;
				}
				return false;
		}

		return false;
	}
}

[System.Serializable]
public class Message_HostEntities_CreateAINetworkBehaviour : Message_NetworkBehaviour
{
	public AI_NetworkBehaviourType behaviourType;
	public SerializableVector3 Position;
	public uint behaviourObjectIndex;
	public uint behaviourBehaviourIndex;
	public uint behaviourEntityObjectIndex;
	public float entityHealth;

	/// <summary>
	/// Stores the given position rather than the behaviour's transform, and the health is read at
	/// construction time.
	/// </summary>
	public Message_HostEntities_CreateAINetworkBehaviour(Messages type, MonoBehaviour_Network behaviour, Vector3 position, AI_NetworkBehaviour networkBehaviour) : base(type, behaviour)
	{
		this.Position = new SerializableVector3(position);
		this.behaviourType = networkBehaviour.behaviourType;
		this.behaviourObjectIndex = networkBehaviour.ObjectIndex;
		this.behaviourBehaviourIndex = networkBehaviour.BehaviourIndex;
		this.behaviourEntityObjectIndex = networkBehaviour.networkEntity.ObjectIndex;
		this.entityHealth = networkBehaviour.networkEntity.stat_health.Value;
	}
}
