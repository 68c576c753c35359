/*
 * Runs the client's login session as a string-keyed state machine. The constructor registers five
 * states (close, open, sleep, disconnect, reconnect), a set of named conditions and a set of
 * paths; each path runs a list of conditions and moves the machine from one state to another.
 * Public calls such as logonGalvira, registration, remind, lastQuick or logout pack their input in
 * an LGData node and start a path. Step methods such as globalQuery, logonQuery or socketConnect
 * call conditionWork, do their step and end with conditionDone or conditionFail, often from an
 * HTTP, session-request or socket callback. Global and locator replies fill the service URL and
 * proxy lists, and logon or registration replies fill the credentials and the user profile. clean
 * drops per-connection state, while clear also wipes the login and destroys the HTTP pools;
 * outcomes reach the app as LGSession events and tracker events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Common.Sockets;

using SELSALIO.Models;

using SELSALIO.Modules;

namespace SELSALIO.Modules.Session
{
	//------------------------------------------------------------------------------
	// Session logon for LGSession
	//------------------------------------------------------------------------------
	public class LGNSession : LGObject
	{
		// all variables
		protected		LGStateMachine2										m_state;
		protected		int													m_cmd;

		/// <summary>
		/// Index into both proxy lists; -1 means no proxy is chosen, and proxySelect is the method
		/// that changes it.
		/// </summary>
		protected		int													m_proxyId;
		/// <summary>
		/// Parallel to m_proxyUrlSock: onLocatorQuery appends one HTTP and one socket address per
		/// proxy node, so one index selects a matching pair.
		/// </summary>
		protected		List <string>										m_proxyUrlHttp;
		protected		List <string>										m_proxyUrlSock;

		/// <summary>
		/// Global service URLs. The head entry is the current one (globalCurrent);
		/// globalConfigUpdate appends or prepends entries and globalReconfig rotates the head away.
		/// </summary>
		protected		List <string>										m_globalUrl;
		/// <summary>
		/// Time of the last cached global result, in LGCommon.now() units; 0 makes isGlobalExpire
		/// true, which forces a fresh query.
		/// </summary>
		protected		long												m_globalTime;
		/// <summary>
		/// How long a global result is reused before globalQuery asks again.
		/// </summary>
		protected		long												m_globalTimeout;
		/// <summary>
		/// Error of the last global result, replayed by globalQuery as long as the result has not
		/// expired.
		/// </summary>
		protected		long												m_globalError;

		/// <summary>
		/// Locator URLs, kept like m_globalUrl: the head is current and locatorReconfig rotates it.
		/// </summary>
		protected		List <string>										m_locatorUrl;
		/// <summary>
		/// Cache time, reuse span and cached error of the locator result, used by locatorQuery the
		/// same way as the global fields.
		/// </summary>
		protected		long												m_locatorTime;
		protected		long												m_locatorTimeout;
		protected		long												m_locatorError;
	
		/// <summary>
		/// Announcement and emergency flags read from the locator config; locatorQuery resets them
		/// to off when its result expires.
		/// </summary>
		protected		bool												m_announceShow;
		protected		long												m_announcePeriod;
		protected		bool												m_emergencyShow;

		protected 		const 	string										m_hshDefault										= "00000000";
		protected		const	string										m_lenDefault										= "00000000";
		protected		const	string										m_seqDefault										= "00000000";
		/// <summary>
		/// Returned by signMake whenever it rejects its input.
		/// </summary>
		protected		const	string										m_sgnDefault										= "0000000000000000";
		protected		const	string										m_sidDefault										= "00000000";
		protected		const	string										m_keyDefault										= "00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";

		protected		const	string										m_hshHeadDefault									= "x-mepspackhsh";
		protected		const	string										m_lenHeadDefault									= "x-mepspacklen";
		protected		const	string										m_seqHeadDefault									= "x-mepspackseq";
		protected		const	string										m_sgnHeadDefault									= "x-mepspacksgn";
		protected		const	string										m_cidHeadDefault									= "x-mepscmdid";
		protected		const	string										m_cptHeadDefault									= "x-mepscmdpath";
		protected		const	string										m_ctpHeadDefault									= "x-mepscmd";


		/// <summary>
		/// Set by sessionOpen and cleared at the end of clear; isOpen reports it.
		/// </summary>
		protected		bool												m_open;
		/// <summary>
		/// Turned true only by sessionReady, and false by sessionOpen and clear. isValid also needs
		/// an open object and a logged-on user.
		/// </summary>
		protected		bool												m_valid;

		/// <summary>
		/// Per-connection queues and tables. clean empties all of them together with the command
		/// counters, so none of them survives a sleep, wake or reconnect.
		/// </summary>
		protected		Queue												m_queueIn;
		protected		Queue												m_queueProc;
		protected		Queue												m_queueOut;

		protected		Hashtable											m_waiters;
		protected		Hashtable											m_requests;
		protected		Hashtable											m_responses;

		protected		Hashtable											m_commandIn;
		protected		Hashtable											m_commandOut;

		protected		long												m_commandId;
		protected		long												m_commandInId;
		protected		long												m_commandOutId;

		/// <summary>
		/// HTTP object pools. Busy entries are keyed by an int, free entries wait for reuse; clean
		/// cancels every busy one and moves it to the free list, and clear destroys the free lists.
		/// </summary>
		protected		Dictionary <int, LGHttpData>						m_buzyHttp;
		protected		List <LGHttpData>									m_freeHttp;
		protected		Dictionary <int, LGHttpPack>						m_buzyProxy;
		protected		List <LGHttpPack>									m_freeProxy;

		protected		long												m_requestTimeout;
		protected		long												m_commandTimeout;

		/// <summary>
		/// Set to now() by sessionReady; reset to 0 by clean and clear.
		/// </summary>
		protected		long												m_pingTime;
		protected		long												m_pingTimeout;

		/// <summary>
		/// Stamped with now() when the session goes to sleep and reset to 0 on wake. isExpire and
		/// wakeQuery compare the elapsed time with m_sleepTimeout.
		/// </summary>
		protected		long												m_sleepTime;
		protected		long												m_sleepTimeout;

		// session variables
		protected		long												m_seq;
		protected		long												m_unique;
		/// <summary>
		/// Socket created by socketOpen and closed and set to null by socketClose; isConnect treats
		/// null as not connected.
		/// </summary>
		protected		LGSocketPack										m_socket;
		/// <summary>
		/// Location path built from a logon or registration reply, such as /handle/room/table.
		/// sessionReady hands it out once as eventLocation and then sets it to null.
		/// </summary>
		protected		string												m_location;

		// country & geo
		protected		string												m_localIp;
		/// <summary>
		/// Client address and geo codes from the locator reply. logonQuery and registrationQuery
		/// send the geo codes with their session data.
		/// </summary>
		protected		long												m_localCountry;
		protected		long												m_localCity;
		protected		long												m_localLanguage;

		// session auth
		protected		string												m_hsh;
		/// <summary>
		/// Session credentials copied from a successful logon or registration reply. sleepQuery,
		/// wakeQuery, tokenQuery and logoutQuery send them back, and m_key is also used to decode
		/// the balance.
		/// </summary>
		protected		string												m_sid;
		protected		string												m_key;
		protected		string												m_version;

		// enter data
		protected		string												m_email;
		/// <summary>
		/// Server user id. Any value above 0 counts as logged on for isLogon and isValid.
		/// </summary>
		protected		int													m_user;
		/// <summary>
		/// True only when the logon request carried a user.guest attribute, and only the guest
		/// logon adds one.
		/// </summary>
		protected		bool												m_guest;
		protected		string												m_authdate;
		protected		string												m_authtime;
		protected		string												m_regdate;
		protected		string												m_regtime;
		
		protected		string												m_secret;
		/// <summary>
		/// Quick and gcid values stored by lastGcidQuery; clear resets them to null.
		/// </summary>
		protected		string												m_quick;
		protected		string												m_gcid;

		// auth user data		// null - no auth, not null - auth as user
		protected		string												m_login;
		/// <summary>
		/// Login and password decoded from a logon reply that included user.login.
		/// </summary>
		protected		string												m_password;
		
		// name & data
		protected		string												m_nick;
		protected		int													m_gender;
		protected		string												m_birthday;

		// location
		protected		int													m_language;
		protected		int													m_country;
		
		// avatar
		protected		int													m_avatar;
		protected		string												m_color;
		protected		int													m_status;
		
		/// <summary>
		/// setRating derives the three level fields from the rating, while logon and registration
		/// replies set only m_rating.
		/// </summary>
		protected		int													m_rating;
		protected		int													m_level;
		protected		int													m_levelNext;
		protected		int													m_levelNextProgress;

		/// <summary>
		/// Decoded with m_key by onBalanceQuery and onBalanceUpdate; isBalanceLow compares it with
		/// 5000.
		/// </summary>
		protected		long												m_balance;

		protected		string												m_urlAuth											= "auth.portal.example";
		protected		string												m_urlCgi											= "cgi.portal.example";
		protected		string												m_urlImg											= "img.portal.example";
		protected		string												m_urlPs												= "ps.portal.example";

		// session object
		public			LGNSession() : base()
		{
			// session machine
			m_state																		= new LGStateMachine2				("LGNSession.machine");
			// States are registered first, because the conditions and paths below refer to them by
			// name.
			m_state.																	stateNew							(m_stClose);
			m_state.																	stateNew							(m_stOpen);
			m_state.																	stateNew							(m_stSleep);
			m_state.																	stateNew							(m_stDisconnect);
			m_state.																	stateNew							(m_stReconnect);
			// Conditions registered without a second argument get the machine's default limit. The
			// others pass a timeout value: 15000 for lookups, profile, balance, sleep, wake and
			// socket close, and 25000 for register and logon steps.
			m_state.																	conditionNew						(m_ctSessionOpen);
			m_state.																	conditionNew						(m_ctSessionCreate);
			m_state.																	conditionNew						(m_ctSessionRestore);
			m_state.																	conditionNew						(m_ctSessionSleep);
			m_state.																	conditionNew						(m_ctSessionWake);
			m_state.																	conditionNew						(m_ctSessionReady);
			m_state.																	conditionNew						(m_ctSessionLogout);
			m_state.																	conditionNew						(m_ctSessionLost);
			m_state.																	conditionNew						(m_ctSessionClose);
			m_state.																	conditionNew						(m_ctGlobalQuery, 		15000);
			m_state.																	conditionNew						(m_ctLocatorQuery, 		15000);
			m_state.																	conditionNew						(m_ctLastQuery, 		15000);
			m_state.																	conditionNew						(m_ctRemindQuery, 		15000);
			m_state.																	conditionNew						(m_ctRegisterQuery, 	25000);
			m_state.																	conditionNew						(m_ctLogonGuestQuery, 	25000);
			m_state.																	conditionNew						(m_ctLogonGalviraQuery, 		25000);
			m_state.																	conditionNew						(m_ctLogonQuickQuery, 	25000);
			m_state.																	conditionNew						(m_ctLogonGamecenterQuery, 		25000);
			m_state.																	conditionNew						(m_ctLogonExternalQuery, 		25000);
			m_state.																	conditionNew						(m_ctLogonLastQuery, 	25000);
			m_state.																	conditionNew						(m_ctBalanceQuery, 		15000);
			m_state.																	conditionNew						(m_ctProfileQuery, 		15000);
			m_state.																	conditionNew						(m_ctLogoutQuery);
			m_state.																	conditionNew						(m_ctSleepQuery, 		15000);
			m_state.																	conditionNew						(m_ctWakeQuery, 		15000);
			m_state.																	conditionNew						(m_ctSocketOpen);
			m_state.																	conditionNew						(m_ctSocketConnect);
			m_state.																	conditionNew						(m_ctSocketDisconnect);
			m_state.																	conditionNew						(m_ctSocketReconnect);
			m_state.																	conditionNew						(m_ctSocketClose, 		15000);
			// Each condition's event goes to a handler that logs the machine position and returns
			// unless that condition is running.
			eventSign																	(m_state.conditionEvent(m_ctSessionOpen), 			new Action <LGEvent> (onEventSessionOpen));
			eventSign																	(m_state.conditionEvent(m_ctSessionCreate), 			new Action <LGEvent> (onEventSessionCreate));
			eventSign																	(m_state.conditionEvent(m_ctSessionRestore), 			new Action <LGEvent> (onEventSessionRestore));
			eventSign																	(m_state.conditionEvent(m_ctSessionSleep), 			new Action <LGEvent> (onEventSessionSleep));
			eventSign																	(m_state.conditionEvent(m_ctSessionWake), 			new Action <LGEvent> (onEventSessionWake));
			eventSign																	(m_state.conditionEvent(m_ctSessionReady), 			new Action <LGEvent> (onEventSessionReady));
			eventSign																	(m_state.conditionEvent(m_ctSessionLogout), 			new Action <LGEvent> (onEventSessionLogout));
			eventSign																	(m_state.conditionEvent(m_ctSessionLost), 			new Action <LGEvent> (onEventSessionLost));
			eventSign																	(m_state.conditionEvent(m_ctSessionClose), 			new Action <LGEvent> (onEventSessionClose));
			eventSign																	(m_state.conditionEvent(m_ctGlobalQuery), 			new Action <LGEvent> (onEventGlobalQuery));
			eventSign																	(m_state.conditionEvent(m_ctLocatorQuery), 			new Action <LGEvent> (onEventLocatorQuery));
			eventSign																	(m_state.conditionEvent(m_ctLastQuery), 			new Action <LGEvent> (onEventLastQuery));
			eventSign																	(m_state.conditionEvent(m_ctRemindQuery), 			new Action <LGEvent> (onEventRemindQuery));
			eventSign																	(m_state.conditionEvent(m_ctRegisterQuery), 			new Action <LGEvent> (onEventRegisterQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonGuestQuery), 			new Action <LGEvent> (onEventLogonGuestQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonGalviraQuery), 			new Action <LGEvent> (onEventLogonGalviraQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonQuickQuery), 			new Action <LGEvent> (onEventLogonQuickQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonGamecenterQuery), 			new Action <LGEvent> (onEventLogonGamecenterQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonExternalQuery), 			new Action <LGEvent> (onEventLogonExternalQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogonLastQuery), 			new Action <LGEvent> (onEventLogonLastQuery));
			eventSign																	(m_state.conditionEvent(m_ctBalanceQuery), 			new Action <LGEvent> (onEventBalanceQuery));
			eventSign																	(m_state.conditionEvent(m_ctProfileQuery), 			new Action <LGEvent> (onEventProfileQuery));
			eventSign																	(m_state.conditionEvent(m_ctLogoutQuery), 			new Action <LGEvent> (onEventLogoutQuery));
			eventSign																	(m_state.conditionEvent(m_ctSleepQuery), 			new Action <LGEvent> (onEventSleepQuery));
			eventSign																	(m_state.conditionEvent(m_ctWakeQuery), 			new Action <LGEvent> (onEventWakeQuery));
			eventSign																	(m_state.conditionEvent(m_ctSocketOpen), 			new Action <LGEvent> (onEventSocketOpen));
			eventSign																	(m_state.conditionEvent(m_ctSocketConnect), 			new Action <LGEvent> (onEventSocketConnect));
			eventSign																	(m_state.conditionEvent(m_ctSocketDisconnect), 			new Action <LGEvent> (onEventSocketDisconnect));
			eventSign																	(m_state.conditionEvent(m_ctSocketReconnect), 			new Action <LGEvent> (onEventSocketReconnect));
			eventSign																	(m_state.conditionEvent(m_ctSocketClose), 			new Action <LGEvent> (onEventSocketClose));
			// Each path gets its name, its condition list (the m_ps strings), two empty strings
			// and an optional timeout; the close path has none.
			m_state.																	pathNew								(m_ptClose, 			m_psClose, 			    string.Empty, string.Empty);
			m_state.																	pathNew								(m_ptLast, 			m_psLast, 			    string.Empty, string.Empty,		15000);
			m_state.																	pathNew								(m_ptRemind, 			m_psRemind, 			    string.Empty, string.Empty,		15000);
			m_state.																	pathNew								(m_ptRegister, 			m_psRegister, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonGuest, 			m_psLogonGuest, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonGalvira, 			m_psLogonGalvira, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonQuick, 			m_psLogonQuick, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonGamecenter, 			m_psLogonGamecenter, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonExternal, 			m_psLogonExternal, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogonLast, 			m_psLogonLast, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptLogout, 			m_psLogout, 			    string.Empty, string.Empty,		35000);
			m_state.																	pathNew								(m_ptSleep, 			m_psSleep, 			    string.Empty, string.Empty,		15000);
			m_state.																	pathNew								(m_ptWake, 			m_psWake, 			    string.Empty, string.Empty,		15000);
			m_state.																	pathNew								(m_ptDisconnect, 			m_psDisconnect, 			    string.Empty, string.Empty,		15000);
			m_state.																	pathNew								(m_ptReconnect, 			m_psReconnect, 			    string.Empty, string.Empty,		20000);
			m_state.																	pathNew								(m_ptLost, 			m_psLost, 			    string.Empty, string.Empty,		15000);
			// Close may start from any state, including close itself, and always ends in close.
			m_state.																	pathAdd								(m_ptClose, 			m_stClose, 	m_stClose);
			m_state.																	pathAdd								(m_ptClose, 			m_stOpen, 	m_stClose);
			m_state.																	pathAdd								(m_ptClose, 			m_stSleep, 	m_stClose);
			m_state.																	pathAdd								(m_ptClose, 			m_stDisconnect, 	m_stClose);
			m_state.																	pathAdd								(m_ptClose, 			m_stReconnect, 	m_stClose);
			// Lost is accepted from every state except close and also ends in close.
			m_state.																	pathAdd								(m_ptLost, 			m_stOpen, 	m_stClose);
			m_state.																	pathAdd								(m_ptLost, 			m_stSleep, 	m_stClose);
			m_state.																	pathAdd								(m_ptLost, 			m_stDisconnect, 	m_stClose);
			m_state.																	pathAdd								(m_ptLost, 			m_stReconnect, 	m_stClose);
			// Last and remind run from close and stay in close; their end handlers then start the
			// close path.
			m_state.																	pathAdd								(m_ptLast, 			m_stClose, 	m_stClose);
			m_state.																	pathAdd								(m_ptRemind, 			m_stClose, 	m_stClose);
			// Registration and every logon kind lead from close to open, so pathBegin accepts them
			// only on a closed session.
			m_state.																	pathAdd								(m_ptRegister, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonGuest, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonQuick, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonExternal, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonGalvira, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonGamecenter, 			m_stClose, 	m_stOpen);
			m_state.																	pathAdd								(m_ptLogonLast, 			m_stClose, 	m_stOpen);
			// Logout ends an open session. Sleep and wake move between open and sleep, and
			// disconnect and reconnect pass through the disconnect state back to open.
			m_state.																	pathAdd								(m_ptLogout, 			        m_stOpen, 	m_stClose);
			m_state.																	pathAdd								(m_ptSleep, 			        m_stOpen, 	m_stSleep);
			m_state.																	pathAdd								(m_ptWake, 			            m_stSleep, 	m_stOpen);
			m_state.																	pathAdd								(m_ptDisconnect, 			    m_stOpen, 	m_stDisconnect);
			m_state.																	pathAdd								(m_ptReconnect, 			    m_stDisconnect, 	m_stOpen);
			// Begin handlers act only while their path is running; end handlers act only after it
			// has stopped.
			eventSign																	(m_state.pathEventBegin(m_ptClose), new Action<LGEvent> (onEventCloseBegin));
			eventSign																	(m_state.pathEventEnd(m_ptClose), 	new Action<LGEvent> (onEventCloseEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLast), new Action<LGEvent> (onEventLastBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLast), 	new Action<LGEvent> (onEventLastEnd));
			eventSign																	(m_state.pathEventBegin(m_ptRegister), new Action<LGEvent> (onEventRegisterBegin));
			eventSign																	(m_state.pathEventEnd(m_ptRegister), 	new Action<LGEvent> (onEventRegisterEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonGuest), new Action<LGEvent> (onEventLogonGuestBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonGuest), 	new Action<LGEvent> (onEventLogonGuestEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonQuick), new Action<LGEvent> (onEventLogonQuickBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonQuick), 	new Action<LGEvent> (onEventLogonQuickEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonExternal), new Action<LGEvent> (onEventLogonExternalBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonExternal), 	new Action<LGEvent> (onEventLogonExternalEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonGalvira), new Action<LGEvent> (onEventLogonGalviraBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonGalvira), 	new Action<LGEvent> (onEventLogonGalviraEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonGamecenter), new Action<LGEvent> (onEventLogonGamecenterBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonGamecenter), 	new Action<LGEvent> (onEventLogonGamecenterEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogonLast), new Action<LGEvent> (onEventLogonLastBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogonLast), 	new Action<LGEvent> (onEventLogonLastEnd));
			eventSign																	(m_state.pathEventBegin(m_ptLogout), new Action<LGEvent> (onEventLogoutBegin));
			eventSign																	(m_state.pathEventEnd(m_ptLogout), 	new Action<LGEvent> (onEventLogoutEnd));
			eventSign																	(m_state.pathEventBegin(m_ptSleep), new Action<LGEvent> (onEventSleepBegin));
			eventSign																	(m_state.pathEventEnd(m_ptSleep), 	new Action<LGEvent> (onEventSleepEnd));
			eventSign																	(m_state.pathEventBegin(m_ptWake), new Action<LGEvent> (onEventWakeBegin));
			eventSign																	(m_state.pathEventEnd(m_ptWake), 	new Action<LGEvent> (onEventWakeEnd));
			eventSign																	(m_state.pathEventBegin(m_ptDisconnect), new Action<LGEvent> (onEventDisconnectBegin));
			eventSign																	(m_state.pathEventEnd(m_ptDisconnect), 	new Action<LGEvent> (onEventDisconnectEnd));
			eventSign																	(m_state.pathEventBegin(m_ptReconnect), new Action<LGEvent> (onEventReconnectBegin));
			eventSign																	(m_state.pathEventEnd(m_ptReconnect), 	new Action<LGEvent> (onEventReconnectEnd));
			// The lost path's begin and end only produce the shared log line.
			eventSign																	(m_state.pathEventBegin(m_ptLost), new Action<LGEvent> (onEventDefault));
			eventSign																	(m_state.pathEventEnd(m_ptLost), 	new Action<LGEvent> (onEventDefault));

			
			// variables
			m_proxyId																	= -1;
			
			// No announcement or emergency is shown until a locator result sets these flags.
			m_announceShow																= false;
			m_announcePeriod															= 0;
			m_emergencyShow																= false;
			
			// A new object is neither open nor valid until sessionOpen runs.
			m_open																		= false;
			m_valid																		= false;

			// session
			m_hsh																		= null;
			// Credentials stay null until a logon or registration succeeds.
			m_sid																		= null;
			m_key																		= null;
			m_seq																		= 0;
			m_unique																	= 0;

			// localizator
			m_localIp																	= "0.0.0.0";
			// Geo codes stay 0 until onLocatorQuery reads them.
			m_localCountry																= 0;
			m_localCity																	= 0;
			m_localLanguage																= 0;

			// enter data
			m_user																		= 0;
			m_guest																		= false;
			m_quick																		= null;
			m_gcid																		= null;
			m_secret																	= null;
			m_login																		= null;
			m_password																	= null;
			
			// name & data
			m_nick																		= null;
			m_gender																	= 0;
			m_birthday																	= null;
			
			// location
			m_language																	= 0;
			m_country																	= 0;

			// avatar
			m_avatar																	= 0;
			m_color																		= null;
			m_status																	= 0;

			m_rating																	= 0;
			m_level																		= 0;
			m_levelNext																	= 0;
			m_levelNextProgress															= 0;
			
			
			m_location																	= null;
			
			m_balance																	= 0;
			
			m_authdate																	= null;
			m_authtime																	= null;
			m_regdate																	= null;
			m_regtime																	= null;
			
			// Command counters start at 0; clean sets them back to 0 for every new connection.
			m_commandId																	= 0;
			m_commandInId																= 0;
			m_commandOutId																= 0;

			// No socket exists until socketOpen runs.
			m_socket																	= null;

			m_requestTimeout															= 50000;
			m_commandTimeout															= 35000;
			
			// The global result is reused for 300000 units of LGCommon.now() and the locator
			// result below for 30000.
			m_globalTimeout																= 300000;
			m_globalTime																= 0;
			m_globalError																= LGMError.errorNone;
			
			m_locatorTimeout															= 30000;
			m_locatorTime																= 0;
			m_locatorError																= LGMError.errorNone;
			
			// ping time
			m_pingTimeout																= 150000;
			m_pingTime																	= 0;

			// sleep time
			m_sleepTimeout																= 150000;
			m_sleepTime																	= 0;
		}

		// signature
		static public	string signMake												(int len, int seq, string sid, string key)
		{
			// Builds a hex signature from the length, sequence number, session id and key. It
			// folds them with XOR into eight values, one per session-id character, and prints each
			// one as two upper-case hex digits. Null input returns m_sgnDefault instead of
			// throwing.
			if(sid == null || key == null)
			{
				return m_sgnDefault;
			}

			// Only a non-negative sequence, an 8-character sid and a 128-character key are signed.
			// Because l1 is then always 8, only the first 8 of the 16 slots in s are used.
			if(seq < 0 || sid.Length != 8 || key.Length != 128)
			{
				return m_sgnDefault;
			}


			int [] s																	= new int [16];

			// The "00000000" format pads to at least eight digits: 5 becomes "00000005", but
			// 123456789 stays nine digits and a negative len gets a leading sign, so l2 can exceed
			// 8.
			string s2																	= len.ToString("00000000");
			string s3																	= seq.ToString("00000000");

			int l1																		= sid.Length;
			int l2																		= s2.Length;
			int l3																		= s3.Length;
			int l4																		= key.Length;
			
			// The last digit of the padded sequence seeds the mix. For seq 7 it is the character
			// '7', code 55, so every s[i] starts as sid[i] XOR 55.
			int a3																		= s3[l3 - 1];
			for(int i = 0; i < l1; i++)
			{
				s[i]																	= sid[i] ^ a3;
			}
			
			
			if(l2 > 0)
			{
				// Looping to the longer of the two lengths with modulo indexes folds in every
				// character. With l2 = 8 each slot gets one digit of len; with a nine-digit len,
				// slot 0 gets both the first and the ninth digit.
				int l																	= (l2 > l1) ? l2 : l1;
				for(int i = 0; i < l; i++)
				{
					s[i %l1]															^= s2[i %l2];
				}
			}
			
			if(l3 > 0)
			{
				int l																	= (l3 > l1) ? l3 : l1;
				for(int i = 0; i < l; i++)
				{
					s[i %l1]															^= s3[i %l3];
				}
			}
			
			if(l4 > 0)
			{
				int l																	= (l4 > l1) ? l4 : l1;
				// The 128 key characters fold into the 8 slots, so slot i is XORed with key
				// characters i, i+8, i+16 and so on, sixteen in all.
				for(int i = 0; i < l; i++)
				{
					s[i %l1]															^= key[i %l4];
				}
			}
			
			
			string	s4																	= string.Empty;
			for(int i = 0; i < l1; i++)
			{
				int l																	= s[i];
				// Values under 16 get a leading zero so every slot prints as two hex digits. With
				// character codes under 128 no slot reaches 128, so the result has 16 characters.
				string hex                                                              = ((l < 16) ? "0" : string.Empty) + l.ToString("X");
				s4 																		+= hex;
			}
			
			// ToString("X") already gives upper case; ToUpper keeps the result in the same form
			// that signCheck compares against.
			return s4.ToUpper();
		}
		static public	bool signCheck												(int len, int seq, string sid, string key, string sign)
		{
			// Recomputes the signature and compares it by plain string equality, so case matters.
			// Input that signMake rejects matches only a sign equal to m_sgnDefault.
			return signMake(len, seq, sid, key) == sign;
		}
		
		// session check
		protected	void											clear			()
		{
			// send event to parent objects
			if(isValid())
			{
				// clear tears the whole session down. It reports logout only if the session was
				// valid and always reports close, then wipes user and credential fields, runs
				// clean and destroys the pooled HTTP objects. m_valid is already false when
				// eventLogout fires.
				m_valid																= false;
				eventSend															(LGSession.eventLogout,		this, LGMError.errorNone);
			}
			else
			{
				m_valid																= false;
			}
			// Both events fire before any field is wiped, so their handlers can still read the
			// user data of the session that is ending.
			eventSend																(LGSession.eventClose,		this, LGMError.errorNone);
			
			
			// From here on every credential and profile field returns to its constructor value.
			m_hsh																	= null;
			m_sid																	= null;
			m_key																	= null;

			m_pingTime																= 0;
			m_sleepTime																= 0;
			
			m_seq																	= 0;
			m_unique																= 0;
			
			m_user																	= 0;
			m_guest																	= false;
			m_quick																	= null;
			m_gcid																	= null;
			m_secret																= null;
			m_login																	= null;
			m_password																= null;
			
			m_nick																	= null;
			m_gender																= 0;
			m_birthday																= null;
			
			m_language																= 0;
			m_country																= 0;
			
			m_avatar																= 0;
			m_color																	= null;
			m_status																= 0;
			
			m_rating																= 0;
			m_level																	= 0;
			m_levelNext																= 0;
			m_levelNextProgress														= 0;
			
			m_location																= null;
			
			m_balance																= 0;
			
			m_authdate																= null;
			m_authtime																= null;
			m_regdate																= null;
			m_regtime																= null;

			// destroy
			clean																	();

			// destroy http
			while(m_freeHttp.Count > 0)
			{
				// clean has just moved every busy HTTP object into the free lists, so destroying
				// the free lists here releases all of them. Calling clean after these loops would
				// refill the free lists.
				LGHttpData http														= m_freeHttp[0];
				http.																destroy();
				m_freeHttp.RemoveAt													(0);
			}
			
			while(m_freeProxy.Count > 0)
			{
				LGHttpPack http														= m_freeProxy[0];
				http.																destroy();
				m_freeProxy.RemoveAt												(0);
			}

			// flag
			m_open																	= false;
		}
		
		protected		void						clean			()
		{
			// clear in/out packs
			m_queueIn.																Clear();
			// clean drops everything tied to the current connection but keeps the login. It
			// empties the queues, the waiter, request and response tables and the command tables,
			// and sets counters and ping/sleep times to 0. Busy HTTP objects are cancelled and
			// returned to the free pools; sessionSleep, wakeQuery and socketReconnect call it on
			// their own.
			m_queueProc.															Clear();
			m_queueOut.																Clear();
			
			m_waiters.																Clear();
			m_requests.																Clear();
			m_responses.															Clear();
			
			m_commandIn.															Clear();
			m_commandOut.															Clear();

			// Command ids restart at 0 for the next connection.
			m_commandId																= 0;
			m_commandInId															= 0;
			m_commandOutId															= 0;

			m_pingTime																= 0;
			// sessionSleep stamps m_sleepTime only after calling clean, because this line resets
			// it.
			m_sleepTime																= 0;
			
			// clear http
			LGHttpData[] buzyHttp													= new LGHttpData[m_buzyHttp.Count];
			// The values are copied to an array first and the dictionary is cleared only after the
			// loop, so each busy object is cancelled exactly once.
			m_buzyHttp.																Values.CopyTo(buzyHttp, 0);
			for(int i = 0; i < buzyHttp.Length; i++)
			{
				LGHttpData http														= buzyHttp[i];
				http.																cancel();
				// Cancelled objects go back to the free list for reuse rather than being
				// destroyed; only clear destroys them.
				m_freeHttp.															Add(http);
			}
			m_buzyHttp.																Clear();
			
			LGHttpPack[] buzyProxy													= new LGHttpPack[m_buzyProxy.Count];
			m_buzyProxy.															Values.CopyTo(buzyProxy, 0);
			for(int i = 0; i < buzyProxy.Length; i++)
			{
				LGHttpPack http														= buzyProxy[i];
				http.																cancel();
				m_freeProxy.														Add(http);
			}
			m_buzyProxy.															Clear();
		}
		
		// stop
		public		bool				ban				()
		{
			// ban only reports its event; unlike block, kill and drop it neither fails the path
			// nor closes the session.
			eventSend																(LGSession.eventBan,			this, LGMError.errorNone);
			return true;
		}
		public		bool				block			()
		{
			// block, kill and drop share one pattern. They fail the running path with their own
			// error code, report the matching event and then start the close path; the result is
			// false when pathBegin refuses.
			m_state.																pathFail((int) LGMError.errorUserBlock);
			eventSend																(LGSession.eventBlock,			this, LGMError.errorNone);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		public		bool				kill			()
		{
			m_state.																pathFail((int) LGMError.errorUserKill);
			eventSend																(LGSession.eventKill,			this, LGMError.errorNone);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		public		bool				drop			()
		{
			m_state.																pathFail((int) LGMError.errorUserDrop);
			eventSend																(LGSession.eventDrop,			this, LGMError.errorNone);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		public		bool				lost			()
		{
			// The parameterless forms of lost and interrupt use LGSession.errorLost.
			return lost																(LGSession.errorLost);
		}
		public		bool				lost			(int error)
		{
			// Fails the running path with the given code and starts the lost path. That path
			// closes the socket and the session and is accepted from any state but close.
			m_state.																pathFail(error);
			eventSend																(LGSession.eventLost,			this, LGMError.errorNone);
			if(!m_state.pathBegin													(m_ptLost))
			{
				return false;
			}
			return true;
		}
		public 		bool 				interrupt		()
		{
			return interrupt														(LGSession.errorLost);
		}
		public 		bool 				interrupt		(int error)
		{
			// interrupt fails the running path and starts close; the overloads differ only in how
			// many events they send first, each carrying the error.
			m_state.																pathFail(error);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		public 		bool 				interrupt		(long error, string event1)
		{
			// The long error is cast to int for the machine but passed unchanged to the event.
			m_state.																pathFail((int) error);
			eventSend																(event1, 		this, error);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		public 		bool 				interrupt		(int error, string event1, string event2)
		{
			m_state.																pathFail(error);
 			eventSend																(event1,		this, error);
			eventSend																(event2,		this, error);
			if(!m_state.pathBegin													(m_ptClose))
			{
				return false;
			}
			return true;
		}
		
		public		bool				isOpen			()
		{
			return m_open;
		}
		public		bool				isValid			()
		{
			// Valid needs all three: open, a user id above 0, and m_valid, which only sessionReady
			// sets.
			return isOpen() && isLogon() && m_valid;
		}
		public		bool				isLogon			()
		{
			return m_user > 0;
		}
		public		bool				isGuest			()
		{
			return m_guest;
		}

		public		bool				isActive		()
		{
			// Active and sleeping are read from the machine's current state, not from the m_open
			// or m_valid flags.
			return m_state.															stateIsCurrent(m_stOpen);
		}
		public		bool				isConnect		()
		{
			// A missing socket counts as not connected.
			return (m_socket == null) ? false : m_socket.isConnect();
		}
		public		bool				isSleep			()
		{
			return m_state.															stateIsCurrent(m_stSleep);
		}
		/// <summary>
		/// Expired means closed, not logged on, or asleep longer than m_sleepTimeout. For example,
		/// a sleep stamped at 1000 expires once now() passes 151000 with the default timeout.
		/// </summary>
		public		bool				isExpire		()
		{
			if(!isOpen())
			{
				return true;
			}
			if(!isLogon())
			{
				return true;
			}
			if(m_sleepTime > 0 && LGCommon.now() - m_sleepTime > m_sleepTimeout)
			{
				return true;
			}
			return false;
		}
		public		bool				isEmergency		()
		{
			return m_emergencyShow;
		}
		public		bool				isAnnounce		()
		{
			return m_announceShow;
		}
		public		long				announcePeriod	()
		{
			return m_announcePeriod;
		}
		
		/// <summary>
		/// Picks the proxy pair for the next connection and returns its index, or -1 when no HTTP
		/// proxy is known.
		/// </summary>
		protected		long											proxySelect		()
		{
			if(m_proxyUrlHttp.Count == 0)
			{
				return m_proxyId												= -1;
			}
			
			// A random pick happens only with at least two proxies and lists of equal length;
			// otherwise index 0 is used.
			if(m_proxyUrlHttp.Count > 1 && m_proxyUrlHttp.Count == m_proxyUrlSock.Count)
			{
				int proxyId														= -1;
				// Up to 20 draws try to get an index other than the current one. With proxies 0..2
				// and current 1, the first draw of 0 or 2 wins; if all 20 draws give 1, the last
				// draw is kept.
				for(int i = 0; i < 20; i++)
				{
					proxyId														= LGCommon.getRnd(0, m_proxyUrlHttp.Count);
					if(proxyId != m_proxyId && proxyId >= 0 && proxyId < m_proxyUrlHttp.Count)
					{
						break;
					}
				}
				m_proxyId														= proxyId;
			}
			else
			{
				m_proxyId														= 0;
			}
			
			// Any index outside either list falls back to 0. If the socket list is empty this
			// still leaves 0, which isProxySelect then rejects.
			if(m_proxyId >= m_proxyUrlHttp.Count || m_proxyId >= m_proxyUrlSock.Count || m_proxyId < 0)
			{
				m_proxyId														= 0;
			}
			return m_proxyId;
		}
		
		protected		string										proxyUrlHttp	()
		{
			// An unselected or out-of-range index gives an empty string rather than an exception.
			if(m_proxyId < 0 || m_proxyId >= m_proxyUrlHttp.Count)
			{
				return string.Empty;
			}
			return m_proxyUrlHttp[m_proxyId];
		}
		protected		string										proxyUrlSock	()
		{
			if(m_proxyId < 0 || m_proxyId >= m_proxyUrlSock.Count)
			{
				return string.Empty;
			}
			return m_proxyUrlSock[m_proxyId];
		}
		/// <summary>
		/// True only when m_proxyId points into both lists. onLocatorQuery turns false into
		/// errorSessionEmergency.
		/// </summary>
		protected		bool										isProxySelect	()
		{
			if(m_proxyId < 0)
			{
				return false;
			}
			if(m_proxyId >= m_proxyUrlHttp.Count || m_proxyId >= m_proxyUrlSock.Count)
			{
				return false;
			}
			return true;
		}
        
        #region EVENTS
		// enter events
		protected		void				onEventDefault			(LGEvent e)
		{
			// Shared log line for machine events: current state, running path and next state,
			// followed by the event name.
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
		}
		protected		void				onEventCloseBegin			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			// Begin handlers go on only while their path is actually running; for the close path
			// nothing more happens at begin or end.
			if(!m.pathIsRun(m_ptClose))
			{
				return;
			}
			
			
		}
		protected		void				onEventCloseEnd				(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			// End handlers go on only once their path has stopped running.
			if(m.pathIsRun(m_ptClose))
			{
				return;
			}
			
			
		}
		// last query
		protected		void				onEventLastBegin			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLast))
			{
				return;
			}
			
		}
		protected		void				onEventLastEnd				(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			// ptLast starts and ends in the close state, so once it stops the close path is
			// started, which runs socket close and session close.
			if(m.pathIsRun(m_ptLast))
			{
				return;
			}
			
			m_state.																pathBegin(m_ptClose);
		}
		// remind query
		protected		void				onEventRemindBegin			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptRemind))
			{
				return;
			}
			
			LGData remind														= (LGData) e.m_data;
		}
		protected		void				onEventRemindEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptRemind))
			{
				return;
			}
			
			// As with ptLast, the remind path stays in close and is followed by the close path.
			m_state.															pathBegin(m_ptClose);
		}
		// register query
		protected		void				onEventRegisterBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptRegister))
			{
				return;
			}
		}
		protected		void				onEventRegisterEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptRegister))
			{
				return;
			}
			
			// End handlers of the register, logon, logout, sleep, wake and reconnect paths check
			// e.isError but take no further action.
			if(e.isError())
			{
			}
		}
		// logon guest query
		protected		void				onEventLogonGuestBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonGuest))
			{
				return;
			}
		}
		protected		void				onEventLogonGuestEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonGuest))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logon quick query
		protected		void				onEventLogonQuickBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonQuick))
			{
				return;
			}
		}
		protected		void				onEventLogonQuickEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonQuick))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logon external query
		protected		void				onEventLogonExternalBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonExternal))
			{
				return;
			}
		}
		protected		void				onEventLogonExternalEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonExternal))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logon galvira query
		protected		void				onEventLogonGalviraBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonGalvira))
			{
				return;
			}
		}
		protected		void				onEventLogonGalviraEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonGalvira))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logon gamecenter query
		protected		void				onEventLogonGamecenterBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonGamecenter))
			{
				return;
			}
		}
		protected		void				onEventLogonGamecenterEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonGamecenter))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logon last query
		protected		void				onEventLogonLastBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogonLast))
			{
				return;
			}
		}
		protected		void				onEventLogonLastEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogonLast))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// logout query
		protected		void				onEventLogoutBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLogout))
			{
				return;
			}
		}
		protected		void				onEventLogoutEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLogout))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// sleep/wake
		protected		void				onEventSleepBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptSleep))
			{
				return;
			}
		}
		protected		void				onEventSleepEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptSleep))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		protected		void				onEventWakeBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptWake))
			{
				return;
			}
		}
		protected		void				onEventWakeEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptWake))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		// disconnect/reconnect
		protected		void				onEventDisconnectBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptDisconnect))
			{
				return;
			}
		}
		protected		void				onEventDisconnectEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptDisconnect))
			{
				return;
			}
			
			// When disconnect ends with an error the session is closed. Otherwise reconnect
			// starts, which runs socket reconnect, session ready and session restore.
			if(e.isError())
			{
				m_state.														pathBegin(m_ptClose);
			}
			else
			{
				m_state.														pathBegin(m_ptReconnect);
			}
		}
		protected		void				onEventReconnectBegin		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptReconnect))
			{
				return;
			}
		}
		protected		void				onEventReconnectEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptReconnect))
			{
				return;
			}
			
			if(e.isError())
			{
			}
		}
		protected		void				onEventLostBegin			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.pathIsRun(m_ptLost))
			{
				return;
			}
		}
		protected		void				onEventLostEnd			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(m.pathIsRun(m_ptLost))
			{
				return;
			}
			
			// Once the lost path has stopped with an error, the close path is started.
			if(e.isError())
			{
				m_state.														pathBegin(m_ptClose);
			}
		}
		protected		void				onEventSessionOpen	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			// Condition handlers only log the machine position and check that their own condition
			// is running.
			if(!m.conditionIsRun(m_ctSessionOpen))
			{
				return;
			}
			
		}
		protected		void				onEventSessionCreate	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionCreate))
			{
				return;
			}
		}
		protected		void				onEventSessionReady	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionReady))
			{
				return;
			}
		}
		protected		void				onEventSessionRestore	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionRestore))
			{
				return;
			}
		}
		protected		void				onEventSessionSleep	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionSleep))
			{
				return;
			}
		}
		protected		void				onEventSessionWake	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionWake))
			{
				return;
			}
		}
		protected		void				onEventSessionLogout	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionLogout))
			{
				return;
			}
		}
		protected		void				onEventSessionLost	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionLost))
			{
				return;
			}
		}
		protected		void				onEventSessionClose	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSessionClose))
			{
				return;
			}
		}
		protected		void				onEventGlobalQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctGlobalQuery))
			{
				return;
			}
		}
		protected		void				onEventLocatorQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLocatorQuery))
			{
				return;
			}
		}
		protected		void				onEventLastQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLastQuery))
			{
				return;
			}

			LGData remind														= (LGData) e.m_data;
		}
		protected		void				onEventRemindQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctRemindQuery))
			{
				return;
			}

			LGData remind														= (LGData) e.m_data;
		}
		protected		void				onEventRegisterQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctRegisterQuery))
			{
				return;
			}
			
			LGData registration													= (LGData) e.m_data;
		}
		protected		void				onEventLogonGuestQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonGuestQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventLogonGalviraQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonGalviraQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventLogonQuickQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonQuickQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventLogonGamecenterQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonGamecenterQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventLogonExternalQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonExternalQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventLogonLastQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogonLastQuery))
			{
				return;
			}
			
			LGData logon														= (LGData) e.m_data;
		}
		protected		void				onEventBalanceQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctBalanceQuery))
			{
				return;
			}
		}
		protected		void				onEventProfileQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctProfileQuery))
			{
				return;
			}
		}
		protected		void				onEventLogoutQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctLogoutQuery))
			{
				return;
			}
		}
		protected		void				onEventSleepQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSleepQuery))
			{
				return;
			}
		}
		protected		void				onEventWakeQuery	(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctWakeQuery))
			{
				return;
			}
		}
		
		protected		void				onEventSocketOpen			(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSocketOpen))
			{
				return;
			}
		}
		protected		void				onEventSocketConnect		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSocketConnect))
			{
				return;
			}
		}
		protected		void				onEventSocketDisconnect		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSocketDisconnect))
			{
				return;
			}
		}
		protected		void				onEventSocketReconnect		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSocketReconnect))
			{
				return;
			}
		}
		protected		void				onEventSocketClose		(LGEvent e)
		{
			LGStateMachine2 m = (LGStateMachine2) e.m_sender;
			logMsg("STATEMACHINE(" + m.stateCurrent() + ")--(" + m.pathCurrent() + ")--(" + m.stateNext() + ")-> "+ e.m_name);
			if(!m.conditionIsRun(m_ctSocketClose))
			{
				return;
			}
		}
		
		// process
		public			void				process			()
		{
		}
		
		// ratings and levels
		protected		void	setRating	(int	rating)
		{
			// define level
			// 30 levels min 0 max 1150 kk
			int [] ratings									=
			{
				0, 30, 200, 500, 1000, 5000, 10000, 20000, 50000, 100000, 
				150000, 200000, 250000, 300000, 350000, 400000, 450000, 500000, 550000, 600000, 
				650000, 700000, 750000, 800000, 850000, 900000, 950000, 1000000, 1050000, 1100000, 
				1150000
			};
			
			
			// ratings[k] is the least rating of level k: 31 entries for levels 0 to 30. The loop
			// scans from the top for the first threshold the rating reaches.
			m_rating									= rating;
			m_level										= 0;
			m_levelNext									= 0;
			m_levelNextProgress							= 0;

			// Example: 750 reaches ratings[3] = 500, so level 3 and next level 4, with progress
			// 100 - 100 * (1000 - 750) / (1000 - 500) = 50. Integer division truncates: 31 gives
			// 100 - 16900 / 170 = 1.
			for(int level = 30; level >= 0; level--)
			{
				if(m_rating >= ratings[level])
				{
					m_level								= level;
					// Level 30 has no next level, so the next level stays 30 and progress stays 0.
					m_levelNext							= (m_level < 30) ? m_level + 1 : m_level;

					if(level + 1 <= 30)
					{
						m_levelNextProgress				= 100 - 100 * (ratings[level + 1] - m_rating) / (ratings[level + 1] - ratings[level]);
					}
					else
					{
						m_levelNextProgress				= 0;
					}
					// A negative rating matches no threshold and leaves level, next level and
					// progress at 0.
					break;
				}
			}

			// Only the rating, not the level, is copied to the current user object.
			LGMUser me													= LGMUser.lgMe();
			me.m_rating													= m_rating;
		}
	
        #endregion
        
		// command send
		public		bool				urlSend			(string path, Action <LGEvent> cb)
		{
			// Each overload fires one request with the standard headers and returns true at once;
			// the outcome arrives only through cb.
			LGHttpData http														= new LGHttpData();
			http.																headerAddStandart();
			http.																query(path, cb);
			return true;
		}
		public		bool				urlSend			(string path, LGData data, Action <LGEvent> cb)
		{
			LGHttpData http														= new LGHttpData();
			http.																headerAddStandart();
			http.																queryData(path, data, cb);
			return true;
		}
		public		bool				urlSend			(string path, string data, Action <LGEvent> cb)
		{
			// A string body goes through LGHttpString; the other two forms use LGHttpData.
			LGHttpString http													= new LGHttpString();
			http.																headerAddStandart();
			http.																queryStr(path, data, cb);
			return true;
		}
		
		// global service
		protected		string				globalUrl		()
		{
			return globalCurrent();
		}
		protected		int					globalFind		(string glob)
		{
			// Linear search for an exact match that skips null entries. The loop stops at the
			// first hit, and -1 means not found.
			int pos																= -1;
			for(int i = 0; (pos < 0) && (i < m_globalUrl.Count); i++)
			{
				string treg														= m_globalUrl[i];
				if(treg == null)
				{
					continue;
				}
				else if(treg == glob)
				{
					pos															= i;
				}
			}
			return pos;
		}
		protected		string				globalCurrent	()
		{
			// With an empty list there is no current global URL; onGlobalQuery treats that null as
			// errorSessionEmergency.
			if(m_globalUrl.Count < 1)
			{
				return null;
			}
			return m_globalUrl[0];
		}
		/// <summary>
		/// Merges a config document into the global and locator URL lists. The text must parse and
		/// have root d; its gs node holds g entries and its ls node holds l entries, each with the
		/// URL in attribute u.
		/// </summary>
		protected		bool				globalConfigUpdate(string cfg, bool top)
		{
			// Counts before the merge, compared at the end.
			int gc0																= m_globalUrl.		Count;
			int lc0																= m_locatorUrl.		Count;

			LGData data															= LGData.lgData		();
			if(data.fromString(cfg))
			{
				if(!data.isName("d"))
				{
					return false;
				}

				LGData gs														= data.node("gs");
				if(gs != null)
				{
					if(top)
					{
						// With top set, the nodes are walked backwards and each is inserted at
						// index 0, so they end up in document order ahead of the old entries: X, Y
						// added to [A] gives [X, Y, A].
						for(int i = gs.nodeCount() - 1; i >= 0; i--)
						{
							LGData node											= gs.node(i);
							if(!node.isName("g"))
							{
								continue;
							}
							// Duplicates, entries without u and values shorter than 10 characters
							// are skipped.
							if(globalFind(node.attrStr("u")) >= 0)
							{
								continue;
							}
							if(!node.isAttr("u"))
							{
								continue;
							}
							if(node.attrStr("u").Length < 10)
							{
								continue;
							}
							m_globalUrl.											Insert(0, node.attrStr("u"));
						}
					}
					else
					{
						for(int i = 0; i < gs.nodeCount(); i++)
						{
							LGData node											= gs.node(i);
							if(!node.isName("g"))
							{
								continue;
							}
							if(globalFind(node.attrStr("u")) >= 0)
							{
								continue;
							}
							if(!node.isAttr("u"))
							{
								continue;
							}
							if(node.attrStr("u").Length < 10)
							{
								continue;
							}
							// Without top, new URLs are appended after the existing ones.
							m_globalUrl.											Add(node.attrStr("u"));
						}
					}
				}
				
				LGData ls															= data.node("ls");
				if(ls != null)
				{
					if(top)
					{
						for(int i = ls.nodeCount() - 1; i >= 0; i--)
						{
							LGData node											= ls.node(i);
							if(!node.isName("l"))
							{
								continue;
							}
							if(!node.isAttr("u"))
							{
								continue;
							}
							if(node.attrStr("u").Length < 10)
							{
								continue;
							}
							if(locatorFind(node.attrStr("u")) >= 0)
							{
								continue;
							}
							m_locatorUrl.											Insert(0, node.attrStr("u"));
						}
					}
					else
					{
						for(int i = 0; i < ls.nodeCount(); i++)
						{
							LGData node											= ls.node(i);
							if(!node.isName("l"))
							{
								continue;
							}
							if(!node.isAttr("u"))
							{
								continue;
							}
							if(node.attrStr("u").Length < 10)
							{
								continue;
							}
							if(locatorFind(node.attrStr("u")) >= 0)
							{
								continue;
							}
							m_locatorUrl.											Add(node.attrStr("u"));
						}
					}
				}
			}
			else
			{
				return false;
			}
			
			// Both lists must be non-empty afterwards; otherwise the update counts as failed even
			// if the document parsed.
			if(m_globalUrl.Count < 1 || m_locatorUrl.Count < 1)
			{
				return false;
			}
			// The lists only grow in this method, so once this line is reached the return below is
			// true.
			globalConfigSave();
			return (m_globalUrl.Count >= gc0) || (m_locatorUrl.Count >= lc0);
		}
		
		protected		bool				globalConfigLoad()
		{
			// config starts null, so the first branch is skipped and the lists are seeded from the
			// built-in s_globalConfig.
			string config														= null;
			if(config != null)
			{
				// When a config text is present it is tried first, and the built-in config is the
				// fallback.
				if(!globalConfigUpdate(config, false) && !globalConfigUpdate(s_globalConfig, false))
				{
					return false;
				}
				return true;
			}

			return globalConfigUpdate(s_globalConfig, false);
		}
		protected		bool				globalConfigSave()
		{
			// Writes both lists back in the same d/gs/g and ls/l layout that globalConfigUpdate
			// reads.
			LGData data															= LGData.lgData	("d");

			LGData gs															= LGData.lgData	("gs");
			data.																nodeAdd			(gs);
			for(int i = 0; i < m_globalUrl.Count; i++)
			{
				LGData g														= LGData.lgData	("g");
				g.																attrAddStr		("u", m_globalUrl[i]);
				gs.																nodeAdd			(g);
			}

			LGData ls															= LGData.lgData	("ls");
			data.																nodeAdd			(ls);
			for(int i = 0; i < m_locatorUrl.Count; i++)
			{
				LGData l														= LGData.lgData	("l");
				l.																attrAddStr		("u", m_locatorUrl[i]);
				ls.																nodeAdd			(l);
			}
			return true;
		}
		
		/// <summary>
		/// Moves the current global URL out of the head, re-appending it only while fewer than five
		/// others remain. So [A, B, C] becomes [B, C, A], but a six-entry list drops A. A single
		/// entry stays as it is, and an empty list returns false.
		/// </summary>
		protected		bool				globalReconfig	()
		{
			if(m_globalUrl.Count <= 0)
			{
				return false;
			}
			
			if(m_globalUrl.Count == 1)
			{
				return true;
			}
			
			string glob															= m_globalUrl[0];
			m_globalUrl.														RemoveAt(0);
			if(m_globalUrl.Count < 5)
			{
				m_globalUrl.													Add(glob);
			}
			return true;
		}
		protected		bool				isGlobalExpire	()
		{
			// Expired when more than m_globalTimeout has passed since m_globalTime; a time of 0
			// counts as expired once now() exceeds the timeout.
			return LGCommon.now() - m_globalTime > m_globalTimeout;
		}
		
		protected		bool				global			()
		{
			// The global path may start only from close with no other path running.
			if(!m_state.stateIsCurrent(m_stClose) || (m_state.pathCurrent() != null))
			{
				return false;
			}
			if(!m_state.pathBegin(m_ptGlobal))
			{
				return false;
			}
			return true;
		}
		protected		bool				globalQuery		()
		{
			// Step method for the global condition. It raises eventGlobalTry and, when the cached
			// result is still fresh, finishes the condition at once with the cached outcome.
			logMsg("SESSION: global query...");
			if(!m_state.conditionWork(m_ctGlobalQuery))
			{
				return false;
			}
			string path															= null;
			
			eventSend															(LGSession.eventGlobalTry,		this, 0);

			// On expiry the cache is reset and the head URL becomes the request target.
			if(isGlobalExpire())
			{
				m_globalTime													= 0;
				m_globalError													= LGMError.errorNone;
				path															= globalUrl();
			}
			if(path != null)
			{
			}
			else if(!isGlobalExpire())
			{
				// A fresh cached failure is replayed with the same error; a fresh success is
				// replayed as done.
				if(m_globalError != LGMError.errorNone)
				{
					eventSend													(LGSession.eventGlobal,	this, (int) m_globalError);
					m_state.													conditionFail(m_ctGlobalQuery, (int) m_globalError);
				}
				else
				{
					eventSend													(LGSession.eventGlobal,	this, LGMError.errorNone);
					m_state.													conditionDone(m_ctGlobalQuery);
				}
			}
			else
			{
					
				// Reached when the cache had expired and no global URL exists: the condition is
				// marked done with no error and the current time is cached.
				m_globalTime													= LGCommon.now();
				m_globalError													= LGMError.errorNone;
				eventSend														(LGSession.eventGlobal,	this, LGMError.errorNone);
				m_state.														conditionDone(m_ctGlobalQuery);
			}
			return true;
		}
		protected		void				onGlobalQuery	(LGEvent e)
		{
			LGHttpData	http													= (LGHttpData) e.m_data;
			// Replies that arrive while the global condition is not working are ignored, so late
			// or repeated replies change nothing.
			if(!m_state.conditionIsWork(m_ctGlobalQuery))
			{
				return;
			}
			
			string cfg															= http.responseString();
			// Any HTTP error becomes errorUnknown. A reply that does not merge, or that leaves
			// either list empty, becomes errorSessionEmergency.
			long error															= http.isError() ? LGMError.errorUnknown : LGMError.errorNone;
			
			logMsg("SESSION: global query, error=" + error);
			if(error == 0)
			{
				// The reply is merged with top false, so URLs already known stay in front.
				if(globalConfigUpdate(cfg, false))
				{
					error														= LGMError.errorNone;
				}
				else
				{
					error														= LGMError.errorSessionEmergency;
				}
			}
			
			if(error == 0)
			{
				if(globalUrl() == null || locatorUrl() == null)
				{
					error														= LGMError.errorSessionEmergency;
				}
			}
			
			if(error != 0)
			{
				// A positive error is cached with the current time, so retries replay it until the
				// cache expires. Any other non-zero code stores time 0, forcing a fresh query next
				// time, and is cached as errorSessionEmergency.
				m_globalTime													= (error > 0) ? LGCommon.now() : 0;
				m_globalError													= (error > 0) ? error : LGMError.errorSessionEmergency;
				
                // The outcome goes to the tracker and out as eventGlobal before the condition
                // finishes.
                LGApplication.app().tracker().trackEvent("app", "global", (int) m_globalError);
				
				eventSend														(LGSession.eventGlobal, this, m_globalError);
				m_state.														conditionFail(m_ctGlobalQuery, (int) error);
			}
			else
			{
				m_globalTime													= LGCommon.now();
				m_globalError													= LGMError.errorNone;
				
                LGApplication.app().tracker().trackEvent("app", "global", (int) LGMError.errorNone);
				
				eventSend														(LGSession.eventGlobal, this, LGMError.errorNone);
				m_state.														conditionDone(m_ctGlobalQuery);
			}
		}
		
		// locator service
		protected		string				locatorUrl		()
		{
			return locatorCurrent();
		}
		/// <summary>
		/// Same search as globalFind, over the locator list.
		/// </summary>
		protected		int					locatorFind		(string locator)
		{
			int pos																= -1;
			for(int i = 0; (pos < 0) && (i < m_locatorUrl.Count); i++)
			{
				string treg														= m_locatorUrl[i];
				if(treg == null)
				{
					continue;
				}
				else if(treg == locator)
				{
					pos															= i;
				}
			}
			return pos;
		}
		protected		string				locatorCurrent	()
		{
			if(m_locatorUrl.Count < 1)
			{
				return null;
			}
			return m_locatorUrl[0];
		}
		protected		bool				isLocatorExpire	()
		{
			return LGCommon.now() - m_locatorTime > m_locatorTimeout;
		}
		
		/// <summary>
		/// Same rotation as globalReconfig, applied to the locator list.
		/// </summary>
		protected		bool				locatorReconfig	()
		{
			if(m_locatorUrl.Count <= 0)
			{
				return false;
			}
			
			if(m_locatorUrl.Count == 1)
			{
				return true;
			}
			
			string locator														= m_locatorUrl[0];
			m_locatorUrl.														RemoveAt(0);
			if(m_locatorUrl.Count < 5)
			{
				m_locatorUrl.													Add(locator);
			}
			return true;
		}
		protected		bool				locator			()
		{
			if(!locatorQuery())
			{
				return false;
			}
			return true;
		}
		protected		bool				locatorQuery	()
		{
			// Like globalQuery, but on expiry it also forgets the previous locator answer: geo
			// codes, announcement flags and both proxy lists.
			logMsg("SESSION: locator query...");
			if(!m_state.conditionWork(m_ctLocatorQuery))
			{
				return false;
			}
			string path															= null;
			
			eventSend															(LGSession.eventLocatorTry,		this, 0);
			
			if(isLocatorExpire())
			{
				m_locatorTime													= 0;
				m_locatorError													= LGMError.errorNone;
				
				m_localIp														= "0.0.0.0";
				m_localCountry													= 0;
				m_localCity														= 0;
				m_localLanguage													= 0;

				m_announceShow													= false;
				m_announcePeriod												= 0;
				m_emergencyShow													= false;
				
				// Both proxy lists are cleared together so their indexes stay paired when
				// onLocatorQuery refills them.
				m_proxyUrlHttp.													Clear();
				m_proxyUrlSock.													Clear();
				
				path															= locatorUrl();
			}
			if(path != null)
			{
				// Request data describing the client: encoded system URL, vendor code, project,
				// version and interface language.
				LGData loc														= LGData.lgData	("data");
				
				loc.															nodeAdd("client");
				loc.															attrAddStr(		"client.url", 		LGCommon.urlEncode(LGApplication.app().system()));
				loc.															attrAddStr(		"client.code", 		LGApplication.app().vendor());
				loc.															attrAddStr(		"client.project",	LGApplication.app().project());
				loc.															attrAddStr(		"client.version",	LGApplication.app().version());
				loc.															attrAddStr(		"client.interface", LGLocalizator.language());
			}
			else if(!isLocatorExpire())
			{
				if(m_locatorError != LGMError.errorNone)
				{
					eventSend													(LGSession.eventLocator,	this, m_locatorError);
					m_state.													conditionFail(m_ctLocatorQuery, (int) m_locatorError);
				}
				else
				{
					// A fresh cached success still runs proxySelect, which may move to a different
					// proxy when several are known.
					proxySelect();
					eventSend													(LGSession.eventLocator,	this, LGMError.errorNone);
					m_state.													conditionDone(m_ctLocatorQuery);
				}
			}
			else
			{
				// Expired with no locator URL: the condition is done without an error and the time
				// is cached.
				m_locatorTime													= LGCommon.now();
				m_locatorError													= LGMError.errorNone;
				eventSend														(LGSession.eventLocator,	this, LGMError.errorNone);
				m_state.														conditionDone(m_ctLocatorQuery);
			}
			return true;
		}
		protected		void				onLocatorQuery	(LGEvent e)
		{
			LGHttpData	http													= (LGHttpData) e.m_data;
			// Unlike onGlobalQuery, this reads and logs the reply before checking that the locator
			// condition is working.
			LGData root															= http.responseData();
			long error															= http.isError() ? LGMError.errorUnknown : LGMError.errorNone;
			logMsg("SESSION: locator query, error=" + error);
			if(!m_state.conditionIsWork(m_ctLocatorQuery))
			{
				return;
			}
			if(error == 0)
			{
				LGData node														= root;
				// An ok root carries a client node with address and geo codes, and a config node
				// with flags, proxies and further sections.
				if(node.isName("ok"))
				{
					LGData xclient												= node.node("client");
					m_localIp													= xclient.attrStr("ip");
					m_localCountry												= xclient.attrInt("country");
					m_localCity													= xclient.attrInt("city");
					m_localLanguage												= xclient.attrInt("language");
					
					LGData xconfig												= node.node("config");
					// A flag is on only when its value is exactly yes.
					m_announceShow												= (xconfig.attrStr("show.announce") == "yes");
					m_announcePeriod											= xconfig.attrInt("show.announce_period");
					m_emergencyShow												= (xconfig.attrStr("show.emergency") == "yes");
					
					// Keys with the project code appended override the general flags, but only
					// when present and non-empty.
					string ss													= xconfig.attrStr("show.announce"+LGApplication.app().project());
					m_announceShow												= (ss != null && ss.Length > 0) ? (ss == "yes") : m_announceShow;
					ss															= xconfig.attrStr("show.announce_period"+LGApplication.app().project());
					m_announcePeriod											= (ss != null && ss.Length > 0) ? LGCommon.stringToInt(ss) : m_announcePeriod;
					ss															= xconfig.attrStr("show.emergency"+LGApplication.app().project());
					m_emergencyShow												= (ss != null && ss.Length > 0) ? (ss == "yes") : m_emergencyShow;
					
					if(xconfig.isNode("connect"))
					{
						LGData xconnect											= xconfig.node("connect");
						// Every proxy child adds one HTTP and one socket entry, which keeps both
						// lists the same length; other children are skipped.
						for(int i = 0; i < xconnect.nodeCount(); i++)
						{
							LGData xproxy										= xconnect.node(i);
							if(!xproxy.isName("proxy"))
							{
								continue;
							}
							
							string xcgi											= xproxy.attrStr("cgi");
							string xsock										= xproxy.attrStr("sock");
							
							m_proxyUrlHttp.										Add(xcgi);
							m_proxyUrlSock.										Add(xsock);
						}
					}
					
					logMsg("SESSION: locator ip=" + m_localIp + " country=" + m_localCountry + " city=" + m_localCity + " language=" + m_localLanguage);
					
					LGData xurls												= xconfig.node("urls");
					if(xurls != null)
					{}
					
					LGData xtracker												= xconfig.node("tracker");
                    LGApplication.app().tracker();
					
					LGData xsupport												= xconfig.node("support");
                    LGApplication.app().tracker();
				}
				else if(node.isName("error"))
				{
					// An error root supplies its own code, and zero or negative codes are replaced
					// by errorSessionEmergency. Any other root name also gives
					// errorSessionEmergency.
					error														= node.error();
					if(error <= 0)
					{
						error													= LGMError.errorSessionEmergency;
					}
				}
				else
				{
					error														= LGMError.errorSessionEmergency;
				}
			}
			
			if(error == 0)
			{
				// Success also needs a usable proxy pair; otherwise the result becomes
				// errorSessionEmergency.
				proxySelect();
				if(!isProxySelect())
				{
					error														= LGMError.errorSessionEmergency;
				}
			}
			
			if(error != 0)
			{
				// Positive errors are cached with the current time; others store time 0 and
				// errorSessionConnection. The event and the condition get the raw error, not the
				// cached one.
				m_locatorTime													= (error > 0) ? LGCommon.now() : 0;
				m_locatorError													= (error > 0) ? error : LGMError.errorSessionConnection;
				
                LGApplication.app().tracker().trackEvent("app", "locator", (int) m_locatorError);
				
				eventSend														(LGSession.eventLocator, this, error);
				m_state.														conditionFail(m_ctLocatorQuery, (int) error);
			}
			else
			{
				m_locatorTime													= LGCommon.now();
				m_locatorError													= LGMError.errorNone;
				
                LGApplication.app().tracker().trackEvent("app", "locator", (int) LGMError.errorNone);
				
				eventSend														(LGSession.eventLocator, this, LGMError.errorNone);
				m_state.														conditionDone(m_ctLocatorQuery);
			}
		}
		
		// remind query
		public		bool				lastQuick		(string quick)
		{
			// Accepted only on a closed session with no path running; the quick value travels to
			// the path as a last_quick node.
			if(!m_state.stateIsCurrent(m_stClose) || (m_state.pathCurrent() != null))
			{
				return false;
			}

			LGData last															= LGData.lgData("last_quick");
			last.																attrAddStr("quick", quick);
			if(!m_state.pathBegin												(m_ptLast, last))
			{
				return false;
			}
			return true;
		}
		public		bool				lastGcid		(string quick, string gcid)
		{
			if(!m_state.stateIsCurrent(m_stClose) || (m_state.pathCurrent() != null))
			{
				return false;
			}

			// Same as lastQuick with the gcid attached; lastQuery tells the two forms apart by
			// their attributes, not by the node name.
			LGData last															= LGData.lgData("last_gcid");
			last.																attrAddStr("quick", quick);
			last.																attrAddStr("gcid", 	gcid);
			if(!m_state.pathBegin												(m_ptLast, last))
			{
				return false;
			}
			return true;
		}
		
		public		bool				lastQuery		(LGData data)
		{
			// A node with a gcid uses the gcid form, quick alone passes gcid as null, and a node
			// without quick returns false.
			if(data.isAttr("quick") && data.isAttr("gcid"))
			{
				lastGcidQuery													(data.attrStr("quick"), data.attrStr("gcid"));
			}
			else if(data.isAttr("quick"))
			{
				lastGcidQuery													(data.attrStr("quick"), null);
			}
			else
			{
				return false;
			}
			return true;
		}
		public		bool				lastGcidQuery	(string quick, string gcid)
		{
			// The condition is claimed first, so every later rejection has to call conditionFail
			// to release it.
			if(!m_state.conditionWork(m_ctLastQuery))
			{
				return false;
			}
			if(quick == null)
			{
				m_state.conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				return false;
			}
			if(quick.Length == 0)
			{
				m_state.conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				return false;
			}
			// Needs a selected proxy; -1 means the locator supplied none.
			if(proxySelect() < 0)
			{
				m_state.conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				return false;
			}
			
			eventSend															(LGSession.eventLastTry, this, (int) LGMError.errorNone);
			
			// Stored before the request data is built, so they stay set even if the reply later
			// fails.
			m_quick																= quick;
			m_gcid																= gcid;
			logMsg("SESSION: last quick/gcid "+quick+"/"+gcid);
			
			LGData xdata														= LGData.lgData("data");
			LGData xu															= xdata.nodeAdd("user");
			xdata.																attrAddStr("user.quick",	LGCommon.urlEncode(quick));
			if(gcid != null)
			{
				// gamehash
				string xgamehash												= LGCommon.xorEncode2(gcid, quick);
				// Dashes go in every four characters counted from the right; inserting right to
				// left keeps the earlier positions valid. A 12-character hash becomes 4-4-4
				// groups, a 10-character one gets one dash after its first six, and one under
				// eight characters gets none.
				for(int i = xgamehash.Length - 4; i >= 4; i -= 4)
				{
					xgamehash													= xgamehash.Insert(i, "-");
				}
				xdata.															attrAddStr("user.gcid",		LGCommon.urlEncode(xgamehash));
			}
			return true;
		}
		
		protected		void				onLastGcid(LGEvent e)
		{
			LGHttpData http														= (LGHttpData) e.m_data;
			// Replies are ignored unless the last condition is still working.
			if(!m_state.conditionIsWork(m_ctLastQuery))
			{
				return;
			}
			
			logMsg("SESSION: last error="+(http.isError() ? LGMError.errorUnknown : LGMError.errorNone));
			if(http.isError())
			{
				m_state.														conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				// Failure events carry a null sender; only success passes the user object.
				eventSend														(LGSession.eventLast, null, (int) LGMError.errorUnknown);
				return;
			}
			
			LGData root															= http.responseData();
			if(root == null)
			{
				m_state.														conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				eventSend														(LGSession.eventLast, null, (int) LGMError.errorUnknown);
				return;
			}
			else if(root.isError())
			{
				logMsg("SESSION: last not found");
				m_state.														conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				eventSend														(LGSession.eventLast, null, (int) LGMError.errorUnknown);
				return;
			}
			
			// The reply is written into the user object for m_user; when lgUser gives none, the
			// condition fails.
			LGMUser user													= LGMUser.lgUser(m_user);
			if(user == null)
			{
				logMsg("SESSION: last not found");
				m_state.														conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				eventSend														(LGSession.eventLast, null, (int) LGMError.errorUnknown);
				return;
			}
			
			user.m_id														= root.attrInt("user.id");
			user.m_login													= LGCommon.urlDecode(root.attrStr("user.login"));
			user.m_password													= LGCommon.urlDecode(root.attrStr("user.password"));
			user.m_nick														= LGCommon.urlDecode(root.attrStr("user.nick"));
			user.m_avatar													= root.attrInt("user.avatar");
			// The reply counts as found only with a positive id and a non-empty login, password
			// and nick.
			if(user.m_id < 1 || user.m_login.Length < 1 || user.m_password.Length < 1 || user.m_nick.Length < 1)
			{
				logMsg("SESSION: last not found");
				m_state.														conditionFail(m_ctLastQuery, (int) LGMError.errorUnknown);
				eventSend														(LGSession.eventLast, null, (int) LGMError.errorUnknown);
				return;
			}
			
			logMsg("SESSION: last uid=" + user.m_id + " nick=" + user.m_nick);
			
			m_state.															conditionDone(m_ctLastQuery);
			eventSend															(LGSession.eventLast, user, LGMError.errorNone);
		}
		
		// remind query
		public		bool				remind			(string email)
		{
			// Same guard as lastQuick: closed and idle. The email travels to the path as a remind
			// node.
			if(!m_state.stateIsCurrent(m_stClose) || (m_state.pathCurrent() != null))
			{
				return false;
			}

			LGData remind														= LGData.lgData("remind");
			remind.																attrAddStr("email", email);
			if(!m_state.pathBegin												(m_ptRemind, remind))
			{
				return false;
			}
			return true;
		}
		protected	bool				remindQuery		(LGData remind)
		{
			// Claims the remind condition, then fails it for a missing node or an empty email.
			if(!m_state.conditionWork(m_ctRemindQuery))
			{
				return false;
			}
			if(remind == null)
			{
				m_state.conditionFail											(m_ctRemindQuery, (int) LGMError.errorUnknown);
				return false;
			}
			string email														= remind.attrStr("email");
			if(email == null)
			{
				m_state.conditionFail											(m_ctRemindQuery, (int) LGMError.errorUnknown);
				return false;
			}
			if(email.Length < 1)
			{
				m_state.conditionFail											(m_ctRemindQuery, (int) LGMError.errorUnknown);
				return false;
			}
			
			eventSend															(LGSession.eventRemindTry, this, (int) LGMError.errorUnknown);
			
			logMsg("SESSION: remind password query...");
			LGData xdata														= LGData.lgData("data");
			xdata.																attrAddStr("email",	LGCommon.urlEncode(email));
			
			return true;
		}
		protected	void				onRemindQuery	(LGEvent e)
		{
			LGHttpData http													= (LGHttpData) e.m_data;
			if(!m_state.conditionIsWork(m_ctRemindQuery))
			{
				return;
			}
			if(http.isError())
			{
				logMsg("SESSION: remind password failed, error="+LGMError.errorUnknown);
				m_state.													conditionFail(m_ctRemindQuery, (int) LGMError.errorUnknown);
				eventSend													(LGSession.eventRemind, this, LGMError.errorUnknown);
				return;
			}
			LGData root														= http.responseData();
			// An error root fails the condition; any other root counts as success.
			if(root.isName("error"))
			{
				logMsg("SESSION: remind password failed");
				m_state.													conditionFail(m_ctRemindQuery, (int) LGMError.errorUnknown);
				eventSend													(LGSession.eventRemind, this, LGMError.errorUnknown);
				return;
			}
			
				logMsg("SESSION: remind password ok");
				m_state.													conditionDone(m_ctRemindQuery);
				eventSend													(LGSession.eventRemind, this, LGMError.errorNone);
		}
		
		// registration query
		public 		bool 				registration	(string login, string password, string nick)
		{
			// Login and password must be non-empty; a null nick is replaced by an empty string.
			if(login == null || password == null)
			{
				return false;
			}
			if(login.Length < 1 || password.Length < 1)
			{
				return false;
			}

			LGData registration													= LGData.lgData	("registration");
			registration.														attrAddStr		("login", 	login);
			registration.														attrAddStr		("password",	password);
			registration.														attrAddStr		("nick", 	(nick != null) ? nick : string.Empty);

			// ptRegister is a close-to-open path, so pathBegin decides whether the session is in a
			// state to register.
			if(!m_state.pathBegin												(m_ptRegister, registration))
			{
				return false;
			}
			return true;
		}
		protected		bool				registrationQuery(LGData registration)
		{
			// A node with the wrong name is rejected before the condition is claimed.
			if(!registration.isName("registration"))
			{
				return false;
			}
			logMsg("SESSION: registration query " + registration.attrStr("login") + " " + registration.attrStr("nick"));
			if(!m_state.conditionWork(m_ctRegisterQuery))
			{
				return false;
			}
			eventSend															(LGSession.eventRegister, this, LGMError.errorNone);
			
			LGData data															= LGData.lgData("data");
			
			// The session part carries the locator geo codes and the app's identity. The encoded
			// credentials follow, then a code node whose three values are all "0".
			LGData session														= data.nodeAdd("session");
			session.															attrAdd("language",	m_localLanguage);
			session.															attrAdd("city", 	m_localCity);
			session.															attrAdd("country", 	m_localCountry);
			session.															attrAdd("name", 	LGApplication.app().name());
			session.															attrAdd("url", 		LGApplication.app().system());
			session.															attrAdd("code",		LGApplication.app().vendor());
			session.															attrAdd("friend",	LGApplication.app().friend());
			session.															attrAdd("project",	LGApplication.app().project());
			session.															attrAdd("version",  LGApplication.app().version());
			
			LGData user															= data.nodeAdd("user");
			user.																attrAdd("login",	LGCommon.urlEncode(registration.attrStr("login")));
			user.																attrAdd("password",	LGCommon.urlEncode(registration.attrStr("password")));
			user.																attrAdd("nick",		LGCommon.urlEncode(registration.attrStr("nick")));
			
			data.																nodeAdd("code");
			data.																attrAddStr("code.check",	"0");
			data.																attrAddStr("code.value",	"0");
			data.																attrAddStr("code.hash",		"0");
			
			return true;
		}
		protected		void				onRegistrationQuery(LGEvent e)
		{
			// Handles the registration reply. Errors are tracked and fail the condition; success
			// fills the session the same way onLogonQuery does, but reads everything from the
			// reply message.
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			logMsg("SESSION: registration error="+request.error());
			if(request.isError())
			{
                LGApplication.app().tracker().trackEvent("auth", "register_galvira", request.error());

				eventSend														(LGSession.eventRegister, this, request.error());
				m_state.														conditionFail(m_ctRegisterQuery, request.error());
			}
			else
			{
				LGData data														= request.msg();
				
				m_version														= data.attrStr("project.version");
				
				// hash
				m_hsh															= data.attrStr("session.hsh");
				// Credentials that later sleep, wake, token and logout requests send back.
				m_sid															= data.attrStr("session.sid");
				m_key															= data.attrStr("session.key");
				
				// enter data
				m_user															= data.attrInt("user.id");
				// Registration never yields a guest session.
				m_guest															= false;

                LGMUser lmuser = LGMUser.lgUser(m_user);
                
				// The user object for the new id is marked online whether or not the reply
				// includes a profile.
				lmuser.m_online													= true;
                
				
				// Profile fields are copied only when the reply names a login.
				if(data.isAttr("user.login"))
				{					
					m_regdate													= data.attrStr("user.register");
					// Takes the register value from index 11 onward; Substring throws for a null
					// value or one shorter than 11 characters.
					m_regtime													= m_regdate.Substring(11);
					
					m_login 													= LGCommon.urlDecode(data.attrStr("user.login"));
					m_password 													= LGCommon.urlDecode(data.attrStr("user.password"));
					
					m_nick														= LGCommon.urlDecode(data.attrStr("user.nick"));
					m_gender													= data.attrInt("user.gender");
					m_birthday													= data.attrStr("user.birthday");
					
					m_language													= data.attrInt("user.language");
					m_country													= data.attrInt("user.country");
					
					m_avatar													= data.attrInt("user.avatar");
					m_color														= data.attrStr("user.color");
					m_status													= data.attrInt("user.status");
					
					m_rating													= data.attrInt("user.rating");

					lmuser.m_login												= m_login;
					lmuser.m_password											= m_password;
					lmuser.m_enterFirst											= m_regdate;
					// Null date and time parts concatenate as empty strings, so with neither set
					// this is a single space.
					lmuser.m_enterLast											= m_authdate + " " + m_authtime;
					lmuser.m_projectAuth										= LGCommon.stringToInt(LGApplication.app().project());
					lmuser.m_nick												= m_nick;
					lmuser.m_gender												= m_gender;
					lmuser.m_birthday											= m_birthday;
					lmuser.m_language											= m_language;
					lmuser.m_country											= m_country;
					lmuser.m_avatar												= m_avatar;
					lmuser.m_color												= m_color;
					lmuser.m_status												= m_status;
					lmuser.m_rating												= m_rating;
					lmuser.m_countryGeo											= data.attrInt("user.place_country");
					lmuser.m_cityGeo											= data.attrInt("user.place_city");
					// The city name comes from the Russian or the English attribute, depending on
					// the interface language.
					lmuser.m_cityGeoName										= LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(data.attrStr("user.place_city_ru")) : LGCommon.urlDecode(data.attrStr("user.place_city_en"));
					lmuser.m_languageGeo										= data.attrInt("user.place_language");
				}
				
				string loc_hand													= data.attrStr("location.handle");
				string loc_room													= data.attrStr("location.room");
				string loc_tbl													= data.attrStr("location.table");
				
				// The location path grows only while each part is present: handle h, room r and no
				// table give /h/r. A table without a room is ignored, and no handle leaves an
				// empty string.
				m_location														= string.Empty;
				if(loc_hand != null && loc_hand.Length > 0)
				{
					m_location													= "/"+loc_hand;
					if(loc_room != null && loc_room.Length > 0)
					{
						m_location												= m_location + "/" + loc_room;
						if(loc_tbl != null && loc_tbl.Length > 0)
						{
							m_location											= m_location + "/" + loc_tbl;
						}
					}
				}
				
                LGApplication.app().tracker().trackEvent("auth", "register_galvira", (int) LGMError.errorNone);
				m_state.														conditionDone(m_ctRegisterQuery);
			}
		}

		// secret key query
		public 		bool				secretKey		(string name, string token, string uid)
		{
			// Logs the social name and id, raises eventSecretTry and builds request data from the
			// social name, token, social id and project.
			logMsg("SESSION: secret key query for "+name+"/"+uid);
			eventSend															(LGSession.eventSecretTry, this, 0);
		
			LGData xdata														= LGData.lgData("data");
			LGData xu															= xdata.nodeAdd("user");
			xdata.																attrAddStr("user.social",	name);
			xdata.																attrAddStr("user.token",	token);
			xdata.																attrAddStr("user.socid",	uid);
			xdata.																attrAddStr("user.project",	LGApplication.app().project());

			string ss															= xdata.ToString();

			return true;
		}
		protected		void				onSecretKey(LGEvent e)
		{
			LGHttpData http														= (LGHttpData) e.m_data;
			logMsg("SESSION: secret key error="+(http.isError() ? LGMError.errorUnknown : LGMError.errorNone));
			// Handles the secret-key reply. Every outcome sends eventSecret with the social name
			// as sender and reports to the tracker, as login_<name>_error on failure or
			// login_<name> on success.
			string key															= string.Empty;
			string name															= http.requestData().attrStr("user.social");
			string eventName													= "login_"+name+"_error";
			if(http.isError())
			{
                LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorUnknown);

				eventSend														(LGSession.eventSecret, name, LGMError.errorUnknown);
				return;
			}

			string xstr															= http.responseString();
			LGData xdoc															= LGData.lgData();
			// Failure cases are an HTTP error, text that does not parse, an error document, and a
			// missing or empty user.external_key.
			if(!xdoc.fromString(xstr))
			{
				logMsg("SESSION: xml not valid");

                LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorUnknown);

				eventSend														(LGSession.eventSecret, name, LGMError.errorUnknown);
				return;
			}
			if(xdoc.isError())
			{
				logMsg("SESSION: secret key not found");

                LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorUnknown);

				eventSend														(LGSession.eventSecret, name, LGMError.errorUnknown);
				return;
			}

			key																	= xdoc.attrStr("user.external_key");
			if(key == null)
			{
				logMsg("SESSION: secret key not found");
				key																= string.Empty;

                LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorUnknown);

				eventSend														(LGSession.eventSecret, name, LGMError.errorUnknown);
				return;
			}
			else if(key.Length < 1)
			{
				logMsg("SESSION: secret key not found");

                LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorUnknown);

				eventSend														(LGSession.eventSecret, name, LGMError.errorUnknown);
				return;
			}
			
            eventName															= "login_"+name;
            LGApplication.app().tracker().trackEvent("auth", eventName, (int) LGMError.errorNone);
            
			eventSend															(LGSession.eventSecret, name, LGMError.errorNone);
		}

		// guest query
		public		bool				logonGuest		()
		{
			// Logon starters make no state check themselves; pathBegin on a close-to-open path
			// decides. The node name picks the branch in logonQuery.
			LGData logon														= LGData.lgData("logon_guest");
			logon.																attrAddStr("guest", "guest");
			if(!m_state.pathBegin												(m_ptLogonGuest, logon))
			{
				return false;
			}
			return true;
		}
		
		// quick query
		public 		bool				logonQuick		(string quick)
		{
			LGData logon														= LGData.lgData("logon_quick");
			logon.																attrAddStr("quick", quick);
			if(!m_state.pathBegin												(m_ptLogonQuick, logon))
			{
				return false;
			}
			return true;
		}

		public 		bool				logonGameCenter	(string quick, string gcid)
		{
			LGData logon														= LGData.lgData("logon_gamecenter");
			logon.																attrAddStr("quick", quick);
			logon.																attrAddStr("gcid", gcid);
			if(!m_state.pathBegin												(m_ptLogonGamecenter, logon))
			{
				return false;
			}
			return true;
		}
		public 		bool				logonExternal	(string secret)
		{
			LGData logon														= LGData.lgData("logon_external");
			logon.																attrAddStr("secret", secret);
			if(!m_state.pathBegin												(m_ptLogonExternal, logon))
			{
				return false;
			}
			return true;
		}
		// last query
		public 		bool				logonLast		(string login, string password)
		{
			// Login and password must both be non-empty before the path is started.
			if(login == null || password == null)
			{
				return false;
			}
			if(login.Length < 1 || password.Length < 1)
			{
				return false;
			}

			LGData logon														= LGData.lgData("logon_last");
			logon.																attrAddStr("login",		login);
			logon.																attrAddStr("password",	password);
			if(!m_state.pathBegin												(m_ptLogonLast, logon))
			{
				return false;
			}
			return true;
		}
		
		// login
		public 		bool				logonGalvira	(string login, string password)
		{
			if(login == null || password == null)
			{
				return false;
			}
			if(login.Length < 1 || password.Length < 1)
			{
				return false;
			}
			
			LGData logon														= LGData.lgData("logon_galvira");
			logon.																attrAddStr("login", 	login);
			logon.																attrAddStr("password",	password);
			if(!m_state.pathBegin												(m_ptLogonGalvira, logon))
			{
				return false;
			}
			return true;
		}
		
		public		bool			logonQuery		(LGData logon)
		{
			// Builds the logon request for whichever logon node the path carries: common session
			// fields first, then the user fields for that kind. Each branch claims its own
			// condition, and an unknown node name returns false.
			LGData data															= LGData.lgData("data");

			data.																nodeAdd("session");
			data.																attrAddStr	("session.url", 		LGApplication.app().device());
			data.																attrAddStr	("session.code", 		LGApplication.app().vendor());
			data.																attrAddStr	("session.friend",		LGApplication.app().friend());
			data.																attrAddStr	("session.project",		LGApplication.app().project());
			data.																attrAddStr	("session.name",		LGApplication.app().name());
			data.																attrAddStr	("session.version",		LGApplication.app().version());
			
			// Locator geo codes go with every logon, so they are non-zero only if the locator step
			// filled them first.
			data.																attrAddLong	("session.country", 	m_localCountry);
			data.																attrAddLong	("session.city", 		m_localCity);
			data.																attrAddLong	("session.language",	m_localLanguage);
			
			data.																nodeAdd("user");
			if(logon.isName("logon_galvira"))
			{
				logMsg("SESSION: logon galvira query '" + logon.attrStr("login") + "'");
				
				data.															attrAddStr	("user.login",			LGCommon.urlEncode(logon.attrStr("login")));
				data.															attrAddStr	("user.password", 		LGCommon.urlEncode(logon.attrStr("password")));
				data.															attrAddStr	("user.action",			logon.name());
				
				// The condition is claimed only after the data is built; a refusal returns false
				// without sending eventLogonTry.
				if(!m_state.conditionWork(m_ctLogonGalviraQuery))
				{
					return false;
				}
			}
			else if(logon.isName("logon_last"))
			{
				logMsg("SESSION: logon last query '" + logon.attrStr("login") + "'");
				
				data.															attrAddStr	("user.login",			LGCommon.urlEncode(logon.attrStr("login")));
				data.															attrAddStr	("user.password", 		LGCommon.urlEncode(logon.attrStr("password")));
				data.															attrAddStr	("user.action",			logon.name());
				
				if(!m_state.conditionWork(m_ctLogonLastQuery))
				{
					return false;
				}
			}
			else if(logon.isName("logon_gamecenter"))
			{
				logMsg("SESSION: logon query gamecenter '" + logon.attrStr("quick") + "'='" + logon.attrStr("gcid") + "'");
				
				// Same hash and dash grouping as in lastGcidQuery.
				string gamehash													= LGCommon.xorEncode2(logon.attrStr("gcid"), logon.attrStr("quick"));
				for(int i = gamehash.Length - 4; i >= 4; i -= 4)
				{
					gamehash													= gamehash.Insert(i, "-");
				}
				
				data.															attrAddStr	("user.quick",			LGCommon.urlEncode(logon.attrStr("quick")));
				data.															attrAddStr	("user.gcid", 			LGCommon.urlEncode(gamehash));
				data.															attrAddStr	("user.action",			logon.name());

				if(!m_state.conditionWork(m_ctLogonGamecenterQuery))
				{
					return false;
				}
			}
			else if(logon.isName("logon_quick"))
			{
				logMsg("SESSION: logon query quick '" + logon.attrStr("quick") + "'");
				
				data.															attrAddStr	("user.quick",			LGCommon.urlEncode(logon.attrStr("quick")));
				data.															attrAddStr	("user.action",			logon.name());

				if(!m_state.conditionWork(m_ctLogonQuickQuery))
				{
					return false;
				}
			}
			else if(logon.isName("logon_external"))
			{
				logMsg("SESSION: logon query secret");
				
				data.															attrAddStr	("user.secret",			LGCommon.urlEncode(logon.attrStr("secret")));
				data.															attrAddStr	("user.action",			logon.name());

				if(!m_state.conditionWork(m_ctLogonExternalQuery))
				{
					return false;
				}
			}
			else if(logon.isName("logon_guest"))
			{
				logMsg("SESSION: logon guest query 'guest'");
				
				// The guest branch adds an empty user.guest attribute; onLogonQuery later sets
				// m_guest from its presence.
				data.															attrAddStr	("user.guest",			LGCommon.urlEncode(string.Empty));
				data.															attrAddStr	("user.action",			logon.name());
				
				if(!m_state.conditionWork(m_ctLogonGuestQuery))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			eventSend															(LGSession.eventLogonTry, this, LGMError.errorNone);
			
			return true;
		}
		public			void			onLogonQuery(LGEvent e)
		{
			// Handles a logon reply. cmd is the reply and msg the request message; the action
			// stored in msg decides which logon condition the reply belongs to.
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			logMsg("SESSION: logon error=" + e.m_error);
			
			LGData cmd															= request.cmd();
			LGData msg															= request.msg();
			
			// Replies are dropped if their condition is not working or their action is unknown.
			if(msg.attrStr("user.action") == "logon_guest")
			{
				if(!m_state.conditionIsWork(m_ctLogonGuestQuery))
				{
					return;
				}
			}
			else if(msg.attrStr("user.action") == "logon_quick")
			{
				if(!m_state.conditionIsWork(m_ctLogonQuickQuery))
				{
					return;
				}
			}
			else if(msg.attrStr("user.action") == "logon_gamecenter")
			{
				if(!m_state.conditionIsWork(m_ctLogonGamecenterQuery))
				{
					return;
				}
			}
			else if(msg.attrStr("user.action") == "logon_galvira")
			{
				if(!m_state.conditionIsWork(m_ctLogonGalviraQuery))
				{
					return;
				}
			}
			else if(msg.attrStr("user.action") == "logon_last")
			{
				if(!m_state.conditionIsWork(m_ctLogonLastQuery))
				{
					return;
				}
			}
			else if(msg.attrStr("user.action") == "logon_external")
			{
				if(!m_state.conditionIsWork(m_ctLogonExternalQuery))
				{
					return;
				}
			}
			else
			{
				return;
			}

			// Errors are tracked, fail the matching condition and are reported as eventLogon with
			// the same code.
			if(e.m_error != LGMError.errorNone)
			{
				if(msg.attrStr("user.action") == "logon_guest")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_guest", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonGuestQuery, (int) e.m_error);
				}
				else if(msg.attrStr("user.action") == "logon_quick")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_quick", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonQuickQuery, (int) e.m_error);
				}
				else if(msg.attrStr("user.action") == "logon_gamecenter")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_gamecenter", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonGamecenterQuery, (int) e.m_error);
				}
				else if(msg.attrStr("user.action") == "logon_galvira")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_galvira", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonGalviraQuery, (int) e.m_error);
				}
				else if(msg.attrStr("user.action") == "logon_last")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_last", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonLastQuery, (int) e.m_error);
				}
				else if(msg.attrStr("user.action") == "logon_external")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_external", (int) e.m_error);
					m_state.														conditionFail(m_ctLogonExternalQuery, (int) e.m_error);
				}
				else
				{
					
					return;
				}
				
				eventSend															(LGSession.eventLogon, this, (int) e.m_error);
				
			}
			else
			{
				// On success, the version and the credentials come from the reply.
				m_version														= cmd.attrStr("project.version");

				// hash
				m_hsh															= cmd.attrStr("session.hsh");
				m_sid															= cmd.attrStr("session.sid");
				m_key															= cmd.attrStr("session.key");
				
				// enter data
				m_user															= cmd.attrInt("user.id");
				// Guest status is taken from the request message, not from the reply.
				m_guest															= msg.isAttr("user.guest");

                LGMUser lmuser = LGMUser.lgUser(m_user);
                
				lmuser.m_online													= true;
				
				if(cmd.isAttr("user.login"))
				{
					m_regdate													= cmd.attrStr("user.register");
					// As in onRegistrationQuery, the register value needs at least 11 characters.
					m_regtime													= m_regdate.Substring(11);
					
					m_login 													= LGCommon.urlDecode(cmd.attrStr("user.login"));
					m_password 													= LGCommon.urlDecode(cmd.attrStr("user.password"));
					
					m_nick														= LGCommon.urlDecode(cmd.attrStr("user.nick"));
					m_gender													= cmd.attrInt("user.gender");
					m_birthday													= cmd.attrStr("user.birthday");
					
					m_language													= cmd.attrInt("user.language");
					m_country													= cmd.attrInt("user.country");
					
					m_avatar													= cmd.attrInt("user.avatar");
					m_color														= cmd.attrStr("user.color");
					m_status													= cmd.attrInt("user.status");
					
					m_rating													= cmd.attrInt("user.rating");

					lmuser.m_login												= m_login;
					lmuser.m_password											= m_password;
					lmuser.m_enterFirst											= m_regdate;
					lmuser.m_enterLast											= m_authdate + " " + m_authtime;
					lmuser.m_projectAuth										= LGCommon.stringToInt(LGApplication.app().project());
					lmuser.m_nick												= m_nick;
					lmuser.m_gender												= m_gender;
					lmuser.m_birthday											= m_birthday;
					lmuser.m_language											= m_language;
					lmuser.m_country											= m_country;
					lmuser.m_avatar												= m_avatar;
					lmuser.m_color												= m_color;
					lmuser.m_status												= m_status;
					lmuser.m_rating												= m_rating;
					lmuser.m_countryGeo											= cmd.attrInt("user.place_country");
					lmuser.m_cityGeo											= cmd.attrInt("user.place_city");
					lmuser.m_cityGeoName										= LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(cmd.attrStr("user.place_city_ru")) : LGCommon.urlDecode(cmd.attrStr("user.place_city_en"));
					lmuser.m_languageGeo										= cmd.attrInt("user.place_language");
				}
				if(m_secret != null && m_secret.Length > 0)
				{
				}
				
				string loc_hand													= cmd.attrStr("location.handle");
				string loc_room													= cmd.attrStr("location.room");
				string loc_tbl													= cmd.attrStr("location.table");
				
				
				m_location														= string.Empty;
				if(loc_hand != null && loc_hand.Length > 0)
				{
					m_location													= "/"+loc_hand;
					if(loc_room != null && loc_room.Length > 0)
					{
						m_location												= m_location + "/" + loc_room;
						if(loc_tbl != null && loc_tbl.Length > 0)
						{
							m_location											= m_location + "/" + loc_tbl;
						}
					}
				}
				
				
				// The tracker name and the condition follow the action again; eventLogon fires
				// only after the condition is done.
				if(msg.attrStr("user.action") == "logon_guest")
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_guest", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonGuestQuery);
				}
				else if(msg.attrStr("user.action") == "logon_quick")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_quick", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonQuickQuery);
				}
				else if(msg.attrStr("user.action") == "logon_gamecenter")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_gamecenter", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonGamecenterQuery);
				}
				else if(msg.attrStr("user.action") == "logon_galvira")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_galvira", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonGalviraQuery);
				}
				else if(msg.attrStr("user.action") == "logon_last")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_last", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonLastQuery);
				}
				else if(msg.attrStr("user.action") == "logon_external")
				{
                    LGApplication.app().tracker().trackEvent("auth", "logon_external", (int) LGMError.errorNone);
					m_state.														conditionDone(m_ctLogonExternalQuery);
				}
				else
				{
                    LGApplication.app().tracker().trackEvent("auth", "login_unknown", (int) LGMError.errorUnknown);
					m_state.														conditionFail(m_ctLogonExternalQuery, (int) LGMError.errorUnknown);
					eventSend														(LGSession.eventLogon, this, LGMError.errorUnknown);
					
					return;
				}
				
				eventSend															(LGSession.eventLogon, this, LGMError.errorNone);
			}
		}

		// socket
		protected		void				socketOpen		()
		{
			// Each socket step claims its condition first and returns quietly if the machine
			// refuses.
			if(!m_state.conditionWork(m_ctSocketOpen))
			{
				return;
			}
			
			// A new socket is created each time, and this object's socket event handlers are
			// signed right after.
			m_socket															= new LGSocketPack();
			
			eventSign															(LGSocketBasePack.eventConnect, 	new Action <LGEvent> (onSocketConnect));
			eventSign															(LGSocketBasePack.eventDisconnect, 	new Action <LGEvent> (onSocketDisconnect));
			eventSign															(LGSocketBasePack.eventLost, 		new Action <LGEvent> (onSocketLost));
			
			logMsg("SESSION: socket open ok");

			m_state.
			conditionDone														(m_ctSocketOpen);
		}
		
		protected		void				socketConnect	()
		{
			if(!m_state.conditionWork(m_ctSocketConnect))
			{
				return;
			}
			
			logMsg("SESSION: socket connect try...");
			// A false return fails the condition at once; otherwise the condition stays working
			// until onSocketConnect reports the outcome.
			if(!m_socket.															connect(proxyUrlSock()))
			{
				m_state.
				conditionFail													(m_ctSocketConnect, (int) LGMError.errorSessionConnection);
				return;
			}
		}
		
		protected		void				socketReconnect()
		{
			if(!m_state.conditionWork(m_ctSocketReconnect))
			{
				return;
			}
			logMsg("SESSION: socket reconnect try...");
			
			// Per-connection state is dropped before reconnecting, while the credentials are kept.
			clean();
			
			eventSend															(LGSession.eventReconnect, this, LGMError.errorNone);
			// As with connect, only an immediate refusal fails here; onSocketConnect settles the
			// rest.
			if(!m_socket.														reconnect())
			{
				m_state.
				conditionFail													(m_ctSocketReconnect, (int) LGMError.errorSessionConnection);
				return;
			}
		}
		
		protected		void				socketDisconnect()
		{
			// Reports eventDisconnect with errorSessionDisconnect and a tracker event, then
			// completes at once.
			if(!m_state.conditionWork(m_ctSocketDisconnect))
			{
				return;
			}
			
			logMsg("SESSION: socket disconnected");
			
			eventSend															(LGSession.eventDisconnect, this, (int) LGMError.errorSessionDisconnect);
            
            LGApplication.app().tracker().trackEvent("disconnect", string.Empty, 0);

			m_state.conditionDone												(m_ctSocketDisconnect);
		}
		
		protected		void				socketClose		()
		{
			if(!m_state.conditionWork(m_ctSocketClose))
			{
				return;
			}
			
			// Closing with no socket is allowed; the condition is still done.
			if(m_socket != null)
			{
				m_socket.														close();
				m_socket														= null;
			}
			
			logMsg("SESSION: socket close ok");

			m_state.
			conditionDone														(m_ctSocketClose);
		}
		
		protected		void				onSocketConnect		(LGEvent e)
		{
			// One handler serves both connect and reconnect; if both conditions are working,
			// connect takes precedence.
			bool is_con															= m_state.conditionIsWork(m_ctSocketConnect);
			bool is_rec															= m_state.conditionIsWork(m_ctSocketReconnect);
			if(!is_con && !is_rec)
			{
				return;
			}
			
			// Any socket error is reported to the machine as errorSessionConnection.
			if(e.m_error != LGMError.errorNone)
			{
				if(is_con)
				{
					logMsg("SESSION: socket connect failed, error="+e.m_error);
					m_state.
					conditionFail												(m_ctSocketConnect, (int) LGMError.errorSessionConnection);
				}
				else if(is_rec)
				{
					logMsg("SESSION: socket reconnect failed, error="+e.m_error);
					m_state.
					conditionFail												(m_ctSocketReconnect, (int) LGMError.errorSessionConnection);
				}
			}
			else if(is_con)
			{
				logMsg("SESSION: socket connect ok");
                
                LGApplication.app().tracker().trackEvent("connect", string.Empty, 0);

				m_state.
				conditionDone													(m_ctSocketConnect);
			}
			else if(is_rec)
			{
				logMsg("SESSION: socket reconnect ok");
                
                LGApplication.app().tracker().trackEvent("reconnect", string.Empty, 0);

				m_state.
				conditionDone													(m_ctSocketReconnect);
			}
		}
		protected		void				onSocketDisconnect(LGEvent e)
		{
			logMsg("SESSION: socket disconnect");
		}
		protected		void				onSocketLost(LGEvent e)
		{
			logMsg("SESSION: socket connection lost");

			// A loss on an open, idle session starts the disconnect path, which reconnects unless
			// it ends with an error. During any path, or in any other state, the session is
			// declared lost.
			if(m_state.stateIsCurrent(m_stOpen) && m_state.pathCurrent() == null)
			{
				// socket lost
				m_state.														pathBegin(m_ptDisconnect);
			}
			else
			{
				lost();
			}
		}
		
		protected		bool				balanceQuery	()
		{
			// Inside a path the condition must be claimable; outside one the query still goes
			// ahead as a standalone refresh.
			if(m_state.conditionIsRun(m_ctBalanceQuery))
			{
				if(!m_state.conditionWork(m_ctBalanceQuery))
				{
					return false;
				}
			}
			
			logMsg("SESSION: balance query");
			
			LGData data															= LGData.lgData("data");
			data.																nodeAdd("user");
			data.																attrAddInt("user.id",	m_user);
			
			return true;
		}
		protected		void				onBalanceQuery	(LGEvent e)
		{
			if(!m_state.conditionIsWork(m_ctBalanceQuery))
			{
			}
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			if(request.isOk())
			{
				// The balance attribute is decoded with the session key.
				m_balance														= LGCommon.balanceDecode(request.msg().attrStr("user.balance"), m_key);

				logMsg							("balance query ok = " + m_balance);
				
				if(m_state.conditionIsWork(m_ctBalanceQuery))
				{
					m_state.					conditionDone(m_ctBalanceQuery);
				}
			}
			else
			{
				logMsg							("open session failed - balance query error = " + request.error());
				
				// A failure during the balance step fails that step; a failure outside it declares
				// the session lost.
				if(m_state.conditionIsWork(m_ctBalanceQuery))
				{
					m_state.					conditionFail(m_ctBalanceQuery, (int) LGMError.errorUnknown);
				}
				else
				{
					lost						();
				}
			}
		}
		
		protected		void				onBalanceUpdate	(LGEvent e)
		{
			// Server notifications are applied only on an open, idle session.
			if(!m_state.stateIsCurrent(m_stOpen) || (m_state.pathCurrent() != null))
			{
				return;
			}
			logMsg("balance update notification");
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			if(request.isOk())
			{
				m_balance														= LGCommon.balanceDecode(request.cmd().attrStr("user.balance"), m_key);
				logMsg("balance = " + m_balance);
			}
			else
			{
				// A failed update declares the session lost and sends no eventBalance.
				lost();
				return;
			}
			
			eventSend															(LGSession.eventBalance, this, request.error());
		}
		public			long				balance			()
		{
			return m_balance;
		}
		public			bool				isBalanceLow	()
		{
			// A balance below 5000 counts as low.
			return m_balance < 5000;
		}
		protected		void				onStatRatingUpdate(LGEvent e)
		{
			logMsg("rating update notification");
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			// Statistics are updated only on success, but eventRating is sent either way with the
			// request's error.
			if(request.isOk())
			{
				LGData xnode													= request.cmd().node("user");
				LGMUserStat stat												= LGMUserStat.lgStat();
				stat.															update(xnode);
			}
			
			eventSend															(LGSession.eventRating, this, request.error());
		}
		
		// create
		protected		bool				sessionOpen		()
		{
			// Marks the object open but not yet valid. An already open object still finishes the
			// condition but returns false.
			if(!m_state.conditionWork(m_ctSessionOpen))
			{
				return false;
			}
			
			if(m_open)
			{
				m_state.conditionDone											(m_ctSessionOpen);
				return false;
			}
			
			m_open																= true;
			m_valid																= false;
			
			m_state.conditionDone												(m_ctSessionOpen);

			return true;
		}
		protected		bool				sessionCreate	()
		{
			// Reports eventCreate for a new session; a reconnect reports eventRestore instead.
			if(!m_state.conditionWork(m_ctSessionCreate))
			{
				return false;
			}
			logMsg("SESSION: create ok for user " + m_user);
            LGMUser me = LGMUser.lgMe();
			eventSend															(LGSession.eventCreate, this, LGMError.errorNone);
            
			m_state.conditionDone												(m_ctSessionCreate);
            
			return true;
		}
		protected		bool				sessionRestore	()
		{
			// Reached through the reconnect path: reports eventRestore and a tracker event.
			if(!m_state.conditionWork(m_ctSessionRestore))
			{
				return false;
			}
			logMsg("SESSION: restore ok for user " + m_user);
			eventSend															(LGSession.eventRestore, this, LGMError.errorNone);
            LGApplication.app().tracker().trackEvent("app", "restore", 0);
            
			m_state.conditionDone												(m_ctSessionRestore);
            
			return true;
		}
		
		protected		bool				sessionSleep	()
		{
			if(!m_state.conditionWork(m_ctSessionSleep))
			{
				return false;
			}
			logMsg("SESSION: sleep ok for user " + m_user);
			// clean runs first because it resets m_sleepTime; the stamp set after it is what
			// isExpire and wakeQuery measure.
			clean();
			
			m_sleepTime															= LGCommon.now();
            
			eventSend															(LGSession.eventSleep, this, LGMError.errorNone);
            LGApplication.app().tracker().trackEvent("app", "sleep", 0);

			m_state.conditionDone												(m_ctSessionSleep);

			return true;
		}
		protected		bool				sessionWake		()
		{
			if(!m_state.conditionWork(m_ctSessionWake))
			{
				return false;
			}
			logMsg("SESSION: wake ok for user " + m_user);
			// Clearing the stamp ends the sleep timeout for isExpire.
			m_sleepTime															= 0;
			
			eventSend															(LGSession.eventWake, this, LGMError.errorNone);
            LGApplication.app().tracker().trackEvent("app", "wake", 0);

			m_state.conditionDone												(m_ctSessionWake);
            
			return true;
		}
		
		protected		bool				sessionReady	()
		{
			if(!m_state.conditionWork(m_ctSessionReady))
			{
				return false;
			}
			
			// Marks the start of the ping interval.
			m_pingTime															= LGCommon.now();
			
			m_state.conditionDone												(m_ctSessionReady);
			// m_valid turns true after conditionDone and before eventOpen, so eventOpen listeners
			// see a valid session.
			m_valid																= true;
			
			logMsg("SESSION: ready for user " + m_user);
			
			// The location is handed out once: it is taken and nulled before eventOpen, then sent
			// as eventLocation after it.
			string loc															= m_location;
			m_location															= null;
		
			eventSend															(LGSession.eventOpen, this, LGMError.errorNone);
			if(loc != null)
			{
				eventSend														(LGSession.eventLocation, loc, LGMError.errorNone);
			}
            
            LGApplication.app().tracker().trackEvent("app", "enter", 0);

			return true;
		}
		
		protected		bool				sessionLogout	()
		{
			// Logout and lost steps only complete their condition.
			if(!m_state.conditionWork(m_ctSessionLogout))
			{
				return false;
			}
			
			m_state.conditionDone												(m_ctSessionLogout);
			return true;
		}
		protected		bool				sessionLost		()
		{
			if(!m_state.conditionWork(m_ctSessionLost))
			{
				return false;
			}
			
			m_state.conditionDone												(m_ctSessionLost);
			return true;
		}
		protected		bool				sessionClose	()
		{
			if(!m_state.conditionWork(m_ctSessionClose))
			{
				return false;
			}
			
			// A session that never opened finishes at once; otherwise clear sends the logout and
			// close events and wipes everything.
			if(!m_open)
			{
				m_state.conditionDone											(m_ctSessionClose);
				return true;
			}
			
			clear															();
			
			m_state.conditionDone												(m_ctSessionClose);
			
			return true;
		}

		// close
		protected		void				close			()
		{
			// Fails the running path with errorUnknown before starting close.
			m_state.															pathFail((int) LGMError.errorUnknown);
			m_state.															pathBegin(m_ptClose);
		}
		
		// sleep/wake
		protected		void				sleep			(bool a, bool f)
		{
			logMsg("SESSION: sleep active="+(a ? "yes" : "no")+" foreground="+(f ? "yes" : "no"));
			
			// Only inactive and background together start the sleep path. If that is refused while
			// another path runs, that path is interrupted with errorSessionSleep and eventSleep.
			if(!a && !f)
			{
				if(!m_state.pathBegin(m_ptSleep))
				{
					if(m_state.pathCurrent() != null && !m_state.pathIsRun(m_ptSleep))
					{
						interrupt(LGMError.errorSessionSleep, LGSession.eventSleep);
					}
					return;
				}
			}
			else if(!a)
			{
			}
		}
		
		protected		bool				sleepQuery		()
		{
			if(!m_state.conditionWork(m_ctSleepQuery))
			{
				return false;
			}
			
			// Builds the sleep data from the credentials, then completes the step synchronously by
			// calling onSleepQuery with null, which that method never reads.
			LGData data															= LGData.lgData("data");
			data.																nodeAdd("session");
			data.																attrAddStr("session.hsh", 	m_hsh);
			data.																attrAddStr("session.sid", 	m_sid);
			data.																attrAddStr("session.key", 	m_key);

			data.																nodeAdd("user");
			data.																attrAddInt("user.id",		m_user);
			
			onSleepQuery(null);
			return true;
		}
		protected		void				onSleepQuery(LGEvent e)
		{
			if(!m_state.conditionIsWork(m_ctSleepQuery))
			{
				return;
			}
			logMsg("SESSION: sleep error=" + 0);
			
			m_state.conditionDone												(m_ctSleepQuery);
		}
		
		protected		void				wake(bool a, bool f)
		{
			logMsg("SESSION: wake active="+(a ? "yes" : "no")+" foreground="+(f ? "yes" : "no"));
			
			// Only active and foreground together start the wake path.
			if(a && f)
			{
				if(!m_state.pathBegin(m_ptWake))
				{
					return;
				}
			}
		}
		
		protected		void				wakeQuery()
		{
			if(!m_state.conditionWork(m_ctWakeQuery))
			{
				return;
			}
			
			// Waking after m_sleepTimeout fails with errorSessionWake. For example, slept at 1000
			// with timeout 150000, any call after 151000 fails.
			if(m_sleepTime > 0 && LGCommon.now() - m_sleepTime > m_sleepTimeout)
			{
				m_state.														conditionFail(m_ctWakeQuery, (int) LGMError.errorSessionWake);
				return;
			}
			
			eventSend															(LGSession.eventWakeTry, this, LGMError.errorNone);

			// Per-connection state is cleared before the session is restored with the saved
			// credentials.
			clean																();
			
			LGData data															= LGData.lgData("data");
			data.																nodeAdd("session");
			data.																attrAddStr("session.hsh", 	m_hsh);
			data.																attrAddStr("session.sid", 	m_sid);
			data.																attrAddStr("session.key", 	m_key);

			data.																nodeAdd("user");
			data.																attrAddInt("user.id",		m_user);
		}
		
		protected		void				onWakeQuery(LGEvent e)
		{
			if(!m_state.conditionIsWork(m_ctWakeQuery))
			{
				return;
			}
			LGSessionRequest request											= (LGSessionRequest) e.m_data;
			logMsg("SESSION: wake error=" + e.m_error);
			if(request.isError())
			{
				m_state.														conditionFail(m_ctWakeQuery, (int) LGMError.errorSessionWake);
				return;
			}
			
			m_state.															conditionDone(m_ctWakeQuery);
		}
		
		// token
		public		bool				token()
		{
			return tokenQuery();
		}
		public		bool				tokenQuery()
		{
			// Needs a non-empty push token; without one nothing is sent and false comes back.
			string token														= LGPush.m_token;
			if(token == null || token.Length == 0)
			{
				logMsg("token query faifed - no token");
				return false;
			}
			logMsg("token query...");
			LGHttpData http														= new LGHttpData();

			LGData data															= new LGData("data");
			
			data.																nodeAdd			("session");
			data.																attrAddStr		("session.hsh", 	m_hsh);
			data.																attrAddStr		("session.sid", 	m_sid);
			data.																attrAddStr		("session.key", 	m_key);

			data.																nodeAdd			("user");
			data.																attrAddInt		("user.id",			 	m_user);
			data.																attrAddStr		("user.guest",			"0");
			data.																attrAddStr		("user.project", 		LGApplication.app().project());
			data.																attrAddStr		("user.code", 			LGApplication.app().vendor());
			data.																attrAddStr		("user.language", 		LGLocalizator.language());
			data.																attrAddStr		("user.token",	 		LGCommon.urlEncode(token));

			http.																headerAddStandart	();
			http.																queryData			("https://auth.portal.example/social/push.php", data, new Action <LGEvent> (onTokenQuery));
			return true;
		}
		
		protected		void				onTokenQuery	(LGEvent e)
		{
			LGHttpData http														= (LGHttpData) e.m_data;
			if(e.isError())
			{
				// On error the request is cancelled and logged; on success the reply is only
				// logged.
				http.															cancel();
				logMsg							("token query failed - connection error");
				return;
			}
			
			LGData data															= http.responseData();			
			logMsg							("token query complete: "+data.toString());
		}
		
		// logout
		public		bool				logout()
		{
			return logoutQuery();
		}
		
		protected		bool				logoutQuery()
		{
			// Claims the logout condition, then builds a request carrying the credentials and user
			// id, with onLogoutQuery as its callback.
			if(!m_state.conditionWork(m_ctLogoutQuery))
			{
				return false;
			}
			logMsg("SESSION: logout user = " + m_user + "...");
			
			LGData data															= LGData.lgData("data");
			data.																nodeAdd("session");
			data.																attrAddStr("session.hsh", 	m_hsh);
			data.																attrAddStr("session.sid", 	m_sid);
			data.																attrAddStr("session.key", 	m_key);

			data.																nodeAdd("user");
			data.																attrAddInt("user.id",		m_user);
			
			LGSessionRequest request											= LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logout", data);
			request.															cb(LGCallback.lgCallback(this, new Action <LGEvent> (onLogoutQuery)));
			return true;
		}
		protected		void				onLogoutQuery(LGEvent e)
		{
			if(!m_state.conditionIsWork(m_ctLogoutQuery))
			{
				return;
			}
			logMsg("SESSION: logout error=" + e.m_error);
            
            LGApplication.app().tracker().trackEvent("app", "leave", (int) e.m_error);
			
			// Any reply, error or not, finishes the logout step; the error only goes to the
			// tracker and the log.
			m_state.conditionDone												(m_ctLogoutQuery);
			eventSend															(LGSession.eventLogout, this, LGSession.errorNone);
		}
		
		// machine
		protected		static string					m_stClose                                   = "stClose";
		/// <summary>
		/// Names of states, paths and conditions. The machine identifies everything by these
		/// strings, so a path spec must use the exact condition names.
		/// </summary>
		protected		static string					m_stOpen                                    = "stOpen";
		protected		static string					m_stSleep                                   = "stSleep";
		protected		static string					m_stDisconnect                              = "stDisconnect";
		protected		static string					m_stReconnect                               = "stReconnect";

		protected		static string					m_ptClose                                    = "ptClose";
		protected		static string					m_ptGlobal                                   = "ptGlobal";
		protected		static string					m_ptLast                                     = "ptLast";
		protected		static string					m_ptRemind                                   = "ptRemind";
		protected		static string					m_ptRegister                                 = "ptRegister";
		protected		static string					m_ptLogonGuest                               = "ptLogonGuest";
		protected		static string					m_ptLogonGalvira                                  = "ptLogonGalvira";
		protected		static string					m_ptLogonQuick                               = "ptLogonQuick";
		protected		static string					m_ptLogonGamecenter                                = "ptLogonGamecenter";
		protected		static string					m_ptLogonExternal                            = "ptLogonExternal";
		protected		static string					m_ptLogonLast                                = "ptLogonLast";
		protected		static string					m_ptLogout                                   = "ptLogout";
		protected		static string					m_ptSleep                                    = "ptSleep";
		protected		static string					m_ptWake                                     = "ptWake";
		protected		static string					m_ptDisconnect                               = "ptDisconnect";
		protected		static string					m_ptReconnect                                = "ptReconnect";
		protected		static string					m_ptLost                                = "ptLost";

		protected		static string					m_ctSessionOpen                              = "ctSessionOpen";
		protected		static string					m_ctSessionCreate                            = "ctSessionCreate";
		protected		static string					m_ctSessionReady                             = "ctSessionReady";
		protected		static string					m_ctSessionRestore                           = "ctSessionRestore";
		protected		static string					m_ctSessionSleep                             = "ctSessionSleep";
		protected		static string					m_ctSessionWake                              = "ctSessionWake";
		protected		static string					m_ctSessionLogout                            = "ctSessionLogout";
		protected		static string					m_ctSessionLost                                 = "ctSessionLost";
		protected		static string					m_ctSessionClose                             = "ctSessionClose";
		protected		static string					m_ctGlobalQuery                              = "ctGlobalQuery";
		protected		static string					m_ctLocatorQuery                             = "ctLocatorQuery";
		protected		static string					m_ctLastQuery                                = "ctLastQuery";
		protected		static string					m_ctRemindQuery                              = "ctRemindQuery";
		protected		static string					m_ctRegisterQuery                            = "ctRegisterQuery";
		protected		static string					m_ctLogonGuestQuery                             = "ctLogonGuestQuery";
		protected		static string					m_ctLogonGalviraQuery                                = "ctLogonGalviraQuery";
		protected		static string					m_ctLogonQuickQuery                             = "ctLogonQuickQuery";
		protected		static string					m_ctLogonGamecenterQuery                                = "ctLogonGamecenterQuery";
		protected		static string					m_ctLogonExternalQuery                          = "ctLogonExternalQuery";
		protected		static string					m_ctLogonLastQuery                              = "ctLogonLastQuery";
		protected		static string					m_ctBalanceQuery                             = "ctBalanceQuery";
		protected		static string					m_ctProfileQuery                             = "ctProfileQuery";
		protected		static string					m_ctLogoutQuery                              = "ctLogoutQuery";
		protected		static string					m_ctSleepQuery                               = "ctSleepQuery";
		protected		static string					m_ctWakeQuery                                = "ctWakeQuery";

		protected		static string					m_ctSocketOpen                              = "ctSocketOpen";
		protected		static string					m_ctSocketConnect                            = "ctSocketConnect";
		protected		static string					m_ctSocketDisconnect                         = "ctSocketDisconnect";
		protected		static string					m_ctSocketReconnect                          = "ctSocketReconnect";
		protected		static string					m_ctSocketClose                              = "ctSocketClose";
		
		/// <summary>
		/// Path specs: the conditions each path runs, joined by semicolons in the listed order; a
		/// +n:m suffix is read by LGStateMachine2.
		/// </summary>
		protected		static string					m_psClose                                    = m_ctSocketClose + ";" + m_ctSessionClose;
		protected		static string					m_psGlobal                                     = m_ctGlobalQuery;
		/// <summary>
		/// Last and remind only need the global and locator lookups before their own query; no
		/// session is opened.
		/// </summary>
		protected		static string					m_psLast                             		 = m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLastQuery;
		protected		static string					m_psRemind                             		 = m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctRemindQuery;
		/// <summary>
		/// Registration and every logon follow one order: open the session, global, locator, the
		/// specific query, socket open and connect, profile and balance, ready, then create.
		/// </summary>
		protected		static string					m_psRegister                                 = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctRegisterQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonGuest                               = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonGuestQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonGalvira                                  = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonGalviraQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonQuick                               = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonQuickQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonGamecenter                                = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonGamecenterQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonExternal                            = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonExternalQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		protected		static string					m_psLogonLast                                = m_ctSessionOpen + ";" +m_ctGlobalQuery+"+5:10000;"+m_ctLocatorQuery+"+5:10000;"+m_ctLogonLastQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionCreate;
		/// <summary>
		/// Logout asks the server first, then closes the socket, runs the logout step and closes
		/// the session.
		/// </summary>
		protected		static string					m_psLogout                                   = m_ctLogoutQuery + ";" + m_ctSocketClose + ";" + m_ctSessionLogout + ";" + m_ctSessionClose;
		/// <summary>
		/// Sleep keeps the credentials: it closes only the socket and stamps the sleep time.
		/// </summary>
		protected		static string					m_psSleep                                    = m_ctSleepQuery + ";" + m_ctSocketClose + ";" + m_ctSessionSleep;
		/// <summary>
		/// Wake reuses the saved credentials and repeats the socket, profile, balance and ready
		/// steps, ending in wake instead of create.
		/// </summary>
		protected		static string					m_psWake                                     = m_ctWakeQuery + ";" + m_ctSocketOpen+";"+m_ctSocketConnect+"+3:10000;"+m_ctProfileQuery+";"+m_ctBalanceQuery + ";" + m_ctSessionReady + ";" + m_ctSessionWake;
		protected		static string					m_psDisconnect                               = m_ctSocketDisconnect;
		/// <summary>
		/// Reconnect reuses the existing socket object and ends with restore.
		/// </summary>
		protected		static string					m_psReconnect                                = m_ctSocketReconnect+"+3:10000;"+m_ctSessionReady+";"+m_ctSessionRestore;
		/// <summary>
		/// Lost closes the socket and the session without the server logout that the logout path
		/// sends.
		/// </summary>
		protected		static string					m_psLost                                     = m_ctSocketClose + ";" + m_ctSessionLost + ";" + m_ctSessionClose;
		
		
		// configuration
		protected		static string					s_globalConfig =
			"<d>" +
			"<gs>" +
			"<g u=\"https://img.portal.example/locator/locator.xml\"/>" +
			"</gs>" +
			"<ls>" +
			"<l u=\"https://info.portal.example/tools/locator.php\"/>" +
			"</ls>" +
			"</d>";
		
	}
}
