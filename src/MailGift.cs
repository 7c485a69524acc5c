/*
 * Gift mail holding a list of items built from decoded JSON entries. AddItems clears the list by
 * default, then adds each entry whose optional class matches the current role, reading the item
 * id, an integer count and an optional currency flag. IsClassOK decides the class match.
 */
using System.Collections;
using System.Collections.Generic;
using static EW_CONST;

public class MailGift : MailBase
{
	public class MailGiftItem
	{
		public string _itemId;
		public bool _isCurrency;
		public int _count;
	}
	
	public List<MailGiftItem> _mailGiftItemList = new List<MailGiftItem>();
	
	public void AddItems(ArrayList itemList, bool clear = true)
	{
		// Passing false appends to the existing items instead of replacing them.
		if(clear)
		{
			_mailGiftItemList.Clear();
		}
		
		foreach(Hashtable item in itemList)
		{
            // Entries with no class are always kept.
            if (item.ContainsKey("class"))
            {
                RoleInfo.ItemClass itemClass = RoleInfo.GetItemClassFromString(item["class"].ToString());
                if (!IsClassOK(itemClass))
                {
                    continue;
                }
            }
			MailGiftItem mailGiftItem = new MailGiftItem();
            mailGiftItem._itemId = item["item_id"].ToString();
            // The count text must parse as an integer, or int.Parse throws.
            mailGiftItem._count = int.Parse(item["count"].ToString());
            if (item.ContainsKey("currency"))
            {
                // Only 1 marks currency; otherwise the flag stays false.
                mailGiftItem._isCurrency = int.Parse(item["currency"].ToString()) == 1;
            }
            _mailGiftItemList.Add(mailGiftItem);
		}
	}
	
    private bool IsClassOK(RoleInfo.ItemClass itemClass)
    {
        if (itemClass == RoleInfo.ItemClass.All)
        {
            return true;
        }
        switch(itemClass)
        {
        case RoleInfo.ItemClass.Warrior:
            return PlayerAccountManager.Instance.accountInfo.curRoleType == ROLETYPE.WARRIOR ? true : false;
        case RoleInfo.ItemClass.Assassin:
            return PlayerAccountManager.Instance.accountInfo.curRoleType == ROLETYPE.ASSASSIN ? true : false;
        case RoleInfo.ItemClass.Paladin:
            return PlayerAccountManager.Instance.accountInfo.curRoleType == ROLETYPE.PALADIN ? true : false;
        case RoleInfo.ItemClass.Mage:
            return PlayerAccountManager.Instance.accountInfo.curRoleType == ROLETYPE.MAGE ? true : false;
        // Any class other than All or the four listed roles is rejected.
        default:
            return false;
        }
    }
}
