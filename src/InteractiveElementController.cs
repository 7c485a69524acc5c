/*
 * Drives one interactive scene element from its configured triggers, each holding conditions and
 * an ordered list of actions. Conditions are checked in two ways. Some are polled every frame
 * through CheckCondition (always, never, elapsed time, HP, time-up). Others are pushed by events
 * (switch changes, area enter/exit, enemy trigger events, end-level conditions) through
 * CheckConditionsByEvent. When a condition matches, DoActions runs the trigger's actions in order
 * inside a coroutine. Those actions can spawn or remove the element through
 * InteractiveElementsManager, change global switches that fan back into every registered
 * controller, play sound, end the level or set HP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;

public class InteractiveElementController : MonoBehaviour
{

	/* private members */
	InteractiveElementTrigger _myTrigger;
	/// <summary>
	/// Starts Ready; ActiveMySelf, DeactiveMySelf and the ChangeMyTriggerState action set it, and
	/// that action compares against it so a repeated transition to the same state is skipped.
	/// </summary>
	InteractiveElementStates _state = InteractiveElementStates.Ready;
	/// <summary>
	/// Set at the end of Start and read by OnEnable, so the OnEnable call that Unity makes before
	/// Start does not register.
	/// </summary>
	bool _started = false;



	/* public members */
	public InteractiveElementTrigger MyTrigger { get { return _myTrigger; } }
	/// <summary>
	/// Filled by the manager's Spawn from the spawned model's children; null until then, which
	/// SetActiveObstacles checks for.
	/// </summary>
	public NavMeshObstacle[] ObstacleArray  { get; set; }
	/// <summary>
	/// Set by the manager's Spawn; stays null for Wall elements and before spawning, so CheckHP
	/// conditions stay false and SetMyHp and RunAiScript wait.
	/// </summary>
	public ActionController MyActionController { get; set; }
	/// <summary>
	/// Holds the air-wall objects created by SpawnStaticObject for Wall elements; DeactiveMySelf
	/// destroys them.
	/// </summary>
	public List<GameObject> MyObjectList  { get; set; }
	/// <summary>
	/// Reads through the trigger component, so it is only usable after Awake has resolved
	/// _myTrigger.
	/// </summary>
	public InteractiveElementData ConfigData { get { return _myTrigger._configData; } }

    
	/* Helper functions */
	public InteractiveElementTypes GetMyType ()
	{
        return _myTrigger._configData._type;
	}

	/* built-in functions */
	void Awake () 
	{
		// The trigger must sit on the same GameObject; every config accessor dereferences it
		// without a null check.
		_myTrigger = transform.GetComponent<InteractiveElementTrigger>();
		MyObjectList = new List<GameObject>();
	}
	
	// Use this for initialization
	void Start () 
	{
		// The first registration happens in Start. OnDisable unregisters, and OnEnable registers
		// again after Start has run.
		InteractiveElementsManager.Instance.Register( this );
		_started = true;
	}
	
	void OnEnable ()
	{
		if( _started )
		{
			InteractiveElementsManager.Instance.Register( this );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Only polled condition types can pass here; event-driven types fall to the default case
		// of CheckCondition and return false.
		CheckConditions();
	}
	
	void OnDisable () 
	{
		// Once removed, switch, enemy and end-level broadcasts from the manager no longer reach
		// this controller.
		InteractiveElementsManager.Instance.Unregister( this );
	}

    class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("InteractiveElementController");
        }
    }

	#region Delegate Functions

	/// <summary>
	/// Forwards the collider as an EnterArea event, evaluated against TriggerMySelf conditions.
	/// </summary>
	void OnEnterTriggerArea (Collider other)
	{
		CheckConditionsByAreaEvent( ConditionData.AreaConditions.EnterArea, other );
	}
	
	void OnExitTriggerArea (Collider other)
	{
		CheckConditionsByAreaEvent( ConditionData.AreaConditions.ExitArea, other );
	}
    #endregion // Delegate Functions



	#region  User Functions

	/// <summary>
	/// Carving and the component are switched together, so the element cuts its area out of the nav
	/// mesh only while active.
	/// </summary>
	void SetActiveObstacles (bool isActive)
	{
		if (ObstacleArray != null) {
			foreach( NavMeshObstacle no in ObstacleArray )
			{
				no.carving = isActive;
				no.enabled = isActive;
			}
		}
	}
	
	/// <summary>
	/// Wall elements create static air-wall objects and call SetAllACWalkLayer with 1. Other types
	/// get an action controller spawned at this transform's position and Y rotation. For non-walls,
	/// Spawn fills ObstacleArray before the obstacles are switched on below.
	/// </summary>
	public void ActiveMySelf ()
	{
		Logger.Debug("ActiveMySelf");
		_state = InteractiveElementStates.Active;
		
		if( _myTrigger._configData._type == InteractiveElementTypes.Wall )
		{
			InteractiveElementsManager.Instance.SpawnStaticObject(this);
            ActionControllerManager.Instance.SetAllACWalkLayer(1);
		}
		else
		{
			InteractiveElementsManager.Instance.Spawn( this, transform.position, transform.rotation.eulerAngles.y );
        }

		// add obstacle
		SetActiveObstacles(true);
	}
	
	/// <summary>
	/// Obstacles are turned off first. A Wall destroys its spawned objects and calls
	/// SetAllACWalkLayer with -1, the opposite value of activation. Other elements with an action
	/// controller that is not already DEAD are sent to the DEAD state.
	/// </summary>
	public void DeactiveMySelf ()
	{
		Logger.Debug("DeactiveMySelf");
		_state = InteractiveElementStates.Deactive;
		
		// remove obstacle
		SetActiveObstacles(false);
		
		if( _myTrigger._configData._type == InteractiveElementTypes.Wall && MyObjectList != null )
		{
			foreach( GameObject go in MyObjectList )
			{
				Destroy( go );
			}
			ActionControllerManager.Instance.SetAllACWalkLayer(-1);
		}
		else if( MyActionController != null && MyActionController.agtAI.AIStateAgent.CurrentStateID != AIAgent.STATE.DEAD )
		{
			MyActionController.agtAI.SetNextState(AIAgent.STATE.DEAD);
		}

		// Only in the story tutorial mission does deactivation also report a tutorial step event.
		if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.TutorialMission && LevelManager.Instance.CurrentMissionId == "StoryTutorial")
		{
			PluginManager.Instance.TraceOnTutorialEvent("success to destroy door", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, 4, null, "tier", "0");
		}
	}

	/// <summary>
	/// Entry point for the manager's switch broadcasts; the switch name reaches
	/// CheckConditionsByEvent as options[0].
	/// </summary>
	public void CheckConditionsBySwitchEvent ( ConditionData.ConditionTypes ct, SwitchData.SwitchNames curSwitchName )
	{
		CheckConditionsByEvent( ct, curSwitchName );
	}
	
	public void CheckConditionsByAreaEvent ( ConditionData.AreaConditions areaCondition, Collider other )
	{
		CheckConditionsByEvent( ConditionData.ConditionTypes.TriggerMySelf, areaCondition, other );
	}
	
	public void CheckConditionsByEnemyTriggerEvent ( ConditionData.EnemyTriggerEvents enemyTriggerEvent, int triggerId )
	{
		CheckConditionsByEvent( ConditionData.ConditionTypes.EnemyTriggerEvent, enemyTriggerEvent, triggerId );
	}
	
	public void CheckConditionsByLevelCondition ( ConditionData.EndLevelConditions elc )
	{
		CheckConditionsByEvent( ConditionData.ConditionTypes.EndLevelCondition, elc );
	}
	
	/// <summary>
	/// Visits every enabled trigger and each of its conditions of type ct. The meaning of options
	/// depends on ct: options[0] is a switch name, area condition, enemy event or end-level
	/// condition, and options[1] is the enemy trigger id. The inner loop does not stop after a
	/// match, so each matching condition calls DoActions.
	/// </summary>
	void CheckConditionsByEvent( ConditionData.ConditionTypes ct, params object[] options )
	{
		foreach (TriggerData td in _myTrigger._configData._triggerList) {
			if( td._isEnable )
			{
				foreach( ConditionData cd in td._conditionList )
				{
					if( cd._conditionType == ct )
					{
						Logger.Debug("CheckConditionsByEvent - " + ct + " " + td._name);
						
						bool shouldDoActions = false;
						switch( ct )
						{
						case ConditionData.ConditionTypes.OneFlagStateCheck:
							// Fires only when the changed switch is the one the first
							// _switchDataList entry names and its current state equals that
							// entry's state; further entries are not read.
							SwitchData.SwitchNames targetFlag2 = (SwitchData.SwitchNames)options[0];
							SwitchData targetSd = cd._switchDataList[0];
							if( targetFlag2 == targetSd._name && InteractiveElementsManager.Instance.GetSwitch( targetFlag2 ).State == targetSd.State )
							{
								shouldDoActions = true;
							}
							break;
						// True only when every listed switch is in the first entry's state. For
						// example, with A, B and C listed and the first entry Set, it fires once
						// all three are Set. options is not read here.
						case ConditionData.ConditionTypes.SomeFlagsStateCheck:
							shouldDoActions = true;
							SwitchData.States targetState2 = cd._switchDataList[0].State;
							foreach( SwitchData sd in cd._switchDataList )
							{
								if( InteractiveElementsManager.Instance.GetSwitch( sd._name ).State != targetState2 )
								{
									shouldDoActions = false;
									break;
								}
							}
							break;
						// _intA of 2 marks a persistent trigger that fires on both enter and exit,
						// with IsPersistActive true on enter and false on exit. Any other _intA
						// must equal the numeric value of the area event.
						case ConditionData.ConditionTypes.TriggerMySelf:
							ConditionData.AreaConditions targetState = (ConditionData.AreaConditions)options[0];
							if( cd._intA == 2)
							{
								td.IsPersist = true;
								shouldDoActions = true;
								td.IsPersistActive = (targetState == ConditionData.AreaConditions.EnterArea);
							}
							else
							{
								td.IsPersist = false;
								shouldDoActions = (cd._intA == (int)targetState);
							}
							break;
						// _intA selects the enemy trigger id. _intB then plays the role _intA
						// plays for areas, with OnExecute as the active event of a persistent
						// trigger.
						case ConditionData.ConditionTypes.EnemyTriggerEvent:
							int enemyTriggerId = (int)options[1];
							if( cd._intA == enemyTriggerId )
							{
								ConditionData.EnemyTriggerEvents targetEvent = (ConditionData.EnemyTriggerEvents)options[0];
								if( cd._intB == 2)
								{
									td.IsPersist = true;
									shouldDoActions = true;
									td.IsPersistActive = (targetEvent == ConditionData.EnemyTriggerEvents.OnExecute);
								}
								else
								{
									td.IsPersist = false;
									shouldDoActions = (cd._intB == (int)targetEvent);
								}
							}
							break;

						case ConditionData.ConditionTypes.EndLevelCondition:
							// Time-up is checked every frame in CheckCondition; other end-level conditions are checked here.
							ConditionData.EndLevelConditions eventElc = (ConditionData.EndLevelConditions)options[0];
							// Other end-level conditions match when their numeric value equals
							// _intA; for example an event whose value is 3 fires conditions with
							// _intA 3.
							shouldDoActions = (eventElc != ConditionData.EndLevelConditions.TimeUp && (int)eventElc == cd._intA);
							break;
							
						// Any other type passed in fires without a further check.
						default:
							shouldDoActions = true;
							break;
						}
						
						if( shouldDoActions )
						{
							DoActions(td);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs every frame. A trigger whose condition stays true fires once and is then disabled by
	/// DoActions, unless it is persistent and active or a PreserveTrigger action re-enables it.
	/// </summary>
	void CheckConditions ()
	{
		foreach (TriggerData td in _myTrigger._configData._triggerList) {
			if( td._isEnable )
			{
				foreach( ConditionData cd in td._conditionList )
				{
					if( CheckCondition(cd) )
					{
						DoActions(td);
					}
				}
			}
		}
	}
	
	bool CheckCondition (ConditionData cd)
	{
		bool result = false;
		switch (cd._conditionType) {
		case ConditionData.ConditionTypes.Always:
			result = true;
			break;

		case ConditionData.ConditionTypes.Never:
			result = false;
			break;

		case ConditionData.ConditionTypes.ElapsedTime:
			float curElapsedTime = LevelManager.Instance.ElapsedTime;
			// The 0.0001 margin excludes the boundary. With _floatA 10, AtLeast holds from 10.0001
			// and AtMost up to 9.9999, and neither holds at exactly 10.
			float differenceTime = curElapsedTime -cd._floatA;
			
			switch( cd._compare )
			{
			case ConditionData.CompareTypes.AtLeast:
                result = (differenceTime >= 0.0001f);
				break;
			case ConditionData.CompareTypes.AtMost:
                result = (differenceTime <= -0.0001f);
				break;
			case ConditionData.CompareTypes.Exactly:
				// to avoid some problems, we need to know if the ElapsedTime across current checking time. (this is the last time, and current elapsed time is greater than checking time)
				result = (curElapsedTime >= cd._floatA && cd.PreTime < cd._floatA );
                cd.PreTime = curElapsedTime;
				break;
			default:
				result = false;
				break;
			}
			
			break;
			
		case ConditionData.ConditionTypes.CheckHP:
			// Without an action controller (walls, or before spawning) HP conditions stay false.
			if( MyActionController == null )
			{
				break;
			}
			switch (cd._compare) {
			case ConditionData.CompareTypes.AtLeast:
				result = (MyActionController.HP >= cd._intA);
				break;
			case ConditionData.CompareTypes.AtMost:
				result = (MyActionController.HP <= cd._intA);
				break;
			case ConditionData.CompareTypes.Exactly:
				result = (MyActionController.HP == cd._intA);
				break;
			default:
				result = false;
				break;
			}
			break;

		case ConditionData.ConditionTypes.EndLevelCondition:
			// _intA holds the end-level condition's enum value here. Only TimeUp is polled, using
			// SubElapsedTime and the same crossing rule as Exactly.
			ConditionData.EndLevelConditions elc = (ConditionData.EndLevelConditions)cd._intA;
			if( elc == ConditionData.EndLevelConditions.TimeUp )
			{
				float curSubElapsedTime = LevelManager.Instance.SubElapsedTime;
				result = (curSubElapsedTime >= cd._floatA && cd.PreTime < cd._floatA);
                cd.PreTime = curSubElapsedTime;
			}
			break;

		default:
			break;
		}

		if( result )
		{
			Logger.Debug("check condition - " + cd._conditionType);
		}
		
		return result;
	}


	void DoActions (TriggerData td)
	{
		// Disabled unless persistent and in its active phase; a PreserveTrigger action among the
		// actions can set it back to true.
		td._isEnable = td.IsPersist && td.IsPersistActive;
		// Each firing gets its own coroutine, so the action lists of separate firings can overlap
		// in time.
		StartCoroutine( StartDoActions(td) );
		//OK, here we don't need to know if the actions is finished.
	}
	
	/// <summary>
	/// yield return StartCoroutine waits for each action, so a WaitTime delays the rest and a
	/// SetMyHp or RunAiScript holds later actions until the actor is spawned.
	/// </summary>
	IEnumerator StartDoActions (TriggerData td)
	{
		foreach (ActionData ad in td._actionList) {
			yield return StartCoroutine( DoAction(ad, td) );
		}
	}
	
	IEnumerator DoAction (ActionData ad, TriggerData td)
	{
		Logger.Debug ("DoAction - " + ad._actionType);
		switch (ad._actionType) {
		case ActionData.ActionTypes.PlaySound:
			SoundManager.Instance.PlaySoundEffect( ad._strA );
			break;

		case ActionData.ActionTypes.PlayMusic:
			string bgmName = ad._strA;
            // For a persistent trigger, the active phase saves the current music in the manager
            // before playing _strA. The inactive phase plays the saved name instead. An empty or
            // null name plays nothing.
            if (td.IsPersist)
            {
                if (td.IsPersistActive)
                {
                    // record current playing music
					InteractiveElementsManager.Instance.MusicName = SoundManager.Instance.CurrentPlayingMusicName;
                }
                else
                {
                    // play back original playing music
					bgmName = InteractiveElementsManager.Instance.MusicName;
                }
            }

			if( string.IsNullOrEmpty( bgmName ) == false )
			{
				SoundManager.Instance.PlayBGM( bgmName, 0.5f, true );
			}
			break;

		case ActionData.ActionTypes.Victory:
			LevelManager.Instance.EndLevel( LevelManager.EndLevelResult.Victory );
			break;

		case ActionData.ActionTypes.Defeated:
			LevelManager.Instance.EndLevel( LevelManager.EndLevelResult.Failed );
			break;

		case ActionData.ActionTypes.ChangeMyTriggerState:
			// _state is set before the call, and ActiveMySelf or DeactiveMySelf set it again.
			if( _state != ad._targetState )
			{
				_state = ad._targetState;
				
				if( ad._targetState == InteractiveElementStates.Active )
				{
					ActiveMySelf();
				}
				else if( ad._targetState == InteractiveElementStates.Deactive )
				{
					DeactiveMySelf();
				}
			}
			break;

		case ActionData.ActionTypes.PreserveTrigger:
			td._isEnable = true;
			break;
		
		case ActionData.ActionTypes.SetMyHp:
			// Polls once per frame until an action controller exists and reports IsSpawned.
			while (MyActionController == null || !MyActionController.IsSpawned) {
				yield return null;
			}
			// Moves HP to exactly _intA. For example, target 50 with HP 80 gives offset -30, so 30
			// is reduced; equal values change nothing.
			int hpOffset = ad._intA - MyActionController.HP;
			if( hpOffset > 0 )
			{
				MyActionController.ACIncreaseHP(hpOffset);
			}
			else if ( hpOffset < 0 )
			{
				MyActionController.ACReduceHP(-hpOffset, false, false, false, false, false);
			}
			break;
			
		case ActionData.ActionTypes.ShakeCamera:
			// _floatA and _intA are mapped onto the effect's _lastTime and camera animation enum.
			MMediaEffectInfoCemara mmei = new MMediaEffectInfoCemara();
			mmei._lastTime 				= ad._floatA;
			mmei._cameraAnimation 		= (CameraController.EnumCameraAnimation)ad._intA;
			mmei.PlayEffect();
			break;
		case ActionData.ActionTypes.WaitTime:
			yield return new WaitForSeconds(ad._floatA);
			break;
		case ActionData.ActionTypes.ChangeFlag:
			// Uses only the first entry's switch name and action.
			SwitchData sd = ad._switchDataList[0];
			InteractiveElementsManager.Instance.SetSwitch( sd._name, sd.Action );
			break;
		case ActionData.ActionTypes.ChangeFlagSet:
			// The first entry's action is applied to every listed switch. Each SetSwitch that
			// changes a state notifies all controllers at once, so conditions can fire partway
			// through this loop.
			SwitchData.Actions localFlagAction = ad._switchDataList[0].Action;
			foreach( SwitchData sdItem in ad._switchDataList )
			{
				InteractiveElementsManager.Instance.SetSwitch(sdItem._name, localFlagAction);
			}
			break;
		case ActionData.ActionTypes.RunAiScript:
			while( MyActionController == null || !MyActionController.IsSpawned )
			{
				yield return null;
			}
			
			// Invoke calls the method of this component whose name is _strA, such as
			// StartAutoAttack or StopAutoAttack below.
			Invoke( ad._strA, 0f );
			
			break;

        case ActionData.ActionTypes.AreaLightInfo:
            break;
		default:
			break;
		}
	}

	public void StartAutoAttack()
	{
		// Reaches through the spawned actor's logic agent, so it needs a spawned
		// MyActionController; RunAiScript waits for one before invoking.
		AiNormalInteractive aiNormal = MyActionController._agent.GetComponent<AiNormalInteractive>();
		aiNormal._stopAutoAttack = false;
	}
	public void StopAutoAttack()
	{
		AiNormalInteractive aiNormal = MyActionController._agent.GetComponent<AiNormalInteractive>();
		aiNormal._stopAutoAttack = true;
	}

	#endregion  // User Function
	
}
