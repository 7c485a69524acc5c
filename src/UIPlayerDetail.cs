using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Another player's details, opened from a leaderboard, friend, guild, chat or town entry with
/// OpenNode(playerId, detail reply, closed callback); UICharUpdate also opens it on the player's
/// own reply. It is not a node of UIManager: the caller creates it under its own object with
/// CreateInstance and hides its own page while this is open.
/// The roles panel (left) lists the characters with the friend and guild buttons, and the gears
/// panel (right) the equipped gear of the chosen character; one of them is shown at a time and
/// the 3D preview of that character stands in the other half. Tapping a character chooses it; the
/// best one (first of PlayerDetailData.roles) is chosen on open.
/// </summary>
public class UIPlayerDetail : UINodeDelegate
{
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger() { SetLoggerName("UIPlayerDetail"); }
	}

	private const string PrefabPath = "Assets/UI/UINodes/PlayerDetail/UIPlayerDetail.prefab";

	private const float PanelAnimLength = 0.3f;

	private UIPlayerRolesPanel _rolesPanel;
	private UIPlayerGearsPanel _gearsPanel;
	private UIPreview _preview;

	private PlayerDetailData _playerData;
	private PlayerRoleData _curRole;
	private bool _gearsShown;

	private System.Action _onNodeClosed;

	/// <summary>
	/// Adds the page under parent, inactive until OpenNode.
	/// </summary>
	public static UIPlayerDetail CreateInstance(Transform parent)
	{
		GameObject prefab = EWDataManager.Instance.LoadData(PrefabPath) as GameObject;
		GameObject go = NGUITools.AddChild(parent.gameObject, prefab);
		UIPlayerDetail detail = go.GetComponent<UIPlayerDetail>();
		if (detail == null)
		{
			detail = go.AddComponent<UIPlayerDetail>();
		}
		go.SetActive(false);
		return detail;
	}

	private void Awake()
	{
		InitUINode();
	}

	private void InitUINode()
	{
		if (_rolesPanel != null)
		{
			return;
		}
		Transform trans = transform;
		_rolesPanel = GetOrAddComponent<UIPlayerRolesPanel>(trans.FindChild("RolesPanel").gameObject);
		_gearsPanel = GetOrAddComponent<UIPlayerGearsPanel>(trans.FindChild("GearsPanel").gameObject);
		_preview = trans.FindChild("PreviewAnchor/PreviewCtrl").GetComponent<UIPreview>();
	}

	private static T GetOrAddComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>
	/// args: the player id (empty for the player himself), the GetPlayerDetail reply and the
	/// callback run when the page closes. The callback stays until another open replaces it or
	/// RemoveNodeClosedCallback removes it, so a CloseNode after a failed request runs it too.
	/// </summary>
	public override void OnOpenNode(params object[] args)
	{
		string playerId = args[0] as string;
		Hashtable data = args[1] as Hashtable;
		_onNodeClosed = args.Length > 2 ? args[2] as System.Action : null;

		gameObject.SetActive(true);
		InitUINode();

		_playerData = new PlayerDetailData(playerId, data);
		_rolesPanel.RefreshContent(_playerData);
		_gearsShown = false;

		StopAllCoroutines();
		StartCoroutine(ShowContent());
	}

	/// <summary>
	/// Waits one frame, so that panels created with this page have run Start (which places and
	/// hides them) before they slide in.
	/// </summary>
	private IEnumerator ShowContent()
	{
		yield return null;

		_curRole = null;
		if (_playerData.roles.Count > 0)
		{
			SelectRole(_playerData.roles[0]);
		}
		else
		{
			Logger.Warn("Player " + _playerData.id + " has no role");
		}

		_gearsPanel.Hide(0f);
		_rolesPanel.Show(PanelAnimLength);
	}

	public void RemoveNodeClosedCallback()
	{
		_onNodeClosed = null;
	}

	/// <summary>
	/// Hides the page and drops its preview, then runs the closed callback. Only this page closes,
	/// not the other UI nodes.
	/// </summary>
	protected override void Close()
	{
		StopAllCoroutines();
		if (_preview != null)
		{
			_preview.CleanAll();
			_preview.ResetPlayerOffset();
		}
		if (_rolesPanel != null)
		{
			_rolesPanel.Hide(0f);
			_gearsPanel.Hide(0f);
		}
		_curRole = null;
		gameObject.SetActive(false);

		if (_onNodeClosed != null)
		{
			_onNodeClosed();
		}
	}

	/// <summary>
	/// Character items are named after their role (UIPlayerRolesPanel.RefreshContent), so their
	/// taps are told apart here; every other sender goes to its Message_ handler.
	/// </summary>
	public override void Message(GameObject sender)
	{
		if (_playerData != null)
		{
			foreach (PlayerRoleData role in _playerData.roles)
			{
				if (RoleInfo.ConvertRoleTypeFromEnumToStr(role.roleType) == sender.name)
				{
					SoundManager.Instance.PlaySoundEffect("sfx_menu_click");
					SelectRole(role);
					return;
				}
			}
		}
		base.Message(sender);
	}

	private void SelectRole(PlayerRoleData role)
	{
		if (_curRole == role)
		{
			return;
		}
		_curRole = role;

		_rolesPanel.HighlightRoleItem(RoleInfo.ConvertRoleTypeFromEnumToStr(role.roleType));
		_gearsPanel.RefreshContent(role.gears, role.roleType);

		_preview.InitializePreview(role.roleType, role.gearIds);
		_preview.FaceToCamera();
		// The character stands in the half the shown panel leaves free.
		if (_gearsShown)
		{
			_preview.MovePlayerToLeft(0f);
		}
		else
		{
			_preview.MovePlayerToRight(0f);
		}
	}

	#region Buttons

	private void Message_Close()
	{
		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
		CloseNode();
	}

	/// <summary>
	/// Shows the gears of the chosen character on the right; the character moves to the left.
	/// </summary>
	private void Message_GearsButton()
	{
		if (_gearsShown)
		{
			return;
		}
		_gearsShown = true;
		_rolesPanel.Hide(PanelAnimLength);
		_gearsPanel.Show(PanelAnimLength);
		_preview.MovePlayerToLeft(PanelAnimLength);
	}

	private void Message_RolesButton()
	{
		if (!_gearsShown)
		{
			return;
		}
		_gearsShown = false;
		_gearsPanel.Hide(PanelAnimLength);
		_rolesPanel.Show(PanelAnimLength);
		_preview.MovePlayerToRight(PanelAnimLength);
	}

	/// <summary>
	/// Sends a friend invitation; the buttons change only once the player accepts it.
	/// </summary>
	private void Message_AddFriendButton()
	{
		if (Singleton<FriendManager>.Instance.IsFriendCountFull())
		{
			UIMessageBoxManager.Instance.ShowFriendCountFullMessageBox(null);
			return;
		}

		PlayerDetailData playerData = _playerData;
		Singleton<FriendManager>.Instance.SendInviteFriendCGS(playerData.id, delegate(BnMessage bnMessage)
		{
			if (bnMessage.GetRecvReturnData() != null)
			{
				UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), playerData.nickname));
			}
			else
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
				// The friend list may have changed on the server side.
				Singleton<FriendManager>.Instance.RefreshMyFriendListFromCGS(bnMessage);
			}
			_rolesPanel.RefreshButtons(playerData);
		});
	}

	private void Message_DeleteFriendButton()
	{
		PlayerDetailData playerData = _playerData;
		Singleton<FriendManager>.Instance.SendDeleteFriendCGS(playerData.id, delegate(BnMessage bnMessage)
		{
			if (bnMessage.GetRecvReturnData() == null)
			{
				UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(bnMessage.ErrorCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
			}
			_rolesPanel.RefreshButtons(playerData);
		});
	}

	/// <summary>
	/// The button is clickable only with invite access; a full guild invites nobody.
	/// </summary>
	private void Message_InviteToGuildButton()
	{
		if (!Singleton<GuildManager>.Instance.HasInviteAccess() || Singleton<GuildManager>.Instance.IsFull())
		{
			return;
		}

		PlayerDetailData playerData = _playerData;
		Singleton<GuildManager>.Instance.InviteGuild(playerData.id, delegate(Hashtable returnData)
		{
			if (returnData != null)
			{
				UIMessageBoxManager.Instance.ShowMessageBox(string.Format(Localization.instance.Get("IDS_FRIENDS_MSG_INVITATION_SUCC"), playerData.nickname));
			}
		});
	}

	#endregion
}
