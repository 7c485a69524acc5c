/*
 * Fills a PVP result panel from a server Hashtable. It toggles the victory or defeat art and the
 * revenge hint, then fills one row each for the attacker and the defender. Numbers are parsed as
 * double and truncated to int, so values serialized as 3 or 3.0 both work. Continue clicks are
 * forwarded to the callback stored by UpdateContent.
 */
using UnityEngine;
using System.Collections;
using System;


[Serializable]
public class UIPVPResultPlayerInfo
{
	public UILabel nameLabel;
	public UILabel rankLabel;
	public UILabel scoreLabel;
	public UILabel scoreDeltaLabel;
}


public class UIPVPCombatResult : MonoBehaviour {
	
	public GameObject victoryObj;
	public GameObject defeatedObj;
	public UIPVPResultPlayerInfo myInfo;
	public UIPVPResultPlayerInfo oppoInfo;
	public UILabel revengeHintLabel;
	
	Color victoryTopColor = new Color32(255, 226, 89, 255);
	Color victoryBottomColor = new Color32(204, 110, 0, 255);
	Color failureTopColor = new Color32(97, 97, 97, 255);
	Color failureBottomColor = Color.white;

	Action callback;
	
	public void UpdateContent(Hashtable data, Action callback) {
		
		this.callback = callback;
		
		var isVictory = (bool)data["succ"];
		victoryObj.SetActive(isVictory);
		defeatedObj.SetActive(!isVictory);

        // is_revenge counts as true for any value that truncates to above zero, such as 1 or 2.7
        // but not 0.9.
        bool isRevenge = 0 < (int)double.Parse(data["is_revenge"].ToString());
		revengeHintLabel.enabled = isRevenge;

        // Both rows use the battle outcome, so the ranks and scores of both players get the same
        // gradient.
        var me = data["attack"] as Hashtable;
        UpdatePlayerInfo(myInfo, me, isVictory);
		
		var oppo = data["defence"] as Hashtable;
		UpdatePlayerInfo(oppoInfo, oppo, isVictory);
	}
	
	public void ContinueButtonClicked() {
		if (callback != null) callback();
	}
	
	void UpdatePlayerInfo(UIPVPResultPlayerInfo playerInfo, Hashtable playerData, bool isVictory) {
		playerInfo.nameLabel.text = playerData["nickname"] as String;
		var rank = (int)double.Parse(playerData["rank"].ToString());
		var score = (int)double.Parse(playerData["score"].ToString());
		var originScore = (int)double.Parse(playerData["origin_score"].ToString());
		playerInfo.rankLabel.text = rank.ToString();
		SetLabelColor(playerInfo.rankLabel, isVictory);
		playerInfo.scoreLabel.text = score.ToString();
		SetLabelColor(playerInfo.scoreLabel, isVictory);
		// The format shows a sign for non-zero deltas and a plain 0: a score of 1050 from 1000
		// gives (+50) in green, and 980 gives (-20) in red.
		playerInfo.scoreDeltaLabel.text = string.Format("({0})", (score - originScore).ToString("+#;-#;0"));
		playerInfo.scoreDeltaLabel.color = score >= originScore ? Color.green : Color.red;
	}
	
	void SetLabelColor(UILabel l, bool isVictory) {
		l.gradientTop = isVictory ? victoryTopColor : failureTopColor;
		l.gradientBottom = isVictory ? victoryBottomColor : failureBottomColor;
	}
}
