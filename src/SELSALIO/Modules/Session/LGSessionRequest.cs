/*
 * Pairs a session command with its reply, each held as an LGData tree, together with an error code
 * and a completion flag. The constructors either build a command tree from a name and path plus
 * copied child nodes, or take a received LGData and sort it into command or reply by its name. The
 * lgRequest helpers always pass id 0. The onIndexChange override keeps the "id" attribute of both
 * trees equal to m_id. The name predicates classify direction purely by fixed name strings, and cb
 * hands the callback a back-reference to this request.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Modules.Session {
	/// <summary>请求</summary>
	/// <remarks>
	/// 请求指令以及附带的一些参数。
	/// </remarks>
	public class LGSessionRequest: LGMObject {
		/// <summary>回调事件响应</summary>
		/// <remarks>
		/// 当前请求接收到数据后需要触发的回调事件响应。
		/// </remarks>
		protected LGCallback m_cb;

		/// <summary>错误值</summary>
		/// <remarks>
		/// 反馈指令结果的错误值。
		/// </remarks>
		protected int m_error;
		
		/// <summary>名称值</summary>
		/// <remarks>
		/// 指令名称。
		/// </remarks>
		protected string m_name;
		
		/// <summary>路径值</summary>
		/// <remarks>
		/// 指令路径。
		/// </remarks>
		protected string m_path;
		/// <summary>命令体</summary>
		/// <remarks>
		/// 通讯的命令内容。
		/// </remarks>
		protected LGData m_cmd;
		/// <summary>反馈体</summary>
		/// <remarks>
		/// 通讯的反馈内容。
		/// </remarks>
		protected LGData m_msg;
		
		/// <summary>是否完成</summary>
		/// <remarks>
		/// 指令操作是否完成。
		/// </remarks>
		protected bool m_complete;

		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。包含命令和反馈内容（可空）。
		/// </remarks>
		/// <param name="id">编号</param>
		/// <param name="name">指令名称</param>
		/// <param name="path">指令路径</param>
		/// <param name="cmd">指令体</param>
		/// <param name="msg">反馈体</param>
		/// <returns>命令体</returns>
		protected LGSessionRequest(int id, string name, string path, LGData cmd, LGData msg) {
			m_cb = null;

			m_id = id;
			m_error = 0;
			m_name = name;
			m_path = path;
			m_cmd = null;
			m_msg = null;
			
			// Both branches build the same header, an element named m_name with "id" and "path"
			// attributes. Only child nodes of cmd are copied, never its attributes. For example, a
			// cmd with one attribute and two nodes yields m_cmd with id, path and those two nodes.
			if(cmd == null) {
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id", m_id);
				m_cmd.attrAddStr("path", m_path);
			} else {
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id", m_id);
				m_cmd.attrAddStr("path", m_path);
				
				for(int i = 0; i < cmd.nodeCount(); i++) {
					m_cmd.nodeAdd(cmd.node(i));
				}
			}
			
			m_msg = msg;
			// A reply supplied at construction marks the request complete at once. m_error is
			// still 0 here, so an error reported by the reply always becomes m_error.
			if(m_msg != null) {
				m_complete = true;
				if(!this.isError() && m_msg.isError()) {
					m_error = m_msg.error();
				}
			} else {
				// Without a reply the request stays incomplete until complete(true) is called.
				m_complete = false;
			}
		}
		
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。数据包含命令和反馈内容（可空）。
		/// </remarks>
		/// <param name="id">编号</param>
		/// <param name="data">数据</param>
		/// <returns>命令体</returns>
		protected LGSessionRequest(int id, LGData data) {
			// A null data throws rather than producing an empty request.
			if(data == null) {
				throw new Exception("LGSessionRequest has no data");
			}


			m_cb = null;
			
			m_id = id;
			// Error, name and path are read from data. When data carries an "id" attribute, it
			// replaces the id argument, which is 0 when called through lgRequest(LGData).
			m_error = data.attrInt("error");
			m_name = data.name();
			m_path = data.attrStr("path");
			m_cmd = null;
			m_msg = null;
			
			if(data.isAttr("id")) {
				m_id = data.attrInt("id");
			}
			
			// isCmd reads the m_name assigned above, so the name must be set first. Names starting
			// with "cmd", or equal to "data", become the command tree. All others, such as
			// "msg_stc", "ok" or "error", become the reply. m_complete keeps its default false in
			// both branches.
			if(this.isCmd()) {
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id", m_id);
				m_cmd.attrAddStr("path", m_path);
				
				for(int i = 0; i < data.nodeCount(); i++) {
					m_cmd.nodeAdd(data.node(i));
				}
			} else {
				if(!this.isError() && data.isError()) {
					m_error = data.error();
				}

				m_msg = LGData.lgData(m_name);

				m_msg.attrAddInt("id", m_id);
				// In the reply branch, "path" is written only when present, while "error" is
				// always written, 0 when there is no error. The command branch writes "path"
				// unconditionally.
				if(m_path != null) {
					m_msg.attrAddStr("path", m_path);
				}

				m_msg.attrAddInt("error", m_error);
				
				for(int i = 0; i < data.nodeCount(); i++) {
					m_msg.nodeAdd(data.node(i));
				}
			}
		}

		#region 便捷类方
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。指定数据。
		/// </remarks>
		/// <param name="data">请求数据</param>
		/// <returns>请求对象</returns>
		public static LGSessionRequest lgRequest(LGData data) {
			// All helpers use id 0; a real id comes from the data's "id" attribute or later from
			// the base index.
			return new LGSessionRequest(0, data);
		}
		
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。指定名称和路径。
		/// </remarks>
		/// <param name="name">名称</param>
		/// <param name="path">路径</param>
		/// <returns>请求对象</returns>
		public static LGSessionRequest lgRequest(string name, string path) {
			return new LGSessionRequest(0, name, path, null, null);
		}
		
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。指定名称和路径，并提供命令和内容。
		/// </remarks>
		/// <param name="name">名称</param>
		/// <param name="path">路径</param>
		/// <param name="cmd">命令</param>
		/// <returns>请求对象</returns>
		public static LGSessionRequest lgRequest(string name, string path, LGData cmd) {
			return new LGSessionRequest(0, name, path, cmd, null);
		}
		
		/// <summary>构造</summary>
		/// <remarks>
		/// 构造一个会话请求。指定名称和路径，并提供命令和反馈。
		/// </remarks>
		/// <param name="name">名称</param>
		/// <param name="path">路径</param>
		/// <param name="cmd">命令</param>
		/// <param name="msg">反馈</param>
		/// <returns>请求对象</returns>
		public static LGSessionRequest lgRequest(string name, string path, LGData cmd, LGData msg) {
			return new LGSessionRequest(0, name, path, cmd, msg);
		}
		#endregion

		#region 条件
		/// <summary>序号变化触发</summary>
		/// <remarks>
		/// 当状态序号有修改时触发此响应，使相关内容数据保持同步。
		/// </remarks>
		protected override void onIndexChange() {
			// Each tree gets its "id" overwritten if it has one, or added if it lacks one. This
			// keeps command, reply and m_id equal after the index changes.
			if(m_cmd != null) {
				if(m_cmd.isAttr("id")) {
					m_cmd.attrSet("id", m_id);
				} else {
					m_cmd.attrAdd("id", m_id);
				}
			}
			
			if(m_msg != null) {
				if(m_msg.isAttr("id")) {
					m_msg.attrSet("id", m_id);
				} else {
					m_msg.attrAdd("id", m_id);
				}
			}
		}
		
		/// <summary>成功状态</summary>
		/// <remarks>
		/// 反馈的结果为成功。
		/// </remarks>
		/// <returns>状态判断</returns>
		public bool isOk() {
			// Any non-zero value, negative included, counts as an error, so isOk and isError are
			// always opposites.
			return m_error == 0;
		}
		
		/// <summary>错误状态</summary>
		/// <remarks>
		/// 反馈的结果为错误。
		/// </remarks>
		/// <returns>状态判断</returns>
		public bool isError() {
			return m_error != 0;
		}
		#endregion

		#region 参数
		/// <summary>获取错误值</summary>
		/// <remarks>
		/// 获取请求的错误值。
		/// </remarks>
		/// <returns>错误值</returns>
		public int error() {
			return m_error;
		}
		/// <summary>设置错误值</summary>
		/// <remarks>
		/// 设置请求的错误值。
		/// </remarks>
		/// <param name="error">错误值</param>
		public void error(int error) {
			m_error = error;
		}

		/// <summary>获取回调事件响应</summary>
		/// <remarks>
		/// 获取当前请求接收到数据后需要触发的回调事件响应。
		/// </remarks>
		/// <returns>回调事件响应</returns>
		public LGCallback cb() {
			return m_cb;
		}
		/// <summary>设置回调事件响应</summary>
		/// <remarks>
		/// 设置当前请求接收到数据后需要触发的回调事件响应。
		/// </remarks>
		/// <param name="cb">回调事件响应</param>
		public void cb(LGCallback cb) {
			m_cb = cb;
			if(m_cb != null) {
				// The callback gets a back-reference through m_data so its handler can reach this
				// request. Passing null clears m_cb but leaves the previous callback's m_data
				// unchanged.
				m_cb.m_data = this;
			}
		}
		
		/// <summary>获取完成状态</summary>
		/// <remarks>
		/// 获取指令操作完成的状态。
		/// </remarks>
		/// <returns>状态</returns>
		public bool complete() {
			return m_complete;
		}
		/// <summary>设置完成状态</summary>
		/// <remarks>
		/// 设置指令操作完成的状态。
		/// </remarks>
		/// <param name="complete">状态</param>
		public void complete(bool complete) {
			m_complete = complete;
		}

		/// <summary>方向（服务器）</summary>
		/// <remarks>
		/// 客户端与服务器之间往来的指令。
		/// </remarks>
		/// <returns>方向判断</returns>
		public bool isServer() {
			// Matching is exact and case-sensitive. A name outside both four-name lists makes
			// isServer and isProxy both false.
			return m_name == "cmd_cts" || m_name == "cmd_stc" || m_name == "msg_cts" || m_name == "msg_stc";
		}
		
		/// <summary>方向（代理）</summary>
		/// <remarks>
		/// 客户端发送给中继代理或中继代理反馈客户端的指令。
		/// </remarks>
		/// <returns>方向判断</returns>
		public bool isProxy() {
			return m_name == "cmd_ctr" || m_name == "cmd_ctp" || m_name == "msg_ptc" || m_name == "msg_rtc";
		}

		/// <summary>脚本</summary>
		/// <remarks>
		/// 指令用于脚本通讯，由Unity脚本自己解析数据。
		/// </remarks>
		/// <returns>脚本判断</returns>
		public bool isScript() {
			return m_name == "data";
		}

		/// <summary>指令</summary>
		/// <remarks>
		/// 指令请求。
		/// </remarks>
		/// <returns>指令判断</returns>
		public bool isCmd() {
			// "data" counts as both a command and a script. The prefix test is ordinal, so any
			// name starting with "cmd" qualifies.
			return m_name.StartsWith("cmd", StringComparison.Ordinal) || m_name == "data";
		}
		/// <summary>消息</summary>
		/// <remarks>
		/// 消息反馈。
		/// </remarks>
		/// <returns>消息判断</returns>
		public bool isMsg() {
			return m_name.StartsWith("msg", StringComparison.Ordinal) || m_name == "ok" || m_name == "error";
		}

		/// <summary>获取名称</summary>
		/// <remarks>
		/// 命令名称值。
		/// </remarks>
		/// <returns>名称</returns>
		public string name() {
			return m_name;
		}

		/// <summary>获取路径</summary>
		/// <remarks>
		/// 命令路径值。
		/// </remarks>
		/// <returns>路径</returns>
		public string path() {
			return m_path;
		}
		
		/// <summary>获取命令</summary>
		/// <remarks>
		/// 命令内容。
		/// </remarks>
		/// <returns>命令内容</returns>
		public LGData cmd() {
			return m_cmd;
		}

		/// <summary>获取反馈</summary>
		/// <remarks>
		/// 反馈内容。
		/// </remarks>
		/// <returns>反馈内容</returns>
		public LGData msg() {
			return m_msg;
		}
		/// <summary>设置命令</summary>
		/// <remarks>
		/// 设置命令内容。
		/// </remarks>
		/// <param name="cmd">命令内容</param>
		/// <returns>更新状态</returns>
		public bool cmdSet(LGData cmd) {
			// The given tree itself is kept, not a copy, and id, name and path are overwritten
			// from its attributes. m_msg, m_error and m_complete are untouched, while the new name
			// changes what isCmd and the other predicates report.
			m_id = cmd.attrInt("id");
			m_name = cmd.name();
			m_path = cmd.attrStr("path");
			m_cmd = cmd;
			return true;
		}
		
		/// <summary>设置命令</summary>
		/// <remarks>
		/// 设置命令内容。
		/// </remarks>
		/// <param name="id">编号</param>
		/// <param name="name">名称</param>
		/// <param name="path">路径</param>
		/// <param name="data">数据</param>
		/// <returns>更新状态</returns>
		public bool cmdSet(int id, string name, string path, LGData data) {
			m_id = id;
			m_name = name;
			m_path = path;
			
			// A fresh header is built and only the child nodes of data are copied, never its
			// attributes. A null data yields the header alone.
			m_cmd = LGData.lgData(m_name);
			m_cmd.attrAdd("id", m_id);
			m_cmd.attrAdd("path", m_path);
			if(data != null) {
				for(int i = 0; i < data.nodeCount(); i++) {
					m_cmd.nodeAdd(data.node(i));
				}
			}
			
			return true;
		}
		
		/// <summary>设置反馈</summary>
		/// <remarks>
		/// 设置反馈内容。
		/// </remarks>
		/// <param name="msg">反馈内容</param>
		/// <returns>更新状态</returns>
		public bool msgSet(LGData msg) {
			// Only the reply tree is replaced. m_complete and m_error are left as they are, so
			// completion must be set separately.
			m_msg = msg;
			return true;
		}
		
		/// <summary>设置反馈</summary>
		/// <remarks>
		/// 设置反馈内容。
		/// </remarks>
		/// <param name="id">编号</param>
		/// <param name="name">名称</param>
		/// <param name="path">路径</param>
		/// <param name="data">数据</param>
		/// <returns>更新状态</returns>
		public bool msgSet(int id, string name, string path, LGData data) {
			// The reply is built from the given id, name and path without updating m_id, m_name or
			// m_path. No "error" attribute is added, unlike the reply built by the data
			// constructor.
			m_msg = LGData.lgData(name);
			m_msg.attrAdd("id", id);
			m_msg.attrAdd("path", path);
			if(data != null) {
				for(int i = 0; i < data.nodeCount(); i++) {
					m_msg.nodeAdd(data.node(i));
				}
			}
			
			return true;
		}
		#endregion
	}
}
