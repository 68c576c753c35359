using System;
using System.Threading;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	/// <summary>
	/// Base of the plain objects: create/destroy life, log, texts and the event helpers. Every
	/// event call goes to the one LGEventManager with this object as sender or receiver; the
	/// constructor stays cheap because an LGEvent is made for every send.
	/// </summary>
	public class LGObject
	{
		private static long m_uniqueCount = 0;

		protected string m_uniqueName;
		protected long m_uniqueId;

		private bool m_create;

		public LGObject()
		{
			m_uniqueName = "object";
			m_uniqueId = Interlocked.Increment(ref m_uniqueCount);
			m_create = false;
		}

		#region life

		/// <summary>
		/// The object counts as created only when onCreate agrees.
		/// </summary>
		public virtual bool create()
		{
			m_create = onCreate();
			return m_create;
		}

		//override if you want custom create
		protected virtual bool onCreate()
		{
			return true;
		}

		/// <summary>
		/// An object that was never created (or refused to be) is left alone: onDestroy runs only
		/// after a successful create. Events stay signed; callers unsign them themselves.
		/// </summary>
		public virtual void destroy()
		{
			if (!m_create) return;

			onDestroy();
			m_create = false;
		}

		//override if you want custom destroy
		protected virtual void onDestroy()
		{
		}

		public bool isCreate()
		{
			return m_create;
		}

		#endregion

		#region log and text

		public void logMsg(string msg)
		{
			UnityEngine.Debug.Log(m_uniqueName + ": " + msg);
		}

		/// <summary>
		/// Text for a "section.key" key; no text table is loaded, so the default (or the key
		/// itself) is given back.
		/// </summary>
		public string localizable(string key)
		{
			return localizable(key, key);
		}

		public string localizable(string key, string def)
		{
			return LGLocalizator.text(key, def);
		}

		#endregion

		#region events

		public bool eventSign(string name, Action<LGEvent> action)
		{
			return LGEventManager.manager().eventSign(this, name, action);
		}

		public bool eventUnsign(string name, Action<LGEvent> action)
		{
			return LGEventManager.manager().eventUnsign(this, name, action);
		}

		public long eventUnsignAll()
		{
			return LGEventManager.manager().eventUnsignAll(this);
		}

		public LGEvent eventSend(string name, object data)
		{
			return LGEventManager.manager().eventSend(this, name, data);
		}

		public LGEvent eventSend(string name, object data, long error)
		{
			return LGEventManager.manager().eventSend(this, name, data, error);
		}

		/// <summary>
		/// Goes out on the manager's next update instead of now.
		/// </summary>
		public LGEvent eventDelay(string name, object data, long error)
		{
			return LGEventManager.manager().eventDelay(this, name, data, error);
		}

		/// <summary>
		/// count below 1 repeats forever; the first run comes after delay, the next ones every
		/// period (milliseconds).
		/// </summary>
		public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
		{
			return LGEventManager.manager().eventSchedule(this, name, count, period, delay, data);
		}

		public bool eventUnschedule(string name)
		{
			return LGEventManager.manager().eventUnschedule(this, name);
		}

		public long eventUnscheduleAll()
		{
			return LGEventManager.manager().eventUnscheduleAll(this);
		}

		#endregion
	}
}
