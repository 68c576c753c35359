/*
 * Fills a free bonus cell with the offer title and shows the bonus image only while the offer is
 * available. The wait image is always hidden and both texts are blanked.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

public class LGVBankFreeBonusCell : LGVBankCell {

	[SerializeField] private Image m_bonus;
	[SerializeField] private Image m_wait;
	[SerializeField] private Text m_name;
	[SerializeField] private Text m_expire;
	[SerializeField] private Text m_prefix;

	public override void setModel(LGMObject model) {
		base.setModel(model as LGMBuy);
		m_name.text = m_model.m_title;
		m_wait.gameObject.SetActive(false);
		m_bonus.gameObject.SetActive(m_model.m_available);
		m_expire.text = string.Empty;
		m_prefix.text = string.Empty;
	}

}
