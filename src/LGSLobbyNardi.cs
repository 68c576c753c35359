/*
 * Builds a lobby menu as a vertical list of table-style cells: balance top-up, the nardid room,
 * chat, contacts and user search, each opening a navigator scene. OnLGSceneCreateInternal creates
 * and configures the cells once, after the base setup. The vertical layout group places the cells,
 * so no resize step runs on show. The game cell opens LGSRoom with the room id it is stored under
 * in MenuElems.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class LGSLobbyNardi : LGSLobby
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
		// Each cell gets its own wrapper under the vertical layout group's RectTransform. The
		// prefab instance keeps its local layout values because worldPositionStays is false.
		RectTransform root = LGVObject.CreateChildrenGameObject(VertLayOutGroup.GetComponent<RectTransform>());
		GameObject go = prefab.instantiate();
		go.transform.SetParent(root, false);
		return go.GetComponent<LGVCategoryCell>();
	}

	protected void onNardidPress(LGVCategoryCell cell)
	{
		// "nardid.1" is also the key this cell is registered under in MenuElems.
		m_navigator.gotoScene("LGSRoom", new LGMRoom("nardid.1"));
	}

	protected void onChatPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSChat");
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

		// The list uses LGVCategoryTableCategoryCell rather than the collection cell of the grid
		// lobbies. The cells are created in this order, top-up first and user search last.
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

		// Only cells that show a counter are registered, keyed by room or channel id. Top-up and
		// user search are not registered, and their counters are hidden.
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

		nardidCell.setCaption(localizable("games.nardid", "Long backgammon"));
		chatCell.setCaption(localizable("lobby.Chat", "Chat"));
		contactsCell.setCaption(localizable("lobby.Contacts", "Contacts"));
		userFindCell.setCaption(localizable("lobby.UserFind", "Find User"));
	}
}
