/*
 * Fills a bonus offer cell with the title, the price to two decimals, the currency and the bonus
 * attribute as "+N". It also hides the wait image and blanks both expiry texts.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankBonusCell : LGVBankCell {

	[SerializeField] private Image m_wait;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_price;
	[SerializeField] private Text m_currency;
	[SerializeField] private Text m_expire;
	[SerializeField] private Text m_prefix;
	[SerializeField] private Text m_bonusLabel;
	[SerializeField] private Text m_bonusTitle;
    
	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		m_price.text = m_model.m_price.ToString("#######0.00");
		m_currency.text = m_model.m_currency;
		// m_info must be non-null here; createItem picks this cell only when the bonus attribute
		// is positive.
		m_bonusLabel.text = "+" + m_model.m_info.attrInt("bonus").ToString();
		m_bonusTitle.text = localizable("bank.bankFree");
		m_wait.gameObject.SetActive(false);
		m_expire.text = string.Empty;
		m_prefix.text = string.Empty;
	}

}
