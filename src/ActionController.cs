using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The central component of a character: it owns the agents (AI, animation, move, avatar...), the
/// attributes and the configs, and turns commands from AI and input into actions.
/// </summary>
public class ActionController : EWObject
{
	#region logger
	private class Logger : LoggerSingleton<ActionController.Logger>
	{
		public Logger()
		{
			SetLoggerName("AI.AC");
		}
	}
	#endregion

	public delegate void FUNCTION_INT(int value);
	public delegate void FUNCTION_FLOAT(float value);
	public delegate void FUNCTION_HIT_INFO(AttackResultInfo info);

	/// <summary>
	/// The warning mark shown over an actor (AnimWarning); one for all actors, the level clears it.
	/// </summary>
	public static GameObject _warningObjNode;
	public static string _warningObjPath = "Assets/Prefab/FX/fx_warning.prefab";

	public FUNCTION_FLOAT _onRunUpdate;
	public FUNCTION_INT _onAttackEnter;
	public FUNCTION_INT _onSkillEnter;
	public FUNCTION_INT _onSkillQuit;
	public FUNCTION_HIT_INFO _onHitInfo;

	/// <summary>
	/// The logic object (AI, states, agents) under this actor.
	/// </summary>
	public GameObject _agent;

	/// <summary>
	/// The points bullets leave from (ACFire, ACGetFirePortIndex by name), each with its bullet.
	/// </summary>
	public FirePortInfo[] _firePorts = new FirePortInfo[0];

	[System.Serializable]
	public class FirePortInfo
	{
		public string _name;
		public Transform _port;
		public EWBullet _bulletPrefab;
	}

	public Vector3 spawnLocation;
	public float spawnOrientationY;
	public bool bloodFXEnabled = true;

	#region attributes
	public ACAttributeHP _attrHP;
	public ACAttributeEnergy _attrEnergy;
	public ACAttributeAttack _attrAttack;
	public ACAttributeDefense _attrDefense;
	public ACAttributeMoveSpeed _attrMoveSpeed;
	public ACAttributeAnimMoveSpeed _attrAnimMoveSpeed;
	public ACAttributeAnimPlaySpeed _attrAnimPlaySpeed;
	public ACAttributeCriticalRate _attrCritRate;
	public ACAttributeCriticalValue _attrCritValue;
	public ACAttributeDeflectRate _attrDflRate;
	public ACAttributeDeflectValue _attrDflValue;
	public ACAttributeResillienceRate _attrRslRate;
	public ACAttributeResillienceValue _attrRslValue;
	public ACAttributePreciseRate _attrPrcRate;
	public ACAttributeTotalBoost _attrTotalBst;
	public ACAttributeTotalReduce _attrTotalRdc;
	public ACAttributeChangeFormPoint _attrCFP;
	/// <summary>
	/// Element boost and reduction, indexed by ELEMENT_TYPE; the NONE slot stays empty.
	/// </summary>
	public ACAttributeFloat[] _elemBstArray;
	public ACAttributeFloat[] _elemRdcArray;
	protected List<ACAttributeBase> _attrList = new List<ACAttributeBase>();
	#endregion

	#region agents
	protected AIAgent _agtAI;
	protected MoveAgent _agtMove;
	protected EWAniController _agtAnim;
	protected AvatarController _agtAvatar;
	protected VisualGhostAgent _agtVisualGhost;
	protected EquipmentsAgent _agtGear;
	protected AniSpeedAgent _agtAnimSpeed;
	protected AttackAgent _agtAttack;
	protected DiscoverAgent _agtDiscover;
	protected AntiCheatAgent _agtAntiCheat;
	protected PassiveSkillAgent _agtPassiveSkill;
	#endregion

	protected ACAssetData _configAssetData;
	protected bool _cacheCreated;
	protected bool _isSpawned;
	protected bool _toSpawn;
	protected bool _isDead;
	protected bool _inTown;
	protected bool _ignoreGravity;
	protected bool _disableNavMeshAgent;
	protected bool _movePaused;
	protected bool _displayed = true;
	protected ActionController _prevAttackTarget;
	protected ActionController _lastInflictor;
	protected EW_HIT_TYPE _curWeaponHitType = EW_HIT_TYPE.NONE;
	protected float _curWeaponEffectTime;
	protected float _curAngleSpeed;
	protected Collider[] _colliders;
	/// <summary>
	/// Body parts whose hits are refused (ACEnableHurtPart); MAX stands for all parts.
	/// </summary>
	protected Dictionary<EW_BODY_PART, bool> _hurtPartEnabled = new Dictionary<EW_BODY_PART, bool>();
	protected EW_EQUIPMENTS_TYPE _curWeaponType = EW_EQUIPMENTS_TYPE.MAX;
	protected float _weaponRotateSpeed;
	protected EW_EQUIPMENTS_TYPE _weaponRotateType = EW_EQUIPMENTS_TYPE.MAX;

	#region create
	/// <summary>
	/// Builds an actor from a model prefab and a logic prefab: the model is the root and carries the
	/// ActionController, the logic (AI, agents) hangs under it.
	/// </summary>
	public static GameObject CreateACObject(GameObject modelPrefab, GameObject logicPrefab)
	{
		if (modelPrefab == null)
		{
			return null;
		}
		GameObject go = Object.Instantiate(modelPrefab) as GameObject;
		go.name = modelPrefab.name;
		AttachLogic(go, logicPrefab);
		return go;
	}

