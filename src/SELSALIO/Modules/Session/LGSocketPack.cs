/*
 * Runs the pack protocol over a TCP socket. After a successful connect it clears buffered state
 * and sends a bind pack, and it reports the connection as ready only once a reply confirming
 * /session/bind arrives. Outgoing packs are serialised by LGSessionPack and written to the socket.
 * Incoming bytes collect in m_response, are split into length-prefixed XML packs, and, once
 * connected, are queued as LGSessionPack objects for receive to dequeue. The state moves from bind
 * to connect on success, or to lost on connect, bind or framing errors.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sockets;

namespace SELSALIO.Modules.Session {
	/// <summary>套接字（GT28-IIC）</summary>
	/// <remarks>
	/// TCP通讯套接字。
	/// </remarks>
	public class LGSocketPack: LGSocketBasePack {
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个TCP通讯套接字对象。
		/// </remarks>
		public LGSocketPack() : base() {
		}
		
		/// <summary>工具：绑定</summary>
		/// <remarks>
		/// 绑定Socket连接的关系。
		/// </remarks>
		/// <returns>绑定结果</returns>
		bool bind() {
			logMsg("bind...");
			
			m_state = LGSocketBasePack.stateBind;
			
			LGSessionPack pack = LGSessionPack.lgPack();
			LGSessionRequest request = LGSessionRequest.lgRequest("cmd_ctp", "/session/bind");
			pack.requestAdd(request);
			// The bind pack and its request are both given id 0, overriding the ids assigned by
			// lgPack and requestAdd.
			pack.m_id = 0;
			request.m_id = 0;

			if(!send(pack)) {
				logMsg("bind failed");
				
				// A failed send ends the attempt: the state becomes lost, listeners get
				// eventConnect with the error code, and the socket is closed.
				m_state = LGSocketBasePack.stateLost;
				m_error = LGSocketBasePack.errorUnknown;
				eventSend(LGSocketBasePack.eventConnect, this, m_error);
				close();
				return false;
			}
			
			return true;
		}
		
		/// <summary>回调：连接</summary>
		/// <remarks>
		/// 连接/重连服务器的回调响应。
		/// </remarks>
		/// <param name="e">连接事件</param>
		protected override void onConnect(LGEvent e) {
			// A connect error reports eventConnect with errorUnknown and returns without
			// attempting a bind.
			if(e.isError()) {
				m_state = LGSocketBasePack.stateLost;
				m_error = LGSocketBasePack.errorUnknown;
				logMsg("connect/reconnect error");
				eventSend(LGSocketBasePack.eventConnect, this, m_error);
				return;
			}
			
			// 进入绑定流程
			m_state = LGSocketBasePack.stateBind;
			m_error = LGSocketBasePack.errorNone;
			
			logMsg("connect ok");
			
			start(200);
			
			// 清除接收缓存和包队列
			m_response = new byte[0];
			m_queue.Clear();
			
			// 连接有效后才开始绑定
			bind();
		}

		/// <summary>回调：绑定</summary>
		/// <remarks>
		/// 绑定的回调响应。
		/// </remarks>
		protected void onBind() {
			logMsg("bind ok");
			
			logMsg("connection ready");
			m_state = LGSocketBasePack.stateConnect;
			m_error = LGSocketBasePack.errorNone;
			// Success sends eventConnect with code 0, while the failure paths send m_error with
			// the same event.
			eventSend(LGSocketBasePack.eventConnect, this, 0);
		}

		/// <summary>通讯方法：发送包</summary>
		/// <remarks>
		/// 通过TCP连接发送会话请求包。
		/// </remarks>
		/// <param name="pack">包对象</param>
		/// <returns>发送结果</returns>
		public bool send(LGSessionPack pack) {
			// 不是连接状态时不发送
			if(!m_socket.isConnect()) {
				return false;
			}
			
			// The string is kept in m_request and logged; toSocketBytes serialises the pack again
			// to produce the bytes that are written.
			string request = pack.toSocketString();
			
			m_request = request;
			logMsg("pack sent -\n" + request);

			LGSocketData data = new LGSocketData();
			data.loadBytes(pack.toSocketBytes());
			m_socket.write(data);
			
			return true;
		}

		/// <summary>反馈包</summary>
		/// <remarks>
		/// 从包队列中接收一个会话包。
		/// </remarks>
		/// <returns>会话包</returns>
		public LGSessionPack receive() {
			// Takes the oldest queued pack; packs enter the queue only while the state is connect.
			return (LGSessionPack)(m_queue.Dequeue());
		}
		
		/// <summary>回调：接收</summary>
		/// <remarks>
		/// 接收新数据的回调响应。
		/// </remarks>
		/// <param name="data">接收数据</param>
		protected override void onReceive(byte[] data) {
			// 临时接收数据
			string t = LGCommon.bytesToString(data);
			
			// 与缓存接收数据整合
			int len = m_response.Length;
			// New bytes are appended to any partial pack left over from earlier calls.
			Array.Resize<byte>(ref m_response, m_response.Length + data.Length);
			data.CopyTo(m_response, len);
			
			// 尝试解析
			string resp = LGCommon.bytesToString(m_response);
			// Parsing continues while more than 21 bytes are buffered; the length is read from the
			// eight characters that follow '<pack len=' and its quote.
			while(m_response.Length > 21) {
				// 检查包完整性
				if(resp.Substring(0, 10) != "<pack len=") {
					// Framing errors call lost and stop parsing the current buffer.
					logMsg("pack is invalid");
					this.lost();
					break;
				}
				
				// 检查包长度
				int pl = LGCommon.stringToInt(resp.Substring(11, 8));
				if(pl <= 21) {
					logMsg("pack length is invalid");
					this.lost();
					break;
				}
				// An incomplete pack leaves the buffer as it is until more data arrives.
				if(m_response.Length < pl) {
					break;
				}
				
				// 检查包有效性
				t = LGCommon.bytesToString(m_response, pl);
				LGData pack = LGData.lgDataFromString(t);
				if(pack == null) {
					logMsg("pack is not xml " + t);
					this.lost();
					break;
				}
				
				// 检查连接绑定反馈
				if(m_state == LGSocketBasePack.stateBind) {
					// While binding, any msg_ptc child with path /session/bind completes the bind;
					// because onBind sets the state to connect, that same pack is then queued
					// below as well.
					LGData cs = pack; // cmds
					for(int i = 0; i < cs.nodeCount(); i++) {
						LGData c = cs.node(i);
						if(c.name() != "msg_ptc") { continue; }
						if(c.attrStr("path") != "/session/bind") { continue; }
						onBind(); // binded
					}
					
				}
				
				// 非绑定状态解析指令
				if(m_state == LGSocketBasePack.stateConnect) {
					LGSessionPack msg = LGSessionPack.lgPack(pack);
					
					m_queue.Enqueue(msg);
				}
				
				// 整理接收缓存
				if(m_response.Length - 1 > pl) {
					// One byte beyond the pack length is dropped along with the pack, and the
					// remaining bytes move to the front; when nothing follows, the buffer is
					// reset.
					Array.Copy(m_response, pl + 1, m_response, 0, m_response.Length - pl - 1);
					Array.Resize<byte>(ref m_response, m_response.Length - pl - 1);
					resp = LGCommon.bytesToString(m_response);
				} else {
					m_response = new byte[0];
				}
			}
		}
	}
}
