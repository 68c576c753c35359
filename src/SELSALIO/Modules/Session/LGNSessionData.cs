/*
 * Holds the state of one session exchange: an integer id, a name and path, request and response
 * LGData, a callback, an error code and a completion flag. The constructors and the lgnData
 * factory overloads fill these, leaving any part not passed null, the callback null, the error 0
 * and completion false. It also exposes static pairs of command and message key strings.
 */
using UnityEngine;


using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Session
{
	public class LGNSessionData : LGObject
	{

		public LGNSessionData() : base()
		{
			m_id = 0; 
			m_name = null; 
			m_path = null; 
			m_reqv = null; 
			m_resp = null; 
			m_cb = null;
			m_error = 0; 
			m_complete = false; 
			return; 
		}

		public LGNSessionData(int id, string name, string path, LGData reqv, LGData resp)
		{
			m_id = id; 
			m_name = name; 
			m_path = path; 
			m_reqv = reqv; 
			m_resp = resp; 
			m_cb = null;
			m_error = 0; 
			m_complete = false; 
			return; 
		}

		/// <summary>
		/// Each lgnData overload only forwards to a constructor, passing null for whatever name,
		/// path, request or response it does not take; lgnData(5) gives id 5 with all four null.
		/// </summary>
		public static LGNSessionData lgnData()
		{
			LGNSessionData data = new LGNSessionData(); 
			return data; 
		}

		public static LGNSessionData lgnData(int id)
		{
			LGNSessionData data = new LGNSessionData(id, null, null, null, null); 
			return data; 
		}

		public static LGNSessionData lgnData(int id, string name, string path)
		{
			LGNSessionData data = new LGNSessionData(id, name, path, null, null); 
			return data; 
		}

		public static LGNSessionData lgnData(int id, string name, string path, LGData reqv, LGData resp)
		{
			LGNSessionData data = new LGNSessionData(id, name, path, reqv, resp); 
			return data; 
		}


		/// <summary>
		/// Keys come in pairs per three-letter code, one cmd_ and one msg_ string, shared by all
		/// instances as static fields.
		/// </summary>
		public static string dataCtcCmd = "cmd_ctc"; 
		public static string dataCtcMsg = "msg_ctc"; 

		public static string dataCtsCmd = "cmd_cts"; 
		public static string dataCtsMsg = "msg_cts"; 

		public static string dataCtpCmd = "cmd_ctp"; 
		public static string dataCtpMsg = "msg_ctp"; 

		public static string dataCtrCmd = "cmd_ctr"; 
		public static string dataCtrMsg = "msg_ctr"; 

		public static string dataStcCmd = "cmd_stc"; 
		public static string dataStcMsg = "msg_stc"; 

		public static string dataPtcCmd = "cmd_ptc"; 
		public static string dataPtcMsg = "msg_ptc"; 

		public static string dataRtcCmd = "cmd_rtc"; 
		public static string dataRtcMsg = "msg_rtc"; 


		protected int m_id; 
		protected string m_name; 
		protected string m_path; 
		protected LGData m_reqv; 
		protected LGData m_resp; 
		protected LGCallback m_cb; 

		protected int m_error; 
		protected bool m_complete; 
	} 
} 
