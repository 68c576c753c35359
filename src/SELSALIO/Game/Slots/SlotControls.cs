using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Slots {
	/// <summary>
	/// UI elementi: 
	/// - buttons
	/// - canvases
	/// - sliders
	/// - labels
	/// - variables
	/// </summary>
	public class SlotControls: MonoBehaviour {
		public GameObject m_btnSpin;
		public GameObject m_btnAutoActive;
		public GameObject m_btnPaytable;
		public GameObject m_btnMaxbet;
		public GameObject m_btnGamble;
		public GameObject m_btnStop; //stop all reel spining
		public GameObject m_lines; // барабаны
		public GameObject m_textBet; // TOTAL BET
		public GameObject m_textBetLine; // TOTAL BET
		public GameObject m_textLines; //количество линий
		public GameObject m_textWin;
		public GameObject m_textBalance;
		public GameObject m_message;
		public GameObject[] m_tLines;// линии кнопки
		public GameObject[] m_tBets;// ставки кнопки
		public GameObject m_betGroup; // кнопки $
		public GameObject m_linesGroup;//кнопки линий
		public GameObject m_btnBet;
		public GameObject m_btnLines;

		public GameObject m_canvasCaps;// попапы
		public GameObject m_canvas; // fade
		public GameObject m_interface; // панель с кнопками
		public SlotBonusZmei m_bonusZmei;// бонуска

		public GameObject m_preloader;
		/// <summary>
		/// Общий попап
		/// </summary>
		public GameObject m_popup;
		
		/// <summary>
		/// Does nothing when no popup is assigned; with one assigned, it needs a Text in its
		/// children or the text assignment throws.
		/// </summary>
		public void popupShow(string text) {
			if (m_popup) {
				m_popup.SetActive(true);
				var obj = m_popup.GetComponentInChildren<Text>();
				obj.text = text;
			}
		}// popupShow
	}		
}