	/// <summary>
	/// Builds an actor whose model is combined from skinned parts: the base prefab of the asset is the
	/// root, the asset is kept for the animator (ACConfigAssetData).
	/// </summary>
	public static GameObject CreateACSkinnedObject(ACAssetData assetData, GameObject logicPrefab)
	{
		if (assetData == null)
		{
			return null;
		}
		GameObject basePrefab = EWDataManager.Instance.LoadData(assetData._basePrefabPath) as GameObject;
		GameObject go = basePrefab != null ? Object.Instantiate(basePrefab) as GameObject : new GameObject(assetData.name);
		ActionController ac = AttachLogic(go, logicPrefab);
		ac._configAssetData = assetData;
		return go;
	}

	private static ActionController AttachLogic(GameObject go, GameObject logicPrefab)
	{
		GameObject logic = null;
		if (logicPrefab != null)
		{
			logic = Object.Instantiate(logicPrefab) as GameObject;
			logic.name = logicPrefab.name;
			logic.transform.parent = go.transform;
			logic.transform.localPosition = Vector3.zero;
			logic.transform.localRotation = Quaternion.identity;
		}
		ActionController ac = go.GetComponent<ActionController>();
		if (ac == null && logic != null)
		{
			ActionController logicAC = logic.GetComponent<ActionController>();
			ac = go.AddComponent<ActionController>();
			if (logicAC != null)
			{
				ac._logEnabled = logicAC._logEnabled;
				ac.DataConfig = logicAC.DataConfig;
				Object.Destroy(logicAC);
			}
		}
		else if (ac == null)
		{
			ac = go.AddComponent<ActionController>();
		}
		ac._agent = logic;
		ac.FindAgents();
		return ac;
	}
	#endregion

	#region configs
	public ACDataConfig ACDataConfig
	{
		get { return _dataConfig as ACDataConfig; }
		set { _dataConfig = value; }
	}

	public ACDebugConfig ACDebugConfig { get { return ACDataConfig._debugConfig; } }
	public ACBasicConfig ACBasicConfig { get { return ACDataConfig._basicConfig; } }
	public ACAnimConfig ACAnimConfig { get { return ACDataConfig._animConfig; } }
	public ACSpawnConfig ACSpawnConfig { get { return ACDataConfig._spawnConfig; } }
	public ACDespawnConfig ACDespawnConfig { get { return ACDataConfig._despawnConfig; } }
	public ACAttributeConfig ACAttrConfig { get { return ACDataConfig._attributeConfig; } }
	public ACSummonConfig ACSummonConfig { get { return ACDataConfig._summonConfig; } }
	public ACAssetData ACConfigAssetData { get { return _configAssetData; } }
	#endregion

	#region agents access
	public AIAgent agtAI { get { return _agtAI; } }
	public MoveAgent agtMove { get { return _agtMove; } }
	public EWAniController agtAnim { get { return _agtAnim; } }
	public AvatarController agtAvatar { get { return _agtAvatar; } }
	public VisualGhostAgent agtVisualGhost { get { return _agtVisualGhost; } }
	public EquipmentsAgent agtGear { get { return _agtGear; } }
	public AniSpeedAgent agtAnimSpeed { get { return _agtAnimSpeed; } }
	public AttackAgent agtAttack { get { return _agtAttack; } }
	public DiscoverAgent agtDiscover { get { return _agtDiscover; } }
	public AntiCheatAgent agtAntiCheat { get { return _agtAntiCheat; } }
	#endregion

	#region roles
	protected AC_BASECONF_TYPE ConfigType
	{
		get { return (ACDataConfig != null && ACDataConfig._basicConfig != null) ? ACDataConfig._basicConfig._configType : AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC; }
	}

	public bool IsLocalPlayer
	{
		get { return ConfigType == AC_BASECONF_TYPE.BATTLE_PLAYER_LOCAL || ConfigType == AC_BASECONF_TYPE.TOWN_PLAYER_LOCAL; }
	}

	public bool IsRemotePlayer
	{
		get { return ConfigType == AC_BASECONF_TYPE.TOWN_AI_PLAYER; }
	}

	public bool IsPlayer
	{
		get { return IsLocalPlayer || IsRemotePlayer; }
	}

	public bool IsAIFollower
	{
		get { return _agtAI is AiNormalFollower; }
	}

	public bool IsAIInteractiveElement
	{
		get { return ConfigType == AC_BASECONF_TYPE.BATTLE_AI_INTERACTIVE; }
	}

	public bool IsAIEnemy
	{
		get { return !IsPlayer && !IsAIFollower && !IsAIInteractiveElement; }
	}

	/// <summary>
	/// An enemy that fights like a player character (MC battle).
	/// </summary>
	public bool IsMCBattle
	{
		get { return ConfigType == AC_BASECONF_TYPE.BATTLE_AI_ENEMY_MC; }
	}

	public bool IsPrefabAC
	{
		get { return ACDataConfig != null && ACDataConfig._isPrefab; }
	}

	public EW_AC_FACTIOH_TYPE Faction
	{
		get { return ACBasicConfig._faction; }
	}

	public bool InTown
	{
		get { return _inTown; }
		set { _inTown = value; }
	}

	/// <summary>
	/// The hit strength of this actor's attacks: elite actors hit harder.
	/// </summary>
	public int CharacterStrength
	{
		get { return (int)ACBasicConfig._eliteType; }
	}
	#endregion

	#region state
	public bool IsSpawned { get { return _isSpawned; } }

	public bool IsAlive
	{
		get { return _attrHP != null && _attrHP.CurValue > 0 && !_isDead; }
	}

	/// <summary>
	/// HP is gone but the actor has not died yet.
	/// </summary>
	public bool ShouldDie
	{
		get { return _attrHP != null && _attrHP.CurValue <= 0; }
	}

