/*
 * Builds a level's trigger layout from a decoded JSON Hashtable whose field names are the static
 * key strings below. UnzipData creates a fresh "triggerRoot" under which it places hero points,
 * one TriggerDetector per trigger entry with its born points sorted by level, and the links
 * between triggers. It then announces NPC points, path points and a start camera through
 * ManagerEventDispatcher and imports camera, interactive, story and tutorial triggers. Finally it
 * copies the scale of "level_root". Awake registers the singleton. GetHeroPoint, GetBornPoint and
 * AddKillAllEnemyTrigger all rely on UnzipData having run first.
 */
using Zenmetor.Utils;
using LevelEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerAnalyse : MonoBehaviour
{
	/// <summary>
	/// A spawn location under its trigger, tagged with the level used to order it.
	/// </summary>
	public class BornPoint
	{
		public Transform _targetPoint;

		public int _level;

		public BornPoint(Transform tp, int lv)
		{
			this._targetPoint = tp;
			this._level = lv;
		}
	}

	private class Logger : LoggerSingleton<TriggerAnalyse.Logger>
	{
		public Logger()
		{
			LoggerSingleton<TriggerAnalyse.Logger>.SetLoggerName("TriggerAnalyse");
		}
	}

	public Transform[] _heroPoints;

	protected Transform _root;

	protected string _currentTrigger;

	protected static bool _debugIETrigger;

	protected static TriggerAnalyse _instance;

	/// <summary>
	/// Maps a trigger's _id to its born points in ascending _level order; it is filled once per
	/// UnzipData.
	/// </summary>
	private Dictionary<int, TriggerAnalyse.BornPoint[]> _bornPointTable;

	public static string TRHeroPointDataKey = "TRHPD";

	public static string TRNpcPointDataKey = "TRNPD";

	public static string NPKey = "NPKey";

	public static string NPRotKey = "NPRot";

	public static string NPPosKey = "NPPos";

	public static string TRPathPointDataKey = "TRPPD";

	public static string PPPosKey = "PPPos";

	public static string PPRotKey = "PPRot";

	public static string PPNameKey = "PPName";

	public static string TRTriggersDataKey = "TRTD";

	public static string TRCameraTriggerKey = "TRCT";

	public static string TRCameraExTriggerKey = "TRCET";

	public static string TRInteractiveElementTriggerKey = "TRIE";

	public static string HPPosKey = "HPPos";

	public static string HPRotKey = "HPRot";

	public static string TIDKey = "TID";

	public static string TNameKey = "TName";

	public static string TPosKey = "TPos";

	public static string TRotKey = "TRot";

	public static string TBoxColliderCenterKey = "TBCCenter";

	public static string TBoxColliderSizeKey = "TBCSize";

	public static string TBornPointListKey = "TBPList";

	public static string TDefaultKey = "TDefault";

	public static string TNextTriggerNameKey = "TNTName";

	public static string TConditionKey = "TNTCondition";

	public static string TDelayTimeKey = "TDelayTime";

	public static string TDelayBornKey = "TDelayBorn";

	public static string TSpawnLimit = "TSpawnLimit";

	public static string BPPosKey = "BPPos";

	public static string BPRotKey = "BPRot";

	public static string BPLevelKey = "BPLevel";

	public static string TRStoryTriggerKey = "TRST";

	public static string TRTutorialTriggerKey = "TRTT";

	public static string DefaultCameraPointName = "cameraPoint";

	public static string CameraPosKey = "CPPos";

	public static string CameraRotKey = "CPRot";

	public static string CameraViewAngle = "CVAng";

	protected static string _debugIETriggerJsonPath = "Assets/AIDebug/TestJson/interact_airwall.txt";

	public static TriggerAnalyse Instance
	{
		get
		{
			return TriggerAnalyse._instance;
		}
	}

	/// <summary>
	/// The decoded JSON holds numbers as doubles. ToArray fails if any element is not a double, and
	/// fewer than three elements cause an index failure; extra elements are ignored.
	/// </summary>
	public static Vector3 ArrayListToVector3(ArrayList list)
	{
		Vector3 zero = Vector3.zero;
		double[] array = list.ToArray(Type.GetType("System.Double")) as double[];
		zero.x = (float)array[0];
		zero.y = (float)array[1];
		zero.z = (float)array[2];
		return zero;
	}

	private void Awake()
	{
		TriggerAnalyse._instance = this;
	}

	public Transform GetHeroPoint(int index)
	{
		// Out-of-range indexes snap to the nearest end: -1 gives 0, and 9 with three points gives
		// 2. An empty array has no valid index, so the lookup throws.
		index = Mathf.Clamp(index, 0, this._heroPoints.Length - 1);
		return this._heroPoints[index];
	}

	public void UnzipData(Hashtable dataOfTrigger)
	{
		// Each call makes a new root and table, so points from an earlier call are not reused.
		this._root = new GameObject("triggerRoot").transform;
		this._bornPointTable = new Dictionary<int, TriggerAnalyse.BornPoint[]>();
		ArrayList heroPointList = dataOfTrigger[TriggerAnalyse.TRHeroPointDataKey] as ArrayList;
		this._heroPoints = new Transform[heroPointList.Count];
		int heroIndex = 0;
		foreach (Hashtable heroPointData in heroPointList)
		{
			GameObject gameObject = new GameObject("heroPoint");
			Transform heroPoint = gameObject.transform;
			heroPoint.parent = this._root;
			heroPoint.position = TriggerAnalyse.ArrayListToVector3(heroPointData[TriggerAnalyse.HPPosKey] as ArrayList);
			// Hero, born, NPC and path points only carry a yaw; pitch and roll are always 0.
			heroPoint.eulerAngles = new Vector3(0f, (float)((double)heroPointData[TriggerAnalyse.HPRotKey]), 0f);
			this._heroPoints[heroIndex] = heroPoint;
			heroIndex++;
		}
		ArrayList triggerList = dataOfTrigger[TriggerAnalyse.TRTriggersDataKey] as ArrayList;
		int triggerIdMint = 0;
		List<TriggerDetector> detectors = new List<TriggerDetector>();
		foreach (Hashtable triggerData in triggerList)
		{
			GameObject gameObject = new GameObject("triger" + triggerIdMint);
			Transform tempTrigger = gameObject.transform;
			tempTrigger.parent = this._root;
			// AddComponent runs TriggerDetector.Awake at once on this active object, which caches
			// the transform that Init writes to on the next lines.
			TriggerDetector triggerDetector = gameObject.AddComponent<TriggerDetector>();
			gameObject.name = (triggerData[TriggerAnalyse.TNameKey] as string);
			this._currentTrigger = gameObject.name;
			triggerDetector.Init(triggerData);
			ArrayList bornPointList = triggerData[TriggerAnalyse.TBornPointListKey] as ArrayList;
			TriggerAnalyse.BornPoint[] bornPoints = new TriggerAnalyse.BornPoint[bornPointList.Count];
			int bornIndex = 0;
			foreach (Hashtable bornPointData in bornPointList)
			{
				GameObject bornPointObject = new GameObject("bornPoint" + bornIndex);
				Transform bornPoint = bornPointObject.transform;
				// Born points are parented to their trigger object but placed by world position.
				bornPoint.parent = tempTrigger;
				bornPoint.position = TriggerAnalyse.ArrayListToVector3(bornPointData[TriggerAnalyse.BPPosKey] as ArrayList);
				bornPoint.eulerAngles = new Vector3(0f, (float)((double)bornPointData[TriggerAnalyse.BPRotKey]), 0f);
				bornPoints[bornIndex] = new TriggerAnalyse.BornPoint(bornPoint, (int)((double)bornPointData[TriggerAnalyse.BPLevelKey]));
				bornIndex++;
			}
			// The points are ordered by ascending level; Array.Sort is unstable, so points with
			// equal levels may swap.
			Array.Sort<TriggerAnalyse.BornPoint>(bornPoints, delegate(TriggerAnalyse.BornPoint x, TriggerAnalyse.BornPoint y)
			{
				if (x._level < y._level)
				{
					return -1;
				}
				if (x._level == y._level)
				{
					return 0;
				}
				return 1;
			});
			// Trigger ids must be unique, because Dictionary.Add throws on a duplicate _id.
			this._bornPointTable.Add(triggerDetector._id, bornPoints);
			detectors.Add(triggerDetector);
		}
		// Next-trigger links are resolved in a second pass so a trigger can name one listed after
		// it. detectors[i] matches triggerList[i] because each entry added exactly one detector.
		for (int i = 0; i < detectors.Count; i++)
		{
			Hashtable triggerData = triggerList[i] as Hashtable;
			if (triggerData.ContainsKey(TriggerAnalyse.TNextTriggerNameKey))
			{
				ArrayList nextTriggers = triggerData[TriggerAnalyse.TNextTriggerNameKey] as ArrayList;
				detectors[i].SetNextTriggers(nextTriggers, detectors);
			}
		}
		// The Hashtable indexer yields null for a missing key, so NPC and path point lists are
		// optional.
		if (dataOfTrigger[TriggerAnalyse.TRNpcPointDataKey] != null)
		{
			ArrayList npcPointList = dataOfTrigger[TriggerAnalyse.TRNpcPointDataKey] as ArrayList;
			for (int j = 0; j < npcPointList.Count; j++)
			{
				Hashtable npcPointData = npcPointList[j] as Hashtable;
				GameObject gameObject = Utils.NewGameObjectWithParent("temp", this._root).gameObject;
				Transform npcPoint = gameObject.transform;
				npcPoint.position = TriggerAnalyse.ArrayListToVector3(npcPointData[TriggerAnalyse.NPPosKey] as ArrayList);
				npcPoint.eulerAngles = new Vector3(0f, (float)((double)npcPointData[TriggerAnalyse.NPRotKey]), 0f);
				// The NPC key becomes the object name and is sent with the transform in the
				// "AddNpc" message.
				npcPoint.name = npcPointData[TriggerAnalyse.NPKey].ToString();
				ManagerEventDispatcher.SendCommonMsg("AddNpc", new object[]
				{
					npcPoint.name,
					npcPoint.transform
				});
			}
		}
		if (dataOfTrigger[TriggerAnalyse.TRPathPointDataKey] != null)
		{
			ArrayList pathPointList = dataOfTrigger[TriggerAnalyse.TRPathPointDataKey] as ArrayList;
			// Path points are grouped under "node_pathpoint" and each is announced alone via
			// "AddPathPoint".
			GameObject pathPointRoot = Utils.NewGameObjectWithParent("node_pathpoint", this._root).gameObject;
			for (int k = 0; k < pathPointList.Count; k++)
			{
				Hashtable pathPointData = pathPointList[k] as Hashtable;
				GameObject pathPointObject = Utils.NewGameObjectWithParent("temp", pathPointRoot.transform).gameObject;
				Transform pathPoint = pathPointObject.transform;
				pathPoint.position = TriggerAnalyse.ArrayListToVector3(pathPointData[TriggerAnalyse.PPPosKey] as ArrayList);
				pathPoint.eulerAngles = new Vector3(0f, (float)((double)pathPointData[TriggerAnalyse.PPRotKey]), 0f);
				pathPoint.name = pathPointData[TriggerAnalyse.PPNameKey].ToString();
				ManagerEventDispatcher.SendCommonMsg("AddPathPoint", new object[]
				{
					pathPoint.transform
				});
			}
		}
		// The data must carry this list; unlike the optional lists below, it is not null-checked.
		ArrayList cameraTriggerList = dataOfTrigger[TriggerAnalyse.TRCameraTriggerKey] as ArrayList;
		foreach (Hashtable data in cameraTriggerList)
		{
			CameraTrigger cameraTrigger = CameraTrigger.Create(this._root.gameObject);
			cameraTrigger.Import(data);
		}
		ArrayList cameraExTriggerList = dataOfTrigger[TriggerAnalyse.TRCameraExTriggerKey] as ArrayList;
		if (cameraExTriggerList != null)
		{
			foreach (Hashtable data2 in cameraExTriggerList)
			{
				CameraExternalTrigger cameraExternalTrigger = CameraExternalTrigger.Create(this._root.gameObject);
				cameraExternalTrigger.Import(data2);
			}
		}
		ArrayList interactiveTriggerList = dataOfTrigger[TriggerAnalyse.TRInteractiveElementTriggerKey] as ArrayList;
		// When the static debug flag is set and the asset loads, the file's decoded list replaces
		// the data's interactive list entirely.
		if (TriggerAnalyse._debugIETrigger)
		{
			TextAsset textAsset = EWDataManager.Instance.LoadData(TriggerAnalyse._debugIETriggerJsonPath) as TextAsset;
			if (textAsset != null)
			{
				interactiveTriggerList = (SydanoJson.jsonDecode(textAsset.text) as ArrayList);
			}
		}
		if (interactiveTriggerList != null)
		{
			foreach (Hashtable data3 in interactiveTriggerList)
			{
				InteractiveElementTrigger interactiveElementTrigger = InteractiveElementTrigger.Create(this._root.gameObject);
				interactiveElementTrigger.Import(data3);
			}
		}
		ArrayList storyTriggerList = dataOfTrigger[TriggerAnalyse.TRStoryTriggerKey] as ArrayList;
		if (storyTriggerList != null)
		{
			foreach (Hashtable data4 in storyTriggerList)
			{
				StoryTrigger storyTrigger = StoryTrigger.Create(this._root.gameObject);
				storyTrigger.Import(data4);
			}
		}
		ArrayList tutorialTriggerList = dataOfTrigger[TriggerAnalyse.TRTutorialTriggerKey] as ArrayList;
		if (tutorialTriggerList != null)
		{
			foreach (Hashtable data5 in tutorialTriggerList)
			{
				TutorialTrigger tutorialTrigger = TutorialTrigger.Create(this._root.gameObject);
				tutorialTrigger.Import(data5);
			}
		}
		ArrayList cameraPointList = dataOfTrigger[TriggerAnalyse.DefaultCameraPointName] as ArrayList;
		if (cameraPointList != null)
		{
			// Only the first camera point is used. Its rotation is a full three-axis vector, and
			// the view angle goes with the transform in "MoveCameraTo".
			Hashtable cameraPointData = cameraPointList[0] as Hashtable;
			GameObject gameObject = Utils.NewGameObjectWithParent("camerapoint", this._root).gameObject;
			Transform cameraPoint = gameObject.transform;
			cameraPoint.position = TriggerAnalyse.ArrayListToVector3(cameraPointData[TriggerAnalyse.CameraPosKey] as ArrayList);
			cameraPoint.eulerAngles = TriggerAnalyse.ArrayListToVector3(cameraPointData[TriggerAnalyse.CameraRotKey] as ArrayList);
			ManagerEventDispatcher.SendCommonMsg("MoveCameraTo", new object[]
			{
				cameraPoint.transform,
				(float)((double)cameraPointData[TriggerAnalyse.CameraViewAngle])
			});
		}
		// A "level_root" object must exist in the scene; its local scale is applied to the whole
		// trigger hierarchy.
		GameObject levelRoot = GameObject.Find("level_root");
		this._root.localScale = levelRoot.transform.localScale;
	}

	public void UnzipData(TextAsset dataOfTrigger)
	{
		this.UnzipData(UtilsJson.jsonDecode(dataOfTrigger.text) as Hashtable);
	}

	public TriggerAnalyse.BornPoint[] GetBornPoint(int triggerID)
	{
		// An id absent from the table throws KeyNotFoundException rather than returning null.
		return this._bornPointTable[triggerID];
	}

	/// <summary>
	/// Adds an interactive trap under the trigger root whose inline JSON holds one "victory"
	/// trigger with an end-level condition and no actions. It needs _root, so UnzipData must run
	/// first.
	/// </summary>
	public void AddKillAllEnemyTrigger()
	{
		InteractiveElementTrigger interactiveElementTrigger = InteractiveElementTrigger.Create(this._root.gameObject);
		interactiveElementTrigger.name = "kill all enemy";
		string s = "{\"IESpawnData\": [],\"TRot\": 0,\"TPos\": [0,0,0],\"IEData\": {\"_fireDamage\": \"0\",\"_acitveCount\": \"1\",\"_faction\": \"NEUTRAL_2\",\"_ID\": \"\",\"_iceDamage\": \"0\",\"_triggerList\": [{\"_isEnable\": \"True\",\"_conditionList\": [{\"_stateOfWho\": [],\"_conditionType\": \"EndLevelCondition\",\"_floatA\": \"0\",\"_tips\": \"Mission complete when player kills all enemies.\",\"_intA\": \"2\",\"_intB\": \"0\",\"_switchDataList\": [],\"_compare\": \"AtLeast\",\"_idOfWho\": []}],\"_actionList\": [],\"_name\": \"victory\"}],\"_modelPrefabPath\": \"\",\"_type\": \"Trap\",\"_critRate\": \"0\",\"_logicPrefabPath\": \"\",\"_critDamage\": \"0\",\"_thunderDamage\": \"0\",\"_poisonDamage\": \"0\",\"_physicalDamage\": \"0\",\"_HP\": \"0\"},\"name\": \"InteractiveElementTrigger\"}";
		Hashtable data = UtilsJson.jsonDecode(s) as Hashtable;
		interactiveElementTrigger.Import(data);
	}
}
