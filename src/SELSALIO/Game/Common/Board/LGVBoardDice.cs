/*
 * A die view driven by named states. create registers "empty" and dice_1 to dice_6, takes the
 * matching graphics through skinFind, links each face to its state and dice_anim to "empty", and
 * then shows "empty". rollTo shows a face at once. animationRollTo stores the value, shows
 * "empty", plays the sprite animation and sends LG_EVENT_ROLL_DICE_START. animationDidFinish,
 * wired in the factory, then shows the stored face and sends LG_EVENT_ROLL_DICE_STOP with m_id.
 */
using UnityEngine;
using UnityEngine.UI;


namespace SELSALIO.Game.Common.Board {
	public class LGVBoardDice : LGVGameObject 
	{
		/// <summary>
		/// The identifier sent with both roll events.
		/// </summary>
		public int m_id;
		[SerializeField] protected LGVSpriteAnim m_anim;
		[SerializeField] protected Image m_anim_Image;
		/// <summary>
		/// Faces 1 to 6 name registered states. Any other value names an unknown state, and
		/// stateChange then leaves the visible skins unchanged.
		/// </summary>
		protected int m_value;
		protected LGVGameObject m_owner;
		// CONSTRUCTORS
		private RectTransform m_field;

		public LGVBoardDice() { }
		
		public static LGVBoardDice dice (LGVObject prefab, LGVGameObject parent, RectTransform position, int id) {
			var go = prefab.instantiate();
			if (parent.GetType() == typeof(LGVGame))
				go.transform.SetParent(parent.transform, false);
			else
				go.transform.SetParent(parent.transform, false);

			var dice = go.GetComponent<LGVBoardDice>();
			dice.m_anim.Stop();
			// The finish callback is wired before the animation is opened.
			dice.m_anim.onFinish = dice.animationDidFinish;
			dice.m_anim.open(0.2f,3);
			dice.m_field = position;
			dice.transform.position = dice.m_field.position;
			// create runs before m_owner and m_id are set, so onCreate sees neither.
			dice.create();
			
			dice.m_owner = parent;
			dice.m_id = id;
			return dice;
		}

		public void create()
		{
			stateAdd ("empty");
			stateAdd ("dice_1");
			stateAdd ("dice_2");
			stateAdd ("dice_3");
			stateAdd ("dice_4");
			stateAdd ("dice_5");
			stateAdd ("dice_6");


			skinFind ("dice_1", "dice_1");
			skinFind ("dice_2", "dice_2");
			skinFind ("dice_3", "dice_3");
			skinFind ("dice_4", "dice_4");
			skinFind ("dice_5", "dice_5");
			skinFind ("dice_6", "dice_6");
			skinFind ("dice_anim", "dice_anim");

			skinAdd ("dice_1", "dice_1");
			skinAdd ("dice_2", "dice_2");
			skinAdd ("dice_3", "dice_3");
			skinAdd ("dice_4", "dice_4");
			skinAdd ("dice_5", "dice_5");
			skinAdd ("dice_6", "dice_6");
			// dice_anim belongs only to "empty", so while rolling it shows and no face does.
			skinAdd ("dice_anim", "empty");

			stateChange ("empty");

			onCreate();
		}

		protected virtual void onCreate() {}

		// DESTROY
		public void destroy(){
			onDestroy();
			// unlink itself from parent board
			m_owner.removeChild (this);
			m_owner = null;
		}

		protected virtual void onDestroy(){}



		public void Hide()
		{
			stateChange ("empty");
			// After the switch to "empty", m_anim_Image is also made transparent.
			m_anim_Image.setAlpha (0);
		}

		public void rollTo(int number)
		{
			m_value = number;
			stateChange ("dice_" + m_value);
		}

		public void animationRollTo(int number)
		{
			logMsg("animationRollTo " +  GetType() + "  m_id = " + m_id + " number = " + number);
			m_value = number;
			stateChange ("empty");
			// Each animated roll plays 3 repeats before the finish callback.
			m_anim.Repeat = 3;
			m_anim.Play ();
			eventSend ("LG_EVENT_ROLL_DICE_START", m_id);
		}

		private void animationDidFinish(LGVSpriteAnim anim)
		{
			logMsg("animationDidFinish " + GetType() + "  m_id = " + m_id + " number = " + m_value);
			stateChange ("dice_" + m_value);
			eventSend ("LG_EVENT_ROLL_DICE_STOP", m_id);
		}

		public bool isRoll()
		{
			// Without an animation, the die never reports rolling.
			if (m_anim == null) {
				return false;
			}
			return m_anim.isPlaying;
		}
	}

} // SELSALIO.Game.Common.Board
