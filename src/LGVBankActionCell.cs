/*
 * Fills an action offer cell with the title, the price to two decimals, the currency, the discount
 * as a "+N" label and the amount in points, and hides the wait image.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankActionCell : LGVBankCell {

	[SerializeField] private Image m_wait;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_price;
	[SerializeField] private Text m_currency;
	[SerializeField] private Text m_expire;
	[SerializeField] private Text m_prefix;
	[SerializeField] private Text m_bonusLabel;
	[SerializeField] private Text m_bonusTitle;
	[SerializeField] private Text m_amount;

	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		m_price.text = m_model.m_price.ToString("#######0.00");
		m_currency.text = m_model.m_currency;
		m_wait.gameObject.SetActive(false);

		m_bonusLabel.text = "+" + m_model.m_info.attrInt("discount").ToString();
		m_bonusTitle.text = localizable("bank.bankFree");
		m_expire.text = string.Empty;
		m_prefix.text = string.Empty;
		// The amount is divided by 100 and grouped with spaces, so 250000 shows as "2 500". From
		// 100000000 up, the format adds a second group separator.
		if (m_model.m_amount < 100000000) {
			m_amount.text = (m_model.m_amount / 100).ToString("### ##0") + localizable("bank.bankPoints");
		} else {
			m_amount.text = (m_model.m_amount / 100).ToString("## ### ##0") + localizable("bank.bankPoints");
		}

	}

}
