/*
 * Shows a free offer. While the offer is on cooldown, the cell counts the remaining time down once
 * per scheduled event until it reaches zero or the balance reaches the minimum.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankFreeCell : LGVBankCell {

	[SerializeField] private Image m_bonus;
	[SerializeField] private Image m_wait;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_expire;
	[SerializeField] private Text m_prefix;
	/// <summary>
	/// Seconds left before the offer can be taken again.
	/// </summary>
	protected long m_time;
	

	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		m_wait.gameObject.SetActive(!m_model.m_available);
		m_bonus.gameObject.SetActive(m_model.m_available);

		// A balance at or above min_balance takes precedence over the cooldown. min_balance is
		// shown divided by 100 with ".00", so 150000 shows "1500.00".
		if (m_model.m_info.attrInt("min_balance") <= LGApplication.app().session().balance()) {
			m_expire.text = (m_model.m_info.attrInt("min_balance") / 100).ToString() + ".00";
			m_prefix.text = localizable("bank.bankHighBalance", "jjjj");
		} else if (m_model.m_info.attrInt("next_buy") > 0) {
			m_time = LGCommon.stringToLong(m_model.m_info.attrStr("next_buy"));
			// For example, 3725 seconds shows "01:02:05".
			m_expire.text = (m_time / 3600).ToString("00") + ":" + (m_time % 3600 / 60).ToString("00") + ":" + (m_time % 60).ToString("00");
			m_prefix.text = localizable("bank.bankTimeLeft", "jjjj");
			// The event name includes the model id, so each cell's timer stays separate.
			eventSign("LGVBankBuyCellUpdate" + m_model.m_id, this.onTimer);
			eventSchedule("LGVBankBuyCellUpdate" + m_model.m_id, 0, 1000, 1000, this);
		} else {
			m_expire.text = string.Empty;
			m_prefix.text = localizable("bank.bankReady", "jjjj");
		}

	}

	private void onTimer(LGEvent e) {
		// Each event counts as one second; the balance check is repeated on every tick.
		m_time--;
		if (model().m_info.attrInt("min_balance") <= LGApplication.app().session().balance()) {
			m_expire.text = (model().m_info.attrInt("min_balance") / 100).ToString() + ".00";
			m_prefix.text = localizable("bank.bankHighBalance", "jjjj");
			stop();
		} else if (m_time > 0) {
			m_expire.text = (m_time / 3600).ToString("00") + ":" + (m_time % 3600 / 60).ToString("00") + ":" + (m_time % 60).ToString("00");
		} else {
			m_expire.text = string.Empty;
			m_prefix.text = localizable("bank.bankReady", "jjjj");
			model().m_available = true;
			m_wait.gameObject.SetActive(!model().m_available);
			m_bonus.gameObject.SetActive(model().m_available);
			stop();
		}
	}
}
