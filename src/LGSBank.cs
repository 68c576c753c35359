/*
 * Shows the in-app store as three captioned sections of cells and turns cell presses into bank
 * calls. When the scene begins showing, it subscribes to the bank's events, shows a wait modal and
 * asks the bank for the store. The loaded event hides the modal, rebuilds the sections and creates
 * one cell per offer; hiding the scene drops every subscription. The points event fetches the
 * store again the same way. m_selectedCell links a cell press, which stores a type 22 offer, to
 * the buy button, which offers that stored product.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using SELSALIO;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Modules;
using SELSALIO.Modules.Bank;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

public class LGSBank : LGVSceneBase {

	/// <summary>
	/// Parent of the three sections, which appear in the order they are created.
	/// </summary>
	[SerializeField] protected RectTransform ItemsPlace;
	/// <summary>
	/// One prefab per cell kind; createItem picks among them, and bankSectionCellPrefab must carry
	/// an LGVListSection component.
	/// </summary>
	[SerializeField] protected LGVObject bankActionCellPrefab;
	[SerializeField] protected LGVObject bankBonusCellPrefab;
	[SerializeField] protected LGVObject bankBuyCellPrefab;
	[SerializeField] protected LGVObject bankExternalCellPrefab;
	[SerializeField] protected LGVObject bankFreeBonusCellPrefab;
	[SerializeField] protected LGVObject bankFreeCellPrefab;
	[SerializeField] protected LGVObject bankRateCellPrefab;
	[SerializeField] protected LGVObject bankWallCellPrefab;
	[SerializeField] protected LGVObject bankSectionCellPrefab;

	protected LGBank m_bank;
	protected LGVListSection SectionFree;
	protected LGVListSection SectionAction;
	protected LGVListSection SectionBuy;
	/// <summary>
	/// Set only by OnCellPress for type 22 offers and read by onBuyPress; onBankLoad does not reset
	/// it.
	/// </summary>
	protected LGMBuy m_selectedCell;
	protected List<LGMBuy> m_buys;

	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout instead of its world position.
	/// </summary>
	protected LGVListSection createSection(RectTransform Place, string Title) {
		GameObject obj = bankSectionCellPrefab.instantiate();
		obj.transform.SetParent(Place, false);
		LGVListSection section = obj.GetComponent<LGVListSection>();
		section.setCaption(Title);
		return section;
	}
	public void onBuyPress() {
		// Acts only when a type 22 offer was pressed earlier; otherwise the button does nothing.
		if (m_selectedCell != null && m_selectedCell.m_type == 22) {
			m_bank.offerFeature(m_selectedCell.m_productId);
		}
	}

	public void OnCellPress(LGMBuy model) {

		// A press on an unavailable offer is ignored entirely, including the review step below.
		if (!model.m_available)
			return;

		// Types 2 and 12 call buyFeature with the product id, type 22 is only remembered for the
		// buy button, and every other type calls getFeature with the numeric id as text.
		if (model.m_type == 2 || model.m_type == 12) {
			m_bank.buyFeature(model.m_productId);
		} else if (model.m_type == 22) {
			m_selectedCell = model;
		} else {
			m_bank.getFeature(model.m_id.ToString());
		}

		// Runs after the type branch, so this product also gets its feature call; the saved "1"
		// goes to a path built from the app version and the user id.
		if (model.m_productId == "10003") {
			Application.OpenURL(m_bank.m_urlReview);
			LGFileString str = new LGFileString();
			str.contentStringSet("1");
			str.save("userData" + LGApplication.app().version() + "/" + LGMUser.lgMe().m_id.ToString() + "/review");
		}

	}


	protected GameObject createItem(LGMBuy model) {
		LGVObject prefab;
		LGVBankCell.LGVBankCellType uiType;
		// The first matching check wins: special ids come before types, types before info
		// attributes, and discount before bonus. An offer with both a positive discount and a
		// positive bonus therefore becomes an action cell.
		if (model.m_id == 10003) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankRateCell;
			prefab = bankRateCellPrefab;
		} else if (model.m_id == 10004 || model.m_id == 10006) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankWallCell;
			prefab = bankWallCellPrefab;
		} else if (model.m_type == 1) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeCell;
			prefab = bankFreeCellPrefab;
		} else if (model.m_type == 7) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeBonusCell;
			prefab = bankFreeBonusCellPrefab;
		} else if (model.m_type == 8) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeCell;
			prefab = bankFreeCellPrefab;
		} else if (model.m_type == 9) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeCell;
			prefab = bankFreeCellPrefab;
		} else if (model.m_type == 10) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeCell;
			prefab = bankFreeCellPrefab;
		} else if (model.m_type == 11) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankFreeCell;
			prefab = bankFreeCellPrefab;
		} else if (model.m_type == 22) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankExternalCell;
			prefab = bankExternalCellPrefab;
		} else if (model.m_info != null && model.m_info.attrInt("discount") > 0) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankActionCell;
			prefab = bankActionCellPrefab;
		} else if (model.m_info != null && model.m_info.attrInt("bonus") > 0) {
			uiType = LGVBankCell.LGVBankCellType.LGVBankBonusCell;
			prefab = bankBonusCellPrefab;
		} else {
			uiType = LGVBankCell.LGVBankCellType.LGVBankBuyCell;
			prefab = bankBuyCellPrefab;
		}
		RectTransform Place;

		// Id 10007 gets no cell; the check comes after prefab selection but before instantiation.
		if (model.m_id == 10007) {
			return null;
		}

		GameObject obj = prefab.instantiate();
		LGVBankCell bank = obj.GetComponent<LGVBankCell>();
		bank.m_type = uiType;
		// Each cell reports presses back to OnCellPress with its own model.
		bank.onCellPressDelegate = this.OnCellPress;
		bank.setModel(model);
		// -1 means no explicit sibling position was chosen.
		int index = -1;

		if (bank.m_type == LGVBankCell.LGVBankCellType.LGVBankActionCell || bank.m_type == LGVBankCell.LGVBankCellType.LGVBankBonusCell ) {
			Place = SectionAction.subItemsPlace;
		} else if (bank.m_type == LGVBankCell.LGVBankCellType.LGVBankBuyCell || bank.m_type == LGVBankCell.LGVBankCellType.LGVBankExternalCell) {
			// Keeps the buy section sorted by ascending amount: the new cell goes before the first
			// existing cell with a larger amount. With 1000 and 5000 already present, a new 3000
			// gets index 1, and a new 9000 finds no larger amount and keeps -1.
			for (int i = 0; i < SectionBuy.subItemsPlace.childCount; i++) {
				if (model.m_amount < (SectionBuy.subItemsPlace.GetChild(i).GetComponent<LGVBankCell>().model().m_amount)) {
					index = i;
					break;
				}
			}
			Place = SectionBuy.subItemsPlace;
		} else {
			// Free, free bonus, rate and wall cells land here. Amount 5000 moves to the top, and
			// 2500 moves to second place only once the section already has more than one child.
			Place = SectionFree.subItemsPlace;
			if (model.m_amount == 2500 && SectionFree.subItemsPlace.childCount > 1) {
				index = 1;
			} else if (model.m_amount == 5000) {
				index = 0;
			} else {
				index = -1;
			}
		}

		obj.transform.SetParent(Place, false);
		obj.transform.SetSiblingIndex(index);
		return obj;
	}

	protected void onBankLoad(LGEvent e) {
		LGApplication.app().modalmanager().modalWaitHide(true);

		// The wait modal is already hidden, so an error leaves the previous sections on screen.
		if (e.m_error != 0) {
			return;
		}
		m_buys = e.m_data as List<LGMBuy>;
		// The old sections are destroyed together with their cells before new ones are made, so a
		// reload does not duplicate items.
		if (SectionFree != null)
			Destroy(SectionFree.gameObject);
		if (SectionAction != null)
			Destroy(SectionAction.gameObject);
		if (SectionBuy != null)
			Destroy(SectionBuy.gameObject);
		// Creation order sets the on-screen order: Free, then Action, then Buy.
		SectionFree = this.createSection(this.ItemsPlace, localizable("bank.bankSectionFree", "jjjj"));
		SectionAction = this.createSection(this.ItemsPlace, localizable("bank.bankSectionAction", "jjjj"));
		SectionBuy = this.createSection(this.ItemsPlace, localizable("bank.bankSectionBuy", "jjjj"));
		for (int i = 0; i < m_buys.Count; i++)
			this.createItem(m_buys[i]);

	}

	private void onBankGetPointsOk(LGEvent e) {
		// The load event that follows rebuilds the whole list.
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		m_bank.getStore();
	}

	private void onBankBuyFinished(LGEvent e){

	}

	protected override void OnLGSceneCreate() {
		base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("bank.titleBank", "Bank")));
		// m_bank must be set here, before OnLGSceneShowBegin calls getStore.
		m_bank = LGApplication.app().bank();
	}

	protected override void OnLGSceneShowBegin() {
		base.OnLGSceneShowBegin();
		LGApplication.app().tracker().trackEvent("bank_enter", string.Empty, 0);
		
		// OnLGSceneHideBegin removes all of these subscriptions, so each show subscribes afresh.
		eventSign("LGEventBankLoaded", this.onBankLoad);
		eventSign("LGEventBankGetPointsOk", this.onBankGetPointsOk);
		eventSign("LGBankPurchaseFinished", this.onBankBuyFinished);

		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		m_bank.getStore();
	}

	protected override void OnLGSceneHideBegin() {
		base.OnLGSceneHideBegin();
		eventUnsignAll();
	}

	/// <summary>
	/// The empty override stops the toolbar bank button from doing anything on this scene.
	/// </summary>
	protected override void onToolbarBankButtonPress() {
		;
	}
}
