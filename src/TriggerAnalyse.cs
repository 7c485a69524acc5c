using Zenmetor.Utils;
using LevelEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds all level trigger objects under a new "triggerRoot" from a decoded JSON table, and keeps
/// the born points for each trigger id. Instance is whichever object ran Awake last.
/// </summary>
public class TriggerAnalyse : MonoBehaviour
{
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
	/// Reads the first three entries as x, y and z; any extra entries are ignored.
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
		// Out-of-range indexes clamp to the nearest end. With no hero points the clamp gives -1
		// and the access throws IndexOutOfRangeException.
		index = Mathf.Clamp(index, 0, this._heroPoints.Length - 1);
		return this._heroPoints[index];
	}

	/// <summary>
	/// Hero points, triggers and camera triggers must be present; every other section is optional.
	/// Each call creates a new root and replaces _heroPoints and the born-point table.
	/// </summary>
	public void UnzipData(Hashtable dataOfTrigger)
	{
		Hashtable hashtable = dataOfTrigger;
		this._root = new GameObject("triggerRoot").transform;
		this._bornPointTable = new Dictionary<int, TriggerAnalyse.BornPoint[]>();
		ArrayList arrayList = hashtable[TriggerAnalyse.TRHeroPointDataKey] as ArrayList;
		this._heroPoints = new Transform[arrayList.Count];
		int num = 0;
		foreach (Hashtable hashtable2 in arrayList)
		{
			GameObject gameObject = new GameObject("heroPoint");
			Transform transform = gameObject.transform;
			transform.parent = this._root;
			transform.position = TriggerAnalyse.ArrayListToVector3(hashtable2[TriggerAnalyse.HPPosKey] as ArrayList);
			// An unboxing cast, so HPRot must be stored as a double.
			transform.eulerAngles = new Vector3(0f, (float)((double)hashtable2[TriggerAnalyse.HPRotKey]), 0f);
			this._heroPoints[num] = transform;
			num++;
		}
		ArrayList arrayList2 = hashtable[TriggerAnalyse.TRTriggersDataKey] as ArrayList;
		int triggerIdMint = 0;
		List<TriggerDetector> list = new List<TriggerDetector>();
		foreach (Hashtable hashtable3 in arrayList2)
		{
			GameObject gameObject = new GameObject("triger" + triggerIdMint);
			Transform tempTrigger = gameObject.transform;
			tempTrigger.parent = this._root;
			// AddComponent runs Awake at once, so the detector has cached its transform and
			// GameObject before Init uses them below.
			TriggerDetector triggerDetector = gameObject.AddComponent<TriggerDetector>();
			gameObject.name = (hashtable3[TriggerAnalyse.TNameKey] as string);
			this._currentTrigger = gameObject.name;
			// Init may deactivate this trigger. Its born points are still created under it.
			triggerDetector.Init(hashtable3);
			ArrayList arrayList3 = hashtable3[TriggerAnalyse.TBornPointListKey] as ArrayList;
			TriggerAnalyse.BornPoint[] array = new TriggerAnalyse.BornPoint[arrayList3.Count];
			int num2 = 0;
			foreach (Hashtable hashtable4 in arrayList3)
			{
				GameObject gameObject2 = new GameObject("bornPoint" + num2);
				Transform transform2 = gameObject2.transform;
				transform2.parent = tempTrigger;
				transform2.position = TriggerAnalyse.ArrayListToVector3(hashtable4[TriggerAnalyse.BPPosKey] as ArrayList);
				transform2.eulerAngles = new Vector3(0f, (float)((double)hashtable4[TriggerAnalyse.BPRotKey]), 0f);
				// Levels are stored as doubles and truncated toward zero, so 2.9 becomes 2.
				array[num2] = new TriggerAnalyse.BornPoint(transform2, (int)((double)hashtable4[TriggerAnalyse.BPLevelKey]));
				num2++;
			}
			// Sorts born points by ascending level. Array.Sort is unstable, so points with equal
			// levels may come out in any order.
			Array.Sort<TriggerAnalyse.BornPoint>(array, delegate(TriggerAnalyse.BornPoint x, TriggerAnalyse.BornPoint y)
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
			// A duplicate trigger id throws ArgumentException here.
			this._bornPointTable.Add(triggerDetector._id, array);
			list.Add(triggerDetector);
		}
		// Next-trigger links are resolved in a second pass so a trigger can name one listed after
		// it. list[i] matches arrayList2[i] because each entry added exactly one detector.
		for (int i = 0; i < list.Count; i++)
		{
			Hashtable hashtable5 = arrayList2[i] as Hashtable;
			if (hashtable5.ContainsKey(TriggerAnalyse.TNextTriggerNameKey))
			{
				ArrayList nextTriggers = hashtable5[TriggerAnalyse.TNextTriggerNameKey] as ArrayList;
				list[i].SetNextTriggers(nextTriggers, list);
			}
		}
		// The Hashtable indexer returns null for a missing key, so an absent section is skipped.
		if (hashtable[TriggerAnalyse.TRNpcPointDataKey] != null)
		{
			ArrayList arrayList4 = hashtable[TriggerAnalyse.TRNpcPointDataKey] as ArrayList;
			for (int j = 0; j < arrayList4.Count; j++)
			{
				Hashtable hashtable6 = arrayList4[j] as Hashtable;
				GameObject gameObject = Utils.NewGameObjectWithParent("temp", this._root).gameObject;
				Transform transform3 = gameObject.transform;
				transform3.position = TriggerAnalyse.ArrayListToVector3(hashtable6[TriggerAnalyse.NPPosKey] as ArrayList);
				transform3.eulerAngles = new Vector3(0f, (float)((double)hashtable6[TriggerAnalyse.NPRotKey]), 0f);
				transform3.name = hashtable6[TriggerAnalyse.NPKey].ToString();
				ManagerEventDispatcher.SendCommonMsg("AddNpc", new object[]
				{
					transform3.name,
					transform3.transform
				});
			}
		}
		if (hashtable[TriggerAnalyse.TRPathPointDataKey] != null)
		{
			ArrayList arrayList5 = hashtable[TriggerAnalyse.TRPathPointDataKey] as ArrayList;
			GameObject gameObject = Utils.NewGameObjectWithParent("node_pathpoint", this._root).gameObject;
			for (int k = 0; k < arrayList5.Count; k++)
			{
				Hashtable hashtable7 = arrayList5[k] as Hashtable;
				GameObject gameObject2 = Utils.NewGameObjectWithParent("temp", gameObject.transform).gameObject;
				Transform transform4 = gameObject2.transform;
				transform4.position = TriggerAnalyse.ArrayListToVector3(hashtable7[TriggerAnalyse.PPPosKey] as ArrayList);
				transform4.eulerAngles = new Vector3(0f, (float)((double)hashtable7[TriggerAnalyse.PPRotKey]), 0f);
				transform4.name = hashtable7[TriggerAnalyse.PPNameKey].ToString();
				ManagerEventDispatcher.SendCommonMsg("AddPathPoint", new object[]
				{
					transform4.transform
				});
			}
		}
		// This section is not null-checked; if it is missing, the foreach throws
		// NullReferenceException.
		ArrayList arrayList6 = hashtable[TriggerAnalyse.TRCameraTriggerKey] as ArrayList;
		foreach (Hashtable data in arrayList6)
		{
			CameraTrigger cameraTrigger = CameraTrigger.Create(this._root.gameObject);
			cameraTrigger.Import(data);
		}
		ArrayList arrayList7 = hashtable[TriggerAnalyse.TRCameraExTriggerKey] as ArrayList;
		if (arrayList7 != null)
		{
			foreach (Hashtable data2 in arrayList7)
			{
				CameraExternalTrigger cameraExternalTrigger = CameraExternalTrigger.Create(this._root.gameObject);
				cameraExternalTrigger.Import(data2);
			}
		}
		ArrayList arrayList8 = hashtable[TriggerAnalyse.TRInteractiveElementTriggerKey] as ArrayList;
		// When the static debug flag is set, a readable file at the debug path replaces the
		// level's interactive triggers entirely.
		if (TriggerAnalyse._debugIETrigger)
		{
			TextAsset textAsset = EWDataManager.Instance.LoadData(TriggerAnalyse._debugIETriggerJsonPath) as TextAsset;
			if (textAsset != null)
			{
				arrayList8 = (SydanoJson.jsonDecode(textAsset.text) as ArrayList);
			}
		}
		if (arrayList8 != null)
		{
			foreach (Hashtable data3 in arrayList8)
			{
				InteractiveElementTrigger interactiveElementTrigger = InteractiveElementTrigger.Create(this._root.gameObject);
				interactiveElementTrigger.Import(data3);
			}
		}
		ArrayList arrayList9 = hashtable[TriggerAnalyse.TRStoryTriggerKey] as ArrayList;
		if (arrayList9 != null)
		{
			foreach (Hashtable data4 in arrayList9)
			{
				StoryTrigger storyTrigger = StoryTrigger.Create(this._root.gameObject);
				storyTrigger.Import(data4);
			}
		}
		ArrayList arrayList10 = hashtable[TriggerAnalyse.TRTutorialTriggerKey] as ArrayList;
		if (arrayList10 != null)
		{
			foreach (Hashtable data5 in arrayList10)
			{
				TutorialTrigger tutorialTrigger = TutorialTrigger.Create(this._root.gameObject);
				tutorialTrigger.Import(data5);
			}
		}
		ArrayList arrayList11 = hashtable[TriggerAnalyse.DefaultCameraPointName] as ArrayList;
		if (arrayList11 != null)
		{
			// Only the first camera entry is used.
			Hashtable hashtable8 = arrayList11[0] as Hashtable;
			GameObject gameObject = Utils.NewGameObjectWithParent("camerapoint", this._root).gameObject;
			Transform transform3 = gameObject.transform;
			transform3.position = TriggerAnalyse.ArrayListToVector3(hashtable8[TriggerAnalyse.CameraPosKey] as ArrayList);
			// The camera keeps all three rotation axes; every other point here keeps yaw only.
			transform3.eulerAngles = TriggerAnalyse.ArrayListToVector3(hashtable8[TriggerAnalyse.CameraRotKey] as ArrayList);
			ManagerEventDispatcher.SendCommonMsg("MoveCameraTo", new object[]
			{
				transform3.transform,
				(float)((double)hashtable8[TriggerAnalyse.CameraViewAngle])
			});
		}
		// Runs last on purpose: children were placed at world positions, and the root sits at the
		// origin, so copying level_root's scale also scales those positions about the origin.
		// level_root must exist.
		GameObject gameObject3 = GameObject.Find("level_root");
		this._root.localScale = gameObject3.transform.localScale;
	}

	public void UnzipData(TextAsset dataOfTrigger)
	{
		this.UnzipData(UtilsJson.jsonDecode(dataOfTrigger.text) as Hashtable);
	}

	public TriggerAnalyse.BornPoint[] GetBornPoint(int triggerID)
	{
		// An id with no entry throws KeyNotFoundException.
		return this._bornPointTable[triggerID];
	}

	/// <summary>
	/// Adds an interactive element built from a fixed JSON literal. Its one condition is an
	/// end-level condition, and its tips describe completing the mission by killing all enemies.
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
