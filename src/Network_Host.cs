/*
 * Keeps the world state in step between host and peers: only the host runs the network tick, and
 * its messages carry water offset and time, sky time, day count, play time, research state, raft
 * placement, landmarks, weather and texts. Deserialize applies each message type on the receiver,
 * and shift counts are copied there only on non-hosts. DamageEntity applies damage on the host and
 * relays it, or forwards the request to the host from a client.
 */
using UnityEngine;
using Steamworks;
using Sirenix.OdinInspector;

public class Network_Host : MonoBehaviour_NetworkTick
{
	public Network_Water water;
	public Raft raft;
	public RaftCollisionManager raftCollisionManager;
	[HideInInspector] public AzureSkyController skyController;
	[Header("References")]

	[Space(20f)]
	public ObjectSpawnerManager spawnerManager;
	public WorldManager worldManager;
	public TextWriterManager textWriterManager;
	[SerializeField, ReadOnly] private Network_Host_Entities entities;
	[ReadOnly] public WeatherManager weatherManager;

	private Dravelin_Network network;

	private void Awake()
	{
		// Set in Awake so lookups through ComponentManager from other Start methods can find this
		// instance.
		ComponentManager<Network_Host>.Value = this;
	}

	private void Start()
	{
		if (water == null)
		{
			water = FindObjectOfType<Network_Water>();
		}

		skyController = ComponentManager<AzureSkyController>.Value;
		// Start relies on ComponentManager<Dravelin_Network> already being set, because network is
		// dereferenced two lines later without a null check.
		network = ComponentManager<Dravelin_Network>.Value;
		weatherManager = ComponentManager<WeatherManager>.Value;
		network.hostNetwork = this;

		// Only a host starting a new game assigns an index and registers here; in a loaded game or
		// on a client this Start registers nothing.
		if (Dravelin_Network.IsHost && GameManager.IsInNewGame)
		{
			NetworkUpdateManager.SetIndexForBehaviour(this);
			NetworkUpdateManager.AddBehaviour(this);
		}
	}

	private void Update()
	{
		// Clients do not advance the tick here; they receive the host's state through Deserialize.
		if (Dravelin_Network.IsHost)
		{
			UpdateNetworkTick();
		}
	}

