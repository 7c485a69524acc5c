/*
 * Queues and runs bundle downloads for a Unity scene object, one task at a time.
 * DoCheckDynamicInfo fetches a remote JSON that maps group names to bundle names and lists default
 * groups, caches it to disk, and may clear Unity's cache. CheckIndex sets isIndexInfoReady, and
 * Update waits for it before it dequeues a task, expands group names into bundles not yet loaded,
 * and starts all of them at once. Bundle callbacks then finish or abandon curTask, which frees
 * Update to take the next task. Auto-download tasks, registered statically or recorded in
 * PlayerPrefs by earlier successes, are sorted by order and queued by StartAutoCheckDownload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zenmetor.Utils;
using Zenmetor.AssetBundles;

// The controller using Dynamic Content
public class AssetBundlesManager : MonoBehaviour
{
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("App.AssetBundlesManager");
		}
	}

#region ResourceList

	public delegate void void_callback_bool(bool param_bool);
	public delegate void void_callback_checkIndex(string indexName);

	/// <summary>
	/// Stored by CheckIndex and invoked from OnIndexFailed with the name the index check reports.
	/// </summary>
	public void_callback_checkIndex failed;

#endregion
	
	
	/** the bundlegroup, it is a dictionary contains the information which bundle is in which group */
	private Hashtable bundleGroupInfo;
	
	/** wait to be downloaded list */
	private ArrayList downloadList = new ArrayList();

	/// <summary>
	/// The single active task; null lets Update dequeue the next one, and bundle callbacks compare
	/// against it so that results for an abandoned task are ignored.
	/// </summary>
	private DownloadTask curTask;

	private int taskDoneNr;
	/// <summary>
	/// Starts at -1 so GetProgressOfDownloading reports 0 until the first non-empty task begins.
	/// </summary>
	private int taskTotalNr = -1;
	
	/// <summary>
	/// Update does nothing until OnIndexSuccess sets this; a failed index check sets it back to
	/// false.
	/// </summary>
	private bool isIndexInfoReady = false;

	private static AssetBundlesManager _instance = null;
	/** default download list */
	private ArrayList defaultDownloadList = new ArrayList();
	
	/// <summary>
	/// Static and keyed by taskId, so it is shared by every instance; Hashtable.Add throws on a
	/// duplicate or null taskId.
	/// </summary>
	private static Hashtable autoDownloadInfoDict = new Hashtable();
	
	
	/// <summary>
	/// When set before DoCheckDynamicInfo runs, every group key is appended to the default list
	/// instead of the server's DefaultDownload list.
	/// </summary>
	public static bool _startByDownloadAll = false;
	
	public static AssetBundlesManager Instance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// The setter discards its value; reading returns the active task's id, or an empty string when
	/// no task is active.
	/// </summary>
	public string CurDownloadingTaskId
	{
		get
		{
			if (curTask != null)
			{
				return curTask.taskId;
			}
			return string.Empty;
		}
		set
		{
			
		}
	}

	/// <summary>
	/// order sorts ascending in CompareTask, so the default of 100 runs after any smaller value;
	/// bundleNameList holds group names, which are resolved through bundleGroupInfo.
	/// </summary>
	public class AutoDownloadInfo
	{
		public bool isAutoStart;
		public ArrayList bundleNameList;

		public string taskId = string.Empty;
		public string descId = string.Empty;

		public int order = 100;
	}

	/// <summary>
	///   Unity Awake method - ensures instance is valid for other objects
	///   that reference us on their own Awake calls.
	/// </summary>
	void Awake()
	{
		// A later instance removes itself and leaves the first as the singleton.
		if (null != _instance)
		{
			LoggerSingleton<AppLogger>.Error("AssetBundlesManager: Another AssetBundlesManager has already been created previously. " +
			             gameObject.name + " is goning to be destroyed.");
			Destroy(this);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);
	}

	void OnDestroy()
	{
		// Cleared only by the registered instance, so a rejected duplicate being destroyed does
		// not unset the real one.
		if (_instance == this)
			_instance = null;
	}
	
	public static void AddAutoDownloadInfo(AutoDownloadInfo newInfo)
	{
		autoDownloadInfoDict.Add(newInfo.taskId, newInfo);
	}



	/// <summary>
	/// Gets the default download list.
	/// </summary>
	/// <value>The default download list.</value>
	public ArrayList DefaultDownloadList
	{
		get { return defaultDownloadList; }
	}

	/// <summary>
	/// Gets the auto check download list.
	/// </summary>
	/// <value>The auto check download list.</value>
	private List<string> AutoCheckDownloadList
	{
		get
		{
			List<string> checkList = new List<string>();
			// Auto-start ids come first, then ids saved as a semicolon-separated string in
			// PlayerPrefs "dtids", with duplicates skipped; saved ids with no registered info are
			// later dropped by GetAutoDownloadInfo returning null.
			foreach (string key in autoDownloadInfoDict.Keys)
			{
				AutoDownloadInfo info = autoDownloadInfoDict[key] as AutoDownloadInfo;
				if (info.isAutoStart)
				{
					checkList.Add(key);
				}
			}

			if (PlayerPrefs.HasKey ("dtids")) 
			{
				ArrayList dtlist = new ArrayList(PlayerPrefs.GetString("dtids").Split(new char[1] { ';' }));
				foreach (string taskid in dtlist) 
				{
					if(!checkList.Contains(taskid))
					{
						checkList.Add(taskid);
					}
				}
			}

			return checkList;
		}
	}

	/// <summary>
	/// Determines whether the specified taskId is auto download task done.
	/// </summary>
	/// <returns><c>true</c> if this instance is auto download task done the specified taskId; otherwise, <c>false</c>.</returns>
	/// <param name="taskId">Task identifier.</param>
	public bool IsAutoDownloadTaskDone(string taskId)
	{
		// An empty or unregistered id counts as done. A registered task is done when none of its
		// groups still has a valid, unloaded bundle; a name that is not a known group yields null
		// and also counts as done.
		if (!string.IsNullOrEmpty(taskId) && autoDownloadInfoDict.ContainsKey(taskId))
		{
			AutoDownloadInfo info = autoDownloadInfoDict[taskId] as AutoDownloadInfo;
			foreach (string groupName in info.bundleNameList)
			{
				ArrayList needDownload = GetNeedDownloadBundleInGroup(groupName);

				if (needDownload != null && needDownload.Count > 0)
				{
					Logger.Debug("IsAutoDownloadTaskDone :{0} : false",taskId);
					return false;
				}
			}
			Logger.Debug("IsAutoDownloadTaskDone :{0} : true",taskId);
			return true;
		}
		else
		{
			Logger.Debug("IsAutoDownloadTaskDone not in autoDownloadInfoDict :{0} : true",taskId);
			return true;
		}
	}


	/// <summary>
	/// Where the auto download task was done or require download bundle list is empty then return 1 otherwise return now downloaded task.
	/// </summary>
	/// <returns>The auto download progress.</returns>
	/// <param name="taskId">Task identifier.</param>
	public float GetAutoDownloadProgress(string taskId)
	{
		// Only the active task gets fractional progress; a queued task reports 1 if its bundles
		// are already loaded, otherwise 0.
		if (curTask != null && curTask.taskId == taskId)
		{
			return GetProgressOfDownloading();
		}
		else
		{
			return IsAutoDownloadTaskDone(taskId) ? 1f : 0f;
		}
	}

	/// <summary>
	/// Starts the check dynamic info.
	/// </summary>
	/// <param name="resultCallback">Result bool.</param>
	public void StartCheckDynamicInfo(void_callback_bool resultCallback)
	{
		// Runs as a coroutine across frames; resultCallback receives false on a network error and
		// true after the info is parsed and cached.
		StartCoroutine("DoCheckDynamicInfo", resultCallback);
	}

	private IEnumerator DoCheckDynamicInfo(void_callback_bool resultCallback)
	{
		Logger.Info("Using Dynamic Content Info From" + AssetBundlesConfig.DynamicContentInfoAddress);
		WWW getDynamicInfo = new WWW(AssetBundlesConfig.DynamicContentInfoAddress);
		// Polls once per frame until the request completes.
		while (!getDynamicInfo.isDone)
		{
			yield return null;
		}

		if (getDynamicInfo.error != null && !string.IsNullOrEmpty(getDynamicInfo.error))
		{
			Logger.Error("DynamicContentInfo Get Error:"+getDynamicInfo.error);
			resultCallback(false);
			yield break;
		}

		// The response is expected to carry AssetBundlesTag, AssetBundlesGroup, DefaultDownload
		// and, optionally, CleanCacheTag.
		Hashtable dynamicInfo = UtilsJson.jsonDecode(getDynamicInfo.text) as Hashtable;

		AssetBundlesConfig.AssetBundleTag = dynamicInfo["AssetBundlesTag"].ToString();

		bundleGroupInfo = dynamicInfo["AssetBundlesGroup"] as Hashtable;


		if (_startByDownloadAll) 
		{
			// AddRange appends, so repeated calls accumulate keys, while the other branch replaces
			// the list outright.
			defaultDownloadList.AddRange(bundleGroupInfo.Keys);
		}
		else
		{
			defaultDownloadList = dynamicInfo["DefaultDownload"] as ArrayList;
		}

		foreach (string curKey in bundleGroupInfo.Keys)
		{
			Logger.Debug(curKey);
		}

		// -1 means the response had no CleanCacheTag, and cache cleaning is skipped.
		int cleanCacheTag = -1;
		if (dynamicInfo.ContainsKey("CleanCacheTag"))
		{
			cleanCacheTag = System.Convert.ToInt32(dynamicInfo["CleanCacheTag"]);
		}

		// The cached copy is named after the last path segment of the info address and placed in
		// Unity's temporary cache folder.
		string localSavingPath = Path.Combine(Application.temporaryCachePath, Path.GetFileName(AssetBundlesConfig.DynamicContentInfoAddress));
		Logger.Debug("tring to get local dynamic content info from '{0}'", localSavingPath);

		// The previous response's AssetBundlesTag is compared with the new CleanCacheTag. With a
		// last tag of 3 and a clean tag of 5, 3 < 5 clears the cache. With no cached file the last
		// tag is 0, so a clean tag of 1 or more clears it and 0 does not.
		if (cleanCacheTag >= 0)
		{
			int lastTag = 0;
			if (File.Exists(localSavingPath))
			{
				Hashtable lastInfo = null;
				using (StreamReader sr = new StreamReader(localSavingPath))
				{
					lastInfo = UtilsJson.jsonDecode(sr.ReadToEnd()) as Hashtable;
				}

				lastTag = System.Convert.ToInt32(lastInfo["AssetBundlesTag"]);
			}

			Logger.Debug("last tag is {0}, received clean tag is {1}", lastTag, cleanCacheTag);

			if (lastTag < cleanCacheTag)
			{
				Logger.Debug("Cleaning Cache...");
				CleanCache();
			}
		}

		// Written after the comparison so that the next run compares against this response's tag.
		using (StreamWriter sw = new StreamWriter(localSavingPath, false))
		{
			sw.Write(getDynamicInfo.text);
		}
		
		resultCallback(true);
	}