	public int HP
	{
		get { return _attrHP != null ? _attrHP.CurValue : 0; }
		set
		{
			if (_attrHP == null)
			{
				return;
			}
			int prevHP = _attrHP.CurValue;
			_attrHP.CurValue = value;
			OnHPChanged(prevHP);
		}
	}

	public float HPPerc
	{
		get { return _attrHP != null ? _attrHP.Percentage : 0f; }
	}

	public ActionController TargetAC
	{
		get { return _agtAI != null ? _agtAI.ACTarget : null; }
		set
		{
			if (_agtAI != null)
			{
				_agtAI.ACTarget = value;
			}
		}
	}

	public ActionController PrevAttackTarget
	{
		get { return _prevAttackTarget; }
	}

	public Vector3 curACPos
	{
		get { return ThisTransform.position; }
	}

	public int ACCurAnimHash
	{
		get { return _agtAnim != null ? _agtAnim.CurAnimHash : 0; }
	}

	public bool IgnoreGravity
	{
		get { return _ignoreGravity; }
		set { _ignoreGravity = value; }
	}

	public bool DisableNavMeshAgent
	{
		get { return _disableNavMeshAgent; }
		set
		{
			_disableNavMeshAgent = value;
			if (_agtMove != null && value)
			{
				_agtMove.NavEnabled = false;
			}
		}
	}

	public bool MovePaused
	{
		get { return _movePaused; }
		set { _movePaused = value; }
	}

	public EW_HIT_TYPE CurWeaponHitType
	{
		get { return _curWeaponHitType; }
		set { _curWeaponHitType = value; }
	}

	public float CurWeaponEffectTime
	{
		get { return _curWeaponEffectTime; }
		set { _curWeaponEffectTime = value; }
	}

	public float CurAngleSpeed
	{
		get { return _curAngleSpeed; }
		set { _curAngleSpeed = value; }
	}

	public AttackBase ACGetCurrentAttack()
	{
		return _agtAI != null ? _agtAI.CurAttack : null;
	}

	public SuperArmor SuperArmor
	{
		get { return _agtAI != null ? _agtAI.SuperArmor : null; }
	}
	#endregion

	#region speed factors
	public float MoveSpeedFactor0
	{
		get { return _attrMoveSpeed.CurFactor0; }
		set { _attrMoveSpeed.CurFactor0 = value; }
	}

	public float MoveSpeedFactor1
	{
		get { return _attrMoveSpeed.CurFactor1; }
		set { _attrMoveSpeed.CurFactor1 = value; }
	}

	public float AnimPlaySpeedFactor1
	{
		get { return _attrAnimPlaySpeed.CurFactor1; }
		set
		{
			_attrAnimPlaySpeed.CurFactor1 = value;
			ApplyAnimSpeed();
		}
	}

	public float AnimMoveSpeedFactor1
	{
		get { return _attrAnimMoveSpeed.CurFactor1; }
		set { _attrAnimMoveSpeed.CurFactor1 = value; }
	}

	public float AnimMoveSpeedTotalFactor
	{
		get { return _attrAnimMoveSpeed != null ? _attrAnimMoveSpeed.CurValue : 1f; }
	}

	/// <summary>
	/// The play speed of the animation, before the speed factors.
	/// </summary>
	public float AnimPlaySpeed
	{
		get { return _attrAnimPlaySpeed != null ? _attrAnimPlaySpeed.CurValue : 1f; }
		set
		{
			_attrAnimPlaySpeed.CurFactorValue = value;
			ApplyAnimSpeed();
		}
	}

	protected void ApplyAnimSpeed()
	{
		if (_agtAnim != null && _attrAnimPlaySpeed != null)
		{
			_agtAnim.AnimSpeed = _attrAnimPlaySpeed.CurValue;
		}
	}

	public void ACRestoreToDefaultSpeed()
	{
		_attrMoveSpeed.ResetAllValue();
		_attrAnimMoveSpeed.ResetAllValue();
		_attrAnimPlaySpeed.ResetAllValue();
		ApplyAnimSpeed();
	}

	public void ACRevertToDefalutMoveParams()
	{
		_curAngleSpeed = ACAttrConfig._angleSpeed;
		if (_agtMove != null)
		{
			_agtMove.RevertToDefault();
		}
	}
	#endregion

	#region life cycle
	protected override void Awake()
	{
		base.Awake();
		FindAgents();
	}

	protected override void Start()
	{
		base.Start();
		if (ACDataConfig != null && !_cacheCreated)
		{
			ACCreateCache();
		}
		if (ACDataConfig != null && ACSpawnConfig != null && ACSpawnConfig._spawnInStart)
		{
			ACToSpawn();
		}
	}

	protected virtual void OnEnable()
	{
		if (_toSpawn && _cacheCreated)
		{
			ACSpawn();
		}
	}

	protected override void OnDestroy()
	{
		if (ActionControllerManager.Instance != null)
		{
			ActionControllerManager.Instance.UnRegisterAC(this);
		}
		foreach (ACAttributeBase attr in _attrList)
		{
			attr.Destroy();
		}
		base.OnDestroy();
	}

	protected virtual void Update()
	{
		for (int i = 0; i < _attrList.Count; i++)
		{
			_attrList[i].Update();
		}
		if (_weaponRotateSpeed != 0f && _agtGear != null)
		{
			foreach (EWWeapon weapon in _agtGear.CurWeaponList)
			{
				if (weapon != null)
				{
					weapon.transform.Rotate(Vector3.up, _weaponRotateSpeed * Time.deltaTime, Space.Self);
				}
			}
		}
	}