	public void DamageEntity(Network_Entity entity, Transform hitTransform, float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
	{
		// With friendly fire off, player-on-player damage is dropped before any message is built,
		// on host and client alike.
		if (!GameManager.FriendlyFire && entity.entityType == EntityType.Player && damageType == EntityType.Player)
		{
			return;
		}

		float headDamageMultiplier = 3f;
		float chestDamageMultiplier = 2f;
		float finalDamage = damage;

		// Damage is scaled by the hit tag: a 10 damage hit on "Entity_Head" becomes 30, on
		// "Entity_Chest" 20, and any other tag or a null transform leaves it at 10.
		if (hitTransform != null)
		{
			if (hitTransform.tag == "Entity_Head")
			{
				finalDamage = damage * headDamageMultiplier;
			}
			else if (hitTransform.tag == "Entity_Chest")
			{
				finalDamage = damage * chestDamageMultiplier;
			}
		}

		// In Creative mode, non-player entities take zero damage, whatever the multiplier, while
		// players still take full damage.
		if (entity.entityType != EntityType.Player && GameManager.GameMode == GameMode.Creative)
		{
			finalDamage = 0f;
		}

		// The message is tagged with the entities component, not this one, so it is handled by
		// Network_Host_Entities.Deserialize, which looks the entity up by ObjectIndex.
		Message_NetworkEntity_Damage msg = new Message_NetworkEntity_Damage(Messages.DamageEntity, entities, entity.ObjectIndex, finalDamage, hitPoint, hitNormal, damageType);

		// The host damages its own copy and then sends to all others; a client only sends to the
		// host and applies nothing locally here.
		if (Dravelin_Network.IsHost)
		{
			entity.Damage(finalDamage, hitPoint, hitNormal, damageType);
			network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_NetworkBehaviour(RGDType.NetworkBehaviour_NetworkHost, this);
	}

	/// <summary>
	/// Builds the full snapshot for a joining peer: CreateHostNetwork first, then world, raft,
	/// landmark, weather (with the instant flag true) and text state, each read at the moment it is
	/// queued.
	/// </summary>
	public override void Serialize_Create()
	{
		AddMessage(new Message_NetworkBehaviour(Messages.CreateHostNetwork, this));
		AddMessage(new Message_WorldInfo_Create(Messages.WorldInfo_Create, this, water, skyController, worldManager.shiftCounter));
		AddMessage(new Message_Raft(Messages.Raft_Create, this, raft, raftCollisionManager));
		AddMessage(new Message_WorldManager_CreateLandmarks(Messages.WorldManager_CreateLandmarks, this));
		AddMessage(new Message_WeatherManager_SetWeather(Messages.WeatherManager_SetWeather, this, weatherManager.GetCurrentWeatherIndex(), true));
		AddMessage(new Message_TextWriter_Create(Messages.TextWriter_Create, this, textWriterManager));
	}

	/// <summary>
	/// Per-tick updates resend only water time, sky time and raft state; landmarks, weather and
	/// texts go out only at creation.
	/// </summary>
	public override void Serialize_Update()
	{
		AddMessage(new Message_WorldInfo_Update(Messages.WorldInfo_Update, this, water, skyController));
		AddMessage(new Message_Raft(Messages.Raft_Update, this, raft, raftCollisionManager));
	}

	/// <summary>
	/// Every case returns false, as does an unmatched type. The casts use as, so a message whose
	/// type tag does not match its class becomes null and throws at the first field access.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.type)
		{
			case Messages.WorldInfo_Create:
				Message_WorldInfo_Create worldInfoCreateMsg = msg as Message_WorldInfo_Create;
				water.transform.position = new Vector3(worldInfoCreateMsg.waterXpos, 0f, worldInfoCreateMsg.waterZpos);
				water.SetWaterTime(worldInfoCreateMsg.waterTime);
				skyController.AzureSetTime(worldInfoCreateMsg.timeOfDay, skyController.Azure_DayCycle);
				WorldManager.DayCounter = worldInfoCreateMsg.dayCounter;
				GameManager.TimePlayed = worldInfoCreateMsg.timePlayedSeconds;
				worldInfoCreateMsg.rgdResearchInfo.RestoreResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
				// A host keeps its own shift count; a client stores the host's value in
				// recievedShiftCount, not in shiftCounter.
				if (!Dravelin_Network.IsHost)
				{
					worldManager.recievedShiftCount = worldInfoCreateMsg.shiftCount;
				}
				return false;
			case Messages.WorldInfo_Update:
				Message_WorldInfo_Update worldInfoUpdateMsg = msg as Message_WorldInfo_Update;
				water.SetNetworkWaterTime(worldInfoUpdateMsg.waterTime);
				skyController.AzureSetTime(worldInfoUpdateMsg.timeOfDay, skyController.Azure_DayCycle);
				return false;
			case Messages.Raft_Create:
				Message_Raft raftCreateMsg = msg as Message_Raft;
				Transform raftTransform = raft.transform;
				// Raft height is forced to 0, and only the collision manager is given the yaw; the
				// raft transform gets position only.
				Vector3 newRaftPosition = new Vector3(raftCreateMsg.xPos, 0f, raftCreateMsg.zPos);
				raftCollisionManager.transform.position = newRaftPosition;
				raftTransform.position = newRaftPosition;
				raftCollisionManager.transform.eulerAngles = new Vector3(0f, raftCreateMsg.yRot, 0f);
				return false;
			case Messages.Raft_Update:
				Message_Raft raftUpdateMsg = msg as Message_Raft;
				if (raft != null)
				{
					raft.SetNetworkProperties(raftUpdateMsg);
				}
				return false;
			case Messages.WorldManager_ResetWorldToCenter:
				Message_WorldManager_Shift worldManagerShiftMsg = msg as Message_WorldManager_Shift;
				worldManager.ResetToCenter(worldManagerShiftMsg.offsetX, worldManagerShiftMsg.offsetZ);
				// The offsets are applied on every receiver, but the new shift counter is adopted
				// only on clients.
				if (!Dravelin_Network.IsHost)
				{
					worldManager.shiftCounter = worldManagerShiftMsg.newShiftCount;
				}
				return false;
			case Messages.WorldManager_CreateLandmarks:
				Message_WorldManager_CreateLandmarks worldManagerCreateLandmarksMsg = msg as Message_WorldManager_CreateLandmarks;
				worldManager.RestoreLandmarks(worldManagerCreateLandmarksMsg);
				return false;
			case Messages.WeatherManager_SetWeather:
				Message_WeatherManager_SetWeather weatherManagerSetWeatherMsg = msg as Message_WeatherManager_SetWeather;
				weatherManager.SetWeather(weatherManagerSetWeatherMsg.weatherIndex, weatherManagerSetWeatherMsg.instant);
				return false;
			case Messages.TextWriter_Create:
				textWriterManager.RestoreTexts(msg as Message_TextWriter_Create);
				return false;
		}

		return false;
	}
}

[System.Serializable]
public class Message_WorldInfo_Create : Message_NetworkBehaviour
{
	public float waterXpos;
	public float waterZpos;
	public float waterTime;
	public float timeOfDay;
	public int shiftCount;
	public int dayCounter;
	public float timePlayedSeconds;
	public RGD_ResearchTableWorld rgdResearchInfo;

