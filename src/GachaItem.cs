/*
 * Holds one gacha entry's configuration together with its draw state. It picks which guarantee
 * applies to the current round and decides whether a free draw is available. UpdateGuarantees must
 * run before any guarantee lookup. It fills a first-round table and a normal table, and
 * GetCurrentGuarantee chooses between them by comparing _totalCount with the last first-round
 * _round.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GachaItem
{
	public string _id;         			// 扭蛋物品id
	public string _iconPath;	   		// 显示的图标id
	public string _nameID;	   			// nameTableId
	public string _descriptionID;		// descriptionTableId
	public List<ItemReward> _groupsList;		// keyValue: String: 掉落组id; Int: 掉落组等级

	public int _order;					// 显示顺序
	public int _visibleLevelMin;		// 等级限制
	public int _visibleLevelMax;		// 等级限制
	public bool _isSpecial;				// 判定是否为特殊扭蛋		
	public bool _isEnable;				// 判定是否启用		

	public int _hcPriceX1;				// gachaX1花费HC
	public int _hcPriceX10;				// gachaX10花费HC
	public string _tokenId;			// 代币id
	public int _tokenPriceX1;			// 代币X1
	public int _tokenPriceX10;			// 代币X10
	public int _scPriceX1;				// gachaX1花费SC
	public int _scPriceX10;				// gachaX10花费SC
	public int _freeDrawMax;			// 每天次数限制
	public int _freeDrawInterval;		// 免费间隔
	public int _alreadyFreeDrawCount;	// 已经使用免费次数
	public long _lastDrawTime;			// 上次抽取时间

	public int _curRound;					// 当前在第几轮
	public int _totalCount; 				// 总计多少抽

	public List<GachaGuarantee> _firstRoundGachaGuarantee;		// 第一次轮抽卡保底
	public List<GachaGuarantee> _gachaGuarantee;				// 每张拍卡保底

	public GachaItem()
	{

	}

	public void UpdateGuarantees(List<GachaGuarantee> guarantees)
	{
		// Both tables are built from the same input list.
		UpdateFirstRoundGuarantees(guarantees);
		UpdateNormalGuarantees(guarantees);
	}

	void UpdateFirstRoundGuarantees(List<GachaGuarantee> guarantees)
	{
		if (guarantees == null || guarantees.Count == 0)
		{
			_firstRoundGachaGuarantee = null;
			return;
		}
		
		// Stores the caller's list itself, not a copy, so later changes to that list show up here.
		_firstRoundGachaGuarantee = guarantees;
	}

	void UpdateNormalGuarantees(List<GachaGuarantee> guarantees)
	{
		if (guarantees == null || guarantees.Count == 0)
		{
			_gachaGuarantee = null;
			return;
		}
		// Entries with _rewardOnce are not kept. Their _interval values are added to the next
		// repeating entry. For example, intervals 10 (once), 20 (once) and 30 (repeating) become
		// one entry with interval 60. Once-only entries after the last repeating entry are
		// dropped.
		_gachaGuarantee = new List<GachaGuarantee>();

		int total = 0;
		for (int i = 0; i < guarantees.Count; i++)
		{
			if (guarantees[i]._rewardOnce)
			{
				total += guarantees[i]._interval;
			}
			else
			{
				// A shallow copy keeps the input entry's _interval unchanged while the copy's
				// value is increased.
				GachaGuarantee guarantee = guarantees[i].ShallowCopy();
				guarantee._interval += total;
				total = 0;
				_gachaGuarantee.Add(guarantee);
			}
		}
	}

	public int GetMaxRoundCycle()
	{
		if (_firstRoundGachaGuarantee == null || _firstRoundGachaGuarantee.Count == 0)
		{
			return 0;
		}
		// The last entry's _round is treated as the length of the first-round cycle. With no
		// first-round table this returns 0, so GetCurrentGuarantee always uses the normal table.
		return _firstRoundGachaGuarantee[_firstRoundGachaGuarantee.Count-1]._round;
	}

	public GachaGuarantee GetCurrentGuarantee()
	{
		return GetGuaranteeInfo(_curRound, _totalCount < GetMaxRoundCycle());
	}

	public GachaGuarantee GetGuaranteeInfo(int round, bool isFirstRound)
	{
		List<GachaGuarantee> guarantees = isFirstRound ? _firstRoundGachaGuarantee : _gachaGuarantee;
		if (guarantees == null || guarantees.Count == 0)
		{
			return null;
		}
		// Picks the first entry in list order whose _round is greater than round. For rounds 5, 10
		// and 20, round 10 gives the entry with 20. For round 25 the loop ends at index 3, and the
		// clamp brings it back to the last entry.
		int index = 0;
		for (; index < guarantees.Count; index++)
		{
			if (guarantees[index]._round > round)
			{
				break;
			}
		}

		index = Mathf.Clamp(index, 0, guarantees.Count - 1);
		return guarantees[index];
	}

	public bool CanBuyForFreeNow()
	{
		// A free draw needs a non-special item, at least one daily free draw left, and a next-free
		// time that is not in the future.
		return !_isSpecial && _alreadyFreeDrawCount < _freeDrawMax && GetRemainingSecToNextFree().TotalSeconds <= 0;
	}

	public TimeSpan GetRemainingSecToNextFree()
	{
		return Timer.GetRemainingTime(GetNextFreeDateTime());
	}

	public DateTime GetNextFreeDateTime()
	{
		// _freeDrawInterval is scaled by 60 before it is added to the timestamp, so an interval of
		// 5 adds 300.
		return Timer.ConvertTimestampToDatetime(_lastDrawTime + _freeDrawInterval * 60);
	}
}