	protected void FindAgents()
	{
		_agtAI = GetComponentInChildren<AIAgent>(true);
		_agtMove = GetComponentInChildren<MoveAgent>(true);
		_agtAnim = GetComponentInChildren<EWAniController>(true);
		_agtAvatar = GetComponentInChildren<AvatarController>(true);
		_agtVisualGhost = GetComponentInChildren<VisualGhostAgent>(true);
		_agtGear = GetComponentInChildren<EquipmentsAgent>(true);
		_agtAnimSpeed = GetComponentInChildren<AniSpeedAgent>(true);
		_agtAttack = GetComponentInChildren<AttackAgent>(true);
		_agtDiscover = GetComponentInChildren<DiscoverAgent>(true);
		_agtAntiCheat = GetComponentInChildren<AntiCheatAgent>(true);
		_agtPassiveSkill = GetComponentInChildren<PassiveSkillAgent>(true);
		if (_agent == null && _agtAI != null)
		{
			_agent = _agtAI.gameObject;
		}
	}

	/// <summary>
	/// Builds the attributes from the config and sets up the agents. The pool calls it once the
	/// config of the instance is ready.
	/// </summary>
	public void ACCreateCache()
	{
		FindAgents();
		CreateAttributes();
		_curAngleSpeed = ACAttrConfig._angleSpeed;

		// The agents of the AI (hurt, target, jump, brain, states) are set up by the AI itself.
		EWAgent[] agents = new EWAgent[] { _agtMove, _agtAnim, _agtAvatar, _agtGear, _agtAnimSpeed, _agtAttack, _agtDiscover,
			_agtAntiCheat, _agtPassiveSkill, _agtVisualGhost, GetComponentInChildren<KeyAgent>(true), GetComponentInChildren<CountAgent>(true),
			GetComponentInChildren<EotAgent>(true), GetComponentInChildren<RageAgent>(true), GetComponentInChildren<NetworkAgent>(true), _agtAI };
		foreach (EWAgent agent in agents)
		{
			if (agent != null)
			{
				agent.InitAgent(this);
			}
		}
		// the gear (its weapons) the actor is built with
		ToEquipAllEquipments();
		_colliders = GetComponentsInChildren<Collider>(true);
		_cacheCreated = true;
	}

	protected void CreateAttributes()
	{
		_attrList.Clear();
		// Assigned before Init, which tells the HUD of the HP it starts with.
		AddAttribute(_attrHP = new ACAttributeHP("HP", this));
		_attrEnergy = AddAttribute(new ACAttributeEnergy("Energy", this));
		_attrAttack = AddAttribute(new ACAttributeAttack("Attack", this));
		_attrDefense = AddAttribute(new ACAttributeDefense("Defense", this));
		_attrMoveSpeed = AddAttribute(new ACAttributeMoveSpeed("MoveSpeed", this));
		_attrAnimMoveSpeed = AddAttribute(new ACAttributeAnimMoveSpeed("AnimMoveSpeed", this));
		_attrAnimPlaySpeed = AddAttribute(new ACAttributeAnimPlaySpeed("AnimPlaySpeed", this));
		_attrCritRate = AddAttribute(new ACAttributeCriticalRate("CriticalRate", this));
		_attrCritValue = AddAttribute(new ACAttributeCriticalValue("CriticalValue", this));
		_attrDflRate = AddAttribute(new ACAttributeDeflectRate("DeflectRate", this));
		_attrDflValue = AddAttribute(new ACAttributeDeflectValue("DeflectValue", this));
		_attrRslRate = AddAttribute(new ACAttributeResillienceRate("ResillienceRate", this));
		_attrRslValue = AddAttribute(new ACAttributeResillienceValue("ResillienceValue", this));
		_attrPrcRate = AddAttribute(new ACAttributePreciseRate("PreciseRate", this));
		_attrTotalBst = AddAttribute(new ACAttributeTotalBoost("TotalBoost", this));
		_attrTotalRdc = AddAttribute(new ACAttributeTotalReduce("TotalReduce", this));
		AddAttribute(_attrCFP = new ACAttributeChangeFormPoint("ChangeFormPoint", this));

		_elemBstArray = new ACAttributeFloat[EW_CONST.MAX_DAMAGE_TYPE];
		_elemRdcArray = new ACAttributeFloat[EW_CONST.MAX_DAMAGE_TYPE];
		// NONE (physical) has no element attribute.
		_elemBstArray[(int)ELEMENT_TYPE.FIRE] = AddAttribute(new ACAttributeFireBoost("FireBoost", this));
		_elemRdcArray[(int)ELEMENT_TYPE.FIRE] = AddAttribute(new ACAttributeFireReduce("FireReduce", this));
		_elemBstArray[(int)ELEMENT_TYPE.ICE] = AddAttribute(new ACAttributeIceBoost("IceBoost", this));
		_elemRdcArray[(int)ELEMENT_TYPE.ICE] = AddAttribute(new ACAttributeIceReduce("IceReduce", this));
		_elemBstArray[(int)ELEMENT_TYPE.LIGHTNING] = AddAttribute(new ACAttributeLightningBoost("LightningBoost", this));
		_elemRdcArray[(int)ELEMENT_TYPE.LIGHTNING] = AddAttribute(new ACAttributeLightningReduce("LightningReduce", this));
		_elemBstArray[(int)ELEMENT_TYPE.POISON] = AddAttribute(new ACAttributePoisonBoost("PoisonBoost", this));
		_elemRdcArray[(int)ELEMENT_TYPE.POISON] = AddAttribute(new ACAttributePoisonReduce("PoisonReduce", this));
	}

	private T AddAttribute<T>(T attr) where T : ACAttributeBase
	{
		attr.Init();
		_attrList.Add(attr);
		return attr;
	}

