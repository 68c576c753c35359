/*
 * Same countdown screen as the casino variant, but the label is set in the inspector, the time is
 * drawn as minutes and seconds, and hide also turns the window's convention state off. show resets
 * the count to 60 and schedules a tick every 1000. Each tick decrements and redraws; at zero the
 * timer stops and onTimer() hides the picker modal and sends the window back.
 */
using UnityEngine;

using SELSALIO.Modules;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

namespace SELSALIO.Game.Common.Convention {
	public class LGVGameConvention : LGVGameObject, ILGVGameConvention {
		
		public  LGGameBase				m_adapter					{ get; set;}

		private int						m_period			= 0;
		[SerializeField]
		private Text					m_timerLabel;
		private bool					m_shows				= false;

		protected LGMGameConvention m_model;

		private void Start() {
			m_adapter.finishReplace			();
		}
		
		public void show() {
			stop();

			m_shows		= true;

			m_period						= 60;
			
			if( m_timerLabel != null ) {
				// Integer division gives minutes and the remainder padded seconds, so 60 shows
				// "1:00" and 59 shows "0:59".
				m_timerLabel.text			= localizable( "game.game_will_exit", string.Empty ) + ( m_period / 60 ).ToString() + ":" + ( m_period % 60 ).ToString( "00" );
			}
			
			eventSign				( "LGVGameConventionUpdate" + gameObject.name, onTimer );
			// The event name includes the object's name, so two instances with the same name would
			// share one event.
			eventSchedule			( "LGVGameConventionUpdate" + gameObject.name, 0, 1000, 1000, this );
		}
		
		public bool isShow() {
			return m_shows;
		}

		public override void hide () {
			base.hide ();
			m_adapter.window.SetActiveConvention	( false );
		}
		
		public void stop() {
			eventUnsignAll				();
			eventUnschedule				( "LGVGameConventionUpdate" + gameObject.name );
		}
		
		private void onTimer( LGEvent e ) {
			
			m_period--;
			
			if ( m_timerLabel != null ){ 
				m_timerLabel.text			= localizable( "game.game_will_exit", string.Empty ) + ( m_period / 60 ).ToString() + ":" + ( m_period % 60 ).ToString( "00" );
			}
			
			if( m_period <= 0 ) {
				stop();
				onTimer();
			}
		}
		
		protected virtual void onTimer() {
			LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
			m_adapter.window.goBack						();
		}
		
		public void create() {
			onCreate						();
			
			show							();
		}
		
		protected virtual void onCreate() {
		}

		public void	destroy() {
			onDestroy						();
			
			stop							();
			
			Destroy							( gameObject );
		}
		
		protected virtual void onDestroy() {
		}
	}
}
