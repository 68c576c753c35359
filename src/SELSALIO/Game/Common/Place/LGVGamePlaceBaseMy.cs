/*
 * Extends the seat base with seven buttons, a labels set and a backing image; the code here only
 * holds these references and assigns none of them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
    
    public class LGVGamePlaceBaseMy : LGVGamePlaceBase
    {
        /// <summary>
        /// The seven buttons pair by name with the seven labels below, from empty through blue.
        /// </summary>
        public Button     m_buttonEmpty;
        public Button     m_buttonRocket;
        public Button     m_buttonWhite;
        public Button     m_buttonRed;
        public Button     m_buttonYellow;
        public Button     m_buttonGreen;
        public Button     m_buttonBlue;

        public Image      m_buttonBack;

        public Text       m_buttonEmptyLabel;
        public Text       m_buttonRocketLabel;
        public Text       m_buttonWhiteLabel;
        public Text       m_buttonRedLabel;
        public Text       m_buttonYellowLabel;
        public Text       m_buttonGreenLabel;
        public Text       m_buttonBlueLabel;
    }
}
