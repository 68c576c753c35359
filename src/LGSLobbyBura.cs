/*
 * Builds a lobby menu as a grid of category cells: balance top-up, two game rooms (bura and
 * bkozel2), chat, contacts and user search, each opening a navigator scene.
 * OnLGSceneCreateInternal creates and configures the cells once, after the base setup.
 * OnLGSceneShowBegin resizes the grid each time the scene begins to show, so the columns fill the
 * panel width. Each game cell opens LGSRoom with an LGMRoom whose id equals the key that cell is
 * stored under in MenuElems.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class LGSLobbyBura : LGSLobby
{
	[SerializeField] protected LGVObject categoryCellPrefab;
	[SerializeField] protected LGVObject roomCellPrefab;
	[SerializeField] protected UnityEngine.UI.GridLayoutGroup GridLayOutGroup;
	[SerializeField] protected Vector2 minCellSize;
	[SerializeField] protected Sprite buttonChatSprite;
	[SerializeField] protected Sprite buttonBuraSprite;
	[SerializeField] protected Sprite buttonBkozelSprite;
	[SerializeField] protected Sprite buttonBankSprite;
	[SerializeField] protected Sprite buttonContactsSprite;
	[SerializeField] protected Sprite buttonFindUserSprite;

	protected LGVCategoryCell CreateCell(LGVObject prefab)
	{
		// Each cell gets its own wrapper under the grid's RectTransform. The prefab instance is
		// parented with worldPositionStays false, so its local layout values carry over, and its
		// LGVCategoryCell component is returned for the caller to narrow.
		RectTransform root = LGVObject.CreateChildrenGameObject(GridLayOutGroup.GetComponent<RectTransform>());
		GameObject go = prefab.instantiate();
		go.transform.SetParent(root, false);
		return go.GetComponent<LGVCategoryCell>();
	}

	protected void onBuraPress(LGVCategoryCell cell)
	{
		// "bura.1" is also the key this cell is registered under in MenuElems below.
		m_navigator.gotoScene("LGSRoom", new LGMRoom("bura.1"));
	}

	protected void onBkozelPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSRoom", new LGMRoom("bkozel2.1"));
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

		// The cells are created in this order, top-up first and user search last.
		var balanceCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var buraCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var bkozelCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var chatCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var contactsCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var userFindCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();

		balanceCell.setImages(buttonBankSprite);
		buraCell.setImages(buttonBuraSprite);
		bkozelCell.setImages(buttonBkozelSprite);
		chatCell.setImages(buttonChatSprite);
		contactsCell.setImages(buttonContactsSprite);
		userFindCell.setImages(buttonFindUserSprite);

		// Only the four cells that show a counter are registered, keyed by room or channel id.
		// Top-up and user search stay out, and their counters are hidden.
		MenuElems.Add("bura.1", buraCell);
		MenuElems.Add("bkozel2.1", bkozelCell);
		MenuElems.Add("chat.1", chatCell);
		MenuElems.Add("contact.1", contactsCell);

		balanceCell.hideCounter();
		buraCell.setCounter("0");
		bkozelCell.setCounter("0");
		chatCell.setCounter("0");
		contactsCell.setCounter("0");
		userFindCell.hideCounter();

		buraCell.OnButtonPress = onBuraPress;
		bkozelCell.OnButtonPress = onBkozelPress;
		chatCell.OnButtonPress = onChatPress;
		contactsCell.OnButtonPress = onContactsPress;
		userFindCell.OnButtonPress = onUserFindPress;
		balanceCell.OnButtonPress = onBankPress;
		balanceCell.setCaption(localizable("lobby.Balance", "Balance Top Up"));

		buraCell.setCaption(localizable("games.bura", "Durak Pile-Up"));
		bkozelCell.setCaption(localizable("games.bkozel2", "Durak Passing"));
		chatCell.setCaption(localizable("lobby.Chat", "Chat"));
		contactsCell.setCaption(localizable("lobby.Contacts", "Contacts"));
		userFindCell.setCaption(localizable("lobby.UserFind", "Find User"));
	}

	protected override void OnLGSceneShowBegin()
	{
		base.OnLGSceneShowBegin();

		RectTransform panel = GridLayOutGroup.transform as RectTransform;
		var width = 3f;

		// The column count is the panel width divided by minCellSize.x, rounded down. For example,
		// a width of 900 with minCellSize.x of 250 gives floor(3.6) = 3 columns of 300. At zero or
		// below, the grid keeps 3 columns.
		if (minCellSize.x > 0f)
		{
			width = Mathf.FloorToInt(panel.rect.width / minCellSize.x);
		}

		float cellWidth = panel.rect.width / width;

		// A positive minCellSize.y sets the row height; otherwise rows are 200 tall.
		if (minCellSize.y > 0f)
		{
			GridLayOutGroup.cellSize = new Vector2(cellWidth, minCellSize.y);
		}
		else
		{
			GridLayOutGroup.cellSize = new Vector2(cellWidth, 200f);
		}
	}
}
