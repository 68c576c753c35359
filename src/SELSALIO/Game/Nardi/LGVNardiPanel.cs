/*
 * Shows a two-sided piece panel whose look follows an LGMNardiPanel model. panel() instantiates
 * the prefab under a game view and records that view as owner. Assigning m_model then links the
 * model back to this view, builds the skin states and applies one of them; clearing m_model
 * removes the view from its owner. update maps the model's left colour and selection flags to one
 * of seven states.
 */
using UnityEngine;

using SELSALIO.Common;

using SELSALIO.Game.Common;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardiPanel : LGVGameObject, ILGVNardiPanel
	{
		/// <summary>
		/// Assigning the same model again does nothing, and each new non-null model runs create.
		/// </summary>
		public LGMNardiPanel m_model
		{
			get 
			{
				return _m_model;
			}
			set 
			{
				if ( _m_model == value ) return ;
				
				LGMNardiPanel temp = _m_model;
				
				_m_model = value;
				
				// Clearing an existing model detaches this view from its owner and clears
				// m_owner; a new model is linked and its states are built.
				if ( temp != null && _m_model == null ) destroy();
				
				if ( _m_model != null ) 
				{
					_m_model.m_view = this;
					create();
				}
			}
		}
		private LGMNardiPanel _m_model;

		private LGVGame m_owner;

		/// <summary>
		/// SetParent with false keeps the prefab's local transform values, and then the world
		/// position is copied from place. No model is set here, so create runs only once m_model is
		/// assigned.
		/// </summary>
		public static LGVNardiPanel panel(LGVObject prefab, LGVGame parent, RectTransform place)
		{
			GameObject instance = prefab.instantiate();
			instance.transform.SetParent(parent.transform, false);

			LGVNardiPanel view = instance.GetComponent<LGVNardiPanel>();
			view.transform.position = place.position;

			view.m_owner = parent;
			
			return view;
		}
	
		public void create()
		{
			m_name = "nardi_panel";
			
			// In every coloured state, the left piece colour is shown with the opposite colour on
			// the right, plus a highlight for the selected side.
			stateAdd("none");
			stateAdd("left_white");
			stateAdd("left_white_select_left");
			stateAdd("left_white_select_right");
			stateAdd("left_black");
			stateAdd("left_black_select_left");
			stateAdd("left_black_select_right");

			skinFind("skin_shashka_white_left", "FishkaWhiteLeft");
			skinFind("skin_shashka_white_right", "FishkaWhiteRight");
			skinFind("skin_shashka_black_left", "FishkaBlackLeft");
			skinFind("skin_shashka_black_right", "FishkaBlackRight");
			skinFind("skin_shashka_white_select_left", "SvetWhiteLeft");
			skinFind("skin_shashka_white_select_right", "SvetWhiteRight");
			skinFind("skin_shashka_black_select_left", "SvetBlackLeft");
			skinFind("skin_shashka_black_select_right", "SvetBlackRight");

			// For example, left_white_select_right shows white on the left, black on the right and
			// the black right highlight.
			skinAdd("skin_shashka_white_left", "left_white");	    		skinAdd("skin_shashka_black_right", "left_white");
			skinAdd("skin_shashka_white_left", "left_white_select_left");	skinAdd("skin_shashka_black_right", "left_white_select_left");	skinAdd("skin_shashka_white_select_left", "left_white_select_left");
			skinAdd("skin_shashka_white_left", "left_white_select_right");	skinAdd("skin_shashka_black_right", "left_white_select_right");	skinAdd("skin_shashka_black_select_right", "left_white_select_right");
			skinAdd("skin_shashka_black_left", "left_black");	    		skinAdd("skin_shashka_white_right", "left_black");
			skinAdd("skin_shashka_black_left", "left_black_select_left");	skinAdd("skin_shashka_white_right", "left_black_select_left");	skinAdd("skin_shashka_black_select_left", "left_black_select_left");
			skinAdd("skin_shashka_black_left", "left_black_select_right");	skinAdd("skin_shashka_white_right", "left_black_select_right");	skinAdd("skin_shashka_white_select_right", "left_black_select_right");

			// Requires m_model to be set, because update reads it.
			update();
		}
		
		public void destroy()
		{
			// Relies on m_owner having been set by panel().
			m_owner.removeChild(this);
			
			m_owner = null;
		}
		
		public void update()
		{
			// m_colorLeft 1 selects the white-left states, 2 the black-left states, and any other
			// value selects none; a left selection wins over a right one.
			if ( m_model.m_colorLeft == 1 )
			{
				if ( m_model.m_selectLeft )
				{
					stateChange("left_white_select_left");
				}
				else if ( m_model.m_selectRight )
				{
					stateChange("left_white_select_right");
				}
				else
				{
					stateChange("left_white");
				}
			}
			else if ( m_model.m_colorLeft == 2 )
			{
				if ( m_model.m_selectLeft )
				{
					stateChange("left_black_select_left");
				}
				else if ( m_model.m_selectRight )
				{
					stateChange("left_black_select_right");
				}
				else
				{
					stateChange("left_black");
				}
			}
			else
			{
				stateChange("none");
			}
		}
	}
}
