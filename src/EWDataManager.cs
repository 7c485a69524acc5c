/*
 * Loads game data tables and assets on demand and keeps each in one dictionary keyed by path,
 * holding either DataObject subclasses or Unity assets. On a miss, typed getters call
 * LoadDataToCache. That method builds DataObject types with Activator and has them read from
 * Resources, merging every part of a semicolon-joined key into one object; other types come from
 * the asset bundle loader. CheckUpdateMessage downloads a server mod into CurDataModJson, then
 * UpdateAllData reapplies mod data to a fixed set of tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.IO;


public class EWDataManager : MonoBehaviour
{

	public delegate void CGSResponseDeleage (bool success, string errorCode, DataObject result);

	/// <summary>
	/// 单例模式，生成后存放在缓存中，快捷访问
	/// </summary>
	protected static EWDataManager _instance;


	/// <summary>
	/// 数据的缓存对象。
	/// </summary>
	private Dictionary<string, System.Object> _cacheAll;

	/// <summary>
	/// Holds whichever EWDataManager ran Awake last, and is null until one has.
	/// </summary>
	public static EWDataManager Instance {
		get {
			return	_instance;
		}
	}

	private string _curDataModJson = "{}";

	public string CurDataModJson
	{
		get
		{
			// Null, empty and "{}" all count as no mod, so the getter then tries
			// temporaryCachePath/modification.json. If that file is absent, the current value is
			// returned unchanged. The file is decoded with the platform default encoding. Only
			// this getter reads the file; the setter changes the field alone.
			if (_curDataModJson == null || _curDataModJson == string.Empty || _curDataModJson == "{}") {
				string ModFilePath = Path.Combine (Application.temporaryCachePath, "modification.json");
				if (!string.IsNullOrEmpty (ModFilePath) && File.Exists (ModFilePath)) {
					byte[] modBytes = File.ReadAllBytes (ModFilePath);
					_curDataModJson = System.Text.Encoding.Default.GetString (modBytes);
				}
			}

			return _curDataModJson;
		}

		set
		{
			_curDataModJson = value;
		}
	}

	public string ModAddr
	{
		get;
		set;
	}

	/// <summary>
	/// The cache is created here, so every cache method assumes Awake has already run on this
	/// instance.
	/// </summary>
	private void Awake ()
	{

		_instance = this;
		_cacheAll = new Dictionary<string, System.Object> (); // cache all.
	}


	/// <summary>
	/// 加载json数据.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="path">path.</param>
	public UnityEngine.Object LoadData (string path)
	{
		return Zenmetor.AssetBundles.AssetBundles.Load (path);
	}

	public UnityEngine.Object LoadDataFromLocal (string path)
	{
		// Used by DataObject.LoadData; the path is relative to a Resources folder and has no
		// extension, as Resources.Load requires.
		return Resources.Load (path);
	}

	/// <summary>
	/// Loads one part file into the DataObject stored under key, creating that entry first if
	/// absent, by calling its LoadData, which runs LoadBasicData then LoadModData for that part.
	/// Returns false without loading when T is not a DataObject subclass.
	/// </summary>
	public bool CombineDataToCache (string key, string path, Type T)
	{

		if (T.IsSubclassOf (typeof(DataObject))) {

			if (_cacheAll.ContainsKey (key) && _cacheAll [key] != null) {
				// doing nothing

			} else {
				// load whole path to 
				this.LoadDataToCache (key, T);
			}

			DataObject ewDataObj = _cacheAll [key] as DataObject;
			ewDataObj.LoadData (path);

		} else {
			return	false;

		}

		return	true;

	}

	/// <summary>
	/// Returns true in every case, even when an asset was not found, so callers re-check the cache.
	/// An entry already present is left as it is.
	/// </summary>
	public bool LoadDataToCache (string path, Type T)
	{
		if (T.IsSubclassOf (typeof(DataObject))) {

			if (_cacheAll.ContainsKey (path) && _cacheAll [path] != null) {
				// doing nothing

			} else if (path.Contains (";")) {

				// load combined data path
				string[] combinedPaths = path.Split (';');

				// This entry is stored before the loop, so each CombineDataToCache call finds it
				// and loads its part into this same object. For example,
				// "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData" gives one object
				// that loads the three files in that order.
				DataObject newObj = Activator.CreateInstance (T) as DataObject;
				_cacheAll.Add (path, newObj);

				foreach (string singlePath in combinedPaths) {
					this.CombineDataToCache (path, singlePath, T);
				}

			} else {

				// The object is cached before LoadData, so if loading throws, the partly filled
				// object stays and later lookups return it without reloading.
				DataObject dataObj = Activator.CreateInstance (T) as DataObject;
				_cacheAll.Add (path, dataObj);

				DataObject instantiateObj = _cacheAll [path] as DataObject;
				instantiateObj.LoadData (path);

			}

		} else {

			if (_cacheAll.ContainsKey (path) && _cacheAll [path] != null) {
				// doing nothing
				return	true;
			}

			// A missing asset is not cached, so the next request for this path tries the load
			// again.
			UnityEngine.Object loadedResource = Instance.LoadData (path);
			if (loadedResource != null) {
				_cacheAll.Add (path, loadedResource);
			}

		}

		return	true;
	}

	/// <summary>
	/// Entries are keyed by path alone, so if another type already sits at this path the as-cast
	/// yields null instead of reloading.
	/// </summary>
	public T GetDataFromCache<T> (string path) where T : DataObject
	{

		if (!_cacheAll.ContainsKey (path)) {
			this.LoadDataToCache (path, typeof(T));
		}

		return	_cacheAll [path] as T;
	}

	public T GetObjFromCache<T> (string path) where T : UnityEngine.Object
	{

		if (!_cacheAll.ContainsKey (path)) {
			this.LoadDataToCache (path, typeof(T));
		}

		return	_cacheAll.ContainsKey (path) ? _cacheAll [path] as T : null;
	}

	public System.Object GetDataFromCache (string path, string objType)
	{

		if (!_cacheAll.ContainsKey (path)) {
			// Type.GetType needs a name it can resolve, such as an assembly-qualified name for
			// types outside the calling assembly.
			Type type = Type.GetType (objType);
			this.LoadDataToCache (path, type);
		}

		return	 _cacheAll [path];
	}


	/// <summary>
	/// The object is built fresh from a server payload and not cached; only LoadBasicData runs, so
	/// no mod data is applied to it.
	/// </summary>
	public T GetDataFromCGS<T> (string cgsPayload) where T : DataObject
	{
		T data = (T)System.Activator.CreateInstance (typeof(T));
		Hashtable newData = SydanoUtils.GetReturnData (cgsPayload);
		data.LoadBasicData (newData);
		return data;
	}

	public bool UpdateDataToCache (string key, string path, Type T)
	{
		return	true;
	}

	#region UpdateMessageForMod
	public void CheckUpdateMessage (Hashtable extraData)
	{
		// The coroutine runs on this component, so it stops if the component's GameObject is
		// deactivated or destroyed mid-download.
		StartCoroutine (DoCheckUpdateMessage (extraData));
	}

	/// <summary>
	/// Reapplies mod data in a fixed order: first the player task manager, then each table. A table
	/// not yet cached is loaded here, which already runs LoadModData once before the explicit call
	/// runs it again. Keys match as exact strings, so each literal path must equal the one used
	/// elsewhere or a second entry is made. An exception from one table stops all later ones.
	/// </summary>
	public void UpdateAllData ()
	{
		PlayerTaskManager.Instance.UpdateForModData ();
		IAPDataObject iapData = Instance.GetDataFromCache<IAPDataObject>("JsonData/IAPData");
		iapData.LoadModData ();
		SkillDataList skillData = Instance.GetDataFromCache<SkillDataList>(EWDataManagerConfig.CACHE_KEY_SkillData);
		skillData.LoadModData ();
		CurrencyDisplayDataList currencyData = Instance.GetDataFromCache<CurrencyDisplayDataList>("JsonData/CurrencyData");
		currencyData.LoadModData ();
		HCExchangeTimesDataList hcExchangeTimesData = Instance.GetDataFromCache<HCExchangeTimesDataList>(EWDataManagerConfig.CACHE_KEY_HCExchangeTimesData);
		hcExchangeTimesData.LoadModData ();
		HCExchangeLevelsDataList hcExchangeLevelData = Instance.GetDataFromCache<HCExchangeLevelsDataList>("JsonData/ExchangeLevelData");
		hcExchangeLevelData.LoadModData ();
		ItemDisplayDataList gearData = Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
		gearData.LoadModData ();
		ItemGearAttributesDataList attrValueData = Instance.GetDataFromCache<ItemGearAttributesDataList>("JsonData/AttributesValueData");
		attrValueData.LoadModData ();
		PlayerBasicDataList playerBasicData = Instance.GetDataFromCache<PlayerBasicDataList>("JsonData/PlayerBasicData");
		playerBasicData.LoadModData ();
		PlayerLevelAttributesDataList playerLevelAttributes = Instance.GetDataFromCache<PlayerLevelAttributesDataList>("JsonData/PlayerLevelAttributesData");
		playerLevelAttributes.LoadModData ();
		SkillLevelDataList skillLevelData = Instance.GetDataFromCache<SkillLevelDataList>(EWDataManagerConfig.CACHE_KEY_SkillLevelData);
		skillLevelData.LoadModData ();
		VIPDataList vipData = Instance.GetDataFromCache<VIPDataList>(EWDataManagerConfig.CACHE_KEY_VIPData);
		vipData.LoadModData ();
		TrainingCostDataList trainingCostData = Instance.GetDataFromCache<TrainingCostDataList>("JsonData/TrainingCostData");
		trainingCostData.LoadModData ();
		TrainingAttrDataList trainingData = Instance.GetDataFromCache<TrainingAttrDataList>(EWDataManagerConfig.CACHE_KEY_TrainingAttributesData);
		trainingData.LoadModData ();
		SetGearDataList setGearData = Instance.GetDataFromCache<SetGearDataList>("JsonData/SetGearData");
		setGearData.LoadModData ();
		ConstellationDataList constellationData = Instance.GetDataFromCache<ConstellationDataList>("JsonData/ConstellationData");
		constellationData.LoadModData ();
		GachaDiscountDataObject gachaDisData = Instance.GetDataFromCache<GachaDiscountDataObject>("JsonData/GachaDiscountData");
		gachaDisData.LoadModData ();
		GachaWeightDataObject gachaWeightData = Instance.GetDataFromCache<GachaWeightDataObject>("JsonData/GachaWeightData");
		gachaWeightData.LoadModData ();
		IAPSalesDataObject iapSalesData = Instance.GetDataFromCache<IAPSalesDataObject>("JsonData/IAPSalesData");
		iapSalesData.LoadModData ();
		DailyDungeonBonusDataObject ddbData = Instance.GetDataFromCache<DailyDungeonBonusDataObject>("JsonData/DailyDungeonBonusData");
		ddbData.LoadModData ();
		EventSetGearShopDataObject eSetGearShopData = Instance.GetDataFromCache<EventSetGearShopDataObject>("JsonData/EventSetGearShopData");
		eSetGearShopData.LoadModData ();
		LiveOpsDataObject liveOpsData = Instance.GetDataFromCache<LiveOpsDataObject>(EWDataManagerConfig.CACHE_KEY_LiveOpsData);
		liveOpsData.LoadModData ();
		EventAchievementDataList eventAchievementData = Instance.GetDataFromCache<EventAchievementDataList>(EWDataManagerConfig.CACHE_KEY_EventAchievementData);
		eventAchievementData.LoadModData ();
		PVPAchievementDataList pvpAchievementData = Instance.GetDataFromCache<PVPAchievementDataList>("JsonData/PVPAchievementData");
		pvpAchievementData.LoadModData ();
		EnergyDataList energyData = Instance.GetDataFromCache<EnergyDataList>(EWDataManagerConfig.CACHE_KEY_EnergyData);
		energyData.LoadModData ();
		CrystalShopDataList constellationShopData = Instance.GetDataFromCache<CrystalShopDataList>("JsonData/ConstellationShopData");
		constellationShopData.LoadModData ();
		GearBreakDownRuleList gearBreakDownRuleData = Instance.GetDataFromCache<GearBreakDownRuleList>("JsonData/BreakDownRuleData");
		gearBreakDownRuleData.LoadModData ();
		SetGearShopDataList setGearShopData = Instance.GetDataFromCache<SetGearShopDataList>("JsonData/SetGearShopData");
		setGearShopData.LoadModData ();
		GearBaseAttributesDataList gearBaseData = Instance.GetDataFromCache<GearBaseAttributesDataList>("JsonData/GearParametersData");
		gearBaseData.LoadModData ();
		CGSErrorCodeDataList errorData = Instance.GetDataFromCache<CGSErrorCodeDataList>(EWDataManagerConfig.CACHE_KEY_ErrorCodeData);
		errorData.LoadModData ();
		IAPFristDataObject iapFristData = Instance.GetDataFromCache<IAPFristDataObject>(EWDataManagerConfig.CACHE_KEY_IAPFristData);
		iapFristData.LoadModData ();
		LoginRewardDataObject loginRewardData = Instance.GetDataFromCache<LoginRewardDataObject>(EWDataManagerConfig.CACHE_KEY_LoginRewardData);
		loginRewardData.LoadModData ();
		EventLbRewardPlayerDataObject eventLbRewardPlayerData = Instance.GetDataFromCache<EventLbRewardPlayerDataObject>(EWDataManagerConfig.CACHE_KEY_EventLbRewardPlayerData);
		eventLbRewardPlayerData.LoadModData ();
		EventLbRewardGuildDataObject eventLbRewardGuildData = Instance.GetDataFromCache<EventLbRewardGuildDataObject>(EWDataManagerConfig.CACHE_KEY_EventLbRewardGuildData);
		eventLbRewardGuildData.LoadModData ();
		PVPLeadboardRewardDataObject pvpLeadboardRewardData = Instance.GetDataFromCache<PVPLeadboardRewardDataObject>(EWDataManagerConfig.CACHE_KEY_PVPLeadboardRewardData);
		pvpLeadboardRewardData.LoadModData ();
		AIBroDataObject aiBroData = Instance.GetDataFromCache<AIBroDataObject>(EWDataManagerConfig.CACHE_KEY_AIBroData);
		aiBroData.LoadModData ();
		GlobalConfigDataObject GlobalConfigDataObj = Instance.GetDataFromCache<GlobalConfigDataObject>(EWDataManagerConfig.KEY_GlobalConfig);
		GlobalConfigDataObj.LoadModData ();
	}

	private class Logger : LoggerSingleton<Logger>
	{

		public Logger () : base ()
		{
			Logger.SetLoggerName ("EWDataManager");
		}
	}
	#endregion

	/// <summary>
	/// Expects extraData["mod_info"] to be a Hashtable holding a bool need_update and a string
	/// mod_name. The bool cast throws if need_update is missing. Nothing happens when mod_info is
	/// absent or need_update is false.
	/// </summary>
	private IEnumerator DoCheckUpdateMessage (Hashtable extraData)
	{
		if (extraData.ContainsKey ("mod_info")) {
			Hashtable mod_info = extraData ["mod_info"] as Hashtable;
			bool need_update = (bool)mod_info ["need_update"];
			if (need_update) {
				string modAddr = ServerpostUtil.ServerPostAddrRoot + "modification.json";
				EWDataManager.Logger.Debug ("modification.json" + modAddr);
				WWW www = new WWW (modAddr);
				float	_timeRequest = Time.realtimeSinceStartup;
				float	_timeOutSec = 30f;

				// Polls once per frame. The 30 second limit uses realtimeSinceStartup, so time
				// scale does not affect it. On a timeout or an error the coroutine ends silently
				// and CurDataModJson is left unchanged.
				while (!www.isDone && string.IsNullOrEmpty (www.error)) {
					// a web request timeout error occurs, meaning the request has no response for long time
					if (Time.realtimeSinceStartup - _timeRequest >= _timeOutSec) {
						yield break;
					}

					yield return null;
				}

				if (!string.IsNullOrEmpty (www.error)) {
					yield break;
				}

				Hashtable modJson = SydanoJson.jsonDecode (www.text) as Hashtable;
				string mod_name = (string)(mod_info ["mod_name"]);
				// The file holds one entry per mod name, each with meta.md5 and data; only the
				// entry named by mod_name is used.
				Hashtable modification = modJson [mod_name] as Hashtable;

				if (modification == null) {
					yield break;
				} else {
					Hashtable meta = modification ["meta"] as Hashtable;
					if (meta == null) {
						yield break;
					}
					string md5val = (string)meta ["md5"];
					// ModMD5 is set once meta is found, even if data is missing and no update
					// follows.
					DataModUtil.ModMD5 = md5val;
					Hashtable dataHT = modification ["data"] as Hashtable;
					if (dataHT != null) {
						// The data section is re-encoded as a JSON string and stored before
						// UpdateAllData runs.
						this.CurDataModJson = Zenmetor.Utils.UtilsJson.jsonEncode (dataHT);
						UpdateAllData ();
					}

				}
			}
		} 
	}
}
