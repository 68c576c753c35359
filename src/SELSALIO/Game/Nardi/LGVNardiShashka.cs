/*
 * Draws a single Nardi piece from its model and turns touches on it into board moves. onCreate
 * sets up seven states and the skins each one shows. onUpdate picks the state from the model's
 * colour, active and select flags, and onTouch reads that state back to either step the piece or
 * drop the path. The two hit tests accept touches in a box around the piece and in a larger box
 * shifted to the right, and both shrink to a zero-size box when the piece is inactive.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
	public class LGVNardiShashka : LGVShashka
	{
		public LGVNardiShashka() : base() {}
		
		public Text m_text;
		
		protected override void onCreate()
		{
			m_name = "nardi_shashka";
			
			stateAdd("empty");
			stateAdd("white");
			stateAdd("white_active");
			stateAdd("white_active_select");
			stateAdd("black");
			stateAdd("black_active");
			stateAdd("black_active_select");
			
			skinFind("skin_white", "FishkaWhite");
			skinFind("skin_black", "FishkaRed");
			skinFind("skin_white_active", "PlaceWhite");
			skinFind("skin_black_active", "PlaceRed");
			skinFind("skin_white_select", "SvetWhite");
			skinFind("skin_black_select", "SvetRed");
			
			// Active states add the place marker on top of the piece, while select states add the
			// highlight in place of the marker.
			skinAdd("skin_white", "white");
			skinAdd("skin_white", "white_active"); skinAdd("skin_white_active", "white_active");
			skinAdd("skin_white", "white_active_select");	skinAdd("skin_white_select", "white_active_select");
			skinAdd("skin_black", "black");
			skinAdd("skin_black", "black_active"); skinAdd("skin_black_active", "black_active");
			skinAdd("skin_black", "black_active_select"); skinAdd("skin_black_select", "black_active_select");
			
			// The text starts empty, and the piece starts in the empty state.
			m_text.text = string.Empty;
			
			stateChange("empty");
		}
		
		/// <summary>
		/// A null or empty model shows empty, and a model that is neither empty, white nor black
		/// keeps its current state. Active plus select takes priority over active alone.
		/// </summary>
		public override void onUpdate()
		{
			if ( m_model != null )
			{
				if ( m_model.isEmpty() )
				{
					stateChange("empty");
				}
				else if ( m_model.isWhite() )
				{
					if ( m_model.m_active && m_model.m_select )
					{
						stateChange("white_active_select");
					}
					else if ( m_model.m_active )
					{
						stateChange("white_active");
					}
					else
					{
						stateChange("white");
					}
				}
				else if ( m_model.isBlack() )
				{
					if ( m_model.m_active && m_model.m_select )
					{
						stateChange("black_active_select");
					}
					else if ( m_model.m_active )
					{
						stateChange("black_active");
					}
					else
					{
						stateChange("black");
					}
				}
			}
			else
			{
				stateChange("empty");
			}
		}
		
		/// <summary>
		/// Inactive pieces ignore touches. The choice uses the state set by the last onUpdate: an
		/// active, unselected piece asks the board to step it by id, and a selected one drops the
		/// path.
		/// </summary>
		protected override void onTouch()
		{
			if ( !m_model.m_active ) return ;
			
			
			if ( stateCurrent() == "white_active" )
			{
				m_model.m_board.stepNextShashka(m_model.m_id);
			}
			else if ( stateCurrent() == "white_active_select" )
			{
				m_model.m_board.dropPath();
			}
			else if ( stateCurrent() == "black_active" )
			{
				m_model.m_board.stepNextShashka(m_model.m_id);
			}
			else if ( stateCurrent() == "black_active_select" )
			{
				m_model.m_board.dropPath();
			}
		}
		
		/// <summary>
		/// Hides the text while the piece steps; onStepEnd restores it.
		/// </summary>
		public override void onStepBegin()
		{
			m_text.setAlpha(0);
		}
		
		public override void onStepEnd()
		{
			m_text.setAlpha(1);
		}

		#region [ overload for OP ]
		public override bool hitTest(Vector3 pos)
		{
			RectTransform rt = GetComponent<RectTransform>();
			
			if ( rt == null ) return false;
			
			// The touch is scaled by the root scale and moved into local space, shifted by the
			// rect's xMin and yMin, and checked against plus or minus width and height. With
			// touchRect on an 80 by 80 piece, this accepts local x and y from -40 to 40.
			Vector3 hit = transform.worldToLocalMatrix.MultiplyPoint( pos * LGVRoot.current.scale );
			
			Rect touch = touchRect();
			
			float touchRectWidth = touch.width;
			float touchRectHeight = touch.height;
			
			hit.x += touch.xMin;
			hit.y += touch.yMin;
			
			if ( hit.x >= -touchRectWidth && hit.x <= touchRectWidth && hit.y >= -touchRectHeight && hit.y <= touchRectHeight ) return true;
			
			return false;
		}
		
		public override bool hitTestAux(Vector3 pos)
		{
			RectTransform rt = GetComponent<RectTransform>();
			
			if ( rt == null ) return false;
			
			Vector3 hit = transform.worldToLocalMatrix.MultiplyPoint( pos * LGVRoot.current.scale );
			
			Rect touch = touchRectAux();
			
			float touchRectWidth = touch.width;
			float touchRectHeight = touch.height;
			
			hit.x += touch.xMin;
			hit.y += touch.yMin;
			
			if ( hit.x >= -touchRectWidth && hit.x <= touchRectWidth && hit.y >= -touchRectHeight && hit.y <= touchRectHeight ) return true;
			
			return false;
		}
		#endregion
		
		#region [ shashka picker ]
		/// <summary>
		/// An active piece gets a box of half its size at the origin. An inactive piece gets a zero
		/// box, which leaves only the exact origin point inside the hit test.
		/// </summary>
		private Rect touchRect()
		{
			if ( !m_model.m_active ) return new Rect(0,0,0,0);
			
			RectTransform rt = GetComponent<RectTransform>();
			
			Rect pickerRect = new Rect(0,0,rt.rect.width/2, rt.rect.height/2);
			
			return pickerRect;
		}
		#endregion

		private Rect touchRectAux()
		{
			if ( !m_model.m_active ) return new Rect(0,0,0,0);
			
			RectTransform rt = GetComponent<RectTransform>();
			
			Rect pickerRect = new Rect(0,0,rt.rect.width/2, rt.rect.height/2);

			Rect pickerRectAux = new Rect(0,0,rt.rect.width/2, rt.rect.height/2);
			
			// Grows the half-size box by 2.3. Setting xMin then keeps xMax and widens the box
			// leftward. For an 80 by 80 piece, width and height become 92 with xMax 92, and xMin
			// becomes 40 - 92 = -52, making the width 144. hitTestAux then accepts local x from
			// -92 to 196 and local y from -92 to 92.
			pickerRect.height =  pickerRectAux.height * 2.3f;
			pickerRect.width =   pickerRectAux.width * 2.3f;
			
			pickerRect.xMin =  pickerRectAux.width - pickerRect.width;

			return pickerRect;
		}

		
	}
}
