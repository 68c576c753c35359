/*
 * Builds a lobby menu as a grid of category cells: balance top-up, five durak room variants, chat,
 * contacts and user search, each opening a navigator scene. OnLGSceneCreateInternal creates and
 * configures the cells once, after the base setup. OnLGSceneShowBegin recomputes the grid cell
 * size every time the scene begins to show, so the columns fill the panel width. Each game cell
 * opens LGSRoom with an LGMRoom whose id equals the key that cell is stored under in MenuElems, so
 * per-room counter updates can find it.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;

public class LGSLobbyDurak : LGSLobby
{
	[SerializeField] protected LGVObject categoryCellPrefab;
	[SerializeField] protected LGVObject roomCellPrefab;
	[SerializeField] protected UnityEngine.UI.GridLayoutGroup GridLayOutGroup;
	[SerializeField] protected Vector2 minCellSize;
	[SerializeField] protected Sprite buttonChatSprite;
	[SerializeField] protected Sprite buttonDurakDozavalaSprite;
	[SerializeField] protected Sprite buttonDurakPerevodnoySprite;
	[SerializeField] protected Sprite buttonDurakPodkidnoySprite;
	[SerializeField] protected Sprite buttonDurakTeamsSprite;
	[SerializeField] protected Sprite buttonDurakTeamsPSprite;
	[SerializeField] protected Sprite buttonBankSprite;
	[SerializeField] protected Sprite buttonContactsSprite;
	[SerializeField] protected Sprite buttonFindUserSprite;

	protected LGVCategoryCell CreateCell(LGVObject prefab)
	{
		// Each cell gets its own wrapper under the grid's RectTransform. The prefab instance is
		// parented with worldPositionStays false, so its local layout values carry over, and its
		// LGVCategoryCell component is returned for the caller to narrow to the grid cell type.
		RectTransform root = LGVObject.CreateChildrenGameObject(GridLayOutGroup.GetComponent<RectTransform>());
		GameObject go = prefab.instantiate();
		go.transform.SetParent(root, false);
		return go.GetComponent<LGVCategoryCell>();
	}

	protected void onDurakDozavalaPress(LGVCategoryCell cell)
	{
		// "durak2_dozavala.1" is also the key this cell is registered under in MenuElems.
		m_navigator.gotoScene("LGSRoom", new LGMRoom("durak2_dozavala.1"));
	}

	protected void onDurakPerevodnoyPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSRoom", new LGMRoom("durak2_perevodnoy.1"));
	}

	protected void onDurakPodkidnoyPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSRoom", new LGMRoom("durak2_podkidnoy.1"));
	}

	protected void onDurakTeamsPress(LGVCategoryCell cell)
	{
		// The cell held in duratPodkidnoyCell is the one wired to this handler.
		m_navigator.gotoScene("LGSRoom", new LGMRoom("durak2_teams.1"));
	}

	protected void onDurakTeamsPPress(LGVCategoryCell cell)
	{
		m_navigator.gotoScene("LGSRoom", new LGMRoom("durak2_teams_p.1"));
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

		// The cells are created in this order, top-up first and user search last, and all come
		// from the same category prefab.
		var balanceCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var dozavalaCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var perevodnoyCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var podkidnoyCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var duratPodkidnoyCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var duratPerevodnoyCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var chatCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var contactsCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();
		var userFindCell = CreateCell(categoryCellPrefab).GetComponent<LGVCategoryCollectionCategoryCell>();

		balanceCell.setImages(buttonBankSprite);
		dozavalaCell.setImages(buttonDurakDozavalaSprite);
		perevodnoyCell.setImages(buttonDurakPerevodnoySprite);
		podkidnoyCell.setImages(buttonDurakPodkidnoySprite);
		duratPodkidnoyCell.setImages(buttonDurakTeamsSprite);
		duratPerevodnoyCell.setImages(buttonDurakTeamsPSprite);
		chatCell.setImages(buttonChatSprite);
		contactsCell.setImages(buttonContactsSprite);
		userFindCell.setImages(buttonFindUserSprite);

		// Only the cells that show a counter are registered, keyed by room or channel id. Top-up
		// and user search stay out, and their counters are hidden.
		MenuElems.Add("durak2_dozavala.1", dozavalaCell);
		MenuElems.Add("durak2_perevodnoy.1", perevodnoyCell);
		MenuElems.Add("durak2_podkidnoy.1", podkidnoyCell);
		// duratPodkidnoyCell carries the teams sprite, caption and room durak2_teams, and
		// duratPerevodnoyCell carries the same for durak2_teams_p.
		MenuElems.Add("durak2_teams.1", duratPodkidnoyCell);
		MenuElems.Add("durak2_teams_p.1", duratPerevodnoyCell);
		MenuElems.Add("chat.1", chatCell);
		MenuElems.Add("contact.1", contactsCell);

		balanceCell.hideCounter();
		dozavalaCell.setCounter("0");
		perevodnoyCell.setCounter("0");
		podkidnoyCell.setCounter("0");
		duratPodkidnoyCell.setCounter("0");
		duratPerevodnoyCell.setCounter("0");
		chatCell.setCounter("0");
		contactsCell.setCounter("0");
		userFindCell.hideCounter();

		dozavalaCell.OnButtonPress = onDurakDozavalaPress;
		perevodnoyCell.OnButtonPress = onDurakPerevodnoyPress;
		podkidnoyCell.OnButtonPress = onDurakPodkidnoyPress;
		duratPodkidnoyCell.OnButtonPress = onDurakTeamsPress;
		duratPerevodnoyCell.OnButtonPress = onDurakTeamsPPress;
		chatCell.OnButtonPress = onChatPress;
		contactsCell.OnButtonPress = onContactsPress;
		userFindCell.OnButtonPress = onUserFindPress;
		balanceCell.OnButtonPress = onBankPress;
		balanceCell.setCaption(localizable("lobby.Balance", "Balance Top Up"));

		dozavalaCell.setCaption(localizable("games.durak2_dozavala", "Durak Pile-Up"));
		perevodnoyCell.setCaption(localizable("games.durak2_perevodnoy", "Durak Passing"));
		podkidnoyCell.setCaption(localizable("games.durak2_podkidnoy", "Durak Throw-In"));
		duratPodkidnoyCell.setCaption(localizable("games.durak2_teams", "Durak Throw-In 2х2"));
		duratPerevodnoyCell.setCaption(localizable("games.durak2_teams_p", "Durak Passing 2х2"));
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
		// a width of 720 with minCellSize.x of 200 gives floor(3.6) = 3 columns, each 240 wide. At
		// zero or below, the grid keeps 3 columns.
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