#region DownloadingProgress
	void Update()
	{
		if ((curTask == null && downloadList.Count == 0) || !isIndexInfoReady)
			return;

		if (curTask == null && downloadList.Count != 0)
		{
			// Tasks run first-in, first-out; Reset empties arrays left over from an earlier run of
			// the same task object.
			curTask = downloadList[0] as DownloadTask;
			downloadList.Remove(curTask);
			curTask.Reset();

			foreach (string curName in curTask.taskNames)
			{
				// Group names expand only to bundles still needing download, because IsGroupName
				// guarantees a non-null list. Any other name, including every name before the
				// dynamic info has loaded, is treated as a single bundle name.
				if (IsGroupName(curName))
				{
					ArrayList assetBundleNameList = GetNeedDownloadBundleInGroup(curName);
					foreach (string assetBundleName in assetBundleNameList)
					{
						if (!curTask.downloadArray.Contains(assetBundleName))
						{
							Logger.Debug("taskId :{0} add  group:{1} asset bundle: {2}", curTask.taskId, assetBundleNameList,
							             assetBundleName);
							curTask.downloadArray.Add(assetBundleName);
						}
					}
				}
				else
				{
					Logger.Debug("taskId :{0} add non-group asset bundle: {1}", curTask.taskId, curName);
					curTask.downloadArray.Add(curName);
				}
			}
	
			// A copy is iterated because removing items from the ArrayList being enumerated would
			// throw.
			ArrayList temp = new ArrayList();
			temp.AddRange(curTask.downloadArray);
			foreach (string assetName  in temp)
			{
				if (!IsAsssetBundleNeedDownload(assetName))
					curTask.downloadArray.Remove(assetName);
			}
			// onSuccess fires, but onStart does not, no PlayerPrefs record is made, and the
			// progress counters are left unchanged.
			if (curTask.downloadArray.Count == 0)
			{
				// empty task, call back directly
				if (curTask.onSuccess != null)
				{
					curTask.onSuccess(curTask.taskId);
				}
				curTask = null;
				return;
			}
			taskTotalNr = curTask.downloadArray.Count;
			taskDoneNr = 0;
			
			if (curTask.onStart != null)
			{
				curTask.onStart(curTask.taskId);
			}


			// The captured task lets each callback check that it still belongs to the active task.
			// After one bundle fails and curTask becomes null, later results from that task's
			// other bundles are dropped.
			DownloadTask task = curTask;
			foreach (string bundleName in curTask.downloadArray)
			{
				AddDownloadBundle(bundleName,
				                  delegate(string n) { if (curTask == task) OnBundleSuccess(n); },
				                  delegate(string n) { if (curTask == task) OnBundleFailed(n); });
			}
		}
	}
