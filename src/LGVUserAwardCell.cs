/*
 * Displays one award inside a scrolling list. SetItem hands the cell an award; the cell blanks
 * itself, shows the loader and asks the award to query its details. The award's info event then
 * calls onDataUpdate, which fills the labels and starts the icon download. The icon view is
 * created in onAwake, and clear and fillForm rely on it.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Models;

public class LGVUserAwardCell : LGVScrollCell
{
	[SerializeField] protected Text awardNameLabel;
	[SerializeField] protected Text awardTextLabel;
	[SerializeField] protected Text awardDateTitleLabel;
	[SerializeField] protected Text awardDateLabel;
	[SerializeField] protected LGVLoader loader;
	[SerializeField] protected RectTransform AwardIconPlace;
	[SerializeField] protected LGVObject AwardIconPrefab;

	protected LGVAwardIcon m_AwardIcon;
	protected LGMUserAward m_award;

	public void clear()
	{
		m_AwardIcon.setImage(null);
		awardNameLabel.text = string.Empty;
		awardTextLabel.text = string.Empty;
		awardDateTitleLabel.text = string.Empty;
		awardDateLabel.text = string.Empty;
	}




	protected override void onAwake()
	{
		base.onAwake();

		GameObject icon = AwardIconPrefab.instantiate();
		icon.transform.SetParent(AwardIconPlace,false);

		m_AwardIcon = icon.GetComponent<LGVAwardIcon>();
	}

	public override void onStart()
	{
		base.onStart();
		// A cell that already received an item before start keeps it; only an empty cell is
		// blanked.
		if (m_award == null)
			clear();
	}

	protected void hideForm()
	{
		AwardIconPlace.gameObject.SetActive(false);
		awardNameLabel.gameObject.SetActive(false);
		awardTextLabel.gameObject.SetActive(false);
		awardDateLabel.gameObject.SetActive(false);
		awardDateTitleLabel.gameObject.SetActive(false);
		loader.gameObject.SetActive(true);
	}

	public override void SetItem(object Context)
	{
		base.SetItem(Context);
		setUserAward(Context as LGMUserAward);
	}

	protected void setUserAward(LGMUserAward award)
	{
		// The same id means the same award, so the newer object is stored without resetting the
		// form or querying again.
		if (m_award != null && award != null
			 && m_award.m_id == award.m_id)
		{
			m_award = award;
			return;
		}

		clear();
		hideForm();

		// Going from no award to no award leaves the blank form with the loader showing.
		if (m_award == null && award == null)
			return;

		// Dropping the previous award's subscription stops a late reply for it from filling this
		// reused cell.
		if (m_award != null)
			eventUnsign(m_award.eventInfoName(),onDataUpdate);

		m_award = award;

		if (m_award != null)
			eventSign(m_award.eventInfoName(),onDataUpdate);

		if (m_award != null)
			m_award.queryInfo();
	}

	protected void fillForm()
	{
		m_AwardIcon.awardDownloadfromHttp(m_award.m_award);

		loader.gameObject.SetActive(false);
		AwardIconPlace.gameObject.SetActive(true);
		awardNameLabel.gameObject.SetActive(true);
		awardTextLabel.gameObject.SetActive(true);
		awardDateTitleLabel.gameObject.SetActive(true);
		awardDateLabel.gameObject.SetActive(true);

		awardNameLabel.text = m_award.m_award.m_name;
		// A missing or empty description is replaced by the award name.
		if (m_award.m_award.m_desc != null && m_award.m_award.m_desc.Length > 0)
			awardTextLabel.text = m_award.m_award.m_desc;
		else
			awardTextLabel.text = m_award.m_award.m_name;

		awardDateLabel.text = m_award.m_ownTill;
		awardDateTitleLabel.text = localizable("awards.award_till","valid till:");
	}

	/// <summary>
	/// The subscription is removed before the error check, so each query leads to at most one fill;
	/// on error the loader stays visible.
	/// </summary>
	public void onDataUpdate(LGEvent e)
	{
		eventUnsign(m_award.eventInfoName(),onDataUpdate);

		if (e.m_error > 0) return;

		fillForm();
	}

}
