/*
 * Fills the rate cell with the title and the amount in points. A zero amount shows only the wait
 * image; a positive amount shows the amount and the bonus image.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankRateCell : LGVBankCell {

	[SerializeField] private Image m_bonus;
	[SerializeField] private Image m_wait;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_amount;

	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		if (m_model.m_amount < 100000000) {
			m_amount.text = (m_model.m_amount / 100).ToString("### ##0") + localizable("bank.bankPoints");
		} else {
			m_amount.text = (m_model.m_amount / 100).ToString("## ### ##0") + localizable("bank.bankPoints");
		}
		m_amount.gameObject.SetActive(m_model.m_amount > 0);
		m_wait.gameObject.SetActive(m_model.m_amount == 0);
		m_bonus.gameObject.SetActive(m_model.m_amount > 0);
	}

}
