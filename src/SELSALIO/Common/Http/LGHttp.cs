/*
 * Sends HTTP requests through BestHTTP and reports each result through the LGEventHTTPReceive
 * event. The query overloads store the URL and an optional body. The private query() then builds a
 * GET when there is no body and a POST when there is, adding the stored headers plus a default
 * Content-Type and, for POST, Content-Length. BestHTTP calls receive when the request completes;
 * it records the bytes or an error, lets onReceive decode them in subclasses (string, LGData,
 * image) and then raises the event. clean() resets the object for reuse.
 */
using System;
using System.Collections;
using SELSALIO.Common;
using BestHTTP;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Http {
	public class LGHttp : LGObjectUpdate {
		
		/// <summary>
		/// Handlers added by the query overloads that take a callback stay attached across requests
		/// until clean() clears them, so each such call adds one more handler.
		/// </summary>
		public event lgCallback LGEventHTTPReceive;
		
		/// <summary>
		/// Extra headers sent with every request. Hashtable.Add throws when a name is added twice,
		/// so call headerDel first to replace a value.
		/// </summary>
		protected Hashtable m_headers = new Hashtable();
		protected HTTPRequest m_httpRequest;
			
		protected string m_url;
		protected byte[] m_request;
		protected byte[] m_response;
		
		protected bool m_finished;
		protected int m_error;
		
		protected bool m_cache;
		
		public LGHttp() {
			m_httpRequest = null;
			
			m_url = null;
			m_request = null;
			m_response = null;
			
			m_finished = false;
			m_error = 0;
			
			m_cache = false;
		}
		
		public string url() {
			return m_url;
		}
		
		public void headerAdd(string name, string value) {
			m_headers.Add(name, value);	
		}
		
		public void headerAdd(Hashtable header) {
			foreach (string name in header.Keys) {
				m_headers.Add(name, (string)header[name]);
			}
		}
		
		public void headerDel(string name) {
			m_headers.Remove(name);	
		}
		
		public void headerClear() {
			m_headers.Clear();
		}
		
		/// <summary>
		/// Adds a fixed header; calling it twice throws for the same reason as headerAdd.
		/// </summary>
		public void headerAddStandart() {
			m_headers.Add("X-Meps", "0x5FC3");
		}
		
		public byte[] request() {
			return m_request;
		}
		
		public byte[] response() {
			return m_response;
		}
		
		public bool isFinish() {
			return m_finished;
		}
		
		public bool isError() {
			return m_error != 0;
		}
		
		public void query(string url, byte[] request, Action<LGEvent> cb) {
			LGEventHTTPReceive += cb.Invoke;
			query(url, request);
		}
		
		public void query(string url, Action<LGEvent> cb) {
			LGEventHTTPReceive += cb.Invoke;
			query(url);
		}
		
		public void query(string url, byte[] request) {
			m_request = request;
			m_url = url;
			
			query();
		}
		
		public void query(string url) {
			m_request = null;
			m_url = url;
			
			query();
		}
		
		/// <summary>
		/// Empty hook in this class; clean() calls it before resetting state.
		/// </summary>
		public virtual void cancel() {
			
		}
		
		/// <summary>
		/// Resets everything except m_url, including the subscribed handlers and the headers.
		/// </summary>
		public virtual void clean() {
			cancel();
			
			LGEventHTTPReceive = null;
			m_httpRequest = null;
			
			m_request = null;
			m_response = null;
			
			m_finished = false;
			m_error = 0;
			
			m_headers.Clear();
		}
		
		/// <summary>
		/// Resets the result fields first, so isFinish and isError describe only this request.
		/// </summary>
		void query() {
			m_finished = false;
			m_error = 0;
			m_response = null;
			
			if (m_request == null) { 											// GET REQUEST
				logMsg("Sending: "+m_url);
				m_httpRequest = new HTTPRequest(new Uri(m_url), HTTPMethods.Get, receive);				
				foreach (string name in m_headers.Keys) {
					m_httpRequest.AddHeader(name, (string)m_headers[name]);
				}
				// The defaults apply only when the caller did not set the header under that exact
				// key, because the Hashtable lookup is case-sensitive.
				if (m_headers["Content-Type"] == null)
					m_httpRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
			}
			else {																// POST REQUEST
				var strRequest = LGCommon.bytesToString(m_request);
				logMsg("Sending: "+m_url+" "+strRequest);
				m_httpRequest = new HTTPRequest(new Uri(m_url), HTTPMethods.Post, receive);
				string length = m_request.Length.ToString();
				m_httpRequest.RawData = m_request;
				foreach (string name in m_headers.Keys) {
					m_httpRequest.AddHeader(name, (string)m_headers[name]);
				}
				if (m_headers["Content-Length"] == null)
					m_httpRequest.AddHeader("Content-Length", length);				
				if (m_headers["Content-Type"] == null)
					m_httpRequest.AddHeader("Content-Type", "text/xml");
			}
			
			logMsg("Send data: " + m_request);
			m_httpRequest.Send();
		}
		
		/// <summary>
		/// A null response marks the request as failed with error 1. onReceive runs only when there
		/// is a response, and before the event is built, so an error that a subclass sets there is
		/// the one the event carries.
		/// </summary>
		void receive(HTTPRequest request, HTTPResponse response) {
			if(response == null) {
				m_error = 1;
			}
			else {
				m_response = response.Data; 
			}
			
			m_finished = true;
			
			if(isError()) logMsg("Request Finished! Request failed!");
			else onReceive(request, response);
			
			if(LGEventHTTPReceive != null) {
				// The event carries the error code and this object as both sender and data, so
				// handlers read the result through it.
				LGEvent evnt = LGEvent.lgEvent( "LGEventHTTPReceive", (long)m_error, this, this);
				LGEventHTTPReceive(evnt);
			}
		}
		
		protected virtual void onReceive(HTTPRequest request, HTTPResponse response) {
			
		}
	}

// memory string data http object
	public class LGHttpString : LGHttp {
	    protected string m_requestStr;
	    protected string m_responseStr;
	
	    public LGHttpString() {
			m_requestStr = null;
			m_responseStr = null;
	    }
	
	    public string requestString() {
	        return m_requestStr;
	    }
	
	    public string responseString() {
	        return m_responseStr;
	    }
	
	    /// <summary>
	    /// Keeps the string form and sends its bytes as a POST body; the overloads without a
	    /// request string send a GET.
	    /// </summary>
	    public void queryStr(string url, string request, Action<LGEvent> cb) {
	        m_requestStr = request;
	        m_responseStr = null;
	
	        query(url, LGCommon.stringToBytes(request), cb);
	    }
	
	    public void queryStr(string url, Action<LGEvent> cb) {
	        m_requestStr = null;
	        m_responseStr = null;
	
	        query(url, cb);
	    }
	
	    public void queryStr(string url, string request) {
	        m_requestStr = request;
	        m_responseStr = null;
	
	        query(url, LGCommon.stringToBytes(m_requestStr));
	    }
	
	    public override void cancel() {
	        base.cancel();
	    }
	
	    public override void clean() {
	        base.clean();
	
	        m_requestStr = null;
	        m_responseStr = null;
	    }
	
	    /// <summary>
	    /// Decodes the body bytes into m_responseStr, which responseString returns.
	    /// </summary>
	    protected override void onReceive(HTTPRequest request, HTTPResponse response) {
            m_responseStr = LGCommon.bytesToString(response.Data);
		}
	}

// data xml http object	
	public class LGHttpData : LGHttpString {
	    protected LGData m_requestXML;
	    protected LGData m_responseXML;
	
	    public LGHttpData() {
	        m_requestXML = null;
	        m_responseXML = null;
	    }
	
	    /// <summary>
	    /// Parses the request string on the first call only and caches the LGData; responseData
	    /// works the same way for the response.
	    /// </summary>
	    public LGData requestData() {
	        if (m_requestXML == null && m_requestStr != null) {
	            m_requestXML = new LGData();
	            m_requestXML.fromString(m_requestStr);
	        }
	        return m_requestXML;
	    }
	
	    public LGData responseData() {
	        if (m_responseXML == null && m_responseStr != null) {
	            m_responseXML = new LGData();
	            m_responseXML.fromString(m_responseStr);
	        }
	        return m_responseXML;
	    }
	
	    /// <summary>
	    /// request must not be null, because its text becomes the body.
	    /// </summary>
	    public void queryData(string url, LGData request, Action<LGEvent> cb) {
	        m_requestXML = request;
	        queryStr(url, m_requestXML.toString(), cb);
	    }
	
	    public void queryData(string url, Action<LGEvent> cb) {
	        m_requestXML = null;
	        queryStr(url, cb);
	    }
	
	    public void queryData(string url, LGData request) {
	        m_requestXML = request;
	        queryStr(url, m_requestXML.toString());
	    }
	
	    public override void cancel() {
	        base.cancel();
	    }
	
	    public override void clean() {
	        base.clean();
	
	        m_requestXML = null;
	        m_responseXML = null;
	    }
	
	    /// <summary>
	    /// The base decodes the text first. A body that lgDataFromString cannot parse sets m_error
	    /// to 1, which receive then reports through isError and the event.
	    /// </summary>
	    protected override void onReceive(HTTPRequest request, HTTPResponse response) {
			base.onReceive(request, response);
			
			m_responseXML = LGData.lgDataFromString(m_responseStr);
            m_error = (m_responseXML != null) ? 0 : 1;
		}
	}
	
// image data http object	
	public class LGHttpImage : LGHttp {
	    protected string m_requestStr;
	    protected LGImage m_responseImage;
	
	    public LGHttpImage() {
	        m_requestStr = null;
	        m_responseImage = null;
	    }
	
	    public string requestString() {
	        return m_requestStr;
	    }
	
	    public LGImage responseImage() {
	        return m_responseImage;
	    }
	
	    public void queryImage(string url, string request, Action<LGEvent> cb) {
	        m_requestStr = request;
	        m_responseImage = null;
	
	        query(url, LGCommon.stringToBytes(request), cb);
	    }
	
	    public void queryImage(string url, Action<LGEvent> cb) {
	        m_requestStr = null;
	        m_responseImage = null;
	
	        query(url, cb);
	    }
	
	    public void queryImage(string url, string request) {
	        m_requestStr = request;
	        m_responseImage = null;
	
	        query(url, LGCommon.stringToBytes(m_requestStr));
	    }
	
	    public override void cancel() {
	        base.cancel();
	    }
	
	    public override void clean() {
	        base.clean();
	
	        m_requestStr = null;
	        m_responseImage = null;
	    }
	
	    /// <summary>
	    /// Wraps the body, decoded as a Texture2D, in an LGImage; queryImage sends m_requestStr as
	    /// the POST body when one is given.
	    /// </summary>
	    protected override void onReceive(HTTPRequest request, HTTPResponse response) {
            m_responseImage = new LGImage();
            m_responseImage.imageSet(response.DataAsTexture2D);
		}
	}
}
