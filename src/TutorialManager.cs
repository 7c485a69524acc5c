/*
 * Runs a chain of guided tutorials and a set of trigger-based ones, keeping their completion state
 * in SaveData as tutorial name mapped to a bool (false once the server accepts the start, true
 * once it accepts the completion). UI screens and gameplay report events through CheckCondition,
 * which passes them to step methods. These advance a per-definition SubStep counter, lock or
 * unlock buttons and move one shared highlight object. Starting and completing each send a server
 * message, and local state changes only when the reply succeeds. Battle tutorials start from the
 * ACTIVE_TUTORIAL event in TryToActive, which hooks input events to clear the highlight. SaveData
 * must be non-null before any completion query, which Start and Reset ensure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single shared manager built on Singleton, so other systems reach it through Instance and all
/// tutorial state lives in one object.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
	/// <summary>
	/// Parameterless callback type, used by onAllNormalTutorialsComplete.
	/// </summary>
	public delegate void OnTutorialNotification();

	/// <summary>
	/// Backing field for Data. It stays null until the first read, then holds the cached tutorial
	/// definition asset.
	/// </summary>
	private TutorialDataList _data;

	/// <summary>
	/// One highlight instance shared by every tutorial. HighlightTarget creates it on demand, moves
	/// it under each new target and destroys it on hide, so only one target can be highlighted at a
	/// time.
	/// </summary>
	private GameObject _highlight;

	/// <summary>
	/// Tip message box parented under the town UI camera. ShowTips creates it and
	/// FinishTipsImmediately destroys it.
	/// </summary>
	private GameObject _uiTips;

	/// <summary>
	/// Tip message box parented under the battle HUD camera. It is kept separate from _uiTips so
	/// battle and town tips each have their own parent and lifetime.
	/// </summary>
	private GameObject _battleUITips;

	/// <summary>
	/// Names of tutorials started during this session. StartTutorial adds a name before the server
	/// replies and CompleteTutorial removes it, so a name can be listed here while SaveData has no
	/// entry for it yet.
	/// </summary>
	private List<string> _currentActiveTutorials = new List<string>();

	/// <summary>
	/// Current tutorial of the normal chain, as found by RefreshCurrentTutorialName. An empty value
	/// means the chain has been walked to its end.
	/// </summary>
	private string _currentTutorialName = string.Empty;

	/// <summary>
	/// Raised from the Gacha completion callback after the server confirms that completion.
	/// </summary>
	public TutorialManager.OnTutorialNotification onAllNormalTutorialsComplete;

	/// <summary>
	/// Reused return array for TryToActive. The same instance is returned on every call, so a
	/// caller has to read element 0 before the event fires again.
	/// </summary>
	private object[] _activeRet = new object[1];

	private bool _isHaveNewGear;

	/// <summary>
	/// Completion state keyed by tutorial name. A missing key means the start was never
	/// acknowledged, false means started, and true means completed. Values are unboxed with (bool),
	/// so only bools may be stored here.
	/// </summary>
	public Hashtable SaveData
	{
		get;
		set;
	}

	/// <summary>
	/// Loads the definition list from the data manager cache on first use and keeps the reference
	/// for later reads.
	/// </summary>
	public TutorialDataList Data
	{
		get
		{
			if (this._data == null)
			{
				this._data = EWDataManager.Instance.GetObjFromCache<TutorialDataList>("Assets/Data/TutorialDataObject.asset");
			}
			return this._data;
		}
	}

	public string GachaItemNameIds
	{
		get;
		set;
	}

	public string CurrentTutorialName
	{
		get
		{
			return this._currentTutorialName;
		}
	}

	/// <summary>
	/// Setting this to true makes the manager try to show the new-gear screen right away. If the
	/// current screen does not allow it, the flag stays set until the next town or world map open
	/// re-runs the check.
	/// </summary>
	public bool IsHaveNewGear
	{
		get
		{
			return this._isHaveNewGear;
		}
		set
		{
			this._isHaveNewGear = value;
			// CheckForGotNewGear sets the flag back to false through this setter. A false value
			// does not call the check again, so there is no recursion.
			if (value)
			{
				this.CheckForGotNewGear();
			}
		}
	}

	/// <summary>
	/// Registers the tutorial activation and player spawn handlers for the life of the manager. The
	/// battle input handlers are added later, only when a battle tutorial starts.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ManagerEventDispatcher.RegCommon("ACTIVE_TUTORIAL", new ManagerEventDispatcher.DelegateCommonMsg(this.TryToActive));
		ManagerEventDispatcher.RegCommon("ON_PLAYER_BORN", new ManagerEventDispatcher.DelegateCommonMsg(this.OnPlayerBorn));
	}

	/// <summary>
	/// Unregisters the handlers from Awake together with the battle input handlers TryToActive may
	/// have added. The dispatcher is given new delegate instances that wrap the same methods.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		ManagerEventDispatcher.UnRegCommon("ACTIVE_TUTORIAL", new ManagerEventDispatcher.DelegateCommonMsg(this.TryToActive));
		ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
		ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
		ManagerEventDispatcher.UnRegCommon("INPUT_ACTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTRageMode));
		ManagerEventDispatcher.UnRegCommon("ON_PLAYER_BORN", new ManagerEventDispatcher.DelegateCommonMsg(this.OnPlayerBorn));
	}

	/// <summary>
	/// Gives SaveData an empty table if nothing set it before Start, so IsCompleteTutorial can run
	/// without a null check.
	/// </summary>
	private void Start()
	{
		if (this.SaveData == null)
		{
			this.SaveData = new Hashtable();
		}
		// Goes through the setter, but a false value does not run the new-gear check.
		this.IsHaveNewGear = false;
	}

	/// <summary>
	/// Forgets all progress. The name is cleared first so that RefreshCurrentTutorialName scans
	/// again from the first normal definition. With SaveData now empty, nothing counts as complete
	/// and the walk stops on that first entry.
	/// </summary>
	public void Reset()
	{
		this._currentTutorialName = string.Empty;
		if (this.SaveData != null)
		{
			this.SaveData.Clear();
		}
		else
		{
			this.SaveData = new Hashtable();
		}
		// Must run after SaveData is cleared; otherwise the walk would skip tutorials using the
		// old completion flags.
		this.RefreshCurrentTutorialName();
		this._currentActiveTutorials.Clear();
	}

	public void ResetManager()
	{
		this.Reset();
	}

	/// <summary>
	/// Call this after SaveData has been filled from the server, so the chain moves past the
	/// tutorials that are already complete.
	/// </summary>
	public void Init()
	{
		this.RefreshCurrentTutorialName();
	}

	/// <summary>
	/// Finds the first incomplete tutorial in the normal chain. If no name is set, it starts at the
	/// first definition in list order whose type is the enum default, then follows
	/// _nextTutorialName while the current one is complete. Example: chain A-&gt;B-&gt;C with A and
	/// B true in SaveData gives A, then B, then stops on C. If C were also complete and had no next
	/// name, the result would be empty.
	/// </summary>
	public void RefreshCurrentTutorialName()
	{
		if (string.IsNullOrEmpty(this._currentTutorialName))
		{
			// Runs only when no chain position is set yet, such as after Reset or on the first
			// Init. Later calls resume from the stored name.
			for (int i = 0; i < this.Data._dataList.Count; i++)
			{
				TutorialData tutorialData = this.Data._dataList[i];
				if (tutorialData._type == default(TutorialTypes))
				{
					this._currentTutorialName = tutorialData._name;
					break;
				}
			}
		}
		// Each pass moves one link forward. The loop ends either at an incomplete tutorial or at a
		// link with an empty next name.
		while (this.IsCompleteTutorial(this._currentTutorialName))
		{
			TutorialData tutorialDataByName = this.GetTutorialDataByName(this._currentTutorialName);
			this._currentTutorialName = tutorialDataByName._nextTutorialName;
			if (string.IsNullOrEmpty(this.CurrentTutorialName))
			{
				break;
			}
		}
	}

	/// <summary>
	/// Returns the live list rather than a copy, so any change a caller makes alters the manager's
	/// active set.
	/// </summary>
	public List<string> GetCurrentActiveTutorial()
	{
		return this._currentActiveTutorials;
	}

	/// <summary>
	/// The current normal tutorial may start or continue at any SubStep. Any other tutorial must be
	/// defined, be of TriggerType and have never started (not complete and SubStep 0). Once a
	/// trigger tutorial's SubStep moves above 0, this returns false for it, which stops it from
	/// being started again.
	/// </summary>
	public bool CanStart(string tutorialName)
	{
		if (this.CurrentTutorialName == tutorialName)
		{
			return true;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName(tutorialName);
		// The null check comes before IsTutorialNeverStart, which reads SubStep from the
		// definition without checking it.
		return tutorialDataByName != null && tutorialDataByName._type == TutorialTypes.TriggerType && this.IsTutorialNeverStart(tutorialName);
	}

	public bool IsTutorialActive(string tutorialName)
	{
		return this.GetCurrentActiveTutorial().IndexOf(tutorialName) >= 0;
	}

	/// <summary>
	/// Decides completion from SaveData and the definition.
	/// </summary>
	public bool IsCompleteTutorial(string tutorialName)
	{
		// No entry means the start was never acknowledged, so the tutorial counts as not complete
		// even when it is disabled.
		if (!this.SaveData.ContainsKey(tutorialName))
		{
			return false;
		}
		// An entry of true is a completion the server has confirmed.
		if ((bool)this.SaveData[tutorialName])
		{
			return true;
		}
		// A tutorial that was started (false) counts as complete when its definition is now
		// missing or disabled. This lets the chain walk move past entries that have been switched
		// off.
		TutorialData tutorialDataByName = this.GetTutorialDataByName(tutorialName);
		return tutorialDataByName == null || !tutorialDataByName._isEnable;
	}

	public bool IsCompleteTutorial(TutorialData td)
	{
		return this.IsCompleteTutorial(td._name);
	}

	/// <summary>
	/// True when the tutorial is incomplete and its step counter is still 0. SubStep lives on the
	/// shared definition object, so it resets only when code sets it.
	/// </summary>
	public bool IsTutorialNeverStart(string name)
	{
		TutorialData tutorialDataByName = this.GetTutorialDataByName(name);
		return !this.IsCompleteTutorial(name) && tutorialDataByName.SubStep == 0;
	}

	/// <summary>
	/// Definition of the current chain tutorial. It is null once the chain is finished, because the
	/// name is then empty.
	/// </summary>
	public TutorialData GetNeedActiveTutorial()
	{
		return this.GetTutorialDataByName(this.CurrentTutorialName);
	}

	/// <summary>
	/// Linear search of the definition list by name. A null or empty name returns null without
	/// searching, and if names repeat, the first match wins.
	/// </summary>
	public TutorialData GetTutorialDataByName(string n)
	{
		if (!string.IsNullOrEmpty(n))
		{
			int count = this.Data._dataList.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.Data._dataList[i]._name == n)
				{
					return this.Data._dataList[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Linear search on type and _index together. The first definition that matches both is
	/// returned, or null if none does.
	/// </summary>
	public TutorialData GetTutorialDataByIndex(TutorialTypes t, int index)
	{
		int count = this.Data._dataList.Count;
		for (int i = 0; i < count; i++)
		{
			if (this.Data._dataList[i]._type == t && this.Data._dataList[i]._index == index)
			{
				return this.Data._dataList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True once RefreshCurrentTutorialName has walked past the last chain link and left the name
	/// empty.
	/// </summary>
	public bool IsCompleteAllNormalTutorial()
	{
		return string.IsNullOrEmpty(this.CurrentTutorialName);
	}

	private void StartTutorial(TutorialData td)
	{
		this.StartTutorial(td._name, null);
	}

	/// <summary>
	/// Marks the tutorial active right away and sends the start message only if SaveData has no
	/// entry for it. The callback runs only after that message succeeds. If an entry already
	/// exists, or the name is already active, no message is sent and the callback is not run.
	/// </summary>
	private void StartTutorial(string tdName, Action<string> callback = null)
	{
		// Makes repeat calls harmless: a second call while the name is active does nothing at all.
		if (!this._currentActiveTutorials.Contains(tdName))
		{
			this._currentActiveTutorials.Add(tdName);
			// A tutorial that was started or completed before keeps its SaveData entry. It is
			// added to the active list again, but no new start message is sent.
			if (!this.SaveData.ContainsKey(tdName))
			{
				SydanoClient.Instance().SendBnMessage(CGSGenerator.StartTutorial(tdName), delegate(BnMessage msg)
				{
					if (msg.IsMessageSuccess())
					{
						// Recording false marks the start as confirmed. CompleteTutorial needs
						// this entry before it will send the completion.
						this.SaveData.Add(tdName, false);
						Hashtable recvPayloadHash = msg.GetRecvPayloadHash();
						List<int> list = null;
						// The start reply may carry item rewards under return_data. They are
						// applied to the current role before the callback runs.
						PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvPayloadHash["return_data"] as Hashtable, ref list);
						if (callback != null)
						{
							callback(tdName);
						}
					}
					else
					{
						// On failure no SaveData entry is written, but the name stays in the
						// active list.
						UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg, null);
					}
				}, true);
			}
		}
	}

	private void CompleteTutorial(TutorialData td, Action callback = null)
	{
		this.CompleteTutorial(td._name, callback);
	}

	/// <summary>
	/// Takes effect only for names in the active list, which means a tutorial must go through
	/// StartTutorial in this session before it can be completed. The name is removed at once, but
	/// the completion message is sent only when SaveData holds false. If the start reply has not
	/// arrived yet, nothing is sent.
	/// </summary>
	private void CompleteTutorial(string tdName, Action callback = null)
	{
		// A second call with the same name does nothing once the first has removed it from the
		// list.
		if (this._currentActiveTutorials.Contains(tdName))
		{
			this._currentActiveTutorials.Remove(tdName);
			// With no SaveData entry, the start has not been confirmed, so the tutorial is only
			// deactivated and stays incomplete.
			if (this.SaveData.ContainsKey(tdName))
			{
				if (!(bool)this.SaveData[tdName])
				{
					SydanoClient.Instance().SendBnMessage(CGSGenerator.CompleteTutorial(tdName), delegate(BnMessage msg)
					{
						if (msg.IsMessageSuccess())
						{
							// Order matters here: the flag is set before the chain is refreshed,
							// so the refresh can move past this tutorial. The callback then sees
							// the new CurrentTutorialName.
							this.SaveData[tdName] = true;
							this.RefreshCurrentTutorialName();
							if (callback != null)
							{
								callback();
							}
							// Reports the completion back through CheckCondition, whose
							// TutorialComplete case takes no action.
							this.CheckCondition(TriggerConditions.TutorialComplete, new object[]
							{
								tdName
							});
						}
						else
						{
							UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(msg.ErrorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg, null);
						}
					}, true);
				}
			}
		}
	}

	/// <summary>
	/// Sends one UI or game event to every step method that may react to it, in the order listed.
	/// args must match what each method unboxes. MissionStart and MissionComplete pass the category
	/// as an int in args[0] and an id string in args[1]. OnOpenWorldMap passes the category in
	/// args[0]. Story and AiBro events pass a story id in args[0], and training events pass an int
	/// level in args[0].
	/// </summary>
	public void CheckCondition(TriggerConditions condition, params object[] args)
	{
		switch (condition)
		{
		case TriggerConditions.MissionStart:
			this.ForceEnterMission(condition, args);
			this.IndicateEnterMission(condition, args);
			// The numbers 6, 7 and 8 are the minimum role levels passed as playerLevel, one for
			// each daily dungeon tutorial and dungeon type.
			this.IndicateDailyDungeon(condition, "DailyExp", 6, PlayerDailyDungeon.DungeonTypes.Exp, args);
			this.IndicateDailyDungeon(condition, "DailySC", 7, PlayerDailyDungeon.DungeonTypes.Sc, args);
			this.IndicateDailyDungeon(condition, "DailyMaterial", 8, PlayerDailyDungeon.DungeonTypes.EquipmentMaterial, args);
			break;
		case TriggerConditions.MissionComplete:
			this.ForceEnterMission(condition, args);
			this.IndicateEnterMission(condition, args);
			this.CheckBattleTutorialForComplete(args);
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.UpgradeEquipmentComplete:
			break;
		case TriggerConditions.OnOpenTownUI:
			// StarMap starts after the normal chain ends, at role level 10 or more, and only while
			// it has never started. Setting SubStep to 1 right away makes CanStart false on later
			// town opens. Because StartTutorial adds the name to the active list at once, the
			// DoStepStarMap call below runs step 1 in this same call.
			if (this.IsCompleteAllNormalTutorial() && PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= 10 && this.CanStart("StarMap"))
			{
				this.StartTutorial("StarMap", null);
				TutorialData tutorialDataByName = this.GetTutorialDataByName("StarMap");
				tutorialDataByName.SubStep = 1;
			}
			// Starts or restarts the current chain tutorial, if it is set to react to the town UI.
			this.CheckOnOpenTownUI(args);
			this.IndicateNickName(condition, args);
			this.DoStepStarMap(condition, args);
			this.CheckForGotNewGear();
			break;
		// Each step method checks CanStart and SubStep itself, so calling all of them here
		// advances only the tutorial whose sequence is under way.
		case TriggerConditions.OnCloseTownUI:
			this.DoStepEquip();
			this.DoStepGacha();
			this.DoStepSkillUpdate();
			this.DoStepProficiencyUpdate();
			this.DoStepProficiencyAdvance(0);
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnOpenInventory:
			this.DoStepEquip();
			break;
		case TriggerConditions.OnClickInventoryItem:
			this.DoStepEquip();
			break;
		case TriggerConditions.OnClickInventoryEquipButton:
			this.DoStepEquip();
			break;
		case TriggerConditions.OnOpenWorldMap:
			this.ForceEnterMission(condition, args);
			this.IndicateEnterMission(condition, args);
			this.IndicateRareMission(condition, args);
			this.IndicateDailyDungeon(condition, "DailyExp", 6, PlayerDailyDungeon.DungeonTypes.Exp, args);
			this.IndicateDailyDungeon(condition, "DailySC", 7, PlayerDailyDungeon.DungeonTypes.Sc, args);
			this.IndicateDailyDungeon(condition, "DailyMaterial", 8, PlayerDailyDungeon.DungeonTypes.EquipmentMaterial, args);
			this.CheckForGotNewGear();
			break;
		case TriggerConditions.OnOpenSelectStory:
			this.ForceEnterMission(condition, args);
			this.IndicateEnterMission(condition, args);
			this.IndicateRareMission(condition, args);
			break;
		case TriggerConditions.OnCloseSelectStory:
			this.IndicateEnterMission(condition, args);
			break;
		case TriggerConditions.OnOpenAiBroMenu:
			this.ForceEnterMission(condition, args);
			this.IndicateEnterMission(condition, args);
			break;
		case TriggerConditions.OnSelectAiBroCard:
			this.IndicateEnterMission(condition, args);
			break;
		case TriggerConditions.OnRefreshRareMission:
			this.IndicateRareMission(condition, args);
			break;
		case TriggerConditions.OnOpenGachaCoverPage:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnCloseGachaCoverPage:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnOpenGachaDetailPage:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnClickBuyOneGachaButton:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnOpenGachaResultPage:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnGachaAnimAllFinished:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnCloseGachaResultPage:
			this.DoStepGacha();
			break;
		case TriggerConditions.OnOpenCharUpdate:
			this.DoStepSkillUpdate();
			this.DoStepProficiencyUpdate();
			this.DoStepProficiencyAdvance(0);
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnCloseCharUpdate:
			this.DoStepSkillUpdate();
			this.DoStepProficiencyUpdate();
			this.DoStepProficiencyAdvance(0);
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnOpenSkillManage:
			this.DoStepSkillUpdate();
			break;
		case TriggerConditions.OnClickSkillUpdateButton:
			this.DoStepSkillUpdate();
			break;
		case TriggerConditions.OnCloseSkillManage:
			this.DoStepSkillUpdate();
			break;
		case TriggerConditions.OnOpenStarMap:
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnClickStartMapSocketOnMap:
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnClickStartMapStone:
			this.DoStepStarMap(condition, args);
			break;
		case TriggerConditions.OnClickStartMapSocketButton:
			this.DoStepStarMap(condition, args);
			break;
		// The level is unboxed from args[0] and must be a boxed int. Only these training events
		// pass a real level to DoStepProficiencyAdvance; other callers pass 0.
		case TriggerConditions.OnOpenTraining:
			{
				int level = (int)args[0];
				this.DoStepProficiencyUpdate();
				this.DoStepProficiencyAdvance(level);
				break;
			}
		case TriggerConditions.OnClickTrainingButton:
			{
				int level = (int)args[0];
				this.DoStepProficiencyUpdate();
				this.DoStepProficiencyAdvance(level);
				break;
			}
		case TriggerConditions.OnCloseTraining:
			{
				int level = (int)args[0];
				this.DoStepProficiencyUpdate();
				this.DoStepProficiencyAdvance(level);
				break;
			}
		// Reached from CompleteTutorial's success path. No step reacts to it.
		case TriggerConditions.TutorialComplete:
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Acts on the current chain tutorial only if its definition sets _needCheckTownUI. Each time
	/// the town opens it is started (the server message goes out only the first time), its SubStep
	/// is set back to 1, and its step method is run with OnOpenTownUI. Re-entering the town
	/// therefore replays the sequence from step 1.
	/// </summary>
	private void CheckOnOpenTownUI(params object[] args)
	{
		TutorialData td = this.GetNeedActiveTutorial();
		if (td == null || !td._needCheckTownUI)
		{
			return;
		}
		this.StartTutorial(td);
		// The switch below relies on this reset: every step method returns early when SubStep is
		// 0.
		td.SubStep = 1;
		string name = td._name;
		// Names not listed here are started and set to step 1, but no step method runs for them on
		// this call.
		switch (name)
		{
		case "Equip":
			PluginManager.Instance.TraceOnTutorialEvent("enter town after level 1-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(13), null, new string[]
			{
				"tier",
				"0"
			});
			this.DoStepEquip();
			break;
		case "EnterMission1_1":
		case "EnterMission1_2":
			this.ForceEnterMission(TriggerConditions.OnOpenTownUI, args);
			break;
		case "EnterMission1_3":
		case "EnterMission1_4":
			this.IndicateEnterMission(TriggerConditions.OnOpenTownUI, args);
			break;
		case "Gacha":
			this.DoStepGacha();
			break;
		case "SkillUpdate":
			this.DoStepSkillUpdate();
			break;
		case "ProficiencyUpdate":
			this.DoStepProficiencyUpdate();
			break;
		case "ProficiencyAdvance":
			this.DoStepProficiencyAdvance(0);
			break;
		}
	}

	/// <summary>
	/// Each getter resolves a fixed child path under the UI manager on every call, with no caching,
	/// so the result reflects the hierarchy at that moment.
	/// </summary>
	public GameObject GetUICamera()
	{
		return UIManager.Instance.transform.FindChild("Camera").gameObject;
	}

	public GameObject GetBattleUICamera()
	{
		// The battle UI camera is taken as the grandparent of the battle HUD manager's transform.
		return BattleHudManager.Instance.transform.parent.parent.gameObject;
	}

	public UITownHUD GetTownHud()
	{
		return UIManager.Instance.transform.FindChild("Camera/TownHUD").GetComponent<UITownHUD>();
	}

	public UIInventory GetUIInventory()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIInventory").GetComponent<UIInventory>();
	}

	public UIWorldMap GetUIWorldMap()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIWorldMap").GetComponent<UIWorldMap>();
	}

	public UICurrencyBar GetUICurrencyBar()
	{
		return UICurrencyBar.Instance;
	}

	public UIGachaCoverPage GetUIGachaCoverPage()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIGachaCoverPage").GetComponent<UIGachaCoverPage>();
	}

	public UIGachaDetailPage GetUIGachaDetailPage()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIGachaDetailPage").GetComponent<UIGachaDetailPage>();
	}

	public UIGachaResultPage GetUIGachaResultPage()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIGachaResultPage").GetComponent<UIGachaResultPage>();
	}

	public UICharUpdate GetUICharUpdate()
	{
		return UIManager.Instance.transform.FindChild("Camera/UICharUpdate").GetComponent<UICharUpdate>();
	}

	public UISkillManage GetUISkillManage()
	{
		return UIManager.Instance.transform.FindChild("Camera/UISkillManage").GetComponent<UISkillManage>();
	}

	public UITraining GetUITraining()
	{
		return UIManager.Instance.transform.FindChild("Camera/UITraining").GetComponent<UITraining>();
	}

	public UIConstellation GetUIStarMap()
	{
		return UIManager.Instance.transform.FindChild("Camera/UIConstellation").GetComponent<UIConstellation>();
	}

	/// <summary>
	/// Hard-guided sequence for EnterMission1_1 and EnterMission1_2. Each SubStep waits for one
	/// particular condition, and any other condition leaves it unchanged, so events in the wrong
	/// order are ignored. Steps 1 to 5 lock everything but the next control, highlight it and
	/// advance. Step 6 completes the tutorial when the matching story mission finishes.
	/// </summary>
	public void ForceEnterMission(TriggerConditions condition, params object[] args)
	{
		TutorialData needActiveTutorial = this.GetNeedActiveTutorial();
		if (needActiveTutorial == null || needActiveTutorial.SubStep == 0)
		{
			return;
		}
		if (needActiveTutorial._name != "EnterMission1_1" && needActiveTutorial._name != "EnterMission1_2")
		{
			return;
		}
		// SubStep 1 is set by CheckOnOpenTownUI. Each case below advances it by one when its
		// condition matches, up to 6, and the final case sets it back to 0.
		switch (needActiveTutorial.SubStep)
		{
		case 1:
			if (condition == TriggerConditions.OnOpenTownUI)
			{
				this.GetUICurrencyBar().LockButtons(true, string.Empty);
				// LockButtons with true returns the one button left enabled, which becomes the
				// highlight target.
				Transform transform = this.GetTownHud().LockButtons(true, "world_map_button");
				string tipsName = string.Empty;
				if (needActiveTutorial._name == "EnterMission1_1")
				{
					tipsName = "EnterMission1_1_1";
					PluginManager.Instance.TraceOnTutorialEvent("enter town after level 0-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(7), null, new string[]
					{
						"tier",
						"0"
					});
				}
				else if (needActiveTutorial._name == "EnterMission1_2")
				{
					tipsName = "EnterMission1_2_1";
				}
				this.HighlightTarget(true, transform, "Right", tipsName, 0f, true, 2000, default(Vector3));
				needActiveTutorial.SubStep++;
			}
			break;
		case 2:
			if (condition == TriggerConditions.OnOpenWorldMap)
			{
				if (needActiveTutorial._name == "EnterMission1_1")
				{
					PluginManager.Instance.TraceOnTutorialEvent("open world map to select level 1-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(8), null, new string[]
					{
						"tier",
						"0"
					});
				}
				else if (needActiveTutorial._name == "EnterMission1_2")
				{
					PluginManager.Instance.TraceOnTutorialEvent("open world map to select level 1-2", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(18), null, new string[]
					{
						"tier",
						"0"
					});
				}
				this.GetTownHud().LockButtons(false, string.Empty);
				// The map is locked to the tutorial's own story, so only that story button can be
				// pressed.
				Transform t = this.GetUIWorldMap().LockMapButtons(true, needActiveTutorial._storyId);
				this.HighlightTarget(true, t, "Left", string.Empty, 0f, true, 2, default(Vector3));
				needActiveTutorial.SubStep++;
			}
			break;
		case 3:
			if (condition == TriggerConditions.OnOpenSelectStory)
			{
				// Step 3 waits for the story named in the definition. If another story is opened,
				// the counter stays at 3.
				string storyId = args[0] as string;
				if (needActiveTutorial._storyId == storyId)
				{
					this.GetUIWorldMap().LockMapButtons(false, string.Empty);
					Transform t2 = this.GetUIWorldMap().LockQuestDetialMenu(true, "quest_next_button");
					this.HighlightTarget(true, t2, "Down", string.Empty, 0f, true, 2000, default(Vector3));
					needActiveTutorial.SubStep++;
					if (needActiveTutorial._name == "EnterMission1_1")
					{
						PluginManager.Instance.TraceOnTutorialEvent("selet level 1-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(9), null, new string[]
						{
							"tier",
							"0"
						});
					}
					else if (needActiveTutorial._name == "EnterMission1_2")
					{
						PluginManager.Instance.TraceOnTutorialEvent("selet level 1-2", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(19), null, new string[]
						{
							"tier",
							"0"
						});
					}
				}
			}
			break;
		case 4:
			if (condition == TriggerConditions.OnOpenAiBroMenu)
			{
				this.GetUIWorldMap().LockQuestDetialMenu(false, string.Empty);
				Transform t3 = this.GetUIWorldMap().LockAiBroMenu(true, "solo_fight_button");
				this.HighlightTarget(true, t3, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				needActiveTutorial.SubStep++;
			}
			break;
		case 5:
			if (condition == TriggerConditions.MissionStart)
			{
				// The mission category arrives in args[0] as a boxed int and is cast to the enum.
				// Only player story missions with the tutorial's story id move the step on.
				LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
				if (categorys == LevelManager.Categorys.PlayerStory)
				{
					string storyId = args[1] as string;
					if (needActiveTutorial._storyId == storyId)
					{
						this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
						this.GetUICurrencyBar().LockButtons(false, string.Empty);
						this.GetUIWorldMap().LockAiBroMenu(false, string.Empty);
						needActiveTutorial.SubStep++;
						if (needActiveTutorial._name == "EnterMission1_1")
						{
							PluginManager.Instance.TraceOnTutorialEvent("start level 1-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(10), null, new string[]
							{
								"tier",
								"0"
							});
						}
						else if (needActiveTutorial._name == "EnterMission1_2")
						{
							PluginManager.Instance.TraceOnTutorialEvent("start level 1-2", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(20), null, new string[]
							{
								"tier",
								"0"
							});
						}
					}
				}
			}
			break;
		case 6:
			if (condition == TriggerConditions.MissionComplete)
			{
				LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
				if (categorys == LevelManager.Categorys.PlayerStory)
				{
					string storyId = args[1] as string;
					if (needActiveTutorial._storyId == storyId)
					{
						// SubStep is cleared straight after the completion request, without
						// waiting for the reply, so later events in this method return early.
						this.CompleteTutorial(needActiveTutorial, null);
						needActiveTutorial.SubStep = 0;
						if (needActiveTutorial._name == "EnterMission1_1")
						{
							PluginManager.Instance.TraceOnTutorialEvent("complete level 1-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(12), null, new string[]
							{
								"tier",
								"0"
							});
						}
						else if (needActiveTutorial._name == "EnterMission1_2")
						{
							PluginManager.Instance.TraceOnTutorialEvent("complete level 1-2", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(22), null, new string[]
							{
								"tier",
								"0"
							});
						}
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Lighter guidance for EnterMission1_3 and EnterMission1_4. It highlights buttons but does not
	/// lock the whole screen, except for the fight button in 1_4. It never advances SubStep: what
	/// it does depends only on the condition, and it completes on the matching story's
	/// MissionComplete. SubStep has to be non-zero, which CheckOnOpenTownUI arranges.
	/// </summary>
	public void IndicateEnterMission(TriggerConditions condition, params object[] args)
	{
		TutorialData needActiveTutorial = this.GetNeedActiveTutorial();
		if (needActiveTutorial == null || needActiveTutorial.SubStep == 0)
		{
			return;
		}
		// OnOpenTownUI points at the world map button, while OnOpenWorldMap or OnCloseSelectStory
		// points at the tutorial's story on the map. Because no step is tracked, the highlight is
		// set again on every such event.
		if (condition == TriggerConditions.OnOpenTownUI && (needActiveTutorial._name == "EnterMission1_3" || needActiveTutorial._name == "EnterMission1_4"))
		{
			Transform t = this.GetTownHud().IndicateButton("world_map_button");
			this.HighlightTarget(true, t, "Right", string.Empty, 0f, false, 1, default(Vector3));
		}
		if ((condition == TriggerConditions.OnOpenWorldMap || condition == TriggerConditions.OnCloseSelectStory) && (needActiveTutorial._name == "EnterMission1_3" || needActiveTutorial._name == "EnterMission1_4"))
		{
			Transform t2 = this.GetUIWorldMap().IndicateMapButtons(needActiveTutorial._storyId);
			this.HighlightTarget(true, t2, "Left", string.Empty, 0f, false, 2, default(Vector3));
		}
		if (condition == TriggerConditions.OnOpenTownUI)
		{
			if (needActiveTutorial._name == "EnterMission1_3")
			{
				PluginManager.Instance.TraceOnTutorialEvent("close character UI for learning skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(29), null, new string[]
				{
					"tier",
					"0"
				});
			}
			if (needActiveTutorial._name == "EnterMission1_4")
			{
				PluginManager.Instance.TraceOnTutorialEvent("close character UI for perk", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(39), null, new string[]
				{
					"tier",
					"0"
				});
			}
		}
		if (condition == TriggerConditions.OnOpenWorldMap)
		{
			if (needActiveTutorial._name == "EnterMission1_3")
			{
				PluginManager.Instance.TraceOnTutorialEvent("open world map to select level 1-3", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(30), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (needActiveTutorial._name == "EnterMission1_4")
			{
				PluginManager.Instance.TraceOnTutorialEvent("open world map to select level 1-4", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(40), null, new string[]
				{
					"tier",
					"0"
				});
			}
		}
		if (condition == TriggerConditions.OnOpenSelectStory)
		{
			string b = args[0] as string;
			if (needActiveTutorial._name == "EnterMission1_3" && b == needActiveTutorial._storyId)
			{
				PluginManager.Instance.TraceOnTutorialEvent("selet level 1-3", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(31), null, new string[]
				{
					"tier",
					"0"
				});
			}
			if (needActiveTutorial._name == "EnterMission1_4" && b == needActiveTutorial._storyId)
			{
				PluginManager.Instance.TraceOnTutorialEvent("select level 1-4", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(41), null, new string[]
				{
					"tier",
					"0"
				});
			}
		}
		// In 1_4, opening the friend menu for the tutorial's story locks it to the fight button
		// and points at the highest card, but only if the menu returns one. For any other story
		// the highlight is removed.
		if (condition == TriggerConditions.OnOpenAiBroMenu)
		{
			string storyId = args[0] as string;
			if (needActiveTutorial._name == "EnterMission1_4")
			{
				if (storyId == needActiveTutorial._storyId)
				{
					this.GetUIWorldMap().LockAiBroMenu(true, "fight_button");
					Transform transform = this.GetUIWorldMap().IndicateHighestCardAiBroMenu();
					if (transform != null)
					{
						this.HighlightTarget(true, transform, "Left", "EnterMission1_5_1", 0f, true, 511, default(Vector3));
					}
				}
				else
				{
					this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				}
			}
		}
		// The else branch runs for every other current tutorial as well, so selecting a card for
		// any other story or tutorial removes the highlight.
		if (condition == TriggerConditions.OnSelectAiBroCard)
		{
			string storyId = args[0] as string;
			if (needActiveTutorial._name == "EnterMission1_4" && storyId == needActiveTutorial._storyId)
			{
				Transform t3 = this.GetUIWorldMap().IndicateAiBroMenu("fight_button");
				this.HighlightTarget(true, t3, "Down", string.Empty, 0f, false, 511, default(Vector3));
				PluginManager.Instance.TraceOnTutorialEvent("select a friend", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(42), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else
			{
				this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			}
		}
		if (condition == TriggerConditions.MissionStart)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.PlayerStory)
			{
				string storyId = args[1] as string;
				if (needActiveTutorial._name == "EnterMission1_3" && storyId == needActiveTutorial._storyId)
				{
					PluginManager.Instance.TraceOnTutorialEvent("start level 1-3", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(32), null, new string[]
					{
						"tier",
						"0"
					});
				}
				else if (needActiveTutorial._name == "EnterMission1_4" && storyId == needActiveTutorial._storyId)
				{
					PluginManager.Instance.TraceOnTutorialEvent("start level 1-4", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(44), null, new string[]
					{
						"tier",
						"0"
					});
				}
			}
		}
		// The highlight is removed and the tutorial completed only when the finished story
		// matches. SubStep is then cleared straight away, as in ForceEnterMission.
		if (condition == TriggerConditions.MissionComplete)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.PlayerStory)
			{
				string storyId = args[1] as string;
				if (needActiveTutorial._name == "EnterMission1_3" || needActiveTutorial._name == "EnterMission1_4")
				{
					if (needActiveTutorial._storyId == storyId)
					{
						this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
						this.CompleteTutorial(needActiveTutorial, null);
						needActiveTutorial.SubStep = 0;
					}
					if (needActiveTutorial._name == "EnterMission1_3" && storyId == needActiveTutorial._storyId)
					{
						PluginManager.Instance.TraceOnTutorialEvent("complete level 1-3", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(34), null, new string[]
						{
							"tier",
							"0"
						});
					}
					else if (needActiveTutorial._name == "EnterMission1_4" && storyId == needActiveTutorial._storyId)
					{
						PluginManager.Instance.TraceOnTutorialEvent("complete level 1-4", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(45), null, new string[]
						{
							"tier",
							"0"
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Equip runs as a five-step sequence. Each call performs the current step and then adds one to
	/// SubStep, whichever condition made the call, so the UI has to raise events in the order the
	/// steps expect. Step 5 finishes the tutorial and returns before the increment.
	/// </summary>
	protected void DoStepEquip()
	{
		if (!this.CanStart("Equip"))
		{
			return;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName("Equip");
		if (tutorialDataByName.SubStep == 0)
		{
			return;
		}
		switch (tutorialDataByName.SubStep)
		{
		case 1:
		{
			// Step 1 locks the town HUD to the inventory button, makes sure the lower-right
			// buttons are visible and locks the currency bar.
			Transform t = this.GetTownHud().LockButtons(true, "inventory_button");
			this.HighlightTarget(true, t, "Down", "Equip_1", 0f, true, 2000, default(Vector3));
			this.GetTownHud().ShowAllRightBottomButtons();
			this.GetUICurrencyBar().LockButtons(true, string.Empty);
			break;
		}
		case 2:
			this.GetTownHud().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 3:
		{
			// The returned transform is the inventory slot at index 9, and it becomes the
			// highlight target.
			Transform t2 = this.GetUIInventory().LockButtons(true, 9, string.Empty);
			this.HighlightTarget(true, t2, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open inventory", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(14), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 4:
		{
			this.GetUIInventory().LockButtons(false, -1, string.Empty);
			// All inventory buttons are unlocked first, then only the Equip button is locked on,
			// so the earlier slot lock does not remain.
			Transform t3 = this.GetUIInventory().LockButtons(true, -1, "Equip");
			this.HighlightTarget(true, t3, "Down", "Equip_2", 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("equip gear", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(16), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 5:
			this.ShowTips("IDS_TUTORIALS_EQUIP", 3f);
			this.GetUIInventory().LockButtons(false, -1, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetUICurrencyBar().LockButtons(false, string.Empty);
			// SubStep is cleared before the completion request, so later events stop here. The
			// callback runs only after the server confirms the completion.
			tutorialDataByName.SubStep = 0;
			// Closing the inventory and then opening its town HUD node happen only after a
			// successful completion reply.
			this.CompleteTutorial(tutorialDataByName, delegate
			{
				this.GetUIInventory().CloseInventoryUI(delegate
				{
					UIManager.Instance.OpenTownhudUINode("Inventory", new object[0]);
					PluginManager.Instance.TraceOnTutorialEvent("close inventory", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(17), null, new string[]
					{
						"tier",
						"0"
					});
				});
			});
			return;
		}
		// Reached by steps 1 to 4. A SubStep outside 1 to 5 also falls through the switch and is
		// increased here.
		tutorialDataByName.SubStep++;
	}

	/// <summary>
	/// Gacha runs as a nine-step sequence in the same style as DoStepEquip: town HUD, cover page,
	/// detail page buy button, result page. Step 9 completes it, and its callback raises
	/// onAllNormalTutorialsComplete after the server confirms.
	/// </summary>
	protected void DoStepGacha()
	{
		if (!this.CanStart("Gacha"))
		{
			return;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName("Gacha");
		if (tutorialDataByName.SubStep == 0)
		{
			return;
		}
		switch (tutorialDataByName.SubStep)
		{
		case 1:
		{
			Transform t = this.GetTownHud().LockButtons(true, "gacha_button");
			this.HighlightTarget(true, t, "Down", "Gacha_1", 0f, true, 2000, default(Vector3));
			this.GetTownHud().ShowAllRightBottomButtons();
			this.GetUICurrencyBar().LockButtons(true, string.Empty);
			break;
		}
		case 2:
			this.GetTownHud().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 3:
		{
			Transform t2 = this.GetUIGachaCoverPage().LockButtons(true, 0, string.Empty);
			this.HighlightTarget(true, t2, "Up", string.Empty, 0f, false, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open gacha UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(46), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 4:
			this.GetUIGachaCoverPage().LockButtons(false, -1, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 5:
		{
			Transform t3 = this.GetUIGachaDetailPage().LockButtons(true, "BuyButton");
			this.HighlightTarget(true, t3, "Down", "Gacha_2", 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("select freemium gacha", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(47), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 6:
			this.GetUIGachaDetailPage().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("select draw one", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(48), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		case 7:
			// The result page's skip button is hidden, so the result is shown in full before the
			// continue button is pointed out at step 8.
			this.GetUIGachaResultPage().skipButton.SetActive(false);
			break;
		case 8:
			this.HighlightTarget(true, this.GetUIGachaResultPage().continueButton.transform, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("draw gacha success", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(49), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		case 9:
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetUICurrencyBar().LockButtons(false, string.Empty);
			// SubStep is cleared and the currency bar unlocked before the completion reply
			// arrives. The callback re-opens the gacha cover page node and then notifies
			// listeners.
			tutorialDataByName.SubStep = 0;
			this.CompleteTutorial(tutorialDataByName, delegate
			{
				UIManager.Instance.OpenTownhudUINode("GachaCoverPage", new object[0]);
				PluginManager.Instance.TraceOnTutorialEvent("close gacha UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(50), null, new string[]
				{
					"tier",
					"0"
				});
				PluginManager.Instance.TraceOnTutorialEvent("Tutorial completed", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(99), null, new string[]
				{
					"tier",
					"1"
				});
				// Listeners are told only here, after Gacha's confirmed completion, and not from
				// the chain refresh.
				if (this.onAllNormalTutorialsComplete != null)
				{
					this.onAllNormalTutorialsComplete();
				}
			});
			return;
		}
		tutorialDataByName.SubStep++;
	}

	/// <summary>
	/// SkillUpdate runs as a seven-step sequence: character button, skill button, Upgrade button,
	/// then the Close button. Step 7 shows a tip and completes it. Each call moves forward one
	/// step.
	/// </summary>
	protected void DoStepSkillUpdate()
	{
		if (!this.CanStart("SkillUpdate"))
		{
			return;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName("SkillUpdate");
		if (tutorialDataByName.SubStep == 0)
		{
			return;
		}
		switch (tutorialDataByName.SubStep)
		{
		case 1:
		{
			Transform t = this.GetTownHud().LockButtons(true, "charinfo_button");
			this.HighlightTarget(true, t, "Down", "SkillUpdate_1", 0f, true, 2000, default(Vector3));
			this.GetTownHud().ShowAllRightBottomButtons();
			this.GetUICurrencyBar().LockButtons(true, string.Empty);
			PluginManager.Instance.TraceOnTutorialEvent("enter town after 1-2", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(23), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 2:
			this.GetTownHud().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 3:
		{
			Transform t2 = this.GetUICharUpdate().LockButtons(true, "skill_button");
			this.HighlightTarget(true, t2, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open character UI for learning skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(24), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 4:
			this.GetUICharUpdate().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open skill UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(25), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		case 5:
		{
			Transform t3 = this.GetUISkillManage().LockButtons(true, -1, "Upgrade");
			this.HighlightTarget(true, t3, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		}
		case 6:
		{
			this.GetUISkillManage().LockButtons(false, -1, string.Empty);
			Transform t4 = this.GetUISkillManage().LockButtons(true, -1, "Close");
			// The Close arrow points up and is offset 60 units on x from the button. needEffect is
			// false here, so no highlight effect is shown.
			this.HighlightTarget(true, t4, "Up", string.Empty, 0f, false, 2000, new Vector3(60f, 0f, 0f));
			PluginManager.Instance.TraceOnTutorialEvent("learn defense skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(27), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 7:
			PluginManager.Instance.TraceOnTutorialEvent("close skill UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(28), null, new string[]
			{
				"tier",
				"0"
			});
			this.ShowTips("IDS_TUTORIALS_SKILL_UPDATE", 3f);
			this.GetUISkillManage().LockButtons(false, -1, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetUICurrencyBar().LockButtons(false, string.Empty);
			tutorialDataByName.SubStep = 0;
			this.CompleteTutorial(tutorialDataByName, null);
			return;
		}
		tutorialDataByName.SubStep++;
	}

	/// <summary>
	/// ProficiencyUpdate runs as a seven-step sequence: character button, training button with a
	/// tip, training action, then Close. Step 7 completes it. Each call moves forward one step.
	/// </summary>
	protected void DoStepProficiencyUpdate()
	{
		if (!this.CanStart("ProficiencyUpdate"))
		{
			return;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName("ProficiencyUpdate");
		if (tutorialDataByName.SubStep == 0)
		{
			return;
		}
		switch (tutorialDataByName.SubStep)
		{
		case 1:
		{
			Transform t = this.GetTownHud().LockButtons(true, "charinfo_button");
			this.HighlightTarget(true, t, "Down", "ProficiencyUpdate_1", 0f, true, 2000, default(Vector3));
			this.GetTownHud().ShowAllRightBottomButtons();
			this.GetUICurrencyBar().LockButtons(true, string.Empty);
			break;
		}
		case 2:
			this.GetTownHud().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 3:
		{
			Transform t2 = this.GetUICharUpdate().LockButtons(true, "training_button");
			this.HighlightTarget(true, t2, string.Empty, "ProficiencyUpdate_2", 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open character UI for perk", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(35), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 4:
			this.GetUICharUpdate().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 5:
		{
			Transform t3 = this.GetUITraining().LockButtons(true, "TrainingButton");
			this.HighlightTarget(true, t3, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("open perk UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(36), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 6:
		{
			this.GetUITraining().LockButtons(false, string.Empty);
			Transform t4 = this.GetUITraining().LockButtons(true, "Close");
			this.HighlightTarget(true, t4, "Up", string.Empty, 0f, false, 2000, default(Vector3));
			PluginManager.Instance.TraceOnTutorialEvent("upgrade a perk", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(37), null, new string[]
			{
				"tier",
				"0"
			});
			break;
		}
		case 7:
			this.ShowTips("IDS_TUTORIALS_PROFICIENCY_UPDATE", 3f);
			this.GetUITraining().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetUICurrencyBar().LockButtons(false, string.Empty);
			tutorialDataByName.SubStep = 0;
			this.CompleteTutorial(tutorialDataByName, null);
			PluginManager.Instance.TraceOnTutorialEvent("close perk UI", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(38), null, new string[]
			{
				"tier",
				"0"
			});
			return;
		}
		tutorialDataByName.SubStep++;
	}

	/// <summary>
	/// ProficiencyAdvance works like the other sequences, but steps 5 and 6 depend on the level
	/// passed in. Example: at step 5 with level 2, the button is highlighted and the step becomes
	/// 6. At step 6, level 2 re-highlights and stays at 6, while level 3 shows the tip and moves to
	/// 7. At step 5, level 4 or more jumps straight to 7. Step 7 then completes.
	/// </summary>
	protected void DoStepProficiencyAdvance(int level = 0)
	{
		if (!this.CanStart("ProficiencyAdvance"))
		{
			return;
		}
		TutorialData tutorialDataByName = this.GetTutorialDataByName("ProficiencyAdvance");
		if (tutorialDataByName.SubStep == 0)
		{
			return;
		}
		switch (tutorialDataByName.SubStep)
		{
		case 1:
		{
			Transform t = this.GetTownHud().LockButtons(true, "charinfo_button");
			this.HighlightTarget(true, t, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetTownHud().ShowAllRightBottomButtons();
			this.GetUICurrencyBar().LockButtons(true, string.Empty);
			break;
		}
		case 2:
			this.GetTownHud().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 3:
		{
			Transform t2 = this.GetUICharUpdate().LockButtons(true, "training_button");
			this.HighlightTarget(true, t2, string.Empty, string.Empty, 0f, true, 2000, default(Vector3));
			break;
		}
		case 4:
			this.GetUICharUpdate().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		case 5:
		{
			this.GetUITraining().LockButtons(false, string.Empty);
			Transform trainingButton = this.GetUITraining().LockButtons(true, "TrainingButton");
			// Returning here skips the shared increment, so SubStep stays at exactly 7 and the
			// next call completes the tutorial.
			if (level >= 4)
			{
				this.HighlightTarget(true, trainingButton, "Down", "ProficiencyAdvance_1", 0f, true, 2000, default(Vector3));
				tutorialDataByName.SubStep = 7;
				return;
			}
			this.HighlightTarget(true, trainingButton, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			break;
		}
		case 6:
		{
			this.GetUITraining().LockButtons(false, string.Empty);
			Transform trainingButton = this.GetUITraining().LockButtons(true, "TrainingButton");
			// Calls from non-training conditions pass 0, so they keep the sequence at step 6 and
			// only redraw the highlight.
			if (level < 3)
			{
				this.HighlightTarget(true, trainingButton, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				return;
			}
			this.HighlightTarget(true, trainingButton, "Down", "ProficiencyAdvance_1", 0f, true, 2000, default(Vector3));
			break;
		}
		case 7:
			this.GetUITraining().LockButtons(false, string.Empty);
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.GetUICurrencyBar().LockButtons(false, string.Empty);
			// SubStep is cleared before the completion request, so any further training events
			// return early.
			tutorialDataByName.SubStep = 0;
			this.CompleteTutorial(tutorialDataByName, null);
			return;
		}
		tutorialDataByName.SubStep++;
	}

	/// <summary>
	/// Trigger tutorial for rare missions. Opening the world map on the player story map starts it
	/// once chapter_1_5 is passed and the tutorial is not complete. While it is active, a rare
	/// mission refresh points at the mission with a tip, and opening a story completes it.
	/// </summary>
	private void IndicateRareMission(TriggerConditions condition, params object[] args)
	{
		if (condition == TriggerConditions.OnOpenWorldMap)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.PlayerStory && PlayerTaskManager.Instance.GetPlayerStory("chapter_1_5").IsPassed() && !this.IsCompleteTutorial("RareMission"))
			{
				this.StartTutorial("RareMission", null);
				this.GetUIWorldMap().RefreshRareMissionForTutorial();
			}
		}
		// Nothing is highlighted if the world map returns no rare mission transform.
		if (condition == TriggerConditions.OnRefreshRareMission && this.IsTutorialActive("RareMission"))
		{
			Transform transform = this.GetUIWorldMap().IndicateRareMission();
			if (transform != null)
			{
				this.HighlightTarget(true, transform, "Right", string.Empty, 0f, false, 2, default(Vector3));
				this.ShowTips("IDS_TUTORIAL_RAREMISSION", 5f);
			}
		}
		// Both the tip and the highlight are removed before the completion request.
		if (condition == TriggerConditions.OnOpenSelectStory && this.IsTutorialActive("RareMission"))
		{
			this.FinishTipsImmediately();
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.CompleteTutorial("RareMission", null);
		}
	}

	/// <summary>
	/// Once Gacha is complete and NickName is not, each town open shows the nickname dialog and
	/// starts NickName. Completion is chained to the start callback, so it is requested as soon as
	/// the server confirms the start.
	/// </summary>
	private void IndicateNickName(TriggerConditions condition, params object[] args)
	{
		if (condition == TriggerConditions.OnOpenTownUI && this.IsCompleteTutorial("Gacha") && !this.IsCompleteTutorial("NickName"))
		{
			this.GetTownHud().changeNickname.Open(null);
			this.StartTutorial("NickName", delegate(string tutorialName)
			{
				this.CompleteTutorial("NickName", null);
			});
		}
	}

	/// <summary>
	/// Shared handler for the three daily dungeon tutorials, set by tdName, a minimum role level
	/// and a dungeon type. Starting a daily dungeon of that type starts and completes the tutorial
	/// directly. Once the precondition tutorial is complete, opening the world map can point at the
	/// daily dungeon button or item, and starting that dungeon completes the tutorial.
	/// </summary>
	private void IndicateDailyDungeon(TriggerConditions condition, string tdName, int playerLevel, PlayerDailyDungeon.DungeonTypes dungeonType, params object[] args)
	{
		TutorialData td = this.GetTutorialDataByName(tdName);
		if (td == null)
		{
			return;
		}
		// This block comes before the precondition gate, so playing a matching dungeon completes
		// the tutorial even if the precondition is not finished.
		if (condition == TriggerConditions.MissionStart)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.DailyDungeon)
			{
				if (!this.IsCompleteTutorial(td._name))
				{
					string id = args[1] as string;
					PlayerDailyDungeon playerDailyDungeon = PlayerTaskManager.Instance.GetPlayerDailyDungeon(id);
					if (playerDailyDungeon._type == dungeonType)
					{
						this.StartTutorial(td._name, delegate(string tutorialName)
						{
							this.CompleteTutorial(td._name, null);
						});
					}
				}
			}
		}
		// Everything below needs the precondition tutorial to be complete.
		if (!this.IsCompleteTutorial(td._preconditionTutorialName))
		{
			return;
		}
		if (condition == TriggerConditions.OnOpenWorldMap)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.PlayerStory)
			{
				// Requires the definition to be enabled, the tutorial to be incomplete and the
				// role level to be at least playerLevel. For example, DailyExp is passed 6, so a
				// level 5 role skips it.
				if (td._isEnable && this.IsCompleteTutorial(td._preconditionTutorialName) && !this.IsCompleteTutorial(td._name) && PlayerAccountManager.Instance.accountInfo.curRoleInfo.level >= playerLevel)
				{
					// If the map already holds daily dungeon data it is checked at once. Otherwise
					// the check runs in the refresh callback, after the data arrives.
					if (this.GetUIWorldMap().DailyDungeonHt != null)
					{
						this.CheckDailyDungeonDataFromServer(tdName, dungeonType);
					}
					else
					{
						this.GetUIWorldMap().RefreshDailyDungeon(delegate
						{
							this.CheckDailyDungeonDataFromServer(tdName, dungeonType);
						});
					}
				}
			}
			else if (categorys == LevelManager.Categorys.DailyDungeon && this.IsTutorialActive(td._name))
			{
				// On the daily dungeon map, while the tutorial is active, the item of this type is
				// highlighted with no arrow and a fixed offset of (1, 28, 0).
				Transform t = this.GetUIWorldMap().IndicateDailyDungeonItem(dungeonType);
				this.HighlightTarget(true, t, string.Empty, string.Empty, 0f, true, 2, new Vector3(1f, 28f, 0f));
			}
		}
		// Completes the tutorial when a dungeon of this type starts while it is active. The
		// dungeon id from args[1] is looked up to get its type.
		if (condition == TriggerConditions.MissionStart)
		{
			LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
			if (categorys == LevelManager.Categorys.DailyDungeon && this.IsTutorialActive(td._name))
			{
				string id2 = args[1] as string;
				PlayerDailyDungeon playerDailyDungeon2 = PlayerTaskManager.Instance.GetPlayerDailyDungeon(id2);
				if (playerDailyDungeon2._type == dungeonType)
				{
					this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
					this.CompleteTutorial(td._name, null);
				}
			}
		}
	}

	/// <summary>
	/// Scans the server's daily dungeon table keyed by dungeon id. For each entry of the wanted
	/// type that has uses left and no cooldown running, it starts the tutorial and points at the
	/// daily button, with tdName passed as the tips child name.
	/// </summary>
	private void CheckDailyDungeonDataFromServer(string tdName, PlayerDailyDungeon.DungeonTypes dungeonType)
	{
		Hashtable dailyDungeonHt = this.GetUIWorldMap().DailyDungeonHt;
		foreach (DictionaryEntry dictionaryEntry in dailyDungeonHt)
		{
			string key = dictionaryEntry.Key.ToString();
			Hashtable hashtable = dictionaryEntry.Value as Hashtable;
			PlayerDailyDungeon playerDailyDungeon = PlayerTaskManager.Instance.GetPlayerDailyDungeon(key);
			if (playerDailyDungeon._type == dungeonType)
			{
				// The values are unboxed as double before conversion, so the table must store
				// numbers as doubles.
				int remainCount = (int)((double)hashtable["remain_count"]);
				if (remainCount > 0)
				{
					double cooldownTime = (double)hashtable["cooldown_time"];
					// ServerTime plus cooldown is compared with ServerTime itself, so this is true
					// exactly when cooldown_time is 0 or negative. For example, 0 passes and 30
					// fails.
					if (Timer.ServerTime.AddSeconds(cooldownTime) <= Timer.ServerTime)
					{
						this.StartTutorial(tdName, null);
						Transform t = this.GetUIWorldMap().transform.FindChild("buttons_panel/daily_button");
						this.HighlightTarget(true, t, "Right", tdName, 0f, false, 4, default(Vector3));
					}
				}
			}
		}
	}

	/// <summary>
	/// True when the current chain tutorial or any active tutorial has _needCheckTownUI set. The
	/// active list is checked only if the chain tutorial does not already answer the question.
	/// </summary>
	public bool IsNeedCheckTownUI()
	{
		bool needCheck = false;
		TutorialData needActiveTutorial = this.GetNeedActiveTutorial();
		if (needActiveTutorial != null && needActiveTutorial._needCheckTownUI)
		{
			needCheck = true;
		}
		if (!needCheck)
		{
			foreach (string tutorialName in this._currentActiveTutorials)
			{
				needActiveTutorial = this.GetTutorialDataByName(tutorialName);
				if (needActiveTutorial._needCheckTownUI)
				{
					needCheck = true;
					break;
				}
			}
		}
		return needCheck;
	}

	/// <summary>
	/// StarMap runs as an eight-step sequence gated by the active list instead of CanStart, because
	/// its SubStep is set on start. Step 8 completes it, then the shared increment leaves SubStep
	/// at 9. CompleteTutorial has already removed the name, so later calls do nothing.
	/// </summary>
	private void DoStepStarMap(TriggerConditions condition, params object[] args)
	{
		if (this.IsTutorialActive("StarMap"))
		{
			TutorialData tutorialDataByName = this.GetTutorialDataByName("StarMap");
			switch (tutorialDataByName.SubStep)
			{
			case 1:
			{
				Transform t = this.GetTownHud().LockButtons(true, "charinfo_button");
				this.HighlightTarget(true, t, "Down", "StarMap_1", 0f, true, 2000, default(Vector3));
				this.GetTownHud().ShowAllRightBottomButtons();
				this.GetUICurrencyBar().LockButtons(true, string.Empty);
				break;
			}
			case 2:
				this.GetTownHud().LockButtons(false, string.Empty);
				this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				break;
			case 3:
			{
				Transform t2 = this.GetUICharUpdate().LockButtons(true, "constellation_button");
				this.HighlightTarget(true, t2, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				break;
			}
			case 4:
				this.GetUICharUpdate().LockButtons(false, string.Empty);
				this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				break;
			case 5:
			{
				// All star map colliders are locked off, then the first socket's collider is
				// turned back on, so it is the only thing that can be pressed.
				this.GetUIStarMap().LockCollider(true, string.Empty);
				Transform transform = this.GetUIStarMap().transform.FindChild("ScrollView/Table/Starmap_1/Sockets/SocketType1");
				transform.collider.enabled = true;
				this.HighlightTarget(true, transform, "Left", "StartMap_2", 0f, true, 2000, default(Vector3));
				break;
			}
			case 6:
			{
				this.GetUIStarMap().LockCollider(false, string.Empty);
				Transform t3 = this.GetUIStarMap().LockCollider(true, "Attack1");
				this.HighlightTarget(true, t3, "Left", "StarMap_3", 0f, true, 2000, default(Vector3));
				break;
			}
			case 7:
			{
				this.GetUIStarMap().LockCollider(false, string.Empty);
				Transform t4 = this.GetUIStarMap().LockCollider(true, "EmbedButton");
				this.HighlightTarget(true, t4, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				break;
			}
			case 8:
				this.GetUIStarMap().LockCollider(false, string.Empty);
				this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				this.ShowTips("IDS_TUTORIAL_STARMAP_4", 3f);
				this.GetUICurrencyBar().LockButtons(false, string.Empty);
				// The completion request removes StarMap from the active list at once, before the
				// reply arrives.
				this.CompleteTutorial(tutorialDataByName, null);
				break;
			}
			// Runs for every step, including 8. A SubStep outside 1 to 8 falls through the switch
			// and is only increased.
			tutorialDataByName.SubStep++;
		}
	}

	/// <summary>
	/// Opens the new gear screen once EnterMission1_3 is complete, the new gear flag is set, and
	/// the top UI node is the world map or the town HUD. The flag is cleared before inventory is
	/// checked, so the screen is offered once per flag set, and only if there are best gears to
	/// show.
	/// </summary>
	private void CheckForGotNewGear()
	{
		if (this.IsCompleteTutorial("EnterMission1_3"))
		{
			List<string> list = new List<string>
			{
				"UIWorldMap",
				"TownHUD"
			};
			// When the wrong node is open, the flag is left set and the check is retried on the
			// next town or world map open.
			if (this.IsHaveNewGear && list.Contains(UIManager.Instance.GetCurrentOpenNodeName()))
			{
				this.IsHaveNewGear = false;
				InventoryStorage inventoryStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
				if (inventoryStorage.GetBestGears().Count > 0)
				{
					UIManager.Instance.OpenNodeOnTop("UIGotNewGear");
				}
				inventoryStorage = null;
			}
		}
	}

	/// <summary>
	/// True while the chain is on StoryTutorial, which is the cue to call
	/// ForceEnterTutorialMission.
	/// </summary>
	public bool IsNeedEnterTutorialMission()
	{
		TutorialData needActiveTutorial = this.GetNeedActiveTutorial();
		return needActiveTutorial != null && needActiveTutorial._name == "StoryTutorial";
	}

	/// <summary>
	/// Sets the game category to the tutorial mission and starts the StoryTutorial fight. The
	/// tutorial is started only in the fight callback, so it does not become active before the
	/// fight begins.
	/// </summary>
	public void ForceEnterTutorialMission()
	{
		LevelManager.Instance.CurrentGameCategorys = LevelManager.Categorys.TutorialMission;
		UIWorldMap.Fight(LevelManager.Instance.CurrentGameCategorys, string.Empty, string.Empty, "StoryTutorial", string.Empty, string.Empty, delegate
		{
			this.StartTutorial("StoryTutorial", null);
			PluginManager.Instance.TraceOnTutorialEvent("Tutorial started", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(0), new int?(0), new string[]
			{
				"tier",
				"1"
			});
		});
	}

	/// <summary>
	/// Ends the story tutorial mission. It requests completion of StoryTutorial, then completes
	/// each battle tutorial whose _storyId is StoryTutorial, and drops the joystick handler if it
	/// is still registered.
	/// </summary>
	public void EndTutorialMission()
	{
		this.CompleteTutorial("StoryTutorial", null);
		// Passing PlayerStory makes CheckBattleTutorialForComplete treat StoryTutorial like a
		// story id when matching battle tutorials.
		this.CheckBattleTutorialForComplete(new object[]
		{
			LevelManager.Categorys.PlayerStory,
			"StoryTutorial"
		});
		ManagerEventDispatcher.UnRegCommon("INPUT_DIRECTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishJoyStick));
		PluginManager.Instance.TraceOnTutorialEvent("complete level 0-1", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(6), null, new string[]
		{
			"tier",
			"0"
		});
	}

	/// <summary>
	/// Rage is allowed while the RageMode tutorial is running as well as after it is complete.
	/// </summary>
	public bool CanUseRageMode()
	{
		return this.IsCompleteTutorial("RageMode") || this.IsTutorialActive("RageMode");
	}

	/// <summary>
	/// Handles ACTIVE_TUTORIAL. options[0] is the tutorial name. If options[2] is set, options[1]
	/// must be a collider belonging to the local player. Move uses options[3] as its highlight
	/// target. Element 0 of the result reports whether that check passed, not whether a tutorial
	/// started. Tutorials start only while the normal chain is unfinished and CanStart allows them.
	/// </summary>
	private object[] TryToActive(object[] options)
	{
		this._activeRet[0] = false;
		string tutorialName = (string)options[0];
		ActionController actionController = null;
		// The RageMode branch uses actionController, which is looked up only on this path, so a
		// RageMode trigger must come with the collider arguments.
		if (options[2] != null)
		{
			Collider collider = (Collider)options[1];
			actionController = ActionControllerManager.Instance.GetACByCollider(collider);
			if (actionController != null && actionController.IsLocalPlayer)
			{
				this._activeRet[0] = true;
			}
		}
		else
		{
			this._activeRet[0] = true;
		}
		// Each branch below starts one battle tutorial, sends ENABLE_BUTTON for its button, hooks
		// the input event whose handler clears the highlight, and shows a press tip.
		if ((bool)this._activeRet[0] && !this.IsCompleteAllNormalTutorial())
		{
			if (tutorialName == "Move" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				ManagerEventDispatcher.RegCommon("INPUT_DIRECTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishJoyStick));
				this.HighlightTarget(true, (Transform)options[3], "Down", string.Empty, 0f, true, 2000, default(Vector3));
				this.ShowBattleTips("IDS_TUTORIAL_MOVE_PRESS", 5f);
				PluginManager.Instance.TraceOnTutorialEvent("start to move character", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(1), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (tutorialName == "Attack" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				// ENABLE_BUTTON messages take a button index, 0 and an enable flag, and reply with
				// the button's transform at index 0. OnFinishTTAttack checks for index 0, the same
				// index enabled here.
				Transform t = (Transform)ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					0,
					0,
					true
				})[0];
				ManagerEventDispatcher.RegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
				// Buttons 1 to 4 are disabled, so only the attack button can be used during this
				// step.
				ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					1,
					0,
					false
				});
				ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					2,
					0,
					false
				});
				ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					3,
					0,
					false
				});
				ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					4,
					0,
					false
				});
				this.ShowBattleTips("IDS_TUTORIAL_ATTACK_PRESS", 5f);
				this.HighlightTarget(true, t, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				PluginManager.Instance.TraceOnTutorialEvent("start to destroy door", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(3), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (tutorialName == "DamageSkill" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				// The attack handler is swapped for the damage skill handler on the same
				// INPUT_ATTACK event. OnFinishTTDamageSkill reacts to index 4, which is the button
				// enabled below.
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
				ManagerEventDispatcher.RegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
				this.ShowBattleTips("IDS_TUTORIAL_DAMAGESKILL_PRESS", 5f);
				Transform t2 = (Transform)ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					4,
					0,
					true
				})[0];
				this.HighlightTarget(true, t2, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				PluginManager.Instance.TraceOnTutorialEvent("hint to cast attack skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(11), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (tutorialName == "FloatingSkill" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
				ManagerEventDispatcher.RegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTFloatingSkill));
				this.ShowBattleTips("IDS_TUTORIAL_FLOATINGSKILL_PRESS", 5f);
				Transform t3 = (Transform)ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					3,
					0,
					true
				})[0];
				this.HighlightTarget(true, t3, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				PluginManager.Instance.TraceOnTutorialEvent("hint to cast float skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(5), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (tutorialName == "RageMode" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				this.ShowBattleTips("IDS_TUTORIAL_RAGEMODE_PRESS", 5f);
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTFloatingSkill));
				// The damage skill handler is also registered on the DamageSkill event here, next
				// to the INPUT_ACTION rage handler.
				ManagerEventDispatcher.RegCommon("DamageSkill", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
				// The rage meter is set to full before the rage button is shown, so the tutorial
				// can be done at once. MakeRage follows after the highlight.
				actionController.agtAI.SetParam(new object[]
				{
					"RAGE_FULL"
				});
				ManagerEventDispatcher.RegCommon("INPUT_ACTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTRageMode));
				Transform t4 = (Transform)ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					5,
					0,
					true
				})[0];
				this.HighlightTarget(true, t4, "Right", string.Empty, 0f, true, 2000, default(Vector3));
				actionController.agtAI.MakeRage();
				PluginManager.Instance.TraceOnTutorialEvent("hint to cast rage mode", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(21), null, new string[]
				{
					"tier",
					"0"
				});
			}
			else if (tutorialName == "Defence" && this.CanStart(tutorialName))
			{
				this.StartTutorial(tutorialName, null);
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
				ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTFloatingSkill));
				ManagerEventDispatcher.RegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDefenceSkill));
				this.ShowBattleTips("IDS_TUTORIAL_DEFENCE_SKILL_PRESS", 5f);
				Transform t5 = (Transform)ManagerEventDispatcher.SendCommonMsg("ENABLE_BUTTON", new object[]
				{
					2,
					0,
					true
				})[0];
				this.HighlightTarget(true, t5, "Down", string.Empty, 0f, true, 2000, default(Vector3));
				PluginManager.Instance.TraceOnTutorialEvent("hint to cast defense skill", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(33), null, new string[]
				{
					"tier",
					"0"
				});
			}
		}
		// Returns the shared array, which the next call overwrites.
		return this._activeRet;
	}

	/// <summary>
	/// On each player spawn, tells the AI whether rage is enabled. This depends only on whether
	/// RageMode is complete, so rage stays off during the RageMode tutorial until TryToActive fills
	/// the meter.
	/// </summary>
	public object[] OnPlayerBorn(object[] options)
	{
		bool rageEnabled = this.IsCompleteTutorial("RageMode");
		((ActionController)options[0]).agtAI.SetParam(new object[]
		{
			"RAGE_ENABLE",
			rageEnabled
		});
		return null;
	}

	/// <summary>
	/// Each OnFinish handler checks the button index and flag it receives. On a match it
	/// unregisters itself, so it fires once, clears the highlight and shows the done tip. None of
	/// them completes the tutorial; CheckBattleTutorialForComplete does that when the story mission
	/// ends.
	/// </summary>
	public object[] OnFinishTTAttack(object[] options)
	{
		// Index 0 matches the attack button enabled in TryToActive. The other handlers check 4, 3
		// and 2, and the rage handler checks INPUT_ACTION index 0.
		if ((int)options[0] == 0 && (bool)options[1])
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTAttack));
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.ShowBattleTips("IDS_TUTORIAL_ATTACK_DONE", 5f);
		}
		return null;
	}

	public object[] OnFinishTTDamageSkill(object[] options)
	{
		if ((int)options[0] == 4 && (bool)options[1])
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDamageSkill));
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.ShowBattleTips("IDS_TUTORIAL_DAMAGESKILL_DONE", 5f);
		}
		return null;
	}

	public object[] OnFinishTTFloatingSkill(object[] options)
	{
		if ((int)options[0] == 3 && (bool)options[1])
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTFloatingSkill));
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.ShowBattleTips("IDS_TUTORIAL_FLOATINGSKILL_DONE", 5f);
		}
		return null;
	}

	public object[] OnFinishTTRageMode(object[] options)
	{
		if ((int)options[0] == 0 && (bool)options[1])
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ACTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTRageMode));
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.ShowBattleTips("IDS_TUTORIAL_RAGEMODE_DONE", 5f);
		}
		return null;
	}

	/// <summary>
	/// Reacts to the first direction input of any kind, with no checks on options, then unregisters
	/// itself.
	/// </summary>
	public object[] OnFinishJoyStick(object[] options)
	{
		this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
		ManagerEventDispatcher.UnRegCommon("INPUT_DIRECTION", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishJoyStick));
		this.ShowBattleTips("IDS_TUTORIAL_MOVE_DONE", 5f);
		PluginManager.Instance.TraceOnTutorialEvent("success to move character", "PROG", "TUTORIAL_STEP_COMPLETED", string.Empty, true, new int?(2), null, new string[]
		{
			"tier",
			"0"
		});
		return null;
	}

	public object[] OnFinishTTDefenceSkill(object[] options)
	{
		if ((int)options[0] == 2 && (bool)options[1])
		{
			ManagerEventDispatcher.UnRegCommon("INPUT_ATTACK", new ManagerEventDispatcher.DelegateCommonMsg(this.OnFinishTTDefenceSkill));
			this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
			this.ShowBattleTips("IDS_TUTORIAL_DEFENCE_DONE", 5f);
		}
		return null;
	}

	/// <summary>
	/// When a player story mission with id args[1] ends, every battle tutorial tied to that story
	/// that is not yet complete is completed. Inactive ones are started with a callback that
	/// completes them after the start reply. Active ones are completed directly.
	/// </summary>
	private void CheckBattleTutorialForComplete(params object[] args)
	{
		LevelManager.Categorys categorys = (LevelManager.Categorys)((int)args[0]);
		if (categorys == LevelManager.Categorys.PlayerStory)
		{
			string storyId = args[1] as string;
			string[] battleTutorials = new string[]
			{
				"Attack",
				"DamageSkill",
				"FloatingSkill",
				"RageMode",
				"Move",
				"Defence"
			};
			foreach (string tutorialName in battleTutorials)
			{
				TutorialData tutorialDataByName = this.GetTutorialDataByName(tutorialName);
				// Definitions that are missing or bound to another story are skipped, so one story
				// mission only affects its own battle tutorials.
				if (tutorialDataByName != null && !(tutorialDataByName._storyId != storyId) && !this.IsCompleteTutorial(tutorialDataByName))
				{
					if (!this.IsTutorialActive(tutorialName))
					{
						this.StartTutorial(tutorialName, delegate(string sTn)
						{
							this.CompleteTutorial(sTn, null);
						});
					}
					else
					{
						this.CompleteTutorial(tutorialName, null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows a localized tip in a message box under the battle camera, creating the box on first
	/// use and reusing it after that. The box is 330 wide, at depth 600 and y -150, with no modal
	/// mask. A positive lastTime starts the fade after that many seconds and destroys the box when
	/// it ends; 0 or less keeps it until FinishBattleTipsImmediately.
	/// </summary>
	public void ShowBattleTips(string ids, float lastTime = -1f)
	{
		if (null == this._battleUITips)
		{
			GameObject original = EWDataManager.Instance.LoadData("Assets/UI/UINodes/MessageBox/MessageBox(Text).prefab") as GameObject;
			this._battleUITips = NGUITools.AddChild(this.GetBattleUICamera(), original);
		}
		UIMessageBox messageBox = this._battleUITips.GetComponent<UIMessageBox>();
		messageBox._text.width = 330;
		messageBox.SetParams(Localization.instance.Get(ids), string.Empty, null, true);
		UIPanel panel = this._battleUITips.GetComponent<UIPanel>();
		panel.depth = 600;
		GameObject modalMask = this._battleUITips.transform.FindChild("ModalMask").gameObject;
		modalMask.SetActive(false);
		Vector3 localPosition = this._battleUITips.transform.localPosition;
		localPosition.y = -150f;
		this._battleUITips.transform.localPosition = localPosition;
		TweenAlpha tweenAlpha = this._battleUITips.GetComponent<TweenAlpha>();
		// ResetToBeginning restarts a fade already under way, so a new tip gets its full delay.
		// EventDelegate.Set replaces any earlier finish callback instead of adding another.
		if (lastTime > 0.001f)
		{
			tweenAlpha.ResetToBeginning();
			EventDelegate.Set(tweenAlpha.onFinished, new EventDelegate.Callback(this.OnBattleTipFinished));
			tweenAlpha.delay = lastTime;
			tweenAlpha.enabled = true;
		}
		else
		{
			tweenAlpha.enabled = false;
		}
	}

	/// <summary>
	/// Unity's bool conversion is false for a destroyed object, so this is safe to call twice.
	/// Clearing the field makes the next tip create a new box.
	/// </summary>
	public void FinishBattleTipsImmediately()
	{
		if (this._battleUITips)
		{
			UnityEngine.Object.Destroy(this._battleUITips);
			this._battleUITips = null;
		}
	}

	protected void OnBattleTipFinished()
	{
		this.FinishBattleTipsImmediately();
	}

	/// <summary>
	/// Same as ShowBattleTips, but parented under the town UI camera and cleared by
	/// FinishTipsImmediately. For example, ShowTips with 3 keeps the tip for 3 seconds, fades it,
	/// then destroys it.
	/// </summary>
	public void ShowTips(string ids, float lastTime)
	{
		if (null == this._uiTips)
		{
			GameObject original = EWDataManager.Instance.LoadData("Assets/UI/UINodes/MessageBox/MessageBox(Text).prefab") as GameObject;
			this._uiTips = NGUITools.AddChild(this.GetUICamera(), original);
		}
		UIMessageBox messageBox = this._uiTips.GetComponent<UIMessageBox>();
		messageBox._text.width = 330;
		messageBox.SetParams(Localization.instance.Get(ids), string.Empty, null, true);
		UIPanel panel = this._uiTips.GetComponent<UIPanel>();
		panel.depth = 600;
		GameObject modalMask = this._uiTips.transform.FindChild("ModalMask").gameObject;
		modalMask.SetActive(false);
		Vector3 localPosition = this._uiTips.transform.localPosition;
		localPosition.y = -150f;
		this._uiTips.transform.localPosition = localPosition;
		TweenAlpha tweenAlpha = this._uiTips.GetComponent<TweenAlpha>();
		if (lastTime > 0.001f)
		{
			tweenAlpha.ResetToBeginning();
			EventDelegate.Set(tweenAlpha.onFinished, new EventDelegate.Callback(this.OnTipFinished));
			tweenAlpha.delay = lastTime;
			tweenAlpha.enabled = true;
		}
		else
		{
			tweenAlpha.enabled = false;
		}
	}

	public void FinishTipsImmediately()
	{
		if (this._uiTips)
		{
			UnityEngine.Object.Destroy(this._uiTips);
			this._uiTips = null;
		}
	}

	protected void OnTipFinished()
	{
		this.FinishTipsImmediately();
	}

	/// <summary>
	/// Shows or hides the shared highlight. With bShow, it reparents the highlight under target at
	/// offset and sets the panel depth. It shows only the arrow child named arrowName (none if
	/// arrowName is empty) and only the tips child named tipsName, and toggles the effect with
	/// needEffect. A duration above 0.01 schedules automatic hiding; anything else cancels a
	/// pending one. Without bShow, it destroys the highlight.
	/// </summary>
	protected void HighlightTarget(bool bShow, Transform target = null, string arrowName = "Down", string tipsName = "", float duration = 0f, bool needEffect = true, int depth = 2000, Vector3 offset = default(Vector3))
	{
		if (bShow)
		{
			if (null == this._highlight)
			{
				GameObject original = EWDataManager.Instance.LoadData("Assets/UI/UINodes/TutorialHighlight.prefab") as GameObject;
				this._highlight = (UnityEngine.Object.Instantiate(original) as GameObject);
			}
			// Because the highlight becomes a child of target, destroying the target destroys it
			// too. Unity's null comparison above then reports it as null, so it is created again
			// next time.
			this._highlight.transform.parent = target;
			this._highlight.transform.localPosition = offset;
			this._highlight.transform.localRotation = Quaternion.identity;
			this._highlight.transform.localScale = Vector3.one;
			this._highlight.GetComponent<UIPanel>().enabled = false;
			// Turning the panel and the object off and on again forces them to refresh under the
			// new parent before the depth is set.
			this._highlight.SetActive(false);
			this._highlight.SetActive(true);
			this._highlight.GetComponent<UIPanel>().enabled = true;
			this._highlight.GetComponent<UIPanel>().depth = depth;
			Transform arrows = this._highlight.transform.FindChild("Arrows");
			// An empty arrowName hides the whole arrow group, while a name shows only the matching
			// child. No child is shown if none matches.
			bool showArrows = !string.IsNullOrEmpty(arrowName);
			arrows.gameObject.SetActive(showArrows);
			if (showArrows)
			{
				for (int i = 0; i < arrows.childCount; i++)
				{
					Transform child = arrows.GetChild(i);
					child.gameObject.SetActive(child.name == arrowName);
				}
			}
			this._highlight.transform.FindChild("Highlight").gameObject.SetActive(needEffect);
			Transform tips = this._highlight.transform.FindChild("tips");
			bool showTips = !string.IsNullOrEmpty(tipsName);
			tips.gameObject.SetActive(showTips);
			// This loop runs even when tipsName is empty, so every tips child is turned off in
			// that case.
			for (int j = 0; j < tips.childCount; j++)
			{
				Transform child2 = tips.GetChild(j);
				child2.gameObject.SetActive(child2.name == tipsName);
			}
			// Invoke finds AutoHighlightOff by name. A short duration cancels any timer left from
			// an earlier call, so an old timer cannot hide this new highlight.
			if (duration > 0.01f)
			{
				base.Invoke("AutoHighlightOff", duration);
			}
			else
			{
				base.CancelInvoke("AutoHighlightOff");
			}
		}
		else if (this._highlight)
		{
			// The object is destroyed rather than deactivated, so the next show creates a fresh
			// instance from the prefab.
			UnityEngine.Object.Destroy(this._highlight);
			this._highlight = null;
		}
	}

	/// <summary>
	/// Target of the timed Invoke in HighlightTarget. It hides the highlight with the default
	/// arguments.
	/// </summary>
	private void AutoHighlightOff()
	{
		this.HighlightTarget(false, null, "Down", string.Empty, 0f, true, 2000, default(Vector3));
	}
}
