/*
 * Drives the end-of-mission screen: OnOpenNode reads the battle result held by LevelManager and
 * fills either the victory view (rating, task checks, rewards, experience bar, loot pages) or, on
 * defeat, the friend menu. The victory view then runs as a timed chain of Unity Invoke calls and
 * tweens: ShowStep1, the rank animations when ranks are shown, and OnRatingAnimationTweenFinished,
 * which animates the experience bar. The continue button leads on to ShowStep2. The static flags
 * carry the outcome and the previous experience position between openings of this node, and
 * several steps are reached only through method names passed as strings, so renaming those methods
 * breaks the chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMissionResult : UINodeDelegate
{
    /// <summary>
    /// Static fields outlive this node, so they keep their values between openings of the result
    /// screen.
    /// </summary>
    public static bool IsQuit = false;
    /// <summary>
    /// Chooses the experience-bar path: fill to full, raise the level-up event, then fill again
    /// from zero; or a single fill.
    /// </summary>
    public static bool IsLevelUp = false;
    public static int PreLevel = 0;
    /// <summary>
    /// Bar position in the range 0 to 1, saved at the end of each experience animation and used as
    /// the starting point when the next result is a level-up.
    /// </summary>
    public static float PreExpProgValue = 0;
    /// <summary>
    /// Selects the branch in OnOpenNode. It also decides whether closing a friend menu sends the
    /// player back to the world map.
    /// </summary>
    public static bool IsVictory = false;


    public UITweener _ratingFlyInAnim;
    public UITweener _ratingFlyOutAnim;
    public UITweener _lootsFlyInAnim;
    public UITweener[] _playerAttrubutesAnims;
    public UITweener _continueButtonAnim;
    public UITweener _nextButtonAnim;
    public UITweener _fightButtonAnim;
    public UITweener _inventoryButtonAnim;
    public UITweener _addFriendAnim;
    public UITweener _showFriendAnim;
    public UITweener[] _ratingAnimList;
    public UIWidget _playerAttrubutesWidget;
    public UILabel _levelLabel;
    public UIProgressBar _expProgressBar;
    public UILabel _expLabel;
    public UIGrid _grid;
    public UILabel _scLabel;
    public UILabel _hcLabel;
    public UILabel _energyLabel;
    public UITexture _rankTexture;
    public UIToggle _taskToggle1;
    public UILabel _taskLabel1;
    public UIToggle _taskToggle2;
    public UILabel _taskLabel2;
    public UIToggle _taskToggle3;
    public UILabel _taskLabel3;
    public UIToggle _taskToggle4;
    public UILabel _taskLabel4;
    public UILabel _rankTips1;
    public UILabel _rankTips2;
    public UITexture _rankWinTips;
    public UILabel _lootsEmptyLabel;

    /// <summary>
    /// Ordered from best rating to worst, because the rating is used as a count from the end of the
    /// array (see OnOpenNode).
    /// </summary>
    [ObjectToPathAttribute(typeof(Texture2D), false)]
    public string[] _ratingTextures;

    // Buttom
    public GameObject _inventoryButton;
    public GameObject _fightAgainButton;
    public UILabel _fightEnergyLabel;

    // LootPageControlGrid
    public UIGrid _pageControlGrid;

    // LootContent
    public UIScrollView _lootsScrollView;
    public UIGrid _lootsGrid;
    public UICenterOnChild _lootsCenterOnChild;

    // LootEffectObj
    public GameObject _lootsEffectObj;

    // BlockBackground
    public GameObject _blockBackground;

    // AddFriendMenu
    public GameObject _addFriendMenu;
    public UIAiBroItem _addFriendAiBroItem;

    // ShowFriendMenu
    public GameObject _showFriendMenu;
    public UIAiBroItem _showFriendAiBroItem;
    public UILabel _showFriendCurIntimacy;
    public UILabel _showFriendAddIntimacy;

    // SellectChapterMenu
    public UISelectAiBro _uiAiBroMenu;

    // Next Button
    public UIButton _nextButton;

    // Object Path
    [ObjectToPathAttribute(typeof(GameObject), false)]
    public string _pageDotObjPath;
    [ObjectToPathAttribute(typeof(GameObject), false)]
    public string _lootsPageObjPath;

    // Local 
    private List<GameObject> _lootsPageList = new List<GameObject>();
    /// <summary>
    /// Index of the loot page currently centred. It is set back to 0 each time the list is rebuilt.
    /// </summary>
    private int _curPageIndex = 0;
    /// <summary>
    /// Rating number from the battle result. A higher value picks an earlier texture and sound; 4
    /// maps to "s" in RatingAnimation3.
    /// </summary>
    private int _currentRating = 0;
    /// <summary>
    /// True only for PlayerStory missions. It decides whether the rank widgets, the fight-again
    /// button and the rank animation chain appear.
    /// </summary>
    private bool _isShowRank = false;

    //////////////////////////// Public ////////////////////////////
    public override void OnOpenNode()
    {
        // Create Task PopUp
        int vicSeqCount = LevelManager.Instance.LastestMissionVictoryCount;
        // A popup window keyed by mission ID is shown only when the victory count is 1, or when
        // the loss count is exactly 1 or 3.
        int failSeqCount = LevelManager.Instance.LastestMissionLoseCount;
        if ( IsVictory && vicSeqCount == 1 )
        {
            PluginManager.Instance.ShowPHWindow( "Mission_" + PluginManagerConst.MissionID +"_Success_1" );
        }
        else if( !IsVictory && failSeqCount == 1 )
        {
            PluginManager.Instance.ShowPHWindow( "Mission_" + PluginManagerConst.MissionID +"_Failure_1" );
        }
        else if( !IsVictory && failSeqCount == 3 )
        {
            PluginManager.Instance.ShowPHWindow( "Mission_" + PluginManagerConst.MissionID +"_Failure_3" );
        }

        if (IsVictory)
        {
            Hashtable battleHash = LevelManager.Instance.BattleEndHashTable;

            // Rating
            if ( battleHash.ContainsKey("rating") )
            {
                Hashtable ratingHash = battleHash[ "rating" ] as Hashtable;
                // Hashtable values are unboxed as double first, because a boxed double cannot be
                // unboxed straight to int.
                _currentRating = (int) (double) ratingHash[ "rate" ];
                // A rating counts from the end of the array: with 4 textures, rating 4 gives index
                // 0 and rating 1 gives index 3. The rating must lie between 1 and the array
                // length.
                _rankTexture.mainTexture = EWDataManager.Instance.LoadData(_ratingTextures[_ratingTextures.Length - _currentRating]) as Texture2D;

                bool s1 = bool.Parse(ratingHash[ "succ" ].ToString());
                _taskToggle1.value = s1;
                _taskLabel1.color = s1 ? Color.white : Color.gray;

                bool s2 = bool.Parse(ratingHash[ "time" ].ToString());
                int timelimit = (int)(double)ratingHash[ "time_limit" ];
                _taskToggle2.value = s2;
                _taskLabel2.color = s2 ? Color.white : Color.gray;
                // The limit is in seconds, shown as minutes and zero-padded seconds: 125 gives
                // 125/60 = 2 and 125%60 = 5, so "2:05".
                _taskLabel2.text = string.Format(Localization.instance.Get("IDS_COMPLETE_TIME_LIMIT"), (timelimit/60) + ":" + (timelimit%60).ToString("D2"));

                bool s3 = bool.Parse(ratingHash[ "hurt" ].ToString());
                int hurtlimit = (int)(double)ratingHash[ "hurt_limit" ];
                _taskToggle3.value = s3;
                _taskLabel3.color = s3 ? Color.white : Color.gray;
                _taskLabel3.text = string.Format(Localization.instance.Get("IDS_COMPLETE_DAMANAGE_LIMIT"), hurtlimit);

                bool s4 = bool.Parse(ratingHash[ "solo" ].ToString());
                _taskToggle4.value = s4;
                _taskLabel4.color = s4 ? Color.white : Color.gray;
            }

            // PlayerRewards
            RoleInfo playerRole = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
            // Both multipliers stay at 1 unless the current story is a daily dungeon with active
            // bonus data, and each dungeon type raises only its own reward. For example, an Sc
            // dungeon with multiplier 1.5 turns _sc 100 into "+150".
            float scMultiplier = 1.0f;
            float expMultiplier = 1.0f;
            PlayerDailyDungeon playerDungeon = PlayerTaskManager.Instance.GetPlayerDailyDungeon( LevelManager.Instance.CurrentStoryOrLikeThisId );
            if ( playerDungeon != null )
            {
                DailyDungeonBonusData curDailyBonusData = LiveOpsManager.Instance.GetCurDailyDungeonDataByDungeonType( playerDungeon._type );
                if ( curDailyBonusData != null )
                {
                    switch( playerDungeon._type )
                    {
                        case PlayerDailyDungeon.DungeonTypes.Sc:
                            scMultiplier = curDailyBonusData._scMultiplier;
                            break;
                        case PlayerDailyDungeon.DungeonTypes.Exp:
                            expMultiplier = curDailyBonusData._expMultiplier;
                            break;
                    }
                }
            }

            MissionDisplayData displayData = PlayerTaskManager.Instance.CurrentMission._displayData;
            _scLabel.text = "+" + (displayData._sc * scMultiplier).ToString();
            _expLabel.text = "+" + (displayData._exp * expMultiplier).ToString();
            _hcLabel.text = "+" + displayData._hc.ToString();
            _energyLabel.text = "+" + displayData._energy.ToString();
            // Visibility uses the base values, not the multiplied ones. Each label's parent row is
            // hidden when its reward is zero, and the Reposition call below closes the gaps.
            _scLabel.transform.parent.gameObject.SetActive ( displayData._sc > 0 );
            _expLabel.transform.parent.gameObject.SetActive ( displayData._exp > 0 );
            _hcLabel.transform.parent.gameObject.SetActive ( displayData._hc > 0 );
            _energyLabel.transform.parent.gameObject.SetActive ( displayData._energy > 0 );
            _grid.Reposition();

            // Player Level
            PlayerLevelAttributesDataList playerLevelData = EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList>( "JsonData/PlayerLevelAttributesData" );
            
            // Exp
            if ( !IsLevelUp ) 
            {
                float levelUpXp = playerLevelData.GetPlayerLevelXp( playerRole.level );
                // The bar starts where experience stood before this mission's reward, and
                // OnRatingAnimationTweenFinished later fills it to the current amount. For
                // example, with 200 needed, 150 held and 50 gained, it starts at 0.5 and later
                // animates to 0.75.
                float xpPrecent = ( playerRole.exp - displayData._exp ) / levelUpXp;
                _expProgressBar.value = xpPrecent;
                _levelLabel.text = string.Format( Localization.instance.Get("IDS_LV"), playerRole.level);
                PreExpProgValue = xpPrecent;
            }
            else
            {
                // On a level-up the bar starts from the position saved by the previous result, and
                // the label shows the old level, level - 1. The label is raised after the bar
                // first fills to full.
                UIManager.Instance.OpenNodeOnTop( "UILevelUp" );
                if ( PreExpProgValue > 0 )
                {
                    _expProgressBar.value = PreExpProgValue;
                }
                else
                {
                    _expProgressBar.value = 0;
                }
                _levelLabel.text = string.Format( Localization.instance.Get("IDS_LV"), (playerRole.level - 1));
            }


            // Buttom
            _isShowRank = ( LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory );
            // Both bottom buttons stay hidden while TutorialManager reports that the town UI still
            // needs checking.
            _fightAgainButton.SetActive( _isShowRank && !Singleton<TutorialManager>.Instance.IsNeedCheckTownUI() );
            _inventoryButton.SetActive ( !Singleton<TutorialManager>.Instance.IsNeedCheckTownUI() );

            if ( LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory )
            {
                PlayerStory playerStory = PlayerTaskManager.Instance.GetPlayerStory(LevelManager.Instance.CurrentStoryOrLikeThisId);
                // The fight-again button shows the energy cost of replaying the current story.
                _fightEnergyLabel.text = playerStory.MissionData._energyCost.ToString();
            }

            _rankTexture.gameObject.SetActive( _isShowRank );
            _taskToggle1.gameObject.SetActive( _isShowRank );
            _taskToggle2.gameObject.SetActive( _isShowRank );
            _taskToggle3.gameObject.SetActive( _isShowRank );
            _taskToggle4.gameObject.SetActive( _isShowRank );
            _rankTips1.gameObject.SetActive( _isShowRank );
            _rankTips2.gameObject.SetActive( false );
            _rankWinTips.gameObject.SetActive ( ! _isShowRank );
            // With ranks shown, the attributes panel moves 204 units right to make room for the
            // rank widgets.
            _playerAttrubutesWidget.transform.localPosition = _isShowRank ? new Vector3(204, 0, 0) : Vector3.zero;

            // Loot
            RefreshLootList();

            // reset
            ResetTweensAndObjects();
            // action
            Invoke( "ShowStep1", 0.5f );
        } 
        else 
        {
            // The defeat view skips the rating, rewards and loot and goes straight to the friend
            // menu for the AI partner's data.
            ResetTweensAndObjects();

            // show friend
            bool isFriend = bool.Parse( LevelManager.Instance.CurrentAiBroData[ "is_friend" ].ToString() );
            if ( isFriend == true )
            {
                ShowFriendMenu();
            } 
            else
            {
                ShowAddFriendMenu();
            }
        }

    
    }

    public override void OnCloseNode()
    {
        // This removes the icon touch callbacks added in RefreshLootList and destroys the
        // generated loot pages and page dots, so the next opening starts empty.
        UIUtils.RemoveIconTouchCallbacks( this );
        UIUtils.ClearGirdList(_lootsGrid);
        UIUtils.ClearGirdList(_pageControlGrid);
        _rankTexture.mainTexture = null;

        _ratingFlyInAnim.enabled = false;
        _lootsFlyInAnim.enabled = false;
        _continueButtonAnim.enabled = false;
        _nextButtonAnim.enabled = false;
        _inventoryButtonAnim.enabled = false;
        _fightButtonAnim.enabled = false;
        _addFriendAnim.enabled = false;
        _showFriendAnim.enabled = false;

        // ShowStep2 deactivates the continue button, so both buttons are turned back on here for
        // the next opening.
        _nextButtonAnim.gameObject.SetActive( true );
        _continueButtonAnim.gameObject.SetActive( true );
    }

    private void ResetTweensAndObjects()
    {
        // The attributes widget stays invisible until ShowStep1 sets its alpha to 1 after the 0.5
        // s delay. The rating fly-out tween is reset later, in ShowStep2.
        _playerAttrubutesWidget.alpha = 0;
        _ratingFlyInAnim.ResetToBeginning();
        _lootsFlyInAnim.ResetToBeginning();
        _continueButtonAnim.ResetToBeginning();
        _inventoryButtonAnim.ResetToBeginning();
        _nextButtonAnim.ResetToBeginning();
        _fightButtonAnim.ResetToBeginning();
        _addFriendAnim.ResetToBeginning();
        _showFriendAnim.ResetToBeginning();
        
        _blockBackground.SetActive( false );
        _addFriendMenu.SetActive ( false );
        _showFriendMenu.SetActive( false );
        _lootsEffectObj.SetActive( false );
    }
    private void ShowStep1()
    {        
        if( _isShowRank ) 
        {
            RatingAnimation1();
        }

        _playerAttrubutesWidget.alpha = 1;
        _ratingFlyInAnim.enabled = true;
        // With no loot pages there is nothing for the continue step to reveal, so the next button
        // appears directly. Otherwise the continue button leads to ShowStep2.
        if (_lootsPageList.Count == 0)
        {
            _nextButtonAnim.enabled = true;
        }
        else
        {
            _continueButtonAnim.enabled = true;
        }

        int childCount = _playerAttrubutesAnims.Length;
        for( int i = 0; i < childCount; ++i )
        {                   
            GameObject go = _playerAttrubutesAnims[i].gameObject;
            UITweener tween = _playerAttrubutesAnims[i];
            // This clears any finished callback left from an earlier run, such as the one set on
            // element 0 further down.
            tween.SetOnFinished( null );
            tween.ResetToBeginning();

            if ( go.activeSelf )
            {
                // Delays are staggered by array index, not by the number of active entries: index
                // 0 starts at once and index 2 after 0.4 s. Inactive entries are reset but not
                // played.
                tween.delay = i * 0.2f;
                tween.PlayForward();
            }
        }
        
        // Force the panel to refresh so the tweened widgets are applied.
        UIPanel uiPanel = GetComponent<UIPanel>();
        if (uiPanel != null)
        {
            uiPanel.SetDirty();
        }
        
        if (_isShowRank) 
        {
            // Rank path: RatingAnimation2 after 0.1 s, RatingAnimation3 after a further 2.1 s, and
            // then the experience animation when element 8 finishes. Without ranks, the first
            // attribute tween triggers the experience animation instead.
            Invoke( "RatingAnimation2", 0.1f );
        }
        else
        {
            _playerAttrubutesAnims[0].SetOnFinished( new EventDelegate.Callback(OnRatingAnimationTweenFinished) );
        }
    }

    private void ShowStep2()
    {
         // Reached through the continue button. It swaps the rating and attributes view for the
         // loot view and plays the bottom buttons in.
         _playerAttrubutesWidget.alpha = 0;
        _continueButtonAnim.gameObject.SetActive( false );
        _nextButtonAnim.PlayForward();
        _inventoryButtonAnim.PlayForward();
        _fightButtonAnim.PlayForward();
       
        _ratingFlyOutAnim.ResetToBeginning();
        _ratingFlyOutAnim.PlayForward();
        _lootsFlyInAnim.PlayForward();

        // The loot highlight is held back while a friend menu is open. Both friend menus' close
        // handlers schedule ShowLootsEffect themselves.
        if ( !string.IsNullOrEmpty( LevelManager.Instance.CurrentAiBroId ) )
        {
            bool isFriend = bool.Parse( LevelManager.Instance.CurrentAiBroData[ "is_friend" ].ToString() );
            if ( isFriend == true )
            {
                ShowFriendMenu();
            } 
            else
            {
                ShowAddFriendMenu();
            }
        }
        else
        {
            Invoke( "ShowLootsEffect", 0.5f );
        }
    }

    private void ShowLootsEffect()
    {
        // Add scroll effect
        if ( _lootsPageList.Count > 0 )
        {
            _lootsEffectObj.SetActive( true );
        }
    }

    // Button Messages ;-)
    private void Message_continue_button()
    {
        // ShowStep2 is reached only through this handler, after a 0.1 s delay.
        Invoke( "ShowStep2", 0.1f );
    }

    private void Message_inventory_button()
    {
        LevelManager.Instance.ClearAndGoToTownForNode( LoadingLevel.LoadType.LoadTownForInventory );
    }
    private void Message_next_button()
    {
        LevelManager.Instance.ClearAndGoToTownForNode( LoadingLevel.LoadType.LoadTownForWorldmap );
    }
    private void Message_fight_again_button()
    {
        // The AI partner list is fetched only when LevelManager holds none. It is then cached
        // there, so later taps open the menu without another request.
        if ( LevelManager.Instance.AiBroListHashTable == null || LevelManager.Instance.AiBroListHashTable.Count == 0 ) 
        {
            SydanoDelegateType.void_delegate_BnMessage callBack = ( BnMessage msg ) => {
                
                Hashtable payload = null;
                if ( msg.IsMessageSuccess() )
                {
                    payload = msg.GetRecvPayloadHash();
                    LevelManager.Instance.AiBroListHashTable = payload[ "return_data" ] as Hashtable;
                    ShowSelectAiBroMenu();
                }
                else
                {
                    int errorCode = msg.ErrorCode;
                    // On failure, the menu stays closed and an error box with retry and OK choices
                    // is shown for the message.
                    UIMessageBoxManager.Instance.ShowCGSErrorMessageBox( errorCode, UIMessageBoxManager.CGSErrorType.RETRY_OK, msg );
                    
                }

                return;
            };
            SydanoClient.Instance().SendBnMessage( CGSGenerator.GetAiBroList( ), callBack );
        } 
        else
        {
            ShowSelectAiBroMenu();
        }
    }

    private void Message_add_friend_skip_button()
    {
        Message_add_friend_close_button();
    }

    private void Message_add_friend_add_button()
    {
        // 判断是否已经满
        if (Singleton<FriendManager>.Instance.IsFriendCountFull())
        {
            UIMessageBoxManager.Instance.ShowFriendCountFullMessageBox (null);
            return;
        }
        
        // The tip text reads CurrentAiBroData before Message_add_friend_close_button calls
        // ClearAiBroData, so the order of these steps matters. Nothing happens when the reply
        // carries no return data.
        Singleton<FriendManager>.Instance.SendInviteFriendCGS( LevelManager.Instance.CurrentAiBroId, (BnMessage bnMessage) => 
        { 
            Hashtable ht = bnMessage.GetRecvReturnData();
            if ( ht != null )
            {
                string tipStr = string.Format( Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"),
                                               LevelManager.Instance.CurrentAiBroData["nickname"].ToString() );
                
                UITips.Instance.DisplayTips(Vector3.down * 30f, tipStr, 5.0f);
                Message_add_friend_close_button();
                if ( !IsVictory )
                {
                    // On defeat, the close handler has just scheduled the world-map jump at 0.5 s.
                    // Cancelling it and scheduling again at 3 s keeps the invitation tip visible
                    // longer.
                    CancelInvoke( "ClearAndGotoWorldMap" );
                    Invoke( "ClearAndGotoWorldMap", 3f );
                }
            }
        } );
    }

    private void Message_add_friend_close_button()
    {
        // The skip button and a successful invite both end here. On defeat the world-map jump
        // waits 0.5 s, and the loot effect is scheduled in both cases.
        _addFriendAnim.PlayReverse();
        _blockBackground.SetActive( false );
        LevelManager.Instance.ClearAiBroData();
        if ( !IsVictory )
        {
            Invoke( "ClearAndGotoWorldMap", 0.5f );
        }
        Invoke( "ShowLootsEffect", 0.5f );
    }

    private void Message_show_friend_ok_button()
    {
        Message_show_friend_close_button();
    }

    private void Message_show_friend_close_button()
    {
        _showFriendAnim.PlayReverse();
        _blockBackground.SetActive( false );
        LevelManager.Instance.ClearAiBroData();
        if ( !IsVictory )
        {
            // Unlike the add-friend path, the show-friend path on defeat goes to the world map at
            // once, with no delay.
            LevelManager.Instance.ClearAndGoToTownForNode( LoadingLevel.LoadType.LoadTownForWorldmap );
        }
        Invoke( "ShowLootsEffect", 0.5f );
    }

    // Loot Related
    private void RefreshLootList()
    {
        // Loot items fill pages made from the page prefab, one item per child slot in child order,
        // and a new page starts when every slot is used. For example, with 6 slots and 8 items you
        // get 2 pages, and slots 2 to 5 of the second page are hidden.
        _lootsPageList.Clear ();
        UIUtils.ClearGirdList(_lootsGrid);

        // A missing "loot_items" key gives null from the Hashtable indexer, and null is treated as
        // an empty list. An empty list creates no pages and shows the empty label.
        ArrayList itemList = LevelManager.Instance.BattleEndHashTable[ "loot_items" ] as ArrayList;
        if ( itemList == null )
        {
            itemList = new ArrayList();
        }
            
        GameObject pageObj = EWDataManager.Instance.LoadData(_lootsPageObjPath) as GameObject;
        GameObject curPage = null;
        Transform itemParent = null;
        int curPageIndex = 0;
        int curPageChildCount = 0;

        // Prepare for Gear display, this is to map Gear id to Slot
        InventoryStorage inventStorage = new InventoryStorage( RoleInfo.ItemTypes.All );
        // FYI: Wild card load data
        ItemDisplayDataList itemDisplayList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>( "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData" );
        bool isNewPage = true;
        if ( itemList.Count > 0 ) 
        {
            foreach( Hashtable itemHash in itemList )
            {
                if ( isNewPage )
                {
                    isNewPage = false;
                    curPage = NGUITools.AddChild( _lootsGrid.gameObject, pageObj );
                    curPage.GetComponent<UIDragScrollView>().scrollView = _lootsScrollView;
                    _lootsPageList.Add( curPage );

                    itemParent = curPage.transform;
                    curPageIndex = 0;
                    curPageChildCount = itemParent.childCount;
                }
                Transform item = itemParent.GetChild( curPageIndex );
                item.GetComponent<UIDragScrollView>().scrollView = _lootsScrollView;

                // item id to slot mapping
                int itemID = int.Parse(itemHash[ "item_pos" ].ToString());
                int itemCount = int.Parse(itemHash[ "count" ].ToString());
                InventoryItem itemObject = inventStorage.GetItemWithSlot( itemID );
                UIUtils.AddItemIconTouchCallbak( item.gameObject, itemObject.itemID, this, itemObject.slot );

                ItemDisplayData itemDisplayData = itemDisplayList.GetItemDisplayData( itemObject.itemID );

                PluginManager.Instance.TraceItemSourceEvents(itemDisplayData.itemId, "LOOT", itemCount, null);

                // Each slot child is matched by name, and any child not filled here is hidden.
                // GSCompare is hidden for items other than gear, and ItemCount is hidden when the
                // count is 1.
                foreach( Transform childTM in item )
                {
                    if( childTM.name == "Icon" )
                    {
                        Texture texture = EWDataManager.Instance.LoadData( itemDisplayData.GetIconPath() ) as Texture ;
                        UITexture iconTexture = childTM.GetComponent<UITexture>();
                        iconTexture.mainTexture = texture;
                    }
                    else if ( childTM.name == "Background" )
                    {
                        UISprite iconTexture = childTM.GetComponent<UISprite>();
                        iconTexture.spriteName = UIUtils.GetItemBgSpriteName(itemDisplayData.itemRareLevel);
                    }
                    else if ( itemDisplayData.itemType == RoleInfo.ItemTypes.Gear && childTM.name == "GSCompare" )
                    {
                        UILabel powerGear = childTM.GetComponent<UILabel>();
                        InventoryItemGear gearInst = itemObject as InventoryItemGear;
                        // Gear is compared with the item equipped in the same part, or with 0 when
                        // that part is empty.
                        if (inventStorage.GetEqiupedItem(itemDisplayData.itemPart) != null)
                        {
                            powerGear.text = UIUtils.GetCompareString(inventStorage.GetEqiupedItem(itemDisplayData.itemPart).PowerScore, gearInst.PowerScore);
                        }
                        else 
                        {
                            powerGear.text = UIUtils.GetCompareString(0, gearInst.PowerScore);
                        }
                    }
                    else if ( itemCount > 1 && childTM.name == "ItemCount" )
                    {
                        UILabel countLabel = childTM.GetComponent<UILabel>();
                        countLabel.text = itemCount.ToString();
                    }
                    else if (childTM.name == "ExtraSprite")
                    {
                        UISprite extraSprite = childTM.GetComponent<UISprite>();
                        
                        extraSprite.spriteName = itemDisplayData.grooveIcon;
                    }
                    else
                    {
                        childTM.gameObject.SetActive(false);
                    }
                }

                ++ curPageIndex;
                // A full page forces a new page on the next item. For example, with 6 slots, the
                // 6th item sets curPageIndex to 6 and starts page two.
                isNewPage = curPageIndex == curPageChildCount;
            }
        }
        if ( itemParent != null )
        {
            // Only the last page can have leftover slots. When it is exactly full, curPageIndex
            // equals curPageChildCount and nothing is hidden.
            for ( int i = curPageIndex; i < curPageChildCount; ++ i )
            {
                itemParent.GetChild(i).gameObject.SetActive( false );
            }
        }

        pageObj = null;

        _lootsGrid.Reposition();
        _lootsScrollView.ResetPosition();
        _lootsCenterOnChild.Recenter();
        _curPageIndex = 0;

        _lootsEmptyLabel.gameObject.SetActive ( _lootsPageList.Count == 0 );
    }

    private void OnPageDotChange( UIToggle toggle )
    {
        // Toggles also report being switched off, so only the toggle turning on moves the view.
        // Each page dot's object name holds its page index.
        if (toggle.value)
        {
            GoToTargetQuestTab( int.Parse( toggle.gameObject.name ) );
        }
    }
    private void GoToTargetQuestTab( int targetIndex )
    {
        // An out-of-range index is clamped to the last page: with 3 pages, a target of 5 centres
        // page 2.
        _curPageIndex = Mathf.Clamp( targetIndex, 0, _lootsPageList.Count - 1 );
        _lootsCenterOnChild.CenterOn( _lootsPageList[_curPageIndex].transform );
    }

    // Add Or Show Friend
    private void ShowAddFriendMenu()
    {
        _blockBackground.SetActive( true );
        _addFriendMenu.SetActive( true );
        _addFriendAiBroItem.Init( LevelManager.Instance.CurrentAiBroData );
        _addFriendAnim.PlayForward();
    }

    private void ShowFriendMenu()
    {
        _blockBackground.SetActive( true );
        _showFriendMenu.SetActive( true );
        // Writing the new intimacy level into CurrentAiBroData makes the partner item show it. The
        // "current/end" and "+add" labels are filled only when the battle result includes intimacy
        // data.
        if ( LevelManager.Instance.BattleEndHashTable.Contains( "intimacy" ) )
        {
            Hashtable intimaceHash = LevelManager.Instance.BattleEndHashTable[ "intimacy" ] as Hashtable;
            Hashtable aiBroHash = LevelManager.Instance.CurrentAiBroData;
            aiBroHash[ "intimacy" ] = intimaceHash[ "level" ];

            _showFriendAiBroItem.Init( aiBroHash );
            float current = (float)(double)intimaceHash[ "current" ];
            float end = (float)(double)intimaceHash[ "end" ];
            int add = (int)(double)intimaceHash[ "add" ];

            _showFriendCurIntimacy.text = current + "/" + end;
            _showFriendAddIntimacy.text = "+" + add;
        }
        _showFriendAnim.PlayForward();
    }

    // AiBroMenuManager -> that can play the same menu again!
    private void ShowSelectAiBroMenu()
    {
        _blockBackground.SetActive( true );
        _uiAiBroMenu.Reset();
        _uiAiBroMenu.CurSelectChapterId = LevelManager.Instance.CurrentChapterId;
        _uiAiBroMenu.CurSelectStoryOrLikeThisId = LevelManager.Instance.CurrentStoryOrLikeThisId;
        _uiAiBroMenu.CurSelectMissionId = LevelManager.Instance.CurrentMissionId;
        // Only the back and close callbacks are set, and both just hide the block background. The
        // fight and show callbacks are cleared so none remain from an earlier use.
        _uiAiBroMenu.OnFightCallBack = null;
        _uiAiBroMenu.OnShowCallBack = null;
        _uiAiBroMenu.OnBackCallBack = AiBroMenuBackCallBack;
        _uiAiBroMenu.OnCloseCallBack = AiBroMenuCloseCallBack;
        _uiAiBroMenu.InitAndDelayShow();
    }

    private void AiBroMenuBackCallBack()
    {
        _blockBackground.SetActive( false );
    }

    private void AiBroMenuCloseCallBack()
    {
        _blockBackground.SetActive( false );
    }

    private void RatingAnimation1()
    {
        foreach ( UITweener t in _ratingAnimList )
        {
            t.ResetToBeginning();
        }
        // _ratingAnimList needs at least 9 entries. Entry 8 stays invisible until RatingAnimation3
        // makes it visible and plays it.
        _ratingAnimList[8].GetComponent<UITexture>().alpha = 0f;
    }

    private void RatingAnimation2()
    {
        _ratingAnimList[ 0 ].PlayForward();
        _ratingAnimList[ 1 ].PlayForward();
        _ratingAnimList[ 2 ].PlayForward();
        _ratingAnimList[ 3 ].PlayForward();
        Invoke( "RatingAnimation3", 2.1f );
    }

    private void RatingAnimation3()
    {
        string[] ratingStr = new string[] { "s", "a", "b", "c" };
        // Uses the same count from the end as the rating texture: rating 4 gives "s" and rating 1
        // gives "c". Out-of-range ratings play no sound, but the animation still runs.
        int index = ratingStr.Length - _currentRating;
        if ( index >= 0 && index < ratingStr.Length )
        {
            SoundManager.Instance.PlaySoundEffect( "sfx_ui_rank_" +  ratingStr[index] );
        }
         
        _ratingAnimList[8].GetComponent<UITexture>().alpha = 1f;
        UITweener tw = _ratingAnimList[8];
        tw.SetOnFinished( new EventDelegate.Callback( OnRatingAnimationTweenFinished ) );
        _ratingAnimList[8].PlayForward();
    }

    private void OnRatingAnimationTweenFinished()
    {
        MissionDisplayData displayData = PlayerTaskManager.Instance.CurrentMission._displayData;
        _expLabel.transform.parent.gameObject.SetActive ( displayData._exp > 0 );

        RoleInfo playerRole = PlayerAccountManager.Instance.accountInfo.curRoleInfo;
        PlayerLevelAttributesDataList playerLevelData = EWDataManager.Instance.GetDataFromCache<PlayerLevelAttributesDataList>( "JsonData/PlayerLevelAttributesData" );
        float levelUpXp = playerLevelData.GetPlayerLevelXp( playerRole.level );
        // This is the target position after the reward. It is computed before the level-up
        // closures run, and they capture it, so the second fill uses the new level's requirement.
        float xpPrecent = playerRole.exp / levelUpXp;
        if( IsLevelUp )
        {
            // Level-up sequence: fill from the current value to 1, raise the level-up tween event
            // and show the new level, reset to 0, then fill to xpPrecent and play the level-up
            // sound.
            StartCoroutine( ExpAnimation( _expProgressBar,
                                          0.8f,
                                          _expProgressBar.value,
                                          1f,
                                          () => 
                                          { 
                                            UIEventManager.PushEvent(UIEventType._TYPE_ON_SHOW_UI_LEVEL_UP_TWEEN, true);
                                            int level = PlayerAccountManager.Instance.accountInfo.curRoleInfo.level;
                                            _levelLabel.text = string.Format( Localization.instance.Get("IDS_LV"), level);
                                            _expProgressBar.value = 0;
                                            StartCoroutine( ExpAnimation( _expProgressBar, 
                                                                          0.8f, 
                                                                          0, 
                                                                          xpPrecent,
                                                                          () => 
                                                                          { 
                                                                            SoundManager.Instance.PlaySoundEffect("sfx_ui_level_up");
                                                                        } ) );
                                        
                                          } ) );
        }
        else
        {
            StartCoroutine( ExpAnimation( _expProgressBar, 0.8f, _expProgressBar.value, xpPrecent, null ) );
        }

        // Saved for the start of the next result screen when that one is a level-up.
        PreExpProgValue = xpPrecent;
    }

    private IEnumerator ExpAnimation( UIProgressBar bar, float totalDuration, float start, float end, EventDelegate.Callback onEndCallback = null )
    {
        SoundManager.Instance.PlaySoundEffect( "sfx_ui_exp_increased_loop" );

        float delta = 0f;
        float interval = end - start;
        // The duration scales with the distance covered: 0.5 to 0.75 with a total of 0.8 takes 0.2
        // s, or 4 steps of 0.05 s. If end is not above start, the loop is skipped, the bar is left
        // unchanged and the callback runs at once.
        float deltaDuration = interval * totalDuration;
        while ( delta < deltaDuration )
        {
            delta += 0.05f;
            yield return new WaitForSeconds(0.05f);
            // Min caps the last step, so the bar stops exactly at end rather than overshooting.
            float v = Mathf.Min( delta, deltaDuration ) / deltaDuration * interval;
            bar.value = start + v;
        }

        if ( onEndCallback != null )
        {
            onEndCallback();
            onEndCallback = null;
        }
            
        yield return null;
    }

    private void ClearAndGotoWorldMap()
    {
        // Called through Invoke by method name from the friend menu handlers, so renaming it
        // breaks those delayed calls.
        LevelManager.Instance.ClearAndGoToTownForNode( LoadingLevel.LoadType.LoadTownForWorldmap );
    }
}