	/// <summary>
	/// Turns the actor on (taken from the pool) or off (returned to it).
	/// </summary>
	public void ACEnable(bool enable)
	{
		enabled = enable;
		if (_agtAI != null)
		{
			_agtAI.enabled = enable;
		}
		if (_agtMove != null)
		{
			_agtMove.enabled = enable;
		}
		if (!enable)
		{
			_isSpawned = false;
			_toSpawn = false;
			if (ActionControllerManager.Instance != null)
			{
				ActionControllerManager.Instance.UnRegisterAC(this);
			}
		}
		else if (_toSpawn && _cacheCreated)
		{
			ACSpawn();
		}
	}

	/// <summary>
	/// Asks for the spawn: at once when the actor is active and ready (turning it on: a pool with
	/// no copies hands out its base object, which the pool turned off), else as soon as it is.
	/// </summary>
	public void ACToSpawn()
	{
		_toSpawn = true;
		if (!_cacheCreated && ACDataConfig != null)
		{
			ACCreateCache();
		}
		if (gameObject.activeInHierarchy && _cacheCreated)
		{
			ACEnable(true);
		}
	}

	/// <summary>
	/// Puts the actor at its spawn point with full attributes and starts its AI.
	/// </summary>
	public void ACSpawn()
	{
		if (!_cacheCreated)
		{
			ACCreateCache();
		}
		_toSpawn = false;
		_isDead = false;
		foreach (ACAttributeBase attr in _attrList)
		{
			attr.ResetAllValue();
		}
		ApplyAnimSpeed();
		_prevAttackTarget = null;
		_lastInflictor = null;
		_movePaused = false;
		if (_agtMove != null)
		{
			_agtMove.SetPosition(spawnLocation);
			_agtMove.NavEnabled = !_disableNavMeshAgent;
		}
		else
		{
			ThisTransform.position = spawnLocation;
		}
		ThisTransform.eulerAngles = new Vector3(0f, spawnOrientationY, 0f);
		_isSpawned = true;
		// Registered again: the level clears the object registry between levels, and the player's
		// actor lives on.
		ObjectManager.Instance.RegisterObject(ObjectID);
		ActionControllerManager.Instance.RegisterAC(this);
		ACDisplay(true);
		if (_agtAI != null && !_agtAI.AIActive)
		{
			_agtAI.ActiveAI();
		}
		ACUpdateHUD();
		// the camera's target 0 is the local player (CameraController); in town the pad's stick
		// follows the player born (LevelManager tells it of a battle's player)
		if (IsLocalPlayer)
		{
			ManagerEventDispatcher.SendCommonMsg("CAMERA_SETTARGET", 0, ThisTransform);
			if (InTown)
			{
				ManagerEventDispatcher.SendCommonMsg("ON_PLAYER_BORN", this);
			}
		}
	}

	/// <summary>
	/// The actor stays in the scene after death (interactive elements): no more hits or AI.
	/// </summary>
	public void ACDeadNotDestroy()
	{
		_isDead = true;
		ACEnableCollider(false);
		if (_agtMove != null)
		{
			_agtMove.Stop(true);
			_agtMove.NavEnabled = false;
		}
		if (_agtAI != null)
		{
			_agtAI.DeactiveAI();
		}
		ActionControllerManager.Instance.UnRegisterAC(this);
	}

	/// <summary>
	/// Stops everything the actor does: moving, rotating, animation speed effects and its AI.
	/// </summary>
	public void ACCeaseAll()
	{
		ACStop(true);
		ACSTopRotate();
		ACStopRotateWeapon();
		if (_agtAnimSpeed != null)
		{
			_agtAnimSpeed.StopEffect(true);
		}
		if (_agtAI != null)
		{
			_agtAI.DeactiveAI();
		}
	}

	public void ACUpdateHUD()
	{
		if (_attrHP != null)
		{
			ManagerEventDispatcher.SendUIMsg(MSGTYPE_UI.AC_HP_CHANGE, this, _attrHP.CurValue, _attrHP.CurValue);
		}
		if (_attrCFP != null)
		{
			ManagerEventDispatcher.SendUIMsg(MSGTYPE_UI.AC_CFP_CHANGE, this, _attrCFP.CurValue, _attrCFP.CurValue);
		}
	}

	/// <summary>
	/// Back in its pool (CacheACInfo.Reset): the config stays, as the pool copies the config of its
	/// base object to each new copy and spawns the actor with it again.
	/// </summary>
	public override void ResetObject()
	{
		_isSpawned = false;
		_toSpawn = false;
		_isDead = false;
		_cacheCreated = false;
	}

	public override bool HandleCommand(ref EWCommand ewd)
	{
		if (_agtAI != null)
		{
			return _agtAI.HandleCommand(ref ewd);
		}
		return base.HandleCommand(ref ewd);
	}
	#endregion

	#region HP
	/// <summary>
	/// Takes a hit's damage: HP goes down and both sides remember each other.
	/// </summary>
	public void ACTakeDamage(int damage, ActionController attackAC)
	{
		_lastInflictor = attackAC;
		if (attackAC != null)
		{
			attackAC._prevAttackTarget = this;
		}
		ACReduceHP(damage);
	}

