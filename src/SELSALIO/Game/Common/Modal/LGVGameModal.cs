/*
 * Base for in-game modals with an optional countdown. show marks the modal shown, records the open
 * time and calls the onShow hook. show(period) also schedules a tick every 1000 that decrements
 * the count, redraws timerLabel as m:ss and calls onTimer() at zero; while the modal is shown,
 * each tick also passes the time since opening to onTimer(float). hide clears the flag, cancels
 * every event and removes the modal from the modal manager by object name before calling onHide.
 */
using UnityEngine;

using SELSALIO.Modules;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

namespace SELSALIO.Game.Common.Modal {
	public class LGVGameModal : LGVGameObject {
		private int						m_period			= 0;
		[SerializeField]
		protected Text					timerLabel;
		private bool					m_shows				= false;
		
		protected long 					m_openTime;

		[HideInInspector]
		public LGVGame								m_owner;

		public void create() {
			onCreate	();
		}

		public virtual void onHardBackButtonPress() {
		}

		protected virtual void onCreate() {
		}

		public void stop() {
			eventUnsignAll				();
			eventUnscheduleAll			();
		}

		public void show() {
			m_shows				= true;
			m_openTime			= LGCommon.now();
			
			onShow				();
		}
		
		public void show( int period ) {
			m_shows				= true;
			m_openTime			= LGCommon.now();
			
			// onShow runs before m_period is set, so it still sees the previous count.
			onShow				();

			m_period			= period;
			
			if( timerLabel != null ) {
				// Minutes then padded seconds, e.g. 90 shows "1:30".
				timerLabel.text			= ( m_period / 60 ).ToString() + ":" + ( m_period % 60 ).ToString( "00" );
			}

			eventSign							( "LGVGameModalUpdate" + gameObject.name, onTimer );
			eventSchedule						( "LGVGameModalUpdate" + gameObject.name, 0, 1000, 1000, this );
		}

		protected virtual void onShow() {
		}

		public override void hide() {
			m_shows				= false;
			stop				();

			LGApplication.app().modalmanager().modalHide(gameObject.name);

			onHide				();
		}
		
		protected virtual void onHide() {
		}

		public bool isShow() {
			return m_shows;
		}
		
		public bool isWillShow() {
			return m_shows;
		}

		private void onTimer( LGEvent e ) {
			
			m_period--;
			
			if ( timerLabel != null ){ 
				timerLabel.text			= ( m_period / 60 ).ToString() + ":" + ( m_period % 60 ).ToString( "00" );
			}
			
			// The flag stays set after stop, so unless onTimer() called hide, the zero tick still
			// reaches onTimer(float) once.
			if( m_period <= 0 ) {
				stop();
				onTimer();
			}
			
			if( m_shows ) {
				// The open-time difference is divided by 1000.0f, e.g. 2500 becomes 2.5.
				onTimer						((LGCommon.now()-m_openTime) / 1000.0f);
			}
		}
		
		protected virtual void onTimer() {
		}
		
		protected virtual void onTimer( float period ) {
		}
	}
}
