/*
 * Builds and reads the message packs a session exchanges. A pack holds an id and an ordered list
 * of session requests, and writes them out in one of two forms: a signed XML pack for the socket
 * channel, or a single command body with headers for HTTP. Packs are created through lgPack, which
 * binds them to the application's current session. That session supplies the sequence number,
 * command ids, sid, key and hsh used in the output. signMake folds length, sequence, sid and key
 * into a short hex signature, and each serialiser recomputes it from the body it produces.
 */
using System;
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Modules.Session {
	/// <summary>包</summary>
	/// <remarks>
	/// 消息通讯包。。
	/// </remarks>
	public class LGSessionPack: LGMObject {
		/// <summary>会话</summary>
		protected LGSession m_session;

		/// <summary>请求列表</summary>
		protected ArrayList m_request;

		/// <summary>构造</summary>
		/// <remarks>
		/// 构造并返回一个会话通讯包体。
		/// </remarks>
		/// <param name="session">会话对象</param>
		/// <param name="id">包验证码</param>
		/// <returns>会话通讯包</returns>
		protected LGSessionPack(LGSession session, int id) {
			// A session is required because requestAdd and every serialiser read ids and
			// credentials from it.
			m_session = session;
			if(m_session == null) {
				throw new Exception("LGSessionPack has no session");
			}

			m_id = id;

			m_request = new ArrayList();
		}

		/// <summary>构造</summary>
		/// <remarks>
		/// 构造并返回一个会话通讯包体。
		/// </remarks>
		/// <param name="session">会话对象</param>
		/// <param name="data">包数据</param>
		/// <returns>会话通讯包</returns>
		protected LGSessionPack(LGSession session, LGData data) {
			m_session = session;
			if(m_session == null) {
				throw new Exception("LGSessionPack has no session");
			}
			if(data == null) {
				throw new Exception("LGSessionPack has no data");
			}
			
			m_request = new ArrayList();

			// Rebuilds a received pack: the id comes from the seq attribute, and each child node
			// becomes a request through requestAdd, so commands without a positive id are numbered
			// here too.
			m_id = data.attrInt("seq");
			
			for(int i = 0; i < data.nodeCount(); i++) {
				LGSessionRequest request = LGSessionRequest.lgRequest(data.node(i));
				this.requestAdd(request);
			}
		}

		#region 便捷类方
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造并返回一个会话通讯包体。
		/// </remarks>
		public static LGSessionPack lgPack() {
			// The new pack's id is the value the session returns from seq(true).
			return new LGSessionPack(LGApplication.app().session(), LGApplication.app().session().seq(true));
		}

		/// <summary>构造</summary>
		/// <remarks>
		/// 构造并返回一个会话通讯包体。
		/// </remarks>
		/// <param name="data">数据</param>
		public static LGSessionPack lgPack(LGData data) {
			return new LGSessionPack(LGApplication.app().session(), data);
		}

		/// <summary>构造签名</summary>
		/// <remarks>
		/// 构造签名。
		/// </remarks>
		/// <param name="len">数据长度</param>
		/// <param name="seq">验证码</param>
		/// <param name="sid">账号资源</param>
		/// <param name="key">密钥</param>
		/// <returns>签名</returns>
		static public string signMake(int len, int seq, string sid, string key) {
			// Missing or malformed input yields the all-zero signature; sid must be exactly 8
			// characters and key exactly 128.
			if(sid == null || key == null) {
				return "0000000000000000";
			}
			if(seq < 0 || sid.Length != 8 || key.Length != 128) {
				return "0000000000000000";
			}

			int[] ds = new int[16];
			
			string dl = len.ToString("00000000");
			string ds2 = seq.ToString("00000000");

			int di = sid.Length;
			int dl1 = dl.Length;
			int ds2l = ds2.Length;
			int ke = key.Length;

			int i,k;
			// The mask is the character code of the last digit of the padded sequence: seq 5 gives
			// "00000005", so s0 is the code of '5' (53), and each of the eight sid characters is
			// XORed with 53.
			int s0 = (int)ds2[ds2l - 1];
			for(i = 0; i < di; i++) {
				ds[i] = ((int)sid[i]) ^ s0;
			}
			if(dl1 > 0) {
				// Each string is folded onto the slots by index modulo the sid length, looping
				// over whichever of the two is longer; with the required lengths the 128-character
				// key puts sixteen characters on each of the eight slots.
				k = (dl1 > di)? dl1: di;
				for(i = 0; i < k; i++) {
					ds[i%di] ^= (int)dl[i%dl1];
				}
			}
			if(ds2l > 0) {
				k = (ds2l > di)? ds2l: di;
				for(i = 0; i < k; i++) {
					ds[i%di] ^= (int)ds2[i%ds2l];
				}
			}
			if(ke > 0) {
				k = (ke > di)? ke: di;
				for(i = 0; i < k; i++) {
					ds[i%di] ^= (int)key[i%ke];
				}
			}
			
			// Each slot is written in hexadecimal, padded to two digits when below 16, so slots
			// below 256 give a 16-character signature.
			string dsh = string.Empty;
			for(i = 0; i < di; i++) {
				k = ds[i];
				dsh += ((k < 16)? "0": string.Empty) + k.ToString("X");
			}

			return dsh.ToUpper();
		}

		/// <summary>检查签名</summary>
		/// <remarks>
		/// 检查签名。
		/// </remarks>
		/// <param name="len">数据长度</param>
		/// <param name="seq">验证码</param>
		/// <param name="sid">账号资源</param>
		/// <param name="key">密钥</param>
		/// <param name="sign">签名</param>
		/// <returns>检查结果</returns>
		static public bool signCheck(int len, int seq, string sid, string key, string sign) {
			// The check is an exact string comparison with the signature rebuilt from the same
			// inputs, so case and padding must match.
			return signMake(len, seq, sid, key) == sign;
		}
		#endregion

		#region 参数
		/// <summary>请求列表计数</summary>
		/// <remarks>
		/// 请求列表（ArrayList）长度。
		/// </remarks>
		/// <returns>列表长度</returns>
		public int requestCount() {
			return m_request.Count;
		}

		/// <summary>请求</summary>
		/// <remarks>
		/// 取请求列表中第一个请求对象。
		/// </remarks>
		/// <returns>会话请求</returns>
		public LGSessionRequest request() {
			// Returns null rather than throwing when the list is empty; the indexed overload does
			// the same for any index outside the list.
			return (m_request.Count > 0)? (LGSessionRequest)(m_request[0]): null;
		}
		
		/// <summary>请求</summary>
		/// <remarks>
		/// 从请求列表中提取指定序号的请求对象。
		/// </remarks>
		/// <param name="i">序号</param>
		/// <returns>会话请求</returns>
		public LGSessionRequest request(int i) {
			return (i >= 0 && i < m_request.Count)? (LGSessionRequest)(m_request[i]): null;
		}
		
		/// <summary>请求</summary>
		/// <remarks>
		/// 添加一个会话请求到请求列表中。
		/// </remarks>
		/// <param name="request">会话请求</param>
		public void requestAdd(LGSessionRequest request) {
			m_request.Add(request);

			// Only commands without a positive id are numbered, drawing from the session's server
			// or proxy counter according to isServer; ids already set are kept.
			if(request.isCmd() && request.m_id < 1) {
				request.m_id = request.isServer()? m_session.cmdServer(true): m_session.cmdProxy(true);
			}
		}
		#endregion

		#region 编解码
		#region 通讯包
		/// <summary>包通讯字节码</summary>
		/// <remarks>
		/// 输出包通讯字节码数据。
		/// </remarks>
		/// <returns>包通讯字节码</returns>
		public byte[] toSocketBytes() {
			// Returns null when toSocketString does, that is, when the pack has no requests.
			string data = toSocketString();
			if(data == null) {
				return null;
			}

			byte[] bs = LGCommon.stringToBytes(data);
			return bs;
		}
		
		/// <summary>包通讯字符串</summary>
		/// <remarks>
		/// 输出包通讯字符串。
		/// </remarks>
		/// <returns>包通讯字符串</returns>
		public string toSocketString() {
			// 请求列表为空时，无法生成包字符串
			if(m_request.Count < 1) {
				return null;
			}

			// Attributes are added first with zero placeholders so their order is fixed and the
			// body can be measured. When seq fits in eight digits and hsh is eight characters, the
			// placeholders are as wide as the final values, so the measured length matches the
			// finished string.
			LGData pack = new LGData("pack");

			// 属性
			pack.attrAdd("len", "00000000");
			pack.attrAdd("seq", "00000000");
			pack.attrAdd("hsh", "00000000");
			pack.attrAdd("sgn", "0000000000000000");

			// 单元
			for(int i = 0; i < m_request.Count; i++)
			{
				LGSessionRequest request = (LGSessionRequest)(m_request[i]);
				pack.nodeAdd(request.cmd());
			}
			
			// This first serialisation only measures the body; the signature is computed over that
			// length, the pack id and the session's sid and key.
			string data = pack.toString();

			string len = (data.Length).ToString("00000000");
			string seq = (m_id).ToString("00000000");
			string hsh = (m_session.hsh() != null)? m_session.hsh() : "00000000";
			string sgn = LGSessionPack.signMake(data.Length, m_id, m_session.sid(), m_session.key());

			pack.attrSet("len", len);
			pack.attrSet("seq", seq);
			pack.attrSet("hsh", hsh);
			pack.attrSet("sgn", sgn);

			// The pack is serialised again so the real values replace the placeholders.
			data = pack.toString();

			return data;
		}

		/// <summary>包通讯参数</summary>
		/// <remarks>
		/// 输出WebSocket通讯包的参数。
		/// </remarks>
		/// <returns>WebSocket参数</returns>
		public Hashtable toSocketParam() {
			if(m_request.Count < 1) {
				return null;
			}

			// The values are recomputed from the finished socket string, so this table repeats the
			// attributes embedded in it, sized from the final string.
			string data = this.toSocketString();
			string len = (data.Length).ToString("00000000");
			string seq = (m_id).ToString("00000000");
			string hsh = (m_session.hsh() != null)? m_session.hsh() : "00000000";
			string sgn = LGSessionPack.signMake(data.Length, m_id, m_session.sid(), m_session.key());
			
			return new Hashtable() {
				{ "len", len },
				{ "seq", seq },
				{ "hsh", hsh },
				{ "sgn", sgn }
			};
		}
		#endregion

		#region 会话包
		/// <summary>包会话字节码</summary>
		/// <remarks>
		/// 输出包会话字节码数据。
		/// </remarks>
		/// <returns>包会话字节码</returns>
		public byte[] toHttpBytes() {
			string data = toHttpString();
			if(data == null) {
				return null;
			}
			
			byte[] bs = LGCommon.stringToBytes(data);
			return bs;
		}

		/// <summary>包会话字符串</summary>
		/// <remarks>
		/// 输出包会话字符串。请求列表中仅允许一个请求。
		/// </remarks>
		/// <returns>包会话字符串</returns>
		public string toHttpString() {
			// 会话中的包只能有一个指令
			if(m_request.Count != 1) {
				return null;
			}
			
			// Only one request can be sent, and the body is that command's XML alone, without the
			// pack wrapper or its attributes.
			LGSessionRequest request = (LGSessionRequest)(m_request[0]);
			
			string data = request.cmd().toString();
			
			return data;
		}
		
		/// <summary>包会话参数</summary>
		/// <remarks>
		/// 输出HTTP会话包的参数。
		/// </remarks>
		/// <returns>HTTP参数</returns>
		public Hashtable toHttpParam() {
			if(m_request.Count != 1) {
				return null;
			}
			
			string data = this.toHttpString();
			if(data == null) {
				return null;
			}
			
			string len = (data.Length).ToString("00000000");
			string seq = (m_id).ToString("00000000");
			string hsh = (m_session.hsh() != null)? m_session.hsh() : "00000000";
			string sgn = LGSessionPack.signMake(data.Length, m_id, m_session.sid(), m_session.key());
			
			// The pack's len, seq, hsh and sgn travel here as x-meps headers, computed over the
			// bare command body; Content-Length is the character count of that body.
			Hashtable param = new Hashtable();
			param.Add("Content-Length", data.Length.ToString());
			param.Add("Content-Type", "text/xml");
			param.Add("X-Meps", "0x5FC3");
			param.Add("x-mepspacklen", len);
			param.Add("x-mepspackseq", seq);
			param.Add("x-mepspackhsh", hsh);
			param.Add("x-mepspacksgn", sgn);
			
			// The headers also carry the single request's name, id and path.
			LGSessionRequest request = (LGSessionRequest)(m_request[0]);
			param.Add("x-mepscmd", request.name());
			param.Add("x-mepscmdid", request.m_id.ToString());
			param.Add("x-mepscmdpath", request.path());
			
			return param;
		}
		#endregion
		#endregion
	}
}
