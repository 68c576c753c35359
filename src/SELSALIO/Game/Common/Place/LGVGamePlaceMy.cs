/*
 * Wires a local player's place to five action buttons taken from its place base and forwards their
 * clicks to the game along with the place itself. onCreate copies the button and label references
 * and registers the click listeners, but only when the base is the expected subtype and has an
 * empty button. update then switches between two button layouts, depending on whether the game
 * currently allows actions.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

namespace SELSALIO.Game.Common.Place
{
	public class LGVGamePlaceMy : LGVGamePlace, ILGVGamePlaceMy
	{
		protected UnityEngine.UI.Button m_buttonEmpty = null;
		protected UnityEngine.UI.Button m_buttonWhite = null;
		protected UnityEngine.UI.Button m_buttonRed = null;
		protected UnityEngine.UI.Button m_buttonYellow = null;
		protected UnityEngine.UI.Button m_buttonGreen = null;
		protected UnityEngine.UI.Image m_buttonBack = null;
		protected UnityEngine.UI.Text m_buttonEmptyLabel = null;
		protected UnityEngine.UI.Text m_buttonWhiteLabel = null;
		protected UnityEngine.UI.Text m_buttonRedLabel = null;
		protected UnityEngine.UI.Text m_buttonYellowLabel = null;
		protected UnityEngine.UI.Text m_buttonGreenLabel = null;

		/// <summary>
		/// Typed view of the inherited place base. It stays null when that base is another type,
		/// which makes update do nothing after the base update.
		/// </summary>
		private LGVGamePlaceBaseMy m_placeBaseMy = null;

		public LGVGamePlaceMy()
		{
		}

		/// <summary>
		/// The empty button gates the whole set: when it is missing, none of the fields are filled
		/// and no listeners are added, so the null checks in update skip every button.
		/// </summary>
		protected override void onCreate()
		{
			m_placeBaseMy = m_placeBase as LGVGamePlaceBaseMy;

			if (m_placeBaseMy != null && m_placeBaseMy.m_buttonEmpty != null)
			{
				m_buttonEmpty = m_placeBaseMy.m_buttonEmpty;
				m_buttonWhite = m_placeBaseMy.m_buttonWhite;
				m_buttonRed = m_placeBaseMy.m_buttonRed;
				m_buttonYellow = m_placeBaseMy.m_buttonYellow;
				m_buttonGreen = m_placeBaseMy.m_buttonGreen;
				m_buttonBack = m_placeBaseMy.m_buttonBack;
				m_buttonEmptyLabel = m_placeBaseMy.m_buttonEmptyLabel;
				m_buttonWhiteLabel = m_placeBaseMy.m_buttonWhiteLabel;
				m_buttonRedLabel = m_placeBaseMy.m_buttonRedLabel;
				m_buttonYellowLabel = m_placeBaseMy.m_buttonYellowLabel;
				m_buttonGreenLabel = m_placeBaseMy.m_buttonGreenLabel;

				m_placeBaseMy.m_buttonEmpty.onClick.AddListener(onButtonEmptyTouch);
				m_placeBaseMy.m_buttonWhite.onClick.AddListener(onButtonWhiteTouch);
				m_placeBaseMy.m_buttonRed.onClick.AddListener(onButtonRedTouch);
				m_placeBaseMy.m_buttonYellow.onClick.AddListener(onButtonYellowTouch);
				m_placeBaseMy.m_buttonGreen.onClick.AddListener(onButtonGreenTouch);
			}
		}

		/// <summary>
		/// The title setters write the label stored on the place base rather than the copied field,
		/// and only when that base's matching button reference is set.
		/// </summary>
		public virtual void buttonTitleEmpty(string title)
		{
			if (m_placeBaseMy.m_buttonEmpty != null)
			{
				m_placeBaseMy.m_buttonEmptyLabel.text = title;
			}
		}

		public virtual void buttonTitleWhite(string title)
		{
			if (m_placeBaseMy.m_buttonWhite != null)
			{
				m_placeBaseMy.m_buttonWhiteLabel.text = title;
			}
		}

		public virtual void buttonTitleRed(string title)
		{
			if (m_placeBaseMy.m_buttonRed != null)
			{
				m_placeBaseMy.m_buttonRedLabel.text = title;
			}
		}

		public virtual void buttonTitleYellow(string title)
		{
			if (m_placeBaseMy.m_buttonYellow != null)
			{
				m_placeBaseMy.m_buttonYellowLabel.text = title;
			}
		}

		public virtual void buttonTitleGreen(string title)
		{
			if (m_placeBaseMy.m_buttonGreen != null)
			{
				m_placeBaseMy.m_buttonGreenLabel.text = title;
			}
		}

		/// <summary>
		/// The click handlers pass this place to the matching game callback and do nothing when no
		/// game is attached.
		/// </summary>
		public virtual void onButtonEmptyTouch()
		{
			if (m_game != null)
			{
				m_game.onButtonEmptyTouch(this);
			}
		}

		public virtual void onButtonWhiteTouch()
		{
			if (m_game != null)
			{
				m_game.onButtonWhiteTouch(this);
			}
		}

		public virtual void onButtonRedTouch()
		{
			if (m_game != null)
			{
				m_game.onButtonRedTouch(this);
			}
		}

		public virtual void onButtonGreenTouch()
		{
			if (m_game != null)
			{
				m_game.onButtonGreenTouch(this);
			}
		}

		public virtual void onButtonYellowTouch()
		{
			if (m_game != null)
			{
				m_game.onButtonYellowTouch(this);
			}
		}

		public override void update()
		{
			base.update();

			if (m_placeBaseMy == null)
			{
				return;
			}

			// When actions are allowed, only the empty button and the backing are hidden; the
			// colour buttons keep whatever visibility other code gave them.
			if (m_game.canPerformActions() == true)
			{
				if (m_buttonEmpty != null)
				{
					m_buttonEmpty.gameObject.SetActive(false);
				}
				if (m_buttonBack != null)
				{
					m_buttonBack.gameObject.SetActive(false);
				}
			}
			else
			{
				// Otherwise the layout is reversed: every colour button is hidden and the backing
				// and empty button are shown.
				if (m_buttonWhite != null)
				{
					m_buttonWhite.gameObject.SetActive(false);
				}
				if (m_buttonRed != null)
				{
					m_buttonRed.gameObject.SetActive(false);
				}
				if (m_buttonYellow != null)
				{
					m_buttonYellow.gameObject.SetActive(false);
				}
				if (m_buttonGreen != null)
				{
					m_buttonGreen.gameObject.SetActive(false);
				}
				if (m_buttonBack != null)
				{
					m_buttonBack.gameObject.SetActive(true);
				}
				if (m_buttonEmpty != null)
				{
					m_buttonEmpty.gameObject.SetActive(true);
				}
			}
		}
	}
}
