using System;
using System.Collections.Generic;

/// <summary>
/// Answers which live op data is in force now. A live op is current when it is enabled and the
/// server time lies in [start, end); the discount, weight, sales, dungeon bonus and event shop
/// tables are looked up through the current ops of their type. Remaining days count a started day
/// as a whole one.
/// </summary>
public class LiveOpsManager : SingletonPtr<LiveOpsManager>
{
	/// <summary>
	/// The enabled ops of the type whose window holds the server time.
	/// </summary>
	public List<LiveOpData> GetCurLiveOps(LiveOpData.LiveOpTypes type)
	{
		LiveOpsDataObject liveOps = EWDataManager.Instance.GetDataFromCache<LiveOpsDataObject>(EWDataManagerConfig.CACHE_KEY_LiveOpsData);
		List<LiveOpData> result = new List<LiveOpData>();
		if (liveOps == null)
		{
			return result;
		}
		DateTime now = Timer.ServerTime;
		foreach (LiveOpData op in liveOps.GetLiveOpsByType(type))
		{
			if (op._startTime <= now && now < op._endTime)
			{
				result.Add(op);
			}
		}
		return result;
	}

	public DailyDungeonBonusData GetCurDailyDungeonDataByDungeonType(PlayerDailyDungeon.DungeonTypes dungeonType)
	{
		DailyDungeonBonusDataObject table = EWDataManager.Instance.GetDataFromCache<DailyDungeonBonusDataObject>(EWDataManagerConfig.CACHE_KEY_DailyDungeonBonusData);
		LiveOpData curOp;
		return FindCur<DailyDungeonBonusData>(LiveOpData.LiveOpTypes.DailyDungeon, id => table.GetDailyDungeonBonusDataByLiveOpId(id), data => data._dungeonType == dungeonType, out curOp);
	}

	public IAPSalesData GetCurIAPSalesDataByIAPId(string iapId)
	{
		LiveOpData op;
		return FindCurIAPSales(iapId, out op);
	}

	public int GetRemainDaysOfCurIAPSales(string iapId)
	{
		LiveOpData op;
		FindCurIAPSales(iapId, out op);
		return GetRemainDays(op);
	}

	public GachaDiscountData GetCurGachaDiscountDataByGachaId(string gachaId)
	{
		LiveOpData op;
		return FindCurGachaDiscount(gachaId, out op);
	}

	public int GetRemainDaysOfCurGachaDiscount(string gachaId)
	{
		LiveOpData op;
		FindCurGachaDiscount(gachaId, out op);
		return GetRemainDays(op);
	}

	public GachaWeightData GetCurGachaWeightDataByGachaId(string gachaId)
	{
		LiveOpData op;
		return FindCurGachaWeight(gachaId, out op);
	}

	public int GetRemainDaysOfCurGachaWeight(string gachaId)
	{
		LiveOpData op;
		FindCurGachaWeight(gachaId, out op);
		return GetRemainDays(op);
	}

	/// <summary>
	/// The entry of a current event for the set gear shop; null when no current event names it.
	/// </summary>
	public EventSetGearShopData GetCurEventSetGearShopDataByShopId(string shopId)
	{
		EventSetGearShopDataObject table = EWDataManager.Instance.GetDataFromCache<EventSetGearShopDataObject>(EWDataManagerConfig.CACHE_KEY_EventSetGearShopData);
		LiveOpData curOp;
		return FindCur<EventSetGearShopData>(LiveOpData.LiveOpTypes.Event, id => table.GetEventSetGearShopDataByEventId(id), data => data._shopId == shopId, out curOp);
	}

	/// <summary>
	/// True when a current event shows the shop.
	/// </summary>
	public bool IsShopInCurEvent(string shopId)
	{
		EventSetGearShopData data = GetCurEventSetGearShopDataByShopId(shopId);
		return data != null && data._isVisible;
	}

	private IAPSalesData FindCurIAPSales(string iapId, out LiveOpData curOp)
	{
		IAPSalesDataObject table = EWDataManager.Instance.GetDataFromCache<IAPSalesDataObject>(EWDataManagerConfig.CACHE_KEY_IAPSalesData);
		return FindCur<IAPSalesData>(LiveOpData.LiveOpTypes.IAPSales, id => table.GetIapSalesDataByLiveOpId(id), data => data._iapId == iapId, out curOp);
	}

	private GachaDiscountData FindCurGachaDiscount(string gachaId, out LiveOpData curOp)
	{
		GachaDiscountDataObject table = EWDataManager.Instance.GetDataFromCache<GachaDiscountDataObject>(EWDataManagerConfig.CACHE_KEY_GachaDiscountData);
		return FindCur<GachaDiscountData>(LiveOpData.LiveOpTypes.GachaDiscount, id => table.GetGachaDiscountDataByLiveOpId(id), data => data._gachaId == gachaId, out curOp);
	}

	private GachaWeightData FindCurGachaWeight(string gachaId, out LiveOpData curOp)
	{
		GachaWeightDataObject table = EWDataManager.Instance.GetDataFromCache<GachaWeightDataObject>(EWDataManagerConfig.CACHE_KEY_GachaWeightData);
		return FindCur<GachaWeightData>(LiveOpData.LiveOpTypes.GachaWeight, id => table.GetGachaWeightDataByLiveOpId(id), data => data._gachaId == gachaId, out curOp);
	}

	/// <summary>
	/// The first entry of the current ops of the type that matches, with its op; null (and no op)
	/// when none does.
	/// </summary>
	private T FindCur<T>(LiveOpData.LiveOpTypes type, Func<string, List<T>> byOpId, Predicate<T> match, out LiveOpData curOp) where T : class
	{
		foreach (LiveOpData op in GetCurLiveOps(type))
		{
			foreach (T data in byOpId(op._liveOpId))
			{
				if (match(data))
				{
					curOp = op;
					return data;
				}
			}
		}
		curOp = null;
		return null;
	}

	/// <summary>
	/// Whole days left until the op ends, a started day counting as one; 0 without an op.
	/// </summary>
	private int GetRemainDays(LiveOpData op)
	{
		if (op == null)
		{
			return 0;
		}
		double days = (op._endTime - Timer.ServerTime).TotalDays;
		return days > 0 ? (int)Math.Ceiling(days) : 0;
	}
}
