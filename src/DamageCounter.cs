/*
 * Computes hit damage between two ActionControllers and keeps a text log. CalculateDamageFormula
 * first rolls for a critical or normal hit. It then multiplies a clamped base damage by the
 * critical, bonus, element and skill factors, rounds the product, and floors it at 1. It also
 * notifies the anti-cheat hooks of local players and then raises the attacker's OnHit callback
 * with the filled result. Log writes each message both to a per-batch buffer and to a running
 * total, and PrintAndClearCurLog flushes only the batch.
 */
using UnityEngine;
using System.Text;

public class DamageCounter {

	public class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("AI.Damage");
		}
	}
	
	/// <summary>
	/// curLog is emptied after each print, while totalLog keeps growing across all messages.
	/// </summary>
	static StringBuilder curLog = new StringBuilder();
	public static StringBuilder totalLog = new StringBuilder();
	public static void Log(string msg)
	{
		curLog.AppendLine(msg);
		totalLog.AppendLine(msg);
	}
	
	public static void PrintAndClearCurLog()
	{
		Logger.Debug(curLog.ToString());
		curLog.Remove(0, curLog.Length);
	}

	/// <summary>
	/// Lower bounds used by the formula: the minimum crit chance, the minimum crit multiplier, the
	/// minimum bonus and element factor, the minimum base damage as a fraction of attack, and the
	/// minimum final damage.
	/// </summary>
	private static float criticalChanceMin = 0.05f;
	private static float criticalValueMin = 1.2f;
	private static float factorMin = 0.2f;
	private static float baseDamageFactorMin = 0.05f;
	private static int finalDamageMin = 1;
	
	/// <summary>
	/// 傷害結果種類
	/// </summary>
	/// <param name="attackAC"></param>
	/// <param name="defenseAC"></param>
	private static DMG_RESULT_TYPE GetDamageResultType(ActionController attackAC, ActionController defenseAC, out float resultTypeFactor)
	{
		DMG_RESULT_TYPE resultType = DMG_RESULT_TYPE.NONE;
		
		// 一般化的爆擊模型
		
		// 考慮隨機因素 //return 0..1
		// 考慮 攻擊者屬性 + 攻擊者BOSS設定 //return 0.05...1
		// 考慮 受擊者屬性 + 受擊者BOSS設定 //return 0.0...0.95
		// 設定攻擊、受擊爆擊率最低上限0.05
		float rate = LevelManager.GetRandom01();
		// The chance is clamped to 0.05..1. For example, crit rate 0.3 minus resilience 0.4 gives
		// -0.1, which is raised to 0.05.
		float rateR = Mathf.Min(Mathf.Max(criticalChanceMin, attackAC._attrCritRate.CurValue - defenseAC._attrRslRate.CurValue), 1.0f);
		if (rate < rateR)
		{
			// The crit multiplier is the attacker's crit value minus the defender's resilience
			// value, never below 1.2.
			resultType = DMG_RESULT_TYPE.CRITICAL;
			// 爆擊時才設定爆擊值
			resultTypeFactor = Mathf.Max(criticalValueMin, attackAC._attrCritValue.CurValue - defenseAC._attrRslValue.CurValue);
		}
		else
		{
			resultType = DMG_RESULT_TYPE.HIT;
			resultTypeFactor = 1.0f;
		}
		return resultType;
	}
	
	/// <summary>
	/// 元素算數傷害
	/// </summary>
	/// <param name="attackInfo">AttackInfo.</param>
	/// <param name="attackAC">攻擊方</param>
	/// <param name="defenseAC">防禦方</param>
	/// <returns>The element factor.</returns>
	private static float GetElementFactor(AttackInfo attackInfo, ActionController attackAC, ActionController defenseAC)
	{
		float factor = 1.0f;
		
		ELEMENT_TYPE elemType = attackInfo._elemType;
		
		// 純物攻就不算元素傷害
		if (elemType != 0)
		{
			// If either array is missing, the factor stays 1. Otherwise a boost of 0.3 and a
			// reduction of 0.1 give 1.2, with the result floored at 0.2.
			if ((attackAC._elemBstArray != null) && (defenseAC._elemRdcArray != null))
			{
				// 攻擊者元素百分比百分度 - 防禦者元素百分比
				factor = Mathf.Max(factorMin, 1f + attackAC._elemBstArray[(int)elemType].CurValue - defenseAC._elemRdcArray[(int)elemType].CurValue);
			}
		}
			
		return factor;
	}
	
	/// <summary>
	/// 技能倍率
	/// </summary>
	private static float GetSkillFactor(AttackInfo attackInfo, ActionController attackAC)
	{
		float factor = 1.0f;
		
		factor = attackInfo._damageScale;
		
		return factor;
	}
	
	/// <summary>
	/// 傷害公式 by 企劃
	/// </summary>
	/// <param name='attackInfo'>
	/// Attack info.
	/// </param>
	/// <param name='attackAC'>
	/// 攻擊方
	/// </param>
	/// <param name='defenseAC'>
	/// 防禦方
	/// </param>
	/// <param name='resultInfo'>
	/// 結果
	/// </param>
	//同時也計算被ActionController.ResolveAttack呼叫的OnHit事件
	public static void CalculateDamageFormula(AttackInfo attackInfo, ActionController attackAC, ActionController defenseAC, AttackResultInfo resultInfo) {
		float resultTypeFactor = 1.0f;
		
		// 1. 計算傷害結果種類
		resultInfo._resultType = GetDamageResultType(attackAC, defenseAC, out resultTypeFactor);
		
		
		// 2. 傷害公式
		
		// 考慮 攻擊者攻擊力
		// 設定傷害最低值
		// 假設外部數值不改，先用程式解決遊戲亂數過小問題
        float baseDamage = Mathf.Max(attackAC._attrAttack.CurValue * baseDamageFactorMin, attackAC._attrAttack.CurValue - defenseAC._attrDefense.CurValue);
		if (defenseAC.IsLocalPlayer && (defenseAC.agtAntiCheat != null))
		{
            defenseAC.agtAntiCheat.OnTryToHurt (defenseAC);
		}
		if (attackAC.IsLocalPlayer && (attackAC.agtAntiCheat != null))
		{
			attackAC.agtAntiCheat.OnTryToHit(attackAC);
		}	
		
		//	考慮 攻擊者屬性 + 攻擊者BOSS設定
		//	考慮 受擊者屬性 + 受擊者BOSS設定
		//	設定傷害最低值
        float bonusRate = Mathf.Max(factorMin, 1f + attackAC._attrTotalBst.CurValue - defenseAC._attrTotalRdc.CurValue);
		
		float elementFactor = GetElementFactor(attackInfo, attackAC, defenseAC);
		float skillFactor = GetSkillFactor(attackInfo, attackAC);
		// Example: attack 100 against defense 98 gives a base of max(5, 2) = 5. With crit 1.5,
		// bonus 1, element 1 and skill 2, this becomes 15, and it is never below 1.
		resultInfo._formulaDamage = Mathf.Max(Mathf.RoundToInt(baseDamage * resultTypeFactor * bonusRate * elementFactor * skillFactor), finalDamageMin);

		resultInfo._finalDamage = resultInfo._formulaDamage;
		
		
		// 3. 被OnHit事件
		if (attackAC._onHitInfo != null)
			attackAC._onHitInfo(resultInfo);
	}
}