#endregion


#region PublicFunctions
	/** clean the download list **/
	public void CleanDownloadList()
	{
		// Downloads already started keep running, but their callbacks no longer match curTask and
		// are ignored.
		curTask = null;
		downloadList.Clear();
	}
	
	/** check index */
	public void CheckIndex( void_callback_checkIndex _failed)
	{
		failed = _failed;
		

		// The outcome arrives asynchronously through OnIndexSuccess or OnIndexFailed.
		DynamicContent.CheckIndex(AssetBundlesConfig.IndexAddress, OnIndexSuccess, OnIndexFailed);
	}

	/** add download task */
	public void AddDownloadTask(string targetName, DynamicContent.void_callback_string onSuccess,
		DynamicContent.void_callback_string onFailed,bool isDefault=true, string taskId = "DefaultName")
	{
		// Wraps a single name and forwards it with no onStart callback.
		AddDownloadTask(new string[] { targetName }, onSuccess, onFailed, isDefault, taskId);
	}
	
	/** add download task */
	public void AddDownloadTask(string[] targetNames, DynamicContent.void_callback_string onSuccess,
		DynamicContent.void_callback_string onFailed, bool isDefault = true, string taskId = "DefaultName")
	{
		AddDownloadTask(targetNames, null, onSuccess, onFailed, isDefault, taskId);
	}
	
	/// <summary>
	/// Adds the download task.
	/// </summary>
	/// <param name="targetNames">Target names.</param>
	/// <param name="onStart">On start.</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onFailed">On failed.</param>
	/// <param name="isDefault">If set to <c>true</c> is default.</param>
	/// <param name="taskId">Task identifier.</param>
	public void AddDownloadTask(string[] targetNames, DynamicContent.void_callback_string onStart,
		DynamicContent.void_callback_string onSuccess, DynamicContent.void_callback_string onFailed,
		bool isDefault = true, string taskId = "DefaultName")
	{
		// The task is only queued here; Update starts it once the index is ready and no other task
		// is active.
		DownloadTask task = new DownloadTask();
		task.taskId = taskId;
		task.isDefault = isDefault;
		task.taskNames.AddRange(targetNames);
		task.onStart = onStart;
		task.onSuccess = onSuccess;
		task.onFailed = onFailed;
		
		AddDownloadTask(task);
	}

	/// <summary>
	/// Starts the load auto download.
	/// </summary>
	/// <param name="success">callback.</param>
	/// <param name="failed">failed callback.</param>
	public void StartLoadAutoDownload(DynamicContent.void_callback_string success, DynamicContent.void_callback_string failed)
	{
		// The task is queued as non-default with the id "DefaultName", so success records that id
		// in PlayerPrefs.
		DynamicContent.AssetBundleInfo[] fulllist = DynamicContent.GetAssetBundlesUpToDate();

		List<string> assetnames = new List<string>();
		foreach (DynamicContent.AssetBundleInfo info in fulllist)
		{
			assetnames.Add(info.assetBundleName);
		}
		
		AddDownloadTask(assetnames.ToArray(),
		                success,
		                failed,
		                false);

	}

	/// <summary>
	///   Compare the task by order which could be set by AddAutoDownloadInfo
	/// </summary>
	/// <returns>The comparison result.</returns>
	/// <param name="x">The first task identifier.</param>
	/// <param name="y">The second task identifier.</param>
	private int CompareTask(string x, string y)
	{
		// A task without registered info compares equal to every other task; List.Sort is not
		// stable, so equal-order ids may change relative order.
		AutoDownloadInfo infox = this.GetAutoDownloadInfo(x);
		AutoDownloadInfo infoy = this.GetAutoDownloadInfo(y);

		if (infox == null || infoy == null)
			return 0;

		if (infox.order < infoy.order)
			return -1;
		if (infox.order > infoy.order)
			return 1;

		return 0;
	}

	/// <summary>
	/// Starts the auto check download.
	/// </summary>
	/// <param name="success">callback.</param>
	/// <param name="fail">failed callback.</param>
	public void StartAutoCheckDownload(DynamicContent.void_callback_string start, DynamicContent.void_callback_string success, DynamicContent.void_callback_string fail)
	{
		// Sorts the auto check download list by order of the list
		List<string> autolist = this.AutoCheckDownloadList;
		autolist.Sort(this.CompareTask);

		// 去掉相同的文件
		List<string> assetNameRecordList = new List<string>();

		foreach (string taskid in autolist)
		{
			AutoDownloadInfo task = this.GetAutoDownloadInfo(taskid);
			if (task != null)
			{
				ArrayList assetnames = new ArrayList();
				foreach (string groupname in task.bundleNameList)
				{
					ArrayList need = this.GetNeedDownloadBundleInGroup(groupname);

					if (need != null && need.Count > 0)
					{
						foreach (string assetBundleName in need)
						{
							// A bundle needed by several tasks is queued only under the first task
							// in sorted order. If A (order 1) and B (order 2) both need x, only A
							// downloads x.
							if (assetNameRecordList.Count > 0 && assetNameRecordList.IndexOf(assetBundleName) >= 0)
							{
							}
							else
							{
								assetnames.Add(assetBundleName);
								assetNameRecordList.Add(assetBundleName);
							}
						}
					}
				}

				// Tasks with nothing left to fetch are not queued, so none of their callbacks
				// fire.
				if (assetnames.Count != 0)
				{
					AddDownloadTask((string[])(assetnames.ToArray(typeof (string))), start, success, fail, false, taskid);
				}
			}
		}

		

	}