	/// <summary>
	/// One hit of this actor by attackUnit (its weapon or bullet) on target; cmd is HURT_* (500 plus
	/// the EW_BODY_PART hit). Actors of one faction don't hurt each other (the physics layers keep
	/// them apart in the scene), nor does a body part that is turned off. The damage formula
	/// (DamageCounter) gives the damage, the target's hurt agent takes it and the attack hears of
	/// the hit. Null when the hit was refused.
	/// </summary>
	public AttackResultInfo ResolveAttack(AttackUnit attackUnit, AttackInfo attackInfo, ActionController target, AttackBase attack,
		MessageReciever msgReceiver, Collider collider, EWCommand.CMD cmd)
	{
		if (target == null || target == this || target.Faction == Faction || target._agtAI == null || target._agtAI.agtHurt == null
			|| !target.ACHurtPartEnabled((EW_BODY_PART)((int)cmd - 500)))
		{
			return null;
		}
		AttackResultInfo formula = new AttackResultInfo();
		DamageCounter.CalculateDamageFormula(attackInfo, this, target, formula);
		AttackResultInfo result = target._agtAI.agtHurt.HandleHit(attackUnit, attackInfo, this, attack, msgReceiver, collider,
			formula._formulaDamage, formula._resultType, cmd);
		if (result != null && attack != null)
		{
			attack.IsHitTarget(target, 0, _curWeaponType);
		}
		return result;
	}

	/// <summary>
	/// HP goes down by value (never below 0). showDamage sends the change to the HUD.
	/// </summary>
	public void ACReduceHP(int value, bool showDamage = true, bool isCritical = false, bool isDot = false, bool isParry = false, bool isDeflect = false)
	{
		if (_attrHP == null || value <= 0)
		{
			return;
		}
		int prevHP = _attrHP.CurValue;
		_attrHP.CurValue = prevHP - value;
		OnHPChanged(prevHP);
	}

	public void ACIncreaseHP(int value)
	{
		if (_attrHP == null || value <= 0 || _isDead)
		{
			return;
		}
		int prevHP = _attrHP.CurValue;
		_attrHP.CurValue = prevHP + value;
		OnHPChanged(prevHP);
	}

	protected void OnHPChanged(int prevHP)
	{
		if (_agtAI != null && prevHP != _attrHP.CurValue)
		{
			_agtAI.HpIsChanged(prevHP, _attrHP.CurValue);
		}
	}
	#endregion

	#region move
	public bool ACIsMoving
	{
		get { return _agtMove != null && _agtMove.IsMoving; }
	}

	public void ACSetMoveMode(MoveAgent.MOVE_MODE mode)
	{
		if (_agtMove != null)
		{
			_agtMove.MoveMode = mode;
		}
		if (_agtAnim != null)
		{
			_agtAnim.MoveByAnim = mode == MoveAgent.MOVE_MODE.BY_ANIMATION;
		}
	}

	public void ACSetRotateMode(MoveAgent.MOVE_MODE mode)
	{
		if (_agtMove != null)
		{
			_agtMove.RotateMode = mode;
		}
		if (_agtAnim != null)
		{
			_agtAnim.RotateByAnim = mode == MoveAgent.MOVE_MODE.BY_ANIMATION;
		}
	}

	public void SetShipForSpeedAndForward(MoveAgent.ROTATE_FLAG flag)
	{
		if (_agtMove != null)
		{
			_agtMove.RotateFlag = flag;
		}
	}

	public void ACStop(bool stopAnim = false)
	{
		if (_agtMove != null)
		{
			_agtMove.Stop(stopAnim);
		}
	}

	/// <summary>
	/// Turns to face direction. angleSpeed below 0 uses the actor's angle speed; immediate turns at once.
	/// </summary>
	public void ACRotateTo(Vector3 direction, float angleSpeed = -1f, bool immediate = false, bool ignoreY = true)
	{
		if (_agtMove == null)
		{
			return;
		}
		if (ignoreY)
		{
			direction.y = 0f;
		}
		if (direction == Vector3.zero)
		{
			return;
		}
		_agtMove.RotateTo(direction, angleSpeed < 0f ? _curAngleSpeed : angleSpeed, immediate);
	}

	/// <summary>
	/// Turns to the direction given; direction is flattened to the ground.
	/// </summary>
	public void ACRotateToDirection(ref Vector3 direction, bool immediate = false)
	{
		direction.y = 0f;
		ACRotateTo(direction, -1f, immediate);
	}

	public void ACSTopRotate()
	{
		if (_agtMove != null)
		{
			_agtMove.StopRotate();
		}
	}

	public void ACSetWalkLayer(int walkableMask)
	{
		if (_agtMove != null)
		{
			_agtMove.WalkableMask = walkableMask;
		}
	}

	public void ACSetAvoidPriority(int priority)
	{
		if (_agtMove != null)
		{
			_agtMove.AvoidancePriority = priority;
		}
	}

	public void ACClearPositionSync()
	{
		if (_agtMove != null)
		{
			_agtMove.ClearPositionSync();
		}
	}

	/// <summary>
	/// Lets gravity pull the actor with the given acceleration (0 switches it off). With a transform the
	/// actor is carried along direction by offset first (a boss throwing it).
	/// </summary>
	public void ACEffectByGravity(float gravity, Transform from = null, Vector3 direction = default(Vector3), float offset = 0f, bool ignoreGround = false)
	{
		if (_agtMove == null)
		{
			return;
		}
		if (from != null)
		{
			ThisTransform.position = from.position + direction * offset;
		}
		_agtMove.Gravity = gravity;
	}
	#endregion

	#region display
	public void ACDisplay(bool show)
	{
		_displayed = show;
		if (_agtAvatar != null)
		{
			_agtAvatar.DisplayRenderer(show);
		}
	}

	public void ACEnableCollider(bool enable)
	{
		if (_colliders == null)
		{
			_colliders = GetComponentsInChildren<Collider>(true);
		}
		foreach (Collider c in _colliders)
		{
			if (c != null)
			{
				c.enabled = enable;
			}
		}
	}

