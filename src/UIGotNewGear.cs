/*
 * Shows a "new gear" popup that fades in, fades out on its own after a delay, and offers an
 * equip-all button. The timing is a chain: OnOpenNode sets alpha to 0 and schedules
 * DoShowAnimation 0.1 s later; that plays the fade-in and schedules AutoDisable; AutoDisable plays
 * the fade in reverse and closes the node when it ends. Equip-all sends the best gear slots to the
 * server and updates local role, items, town models and HUD only on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UIGotNewGear : UINodeDelegate
{
    public TweenAlpha _tweenAlpha;
    public int _autoDisapperaTime;
    
    public UIGotNewGear()
    {
        // Default delay of 5 seconds; Unity's serialized inspector value, if any, replaces it
        // after construction.
        _autoDisapperaTime = 5;
    }
    
    void OnDisable()
    {
        _tweenAlpha.onFinished = null;
    }

    public override void OnOpenNode()
    {
        // Clearing onFinished keeps a close callback from AutoDisable from firing when the fade-in
        // finishes.
        _tweenAlpha.onFinished = null;
        
        // The tween is rewound only when the popup is still visibly shown from an earlier open.
        if(_tweenAlpha.value > 0.1f)
        {
            _tweenAlpha.ResetToBeginning();
        }
        
        // 先把value值设为0
        _tweenAlpha.value = 0;

        // 把播放动画延时，以让ngui显示正确
        Invoke("DoShowAnimation", 0.1f);
    }

    public void DoShowAnimation()
    {
        _tweenAlpha.Play(true);
        // 自动消失
        CancelInvoke("AutoDisable");
        // Cancelling first makes a repeated show restart the countdown instead of running two.
        Invoke("AutoDisable", _autoDisapperaTime);
    }

    public override void OnCloseNode()
    {
    }

    private void Message_equip_all_button()
    {
		// 装备当前最好的装备
        InventoryStorage curStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        // The best gears are taken from a fresh storage of all item types, and their slots are
        // sent as strings.
        List<InventoryItemGear> bestGearList = curStorage.GetBestGears();
        
		ArrayList items = new ArrayList();
        foreach(var item in bestGearList)
        {
            items.Add(item.slot.ToString());
        }
        
		// 调整装备
		SydanoClient.Instance().SendBnMessage(CGSGenerator.InventoryChange(new Hashtable(), items), (BnMessage msg)=>
        {
            // On success the role and item results are parsed from the reply before each best gear
            // is marked equipped locally; failures are only logged.
            if (msg.IsMessageSuccess())
            {
#region   ConsumeSP
                Hashtable recvData = msg.GetRecvReturnData();
                // AP            
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForRole(recvData);
                
                List<int> result = null;
                PlayerAccountManager.Instance.accountInfo.curRoleInfo.ParseCgsResultForItem(recvData, ref result);
#endregion
                
                foreach(var item in bestGearList)
                {
                    PlayerAccountManager.Instance.accountInfo.curRoleInfo.EquipItem(item);
                }

                TownManager.Inst.UpdateGears();
                Singleton<TutorialManager>.Instance.GetTownHud().UpdateAccountBasicInfo();
                curStorage = null;
                UITips.Instance.DisplayTips(Vector2.zero,"IDS_EQUIPED_ALL_BEST_GEAR",3);
            }
            else
            {
                LoggerSingleton<AppLogger>.Error("[UIInventory] Error: " + msg.RecvPayload, new object[0]);
            }
        }, true);
        
        // The popup closes right after sending, without waiting for the reply.
        UIManager.Instance.CloseTopNode("UIGotNewGear");
    }

    // 自动消失
    void AutoDisable()
    {
        // tweenAlpha的原始值为1， 
        _tweenAlpha.onFinished = new List<EventDelegate>();
        // The reverse fade runs alpha from 1 back to 0, and OnCloseFinish closes the node once it
        // ends.
        EventDelegate onComplete = new EventDelegate(this, "OnCloseFinish");
        _tweenAlpha.onFinished.Add(onComplete);
        _tweenAlpha.PlayReverse();
    }

    void OnCloseFinish()
    {
        _tweenAlpha.onFinished = null;
        UIManager.Instance.CloseTopNode("UIGotNewGear");
    }
}
