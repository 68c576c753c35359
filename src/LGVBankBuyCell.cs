/*
 * Fills a paid offer cell with the title, the price to two decimals, the amount in points and the
 * currency, and shows one size image chosen by the amount.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankBuyCell : LGVBankCell {

	[SerializeField] private Image m_low;
	[SerializeField] private Image m_med;
	[SerializeField] private Image m_hi;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_price;
	[SerializeField] private Text m_currency;
	[SerializeField] private Text m_amount;

	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		m_price.text = m_model.m_price.ToString("#######0.00");
		if (m_model.m_amount < 100000000) {
			m_amount.text = (m_model.m_amount / 100).ToString("### ##0") + localizable("bank.bankPoints");
		} else {
			m_amount.text = (m_model.m_amount / 100).ToString("## ### ##0") + localizable("bank.bankPoints");
		}
		m_currency.text = m_model.m_currency;
		// Exactly one of the three images is active: low up to 1000000, medium below 10000000, and
		// high from 10000000 up.
		m_low.gameObject.SetActive(m_model.m_amount <= 1000000);
		m_med.gameObject.SetActive(m_model.m_amount > 1000000 && m_model.m_amount < 10000000);
		m_hi.gameObject.SetActive(m_model.m_amount >= 10000000);
	}

}