	/// <summary>
	/// Turns a body part's hurt receivers on or off; MAX means all parts.
	/// </summary>
	public void ACEnableHurtPart(EW_BODY_PART part, bool enable)
	{
		if (part == EW_BODY_PART.MAX)
		{
			_hurtPartEnabled.Clear();
			_hurtPartEnabled[EW_BODY_PART.MAX] = enable;
		}
		else
		{
			_hurtPartEnabled[part] = enable;
		}
	}

	public bool ACHurtPartEnabled(EW_BODY_PART part)
	{
		bool enable;
		if (_hurtPartEnabled.TryGetValue(part, out enable))
		{
			return enable;
		}
		return !_hurtPartEnabled.TryGetValue(EW_BODY_PART.MAX, out enable) || enable;
	}

	public void ACDisplayWarning(bool show)
	{
		if (show)
		{
			if (_warningObjNode == null)
			{
				GameObject prefab = EWDataManager.Instance.LoadData(_warningObjPath) as GameObject;
				_warningObjNode = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject("warning");
			}
			_warningObjNode.transform.parent = ThisTransform;
			_warningObjNode.transform.localPosition = Vector3.zero;
			_warningObjNode.SetActive(true);
		}
		else if (_warningObjNode != null && _warningObjNode.transform.parent == ThisTransform)
		{
			_warningObjNode.SetActive(false);
		}
	}

	public void ACActivateDelayGhost()
	{
		if (_agtVisualGhost != null)
		{
			_agtVisualGhost.ActivateDelayGhost();
		}
	}

	public void ACDeActivateDelayGhost(bool immediate = true)
	{
		if (_agtVisualGhost != null)
		{
			_agtVisualGhost.DeActivateDelayGhost(immediate);
		}
	}

	public void ACShowPickUpMoney(string text, bool isMoney)
	{
		ManagerEventDispatcher.SendCommonMsg("PICKUP_MONEY", this, text, isMoney);
	}

	public void ACSlowDownTime(float time, float scale)
	{
		ManagerEventDispatcher.SendCommonMsg("TIME_STOP", time, scale);
	}

	public Transform ACGetTransformByName(EnumEquipSlot slot)
	{
		Transform t = _agtGear != null ? _agtGear.GetSlotNode(slot) : null;
		return t != null ? t : ThisTransform;
	}
	#endregion

	#region animation
	public void ACPlayAnimation(int animHash, float normalTime = 0f)
	{
		if (_agtAnim != null)
		{
			_agtAnim.PlayAnim(animHash, normalTime);
		}
	}

	public float AniGetAnimationLength()
	{
		return _agtAnim != null ? _agtAnim.CurAnimLength : 0f;
	}

