using UnityEngine;

public class GachaGuarantee
{
	public string _id;					// 保底物品id					
	public string _gachaItemID;			// 扭蛋物品id
	public int _round; 					// 第几抽掉落保底
	public int _interval; 				// 每多少抽触发保底
	public bool _rewardOnce; 			// 是否一次性掉落
	public string _hitGroupID; 			// 命中保底组id
	public int _hitGroupQuality;		// 命中保底组等级
	public string _hitItemID;			// 命中保底id

	public string[] _hitItems;			// 掉落的物品列表 按顺序

	public GachaGuarantee()
	{

	}

	public GachaGuarantee ShallowCopy()
	{
		// Copies fields only, so the _hitItems array is shared with the original.
		return (GachaGuarantee)this.MemberwiseClone();
	}
}
