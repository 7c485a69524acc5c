/*
 * Scene-wide registry of interactive element controllers and owner of 32 global switches.
 * Controllers register themselves. On request, the manager spawns their action-controller actors
 * or static air-wall objects, and it answers whether an action controller belongs to an
 * interactive element, door or wall. Switch changes, enemy trigger events and end-level conditions
 * are broadcast to every registered controller. Actions run by those controllers can change
 * switches and broadcast again. Instance is only set in Awake, so callers before that see null.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class InteractiveElementsManager : MonoBehaviour
{
    class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("InteractiveElementsManager");
        }
    }
	/// <summary>
	/// Overwritten by each manager's Awake; the last one to wake is the one returned.
	/// </summary>
	private static InteractiveElementsManager _instance;
	
	List<InteractiveElementController> _ieControllerList = new List<InteractiveElementController>();
	/// <summary>
	/// One SwitchData per index 0 to 31. GetSwitch and SetSwitch index it by casting the switch
	/// name, so a name whose value is 32 or more would index past the array.
	/// </summary>
	SwitchData[] _switchArray = new SwitchData[32];
	
	public static InteractiveElementsManager Instance { get { return _instance; } }

    public float LightInfoFactor { get; set; }
    public Color LightInfoColor { get; set; }
	/// <summary>
	/// Music saved by a persistent PlayMusic action and played again when that trigger's inactive
	/// phase runs.
	/// </summary>
	public string MusicName { get; set; }

	// Use this for initialization
	void Awake () 
	{
		_instance = this;
		for( int i=0, imax = 32; i<imax; ++i )
		{
			_switchArray[i] = new SwitchData();
			// Each switch is named by casting its own index, which keeps the array position and
			// _name in step.
			_switchArray[i]._name = (SwitchData.SwitchNames)i;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void Register (InteractiveElementController iec)
	{
		_ieControllerList.Add(iec);
	}
	
	public void Unregister (InteractiveElementController iec)
	{
		// Removes one matching entry; removing an absent controller leaves the list unchanged.
		_ieControllerList.Remove(iec);
	}

	/// <summary>
	/// Deactivates each controller, disables its trigger component and destroys its actor's
	/// GameObject, then empties the list in one step. The count is read once before the loop.
	/// </summary>
	public void ClearAll ()
	{
		for( int i=0, imax=_ieControllerList.Count; i<imax; ++i )
		{
			_ieControllerList[i].DeactiveMySelf();
			_ieControllerList[i].MyTrigger.enabled = false;
			if( _ieControllerList[i].MyActionController != null )
			{
				GameObject actionObj = _ieControllerList[i].MyActionController.gameObject;
				Destroy( actionObj );
			}
		}
		_ieControllerList.Clear();
	}

    /// <summary>
    /// Loads the model and logic prefabs from the element's paths and instantiates the model. It
    /// then captures the model's nav obstacles, disables its NavMeshAgent, and parents a logic
    /// instance under it that links back to the controller. pos and rotationY are only stored as
    /// spawnLocation and spawnOrientationY.
    /// </summary>
    public void Spawn(InteractiveElementController iec, Vector3 pos, float rotationY)
    {
		GameObject modelPrefab = EWDataManager.Instance.LoadData( iec.ConfigData._modelPrefabPath ) as GameObject;
		GameObject logicPrefab = EWDataManager.Instance.LoadData( iec.ConfigData._logicPrefabPath ) as GameObject;

		GameObject modelObj = Instantiate( modelPrefab ) as GameObject;
		iec.ObstacleArray = modelObj.GetComponentsInChildren<NavMeshObstacle>();
		modelObj.GetComponent<NavMeshAgent>().enabled = false;

		ActionController ac = modelObj.GetComponent<ActionController>();
		ac._agent = Instantiate( logicPrefab ) as GameObject;
		ac._agent.transform.parent = modelObj.transform;
		ac._agent.GetComponent<AiNormalInteractive>().IEController = iec;
		
		iec.MyActionController = ac;

    	// setup collision
		ActorCollisionData collisionData = modelObj.GetComponent<ActorCollisionData>();
		Collider ourMainCollider = modelObj.GetComponent<Collider>();
		
		// Each listed collision collider maps to the same action controller; without
		// ActorCollisionData only the model's main collider is registered.
		if( collisionData != null )
		{
			foreach( ActorCollisionInfo info in collisionData._collisionInfo )
			{
				ActionControllerManager.Instance.RegisterACByCollider(ac, info._collision);
			}
		}
		else
		{
			ActionControllerManager.Instance.RegisterACByCollider(ac, ourMainCollider);
		}
		
		// config
		ACDataConfig data = ScriptableObject.CreateInstance<ACDataConfig>();
        data.typeName = iec.ConfigData._ID;
        data.Init();

		data._basicConfig._configType = AC_BASECONF_TYPE.BATTLE_AI_INTERACTIVE;
        data._basicConfig._faction = iec.ConfigData._faction;
		data._spawnConfig._spawnInStart = true;	// we use script to spawn
		data._attributeConfig._hitPoint = iec.ConfigData._HP;
		data._attributeConfig._angleSpeed = 10;
		data._matModConfig = EWDataManager.Instance.LoadData("Assets/Data/Material/MaterialModConfig/ac_matmod_common.asset") as ACMaterialModeConfig;

        ac._logEnabled = data._debugConfig._enableLogAtStart;
        ac.ACDataConfig = data;

		ac.ACAttrConfig._hitPoint 			= ac.ACAttrConfig._hitPoint;
		// Damage values are copied from the element data after ACDataConfig has been assigned.
		ac.ACAttrConfig._attack 			= iec.ConfigData._physicalDamage;
		ac.ACAttrConfig._fireBoost 			= iec.ConfigData._fireDamage;
		ac.ACAttrConfig._poisonBoost 		= iec.ConfigData._poisonDamage;
		ac.ACAttrConfig._lightningBoost 	= iec.ConfigData._thunderDamage;
		ac.ACAttrConfig._iceBoost 			= iec.ConfigData._iceDamage;
		ac.ACAttrConfig._criticalValue 		= iec.ConfigData._critDamage;

		// don't need gravity
		ac.IgnoreGravity = true;
		ac.DisableNavMeshAgent = true;
		ac.spawnLocation = pos;
		ac.spawnOrientationY = rotationY;
    }
	
	/// <summary>
	/// Clears the list, then instantiates each air-wall prefab with position, rotation and scale
	/// copied from its spawn transform. Objects previously in the list are destroyed only by
	/// DeactiveMySelf.
	/// </summary>
	public void SpawnStaticObject( InteractiveElementController interactCtrl )
	{
		interactCtrl.MyObjectList.Clear();
		if( interactCtrl.MyTrigger._airWallConfigList != null )
		{
			foreach( AirWallConfig awc in interactCtrl.MyTrigger._airWallConfigList )
			{
				GameObject prefab = EWDataManager.Instance.LoadData( awc._prefabPath ) as GameObject;
				GameObject newObj = Instantiate(prefab) as GameObject;
				newObj.transform.position = awc._spawnPos.position;
				newObj.transform.rotation = awc._spawnPos.rotation;
				newObj.transform.localScale = awc._spawnPos.localScale;
				interactCtrl.MyObjectList.Add( newObj );
			}
		}
	}
	
	public bool IsInteractiveElement (ActionController ac)
	{
		// Needs ac._agent set; true when the agent carries AiNormalInteractive.
		AiNormalInteractive aiNormal = ac._agent.GetComponent<AiNormalInteractive>();
		return ( aiNormal != null );
	}
	
	public bool IsDoor (ActionController ac)
	{
		AiNormalInteractive aiNormal = ac._agent.GetComponent<AiNormalInteractive>();
		// Also requires the linked controller to still be registered, so an actor of an
		// unregistered or cleared element returns false.
		if( aiNormal != null && _ieControllerList.Contains( aiNormal.IEController ) )
		{
			return aiNormal.IEController.GetMyType() == InteractiveElementTypes.Door;
		}
		return false;
	}
	
	public bool IsWall (ActionController ac)
	{
		AiNormalInteractive aiNormal = ac._agent.GetComponent<AiNormalInteractive>();
		if( aiNormal != null && _ieControllerList.Contains( aiNormal.IEController ) )
		{
			return aiNormal.IEController.GetMyType() == InteractiveElementTypes.Wall;
		}
		return false;
	}

	/* mutators of switch */
	public SwitchData GetSwitch( SwitchData.SwitchNames name )
	{
		return _switchArray[(int)name];
	}
	
	/// <summary>
	/// Broadcasts only on an actual change, so setting a switch to its current state fires nothing.
	/// </summary>
	public void SetSwitch( SwitchData.SwitchNames name, SwitchData.States s )
	{
		SwitchData sd = _switchArray[(int)name];
		if( sd.State != s )
		{
			sd.State = s;
			OnSwitchChangeState(sd);
		}
	}
	
	public void SetSwitch( SwitchData.SwitchNames name, SwitchData.Actions a )
	{
		SwitchData sd = _switchArray[(int)name];
		// Starts as Cleared, which stays the result for any action not listed below.
		SwitchData.States s = SwitchData.States.Cleared;
		switch( a )
		{
		case SwitchData.Actions.Clear:
			s = SwitchData.States.Cleared;
			break;
		case SwitchData.Actions.Set:
			s = SwitchData.States.Set;
			break;
		case SwitchData.Actions.Toggle:
			if( sd.State == SwitchData.States.Cleared )
			{
				s = SwitchData.States.Set;
			}
			else
			{
				s = SwitchData.States.Cleared;
			}
			break;
		case SwitchData.Actions.Random:
			// Random.Range on ints excludes 10 and yields 1 to 9. Values 5 to 9 give Cleared (5 in
			// 9) and 1 to 4 give Set.
			s = (Random.Range(1, 10) >= 5 ? SwitchData.States.Cleared : SwitchData.States.Set);
			break;
		}
		
		if( sd.State != s )
		{
			sd.State = s;
			OnSwitchChangeState(sd);
		}
	}
	
	/// <summary>
	/// Each controller gets two checks: one for the changed switch, and one SomeFlagsStateCheck
	/// carrying SwitchNames.Count, which that case does not read.
	/// </summary>
	void OnSwitchChangeState (SwitchData sd)
	{
		foreach( InteractiveElementController iec in _ieControllerList )
		{
			iec.CheckConditionsBySwitchEvent( ConditionData.ConditionTypes.OneFlagStateCheck, sd._name );
			iec.CheckConditionsBySwitchEvent( ConditionData.ConditionTypes.SomeFlagsStateCheck, SwitchData.SwitchNames.Count );
		}
	}
	
	public void OnEnemyTriggerEvent ( ConditionData.EnemyTriggerEvents enemyTriggerEvent, int triggerId  )
	{
		foreach( InteractiveElementController iec in _ieControllerList )
		{
			iec.CheckConditionsByEnemyTriggerEvent(enemyTriggerEvent, triggerId );
		}
	}
	
	public void CheckConditionsByLevelCondition ( ConditionData.EndLevelConditions elc )
	{
		foreach( InteractiveElementController iec in _ieControllerList )
		{
			iec.CheckConditionsByLevelCondition( elc );
		}
	}
	
	/// <summary>
	/// Collects the EndLevelCondition entries of enabled triggers across every registered
	/// controller. The list holds the controllers' own ConditionData objects.
	/// </summary>
	public List<ConditionData> GetLevelConditions ()
	{
		List<ConditionData> resultList = new List<ConditionData>();
		foreach (InteractiveElementController iec in _ieControllerList) {
			foreach (TriggerData td in iec.ConfigData._triggerList) {
				if( td._isEnable )
				{
					foreach( ConditionData cd in td._conditionList )
					{
						if( cd._conditionType == ConditionData.ConditionTypes.EndLevelCondition )
						{
							resultList.Add( cd );
						}
					}
				}
			}
		}
		return resultList;
	}
}