	public void AniIsOver(int loopCount = 1)
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AniIsOver();
		}
	}

	public void AttackCanSwitch()
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AniCanSwitch();
		}
	}

	public void AniFireBullet(int portIndex, bool lastBullet)
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AniBeforeBulletFire();
		}
		ACFire(portIndex, -1f);
		if (attack != null)
		{
			attack.AniBulletIsFire();
		}
	}

	/// <summary>
	/// Fires the bullet of the fire port (index into the actor's fire ports); lastTime below 0 keeps
	/// the bullet's own time.
	/// </summary>
	public void ACFire(int firePortIndex, float lastTime)
	{
		if (firePortIndex < 0 || firePortIndex >= _firePorts.Length || _firePorts[firePortIndex]._bulletPrefab == null)
		{
			return;
		}
		FirePortInfo info = _firePorts[firePortIndex];
		Transform port = info._port != null ? info._port : ThisTransform;
		EWBullet bullet = Object.Instantiate(info._bulletPrefab) as EWBullet;
		bullet.transform.position = port.position;
		bullet.transform.rotation = port.rotation;
		bullet.Fire(this, ACGetCurrentAttack());
		if (lastTime >= 0f)
		{
			Object.Destroy(bullet.gameObject, lastTime);
		}
	}

	public int ACGetFirePortIndex(string name)
	{
		for (int i = 0; i < _firePorts.Length; i++)
		{
			if (_firePorts[i]._name == name)
			{
				return i;
			}
		}
		return -1;
	}

	public void AniActiveWeapon()
	{
		ACActiveWeapon(EW_EQUIPMENTS_TYPE.MAX, true);
	}

	public void AniDeActiveWeapon()
	{
		ACActiveWeapon(EW_EQUIPMENTS_TYPE.MAX, false);
	}

	/// <summary>
	/// Turns the hurt triggers of the weapons of type on or off; MAX means every weapon.
	/// </summary>
	public void ACActiveWeapon(EW_EQUIPMENTS_TYPE type, bool active)
	{
		if (_agtGear == null)
		{
			return;
		}
		foreach (EWWeapon weapon in _agtGear.CurWeaponList)
		{
			if (weapon == null)
			{
				continue;
			}
			foreach (MessageReciever r in weapon.GetComponentsInChildren<MessageReciever>(true))
			{
				if (active)
				{
					r.ActiveLogic();
				}
				else
				{
					r.DeactiveLogic();
				}
			}
		}
	}

	/// <summary>
	/// The grab of the current attack holds (the target can't move) or lets go.
	/// </summary>
	public void AniGrab(bool hold)
	{
		ActionController target = TargetAC;
		if (target != null && target._agtAI != null)
		{
			if (hold)
			{
				target._agtAI.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
			}
			else
			{
				target._agtAI.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.CANT_MOVE);
			}
		}
	}

	public void AniCameraEffectTrigger()
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null && attack._mmEffectMap != null)
		{
			attack._mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_CAMERA_EVENT, this, 0f);
		}
	}

	public void AniParticalEffectTrigger()
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null && attack._mmEffectMap != null)
		{
			attack._mmEffectMap.PlayEffect(EW_EFFECT_EVENT_POS.AT_PARTICLE_EVENT, this, 0f);
		}
	}

	public void AniUseMainWeapon()
	{
		SwitchWeaponTo(EnumEquipSlot.MAX, EW_EQUIPMENTS_TYPE.WEAPON_HEAVY);
	}

	public void AniUseSecondWeapon()
	{
		SwitchWeaponTo(EnumEquipSlot.MAX, EW_EQUIPMENTS_TYPE.WEAPON_LIGHT);
	}

	public void AnimLevitateEnd()
	{
		if (_agtAI != null)
		{
			_agtAI.HurtTaskChange(EWCommand.CMD.STATE_DONE);
		}
	}

	public void AnimDisplayGhost(AnimationEvent evt)
	{
		if (_agtVisualGhost != null)
		{
			_agtVisualGhost.ActivateAnimEventGhost();
		}
	}

	/// <summary>
	/// While the parry time runs (intParameter not 0) the actor takes no hit.
	/// </summary>
	public void AnimParryTime(AnimationEvent evt)
	{
		if (_agtAI != null)
		{
			if (evt.intParameter != 0)
			{
				_agtAI.SetActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
			}
			else
			{
				_agtAI.ClearActionSwitchFlag(EW_ACTION_SWITCH_FLAG.IN_GOD);
			}
		}
	}

	public void AnimCommandTime(AnimationEvent evt)
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AnimEventCommandTime();
		}
	}

	public void AnimDisplayAC(AnimationEvent evt)
	{
		ACDisplay(evt.intParameter != 0);
	}

	public void AnimWarning(bool enabled)
	{
		ACDisplayWarning(enabled);
	}

	public void AnimPlaySFX(bool enabled, string sfxName)
	{
		if (enabled)
		{
			SoundManager.Instance.PlaySoundEffect(sfxName);
		}
	}

	public void AnimSummon()
	{
		if (_agtAI != null)
		{
			_agtAI.SummonAC(string.Empty);
		}
	}

	public void AnimStoneBoom()
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AnimEventStoneBoom();
		}
		if (_agtAI != null)
		{
			_agtAI.AnimEventStoneBoom();
		}
	}

	public void AnimLifeDrain()
	{
		AttackBase attack = ACGetCurrentAttack();
		if (attack != null)
		{
			attack.AnimEventLifeDrain();
		}
	}
	#endregion

	#region weapon & gear
	/// <summary>
	/// Moves the weapons of type to slot (MAX: each to its own default slot) and makes type the
	/// weapon in use.
	/// </summary>
	public void SwitchWeaponTo(EnumEquipSlot slot, EW_EQUIPMENTS_TYPE type, float delay = 0f)
	{
		_curWeaponType = type;
		if (_agtGear == null)
		{
			return;
		}
		foreach (EWWeapon weapon in _agtGear.CurWeaponList)
		{
			if (weapon == null || weapon._equipmentSlots == null)
			{
				continue;
			}
			// The gear objects follow the order of the weapon's slots.
			for (int i = 0; i < weapon._equipmentSlots.Length && i < weapon._gearObjList.Count; i++)
			{
				EWEquipmentsBase.EquipmentSlot es = weapon._equipmentSlots[i];
				GameObject gearObj = weapon._gearObjList[i];
				if (gearObj == null || (type != EW_EQUIPMENTS_TYPE.MAX && es._equipmentType != type))
				{
					continue;
				}
				Transform node = _agtGear.GetSlotNode(slot == EnumEquipSlot.MAX ? es._equipSlot : slot);
				if (node != null)
				{
					gearObj.transform.parent = node;
					gearObj.transform.localPosition = Vector3.zero;
					gearObj.transform.localRotation = Quaternion.identity;
				}
			}
		}
	}

	public void ACReturnAllWeaponToDefaultSlot()
	{
		ACStopRotateWeapon();
		SwitchWeaponTo(EnumEquipSlot.MAX, EW_EQUIPMENTS_TYPE.MAX);
	}

	public void ACRotateWeapon(EW_EQUIPMENTS_TYPE type, float speed)
	{
		_weaponRotateType = type;
		_weaponRotateSpeed = speed;
	}

	public void ACStopRotateWeapon()
	{
		_weaponRotateType = EW_EQUIPMENTS_TYPE.MAX;
		_weaponRotateSpeed = 0f;
	}

	public void ToEquipAllEquipments()
	{
		if (_agtGear != null)
		{
			_agtGear.RefreshAllGear();
		}
	}
	#endregion

	#region skills
	public AttackBase ACGetAttack(int skillID, int level, int comboID = 0)
	{
		return _agtAttack != null ? _agtAttack.GetAttack(skillID, level, comboID) : null;
	}

	public int ACGetAttackComboCount(int skillID, int level)
	{
		return _agtAttack != null ? _agtAttack.GetComboCount(skillID, level) : 0;
	}

	/// <summary>
	/// Moves the combo of the skill on after attack: returns the index of the next hit, or -1 when
	/// the combo is over.
	/// </summary>
	public int ACIncreaseAttackCount(int skillID, int level, AttackBase attack)
	{
		return _agtAttack != null ? _agtAttack.IncreaseAttackCount(skillID, level, attack) : -1;
	}

	public EWPassiveSkillConfig ACGetPsvSkillConfig(PASSIVE_SKILL_TYPE type)
	{
		return _agtPassiveSkill != null ? _agtPassiveSkill.GetConfig(type) : null;
	}

	/// <summary>
	/// Starts looking for targets; force looks again even with a target.
	/// </summary>
	public void ACBeginToSearch(bool force = false)
	{
		if (_agtDiscover != null)
		{
			_agtDiscover.BeginToSearch(force);
		}
	}
	#endregion
}
