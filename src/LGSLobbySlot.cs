/*
 * Builds a lobby menu as a vertical list of table-style cells, laid out like the nardi lobby. Its
 * two game cells open slot tables in the LGSGame scene through LGMTable, rather than rooms in
 * LGSRoom. OnLGSceneCreateInternal creates and configures the cells once, after the base setup.
 * The contacts, user search and top-up cells open their usual scenes.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class LGSLobbySlot : LGSLobby
{
	[SerializeField] protected LGVObject categoryCellPrefab;
	[SerializeField] protected LGVObject roomCellPrefab;
	[SerializeField] protected UnityEngine.UI.VerticalLayoutGroup VertLayOutGroup;
	[SerializeField] protected Sprite buttonChatSprite;
	[SerializeField] protected Sprite buttonNardidSprite;
	[SerializeField] protected Sprite buttonBankSprite;
	[SerializeField] protected Sprite buttonContactsSprite;
	[SerializeField] protected Sprite buttonFindUserSprite;

	protected LGVCategoryCell CreateCell(LGVObject prefab)
	{
		// Each cell gets its own wrapper under the vertical layout group's RectTransform, and the
		// prefab instance keeps its local layout values.
		RectTransform root = LGVObject.CreateChildrenGameObject(VertLayOutGroup.GetComponent<RectTransform>());
		GameObject go = prefab.instantiate();
		go.transform.SetParent(root, false);
		return go.GetComponent<LGVCategoryCell>();
	}

	protected void onNardidPress(LGVCategoryCell cell)
	{
        // Despite its name, this handler opens the "slots_bogatyrs" table in LGSGame.
        m_navigator.gotoScene("LGSGame", new LGMTable("slots_bogatyrs", 1, 0));
    }

	protected void onChatPress(LGVCategoryCell cell)
	{
		// Despite its name, this handler opens the "slots_gnomes" table; no cell in this lobby
		// opens LGSChat.
		m_navigator.gotoScene("LGSGame", new LGMTable("slots_gnomes", 1, 0));
	}

	protected void onContactsPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSContacts");
	}

	protected void onUserFindPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSUserFind");
	}

	protected void onBankPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSBank");
	}

	protected override void OnLGSceneCreateInternal()
	{
		base.OnLGSceneCreateInternal();

		var balanceCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryTableCategoryCell>();
		var nardidCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryTableCategoryCell>();
		var chatCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryTableCategoryCell>();
		var contactsCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryTableCategoryCell>();
		var userFindCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryTableCategoryCell>();

		balanceCell.setImages(buttonBankSprite);
		nardidCell.setImages(buttonNardidSprite);
		chatCell.setImages(buttonChatSprite);
		contactsCell.setImages(buttonContactsSprite);
		userFindCell.setImages(buttonFindUserSprite);

		// The cells that launch the two slot tables are registered under the keys "nardid.1" and
		// "chat.1".
		MenuElems.Add("nardid.1", nardidCell);
		MenuElems.Add("chat.1", chatCell);
		MenuElems.Add("contact.1", contactsCell);

		balanceCell.hideCounter();
		nardidCell.setCounter("0");
		chatCell.setCounter("0");
		contactsCell.setCounter("0");
		userFindCell.hideCounter();

		nardidCell.OnButtonPress = onNardidPress;
		chatCell.OnButtonPress = onChatPress;
		contactsCell.OnButtonPress = onContactsPress;
		userFindCell.OnButtonPress = onUserFindPress;
		balanceCell.OnButtonPress = onBankPress;
		balanceCell.setCaption(localizable("lobby.Balance", "Balance Top Up"));

		// Each slot id serves as both the localization key and the caption text passed with it.
		nardidCell.setCaption(localizable("slots_bogatyrs", "slots_bogatyrs"));
		chatCell.setCaption(localizable("slots_gnomes", "slots_gnomes"));
		contactsCell.setCaption(localizable("lobby.Contacts", "Contacts"));
		userFindCell.setCaption(localizable("lobby.UserFind", "Find User"));
	}
}