	/// <summary>
	/// Values are captured when the message is constructed, so changes made to water, sky, day
	/// count or research after that are not carried.
	/// </summary>
	public Message_WorldInfo_Create(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController, int shiftCount) : base(type, behaviour)
	{
		this.waterXpos = water.transform.position.x;
		this.waterZpos = water.transform.position.z;
		this.waterTime = water.WaterTime;
		this.timeOfDay = skyController.Azure_Timeline;
		this.shiftCount = shiftCount;
		this.dayCounter = WorldManager.DayCounter;
		this.timePlayedSeconds = GameManager.TimePlayed;
		this.rgdResearchInfo = new RGD_ResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
	}
}

[System.Serializable]
public class Message_WorldInfo_Update : Message_NetworkBehaviour
{
	public float waterTime;
	public float timeOfDay;

	public Message_WorldInfo_Update(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController) : base(type, behaviour)
	{
		this.waterTime = water.WaterTime;
		this.timeOfDay = skyController.Azure_Timeline;
	}
}

[System.Serializable]
public class Message_Raft : Message_NetworkBehaviour
{
	public float xPos;
	public float zPos;
	public float yRot;
	public float velocity;

	/// <summary>
	/// Position and yaw are read from the collision manager rather than the raft, which is also
	/// where Raft_Create writes them back. Velocity holds the squared speed: a velocity of (3,0,4)
	/// is stored as 25.
	/// </summary>
	public Message_Raft(Messages type, MonoBehaviour_Network behaviour, Raft raft, RaftCollisionManager raftCollisionManager) : base(type, behaviour)
	{
		xPos = raftCollisionManager.transform.position.x;
		zPos = raftCollisionManager.transform.position.z;
		yRot = raftCollisionManager.transform.eulerAngles.y;
		velocity = raft.Velocity.sqrMagnitude;
	}
}

[System.Serializable]
public class Message_NetworkEntity_Damage : Message_NetworkBehaviour
{
	public EntityType damageType;
	private float posX, posY, posZ;
	public uint entityObjectIndex;
	public float damage;
	private float hitNormalX, hitNormalY, hitNormalZ;

	/// <summary>
	/// Hit position and normal are each stored as three floats; the properties rebuild a Vector3 on
	/// read, and their private setters mean only the constructor fills them.
	/// </summary>
	public Message_NetworkEntity_Damage(Messages type, MonoBehaviour_Network behaviour, uint entityObjectIndex, float damage, Vector3 hitPosition, Vector3 hitNormal, EntityType damageType) : base(type, behaviour)
	{
		this.entityObjectIndex = entityObjectIndex;
		this.damage = damage;
		this.HitPosition = hitPosition;
		this.HitNormal = hitNormal;
		this.damageType = damageType;
	}

	public Vector3 HitPosition
	{
		get
		{
			Vector3 GetNormal = new Vector3(posX, posY, posZ);
			return GetNormal;
		}
		private set
		{
			posX = value.x;
			posY = value.y;
			posZ = value.z;
		}
	}

	public Vector3 HitNormal
	{
		get
		{
			Vector3 GetNormal = new Vector3(hitNormalX, hitNormalY, hitNormalZ);
			return GetNormal;
		}
		private set
		{
			hitNormalX = value.x;
			hitNormalY = value.y;
			hitNormalZ = value.z;
		}
	}
}
