/*
 * Displays one received gift in a scrolling list, including its sender. SetItem passes the gift to
 * setUserGift, which blanks the form, shows the loader and asks the gift to query its details.
 * onDataUpdate then fills the labels, starts the icon download and shows the sender. The icon
 * component comes from onAwake, which clear and fillForm rely on.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Models;

public class LGVUserGiftCell : LGVScrollCell
{
	[SerializeField] protected LGVUser user;
	[SerializeField] protected GameObject userPlace;
	[SerializeField] protected Text nameLabel;
	[SerializeField] protected Text textLabel;
	[SerializeField] protected Text dateLabel;
	[SerializeField] protected Text dateTitleLabel;
	[SerializeField] protected LGVLoader loader;
	[SerializeField] protected RectTransform GiftIconPlace;
	[SerializeField] protected LGVObject GiftIconPrefab;

	protected LGVGiftIcon m_GiftIcon;
	protected LGMUserGift m_gift;


	protected void hideForm()
	{
		GiftIconPlace.gameObject.SetActive(false);
		nameLabel.gameObject.SetActive(false);
		textLabel.gameObject.SetActive(false);
		dateLabel.gameObject.SetActive(false);
		dateTitleLabel.gameObject.SetActive(false);
		loader.gameObject.SetActive(true);
	}

	public override void SetItem(object Context)
	{
		base.SetItem(Context);
		setUserGift(Context as LGMUserGift);
	}

	public void setUserGift(LGMUserGift gift)
	{
		// An item with the same id only replaces the stored object; the form is not reset and no
		// new query is made.
		if (m_gift != null && gift != null &&
			m_gift.m_id == gift.m_id)
		{
			m_gift = gift;
			return;
		}

		clear();
		hideForm();

		if (m_gift == null && gift == null)
			return;

		// Dropping the old gift's subscription keeps a late reply from filling this reused cell
		// with another gift.
		if (m_gift != null)
			eventUnsign(m_gift.eventInfoName(),onDataUpdate);

		m_gift = gift;

		if (m_gift != null)
			eventSign(m_gift.eventInfoName(),onDataUpdate);

		if (m_gift != null)
			m_gift.queryInfo();
	}

	public void onDataUpdate(LGEvent e)
	{
		// On error the subscription stays and the loader remains. On success the subscription is
		// removed before filling, so each query fills the form once.
		if (e.m_error > 0) 
			return;

		eventUnsign(m_gift.eventInfoName(),onDataUpdate);

		fillForm();
	}

	protected void fillForm()
	{
		m_GiftIcon.presentDownloadfromHttp(m_gift.m_gift);

		loader.gameObject.SetActive(false);
		GiftIconPlace.gameObject.SetActive(true);
		nameLabel.gameObject.SetActive(true);
		textLabel.gameObject.SetActive(true);
		dateLabel.gameObject.SetActive(true);
		dateTitleLabel.gameObject.SetActive(true);

		nameLabel.text = m_gift.m_gift.m_name;
		// A missing or empty message shows localized placeholder text instead.
		if (m_gift.m_info != null && m_gift.m_info.Length > 0)
			textLabel.text = m_gift.m_info;
		else
			textLabel.text = localizable("gifts.text_empty","...no message from sender...");
		
		dateLabel.text = m_gift.m_ownTill;
		dateTitleLabel.text = localizable("awards.award_till", "valid till:");

		// The sender area that clear hides is shown again only here.
		userPlace.SetActive(true);
		user.setUser(m_gift.m_userFrom, false);
	}

	public void clear()
	{
		m_GiftIcon.setImage(null);
		user.setUser(null, false);
		userPlace.SetActive(false);
		nameLabel.text = string.Empty;
		textLabel.text = string.Empty;
		dateTitleLabel.text = string.Empty;
		dateLabel.text = string.Empty;
	}


	protected override void onAwake()
	{
		base.onAwake();

		GameObject icon = GiftIconPrefab.instantiate();
		icon.transform.SetParent(GiftIconPlace,false);

		m_GiftIcon = icon.GetComponent<LGVGiftIcon>();
	}

	public override void onStart()
	{
		base.onStart();
		// Only a cell without a gift is blanked at start, so a gift set earlier stays on screen.
		if (m_gift == null)
			clear();
	}
}