#endregion
	
	
#region PrivateMethods
	private void AddDownloadTask(DownloadTask task)
	{
		downloadList.Add(task);
	}
	private bool IsGroupName(string targetName)
	{
		// This is false until DoCheckDynamicInfo has stored the group table.
		return bundleGroupInfo != null && bundleGroupInfo.ContainsKey(targetName);
	}
	
	private ArrayList GetAssetBundlesNameInGroup(string groupName)
	{
		if (!IsGroupName(groupName))
			return null;
		
		return bundleGroupInfo[groupName] as ArrayList;
	}

	/// <summary>
	/// Gets the auto download info.
	/// </summary>
	/// <returns>The auto download info.</returns>
	/// <param name="taskId">Task identifier.</param>
	public AutoDownloadInfo GetAutoDownloadInfo(string taskId)
	{
		if (autoDownloadInfoDict.Contains(taskId))
		{
			return autoDownloadInfoDict[taskId] as AutoDownloadInfo;
		}
		else
		{
			return null;
		}
		
	}

	/// <summary>
	/// Gets the need download bundle in group.
	/// </summary>
	/// <returns>The need download bundle in group.</returns>
	/// <param name="groupName">Group name.</param>
	private ArrayList GetNeedDownloadBundleInGroup(string groupName)
	{
		// Returns null for an unknown group; otherwise it returns the subset whose info is valid
		// and not yet loaded, so bundles with invalid info are left out.
		ArrayList assetNames = GetAssetBundlesNameInGroup(groupName);
		if (assetNames == null)
			return null;
		
		ArrayList result = new ArrayList();
		foreach (string assetName in assetNames)
		{
			DynamicContent.AssetBundleInfo info = DynamicContent.GetAssetBundleInfo(assetName);
			if (info.IsValid() && !info.loaded)
			{
				result.Add(assetName);
			}
		}
		return result;
	}

	/// <summary>
	/// Determines whether this instance is asssetbundle need download the specified assetName.
	/// </summary>
	/// <returns><c>true</c> if this instance is asssetbundle need download the specified assetName; otherwise, <c>false</c>.</returns>
	/// <param name="assetName">Asset name.</param>
	private bool IsAsssetBundleNeedDownload(string assetName)
	{		
		// Unlike the group expansion, invalid info counts as needing download here; only valid,
		// loaded bundles are skipped.
		DynamicContent.AssetBundleInfo info = DynamicContent.GetAssetBundleInfo(assetName);
		if (info.IsValid() && info.loaded)
		{
			return false;
		}

		return true;
	}


	/** get resource */
	public Object LoadResClone(string resName)
	{
		Object res = Zenmetor.AssetBundles.AssetBundles.Load(resName);
		// The caller receives an instantiated copy rather than the loaded asset itself.
		Object temp = Object.Instantiate(res);
		res = null;
		return temp;
	}

	/** add down load bundle */
	private void AddDownloadBundle(string bundleName,DynamicContent.void_callback_string onSuccess,DynamicContent.void_callback_string  onFailed)
	{
		DynamicContent.CheckAndDownloadAssetBundle(bundleName, onSuccess, onFailed);
	}

	private void CleanCache()
	{
		// Clears Unity's cache of downloaded bundles so that later requests fetch them again.
		Caching.CleanCache();
	}
	
	private void OnIndexSuccess(string name)
	{
		isIndexInfoReady = true;
	}

	private void OnIndexFailed(string name)
	{
		Logger.Debug(":OnIndexFailed,show native tips for retry");
		isIndexInfoReady = false;
		if (failed != null) 
		{ 
			failed(name); 
		}
	}

	private void AddDownladTaskRecode(string taskid)
	{

		// Ids are kept as one semicolon-joined string, growing for example from "a" to "a;b", and
		// an id already present is not appended again.
		if (!PlayerPrefs.HasKey("dtids"))
		{
			PlayerPrefs.SetString("dtids",taskid);
		}
		else
		{
			string taskstr = PlayerPrefs.GetString("dtids");
			ArrayList dtlist = new ArrayList(taskstr.Split(new char[1] { ';' }));
			if (!dtlist.Contains(taskid))
			{
				taskstr += (";" + taskid);
				PlayerPrefs.SetString("dtids",taskstr);
				PlayerPrefs.Save ();
			}

		}
	}

	private void OnBundleSuccess(string bundleName)
	{
		Logger.Debug(":OnBundleSuccess: {0}",bundleName);
		// The task finishes when finished equals requested. For 3 bundles, the third success
		// triggers completion. Non-default tasks are recorded so AutoCheckDownloadList picks them
		// up again later.
		curTask.finishedArray.Add(bundleName);
		taskDoneNr++;
		if (curTask.downloadArray.Count == curTask.finishedArray.Count)
		{
			if (!curTask.isDefault)
			{
				AddDownladTaskRecode(curTask.taskId);
			}
			if (curTask.onSuccess != null)
			{
				curTask.onSuccess(curTask.taskId);
			}
			curTask = null;
		}
	}

	private void OnBundleFailed(string bundleName)
	{
		Logger.Debug(":OnBundleFailed: {0}",bundleName);
		// One failed bundle fails the whole task, and nulling curTask lets Update move on to the
		// next queued task.
		curTask.downloadArray.Clear();
		curTask.finishedArray.Clear();
		if (curTask.onFailed != null)
		{
			curTask.onFailed(curTask.taskId);
		}
		curTask = null;
	}

	/// <summary>
	/// Gets the progress of downloading.
	/// </summary>
	/// <returns>The progress of downloading.</returns>
	public float GetProgressOfDownloading()
	{
		float progress = 0.0f;
		// For 2 of 5 bundles done this gives 0.4; before any task has started, the -1 total gives
		// 0.
		if (taskTotalNr >= 0)
		{
			if (taskTotalNr == 0)
			{
				progress =  1.0f;
			}
			else
			{
				progress = taskDoneNr/((float)taskTotalNr);
			}
		}
		return progress;
	}
#endregion
	/// <summary>
	/// taskNames holds the requested group or bundle names, downloadArray the bundles resolved from
	/// them by Update, and finishedArray the bundles that succeeded.
	/// </summary>
	private class DownloadTask
	{
		public string taskId = "NoName";
		
		public ArrayList taskNames = new ArrayList();
		
		public ArrayList downloadArray = new ArrayList();
		public ArrayList finishedArray = new ArrayList();

		public DynamicContent.void_callback_string onStart;
		public DynamicContent.void_callback_string onSuccess;
		public DynamicContent.void_callback_string onFailed;
		
		public bool isDefault;
		
		public DownloadTask()
		{
			
		}
		
		public void Reset()
		{
			downloadArray.Clear();
			finishedArray.Clear();
		}

	}

}
