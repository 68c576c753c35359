/*
 * Shows a one-minute countdown that leaves the game when it ends. create runs the onCreate hook
 * and then show. show cancels any running timer, picks the direct child Text named "Label", sets
 * the count to 60 and schedules an event every 1000 that decrements the count and redraws the
 * label. At zero the timer stops, and onTimer() hides the picker modal and sends the window back.
 * destroy runs onDestroy, stops events and destroys the object.
 */
using UnityEngine;

using SELSALIO.Modules;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using NetSizeT = System.UInt32;

using UnityEngine.UI;

namespace SELSALIO.Game.Common.Convention {
	public class LGVGameCasinoConvention : LGVGameObject {
		
		public LGGameBase				m_adapter;

		private int						m_period			= 0;
		private Text					m_timerLabel		= null;
		private bool					m_shows				= false;

		protected LGVGameCasinoConvention m_model;

		private void Start() {
			// m_adapter must be assigned before Start runs, or this throws.
			m_adapter.finishReplace			();
		}
		
		public void show() {
			stop();

			m_shows		= true;
			
			Text[] texts = GetComponentsInChildren<Text>();
			for( int i=0; i<texts.Length; i++ ) {
				if( texts[i].gameObject.name == "Label" && texts[i].gameObject.transform.parent == gameObject.transform ) {
					m_timerLabel			= texts[i];
				}
			}
			m_period						= 60;
			
			if( m_timerLabel != null ) {
				// Drawn as "0." plus two digits: 60 shows "0.60", 5 shows "0.05".
				m_timerLabel.text			= localizable( "game.game_will_exit", string.Empty ) + "0." + m_period.ToString("00");
			}
			
			eventSign				( "LGVGameConventionUpdate" + gameObject.name, onTimer );
			eventSchedule			( "LGVGameConventionUpdate" + gameObject.name, 0, 1000, 1000, this );
		}
		
		public bool isShow() {
			return m_shows;
		}
		
		public void stop() {
			// Drops every event handler of this object, not only the timer.
			eventUnsignAll				();
			eventUnschedule				( "LGVGameConventionUpdate" + gameObject.name );
		}
		
		private void onTimer( LGEvent e ) {
			
			m_period--;
			
			if ( m_timerLabel != null ){ 
				m_timerLabel.text			= localizable( "game.game_will_exit", string.Empty ) + "0." + m_period.ToString("00");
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
