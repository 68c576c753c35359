/*
 * Lists a user's gifts and offers a button that opens the present scene for that user. setUser
 * either draws the gift list the user already has, or shows a wait modal, subscribes to the user's
 * gift list event and asks storage for it. onGiftList hides the modal and redraws at once from the
 * returned user.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;

public class LGVUserGiftList : LGVObject
{
	[SerializeField] protected RectTransform GiftsPlace;
	[SerializeField] protected Button GiftBuyButton;
	[SerializeField] protected Text GiftBuyButtonLabel;
	[SerializeField] protected LGVObject UserGiftCellPrefab;
	[SerializeField] protected LGVObject UserGiftCellHolderPrefab;

	protected LGMUser m_user;

	public void onGiftBuyPress()
	{
		LGApplication.app().navigator().gotoScene("LGSUserPresent", m_user);
	}

	protected void clearGiftPlace()
	{
		while (GiftsPlace.childCount > 0)
		{
			Transform child = GiftsPlace.GetChild(GiftsPlace.childCount-1);
			// Each child is deactivated and detached before Destroy, which Unity carries out
			// later. Detaching makes childCount drop so the loop ends.
			child.gameObject.SetActive(false);
			child.SetParent(null);
			Destroy(child.gameObject);
		}
	}

	protected LGVScrollCellHolder createGiftCell(LGMUserGift gift)
	{
		GameObject cellHolder = UserGiftCellHolderPrefab.instantiate();
		cellHolder.transform.SetParent(GiftsPlace,false);

		LGVScrollCellHolder view = cellHolder.GetComponent<LGVScrollCellHolder>();
		view.Prefab = UserGiftCellPrefab;
		view.setItem(gift);

		return view;
	}

	protected void reloadData()
	{
		clearGiftPlace();
		if (m_user.m_giftList == null)
			return;

		for (int i=0;i<m_user.m_giftList.Count;i++)
			createGiftCell(m_user.m_giftList[i]);
	}


	public void onGiftList(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
		if (e.m_error > 0) return;
		
		m_user = e.m_data as LGMUser;

		reloadData();
	}

	public void setUser(LGMUser user)
	{
		clearGiftPlace();
		// A null user leaves the list empty and makes no request.
		if (user == null) return;

		m_user = user;

		if (m_user.m_giftList == null)
		{
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			eventSign(m_user.eventGiftList,onGiftList);
			LGApplication.app().storage().userGiftList(m_user.m_id);
		}
		else
			reloadData();
	}

	public override void onStart()
	{
		base.onStart();
		// The button label is localized at start, with an English fallback.
		GiftBuyButtonLabel.text = localizable("gifts.present","Make a gift");
	}
}
