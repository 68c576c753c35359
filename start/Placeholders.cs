// The start's stand-in for the scene data: blank placeholder prefabs generated from the project's scene and modal
// classes, and the descriptions of the games the code has. No art and no layout: each prefab is an object that
// carries its class, with blank objects in its serialized fields, as the engine's serializer would leave them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;

namespace Start
{
	public class Placeholders
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// objects carrying a project class are filled this deep (the prefab itself is 0)
		const int Depth = 4;
		// the children a name numbered by the code stands for: enough for a board's cells
		const int Numbered = 32;

		// prefab names that are not class names: the wait overlay, the pickers the modal manager shows by name
		static readonly string[,] Named = {
			{ "LGVWait", "LGVModalWait" }, { "LGVPickerString", "LGVSinglePicker" },
			{ "LGVPickerCountry", "LGVSinglePicker" }, { "LGVPickerDate", "LGVDatePicker" } };
		// prefab fields whose copy the code asks for a bar (LGVSceneBlueprintNavbar*, LGVGameWindow), and the pickers' row
		// that a cell holder builds and hands the item's key and value (LGVSinglePicker, LGVDatePicker)
		static readonly Dictionary<string, string> Bars = new Dictionary<string, string> {
			{ "navbarType", "LGVNavBarLobby" }, { "navbarTypeGame", "LGVNavBarGame" }, { "toolbarType", "LGVToolBarLobby" },
			{ "CellPrefab", "LGVPickerItemString" } };
		// LGVSpecificLobby takes the prefab whose name holds the project name (LGConfig's project keys)
		static readonly string[,] Lobbies = {
			{ "durak", "LGSLobbyDurak" }, { "bura", "LGSLobbyBura" }, { "nardi", "LGSLobbyNardi" },
			{ "bogatyrs", "LGSLobbySlot" }, { "web", "LGSLobbyWeb" } };

		readonly Transform m_holder;
		readonly string m_project;
		readonly Dictionary<string, Type> m_types;
		readonly Dictionary<string, DeviceSpecificPrefabBase> m_entries = new Dictionary<string, DeviceSpecificPrefabBase>();

		// the prefabs live under an inactive holder: no Awake or Update there, and a copy comes out active
		public Placeholders(Transform parent, string project)
		{
			GameObject holder = new GameObject("Prefabs", typeof(RectTransform));
			holder.SetActive(false);
			holder.transform.SetParent(parent, false);
			m_holder = holder.transform;
			m_project = project;
			m_types = typeof(LGVObject).Assembly.GetTypes().GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
		}

		public void fill(LGModule module)
		{
			LGVPrefabStorage prefabs = module.m_prefabStorage;
			IEnumerable<Type> classes(Type b) => m_types.Values.Where(t => b.IsAssignableFrom(t) && t != b && !t.IsAbstract).OrderBy(t => t.Name);

			// LGSLobby is the project's lobby, LGSRoom the phone or the web room
			LGVSpecificLobby lobby = child(m_holder, "LGSLobby").AddComponent<LGVSpecificLobby>();
			lobby.prefabs = Enumerable.Range(0, Lobbies.GetLength(0)).Where(i => type(Lobbies[i, 1]) != null)
				.Select(i => prefab(lobby.transform, "LGSLobby_" + Lobbies[i, 0], type(Lobbies[i, 1]))).ToArray();
			lobby.defaultPrefab = lobby.prefabs.FirstOrDefault();
			m_entries["LGSLobby"] = lobby;
			DeviceSpecificPrefabBase room = entry("LGSRoom", type(m_project == "web" ? "LGSRoomWeb" : "LGSRoomQuick"));

			set(prefabs, "scenes", classes(typeof(LGVSceneBase)).Select(t => entry(t.Name, t)).Append(lobby).Append(room)
				.Where(e => e != null).Distinct().ToArray());
			set(prefabs, "modals", classes(typeof(LGVModal)).Select(t => entry(t.Name, t))
				.Concat(Enumerable.Range(0, Named.GetLength(0)).Select(i => entry(Named[i, 0], type(Named[i, 1])))).Where(e => e != null).ToArray());
			prefabs.sceneAppLoad = entry("LGSAppLoad", null);
			prefabs.sceneNotFound = entry("LGSNotAvailable", null);
			prefabs.sceneDownloading = entry("LGSDownloading", null);

			LGVSpriteStorage sprites = module.m_spriteStorage;
			sprites.flags = sprites.projects = sprites.statIcons = sprites.categories = new DeviceSpecificSpriteBase[0];
			sprites.flagUnknown = child(m_holder, "flagUnknown").AddComponent<DeviceSpecificSpriteBase>();
			sprites.projectUnknown = child(m_holder, "projectUnknown").AddComponent<DeviceSpecificSpriteBase>();

			module.m_gameStorage.games = games().ToArray();
			GameTable.lobby(this, m_holder);
			// the card storage is a module of the default one
			module.modules = new[] { (LGModule)GameTable.shared(this, module.transform) };
		}

		// the games the lobbies open, by handle: the adapter class LGGame creates, the window with the game's view and
		// the convention view its adapter loads; the slots are casino games and set up no convention
		IEnumerable<LGGameDescription> games()
		{
			foreach (string handle in new[] { "durak2_podkidnoy", "durak2_perevodnoy", "durak2_dozavala", "durak2_teams", "durak2_teams_p" })
				yield return game(handle, "SELSALIO.Game.Durak.LGADurak", "LGVDurak", "LGVDurakConvention", false);
			foreach (string handle in new[] { "bura", "bkozel2" })
				yield return game(handle, "SELSALIO.Game.Bura.LGABura", "LGVBura", "LGVBuraConvention", false);
			yield return game("nardid", "SELSALIO.Game.Nardi.LGANardi", "LGVNardi", "LGVNardidConvention", false);
			foreach (string handle in new[] { "slots_bogatyrs", "slots_gnomes" })
				yield return game(handle, "SELSALIO.Game.Slots.LGASlots", "LGVSlots", null, true);
		}

		LGGameDescription game(string handle, string adapter, string view, string convention, bool casino)
		{
			LGGame game = child(m_holder, handle).AddComponent<LGGame>();
			game.gameName = handle;
			game.m_gameAdapterName = adapter;
			game.isCasinoGame = casino;
			game.serverVersion = game.clientVersion = "1.0";
			game.GameWindow = entry("LGVGameWindow_" + view, type("LGVGameWindow"));
			if (game.GameWindow != null)
			{
				Component window = game.GameWindow.defaultPrefab.GetComponent(type("LGVGameWindow"));
				set(window, "GameViewPrefab", entry(view, type(view)));
				set(window, "GameConventionPrefab", entry(convention ?? "", type(convention)));
				if (casino)
					SlotMachine.build(m_holder, handle, entry(view, null).defaultPrefab);
				else if (entry(view, null) != null)
					GameTable.build(this, m_holder, entry(view, null).defaultPrefab);
			}
			return game;
		}

		// an entry of the prefab storage named `name`, whose prefab carries the class; one per name
		internal DeviceSpecificPrefabBase entry(string name, Type type)
		{
			if (m_entries.TryGetValue(name, out DeviceSpecificPrefabBase found) || type == null)
				return found;
			GameObject go = child(m_holder, name);
			DeviceSpecificPrefabBase entry = go.AddComponent<DeviceSpecificPrefabBase>();
			m_entries[name] = entry;
			entry.defaultPrefab = prefab(go.transform, name, type);
			return entry;
		}

		internal GameObject prefab(Transform parent, string name, Type type)
		{
			GameObject go = child(parent, name);
			fill(go.AddComponent(type), 0);
			// a game's dialog is shown by the modal manager, which takes the dialog's LGVModal from the copy
			if (this.type("LGVGameModal").IsAssignableFrom(type))
				fill(go.AddComponent<LGVModal>(), 0);
			return go;
		}

		// the serialized fields (public or [SerializeField], not hidden) the class leaves empty, but the views it sets
		// itself, the children its code looks up by name and a grid's cell size
		void fill(Component component, int depth)
		{
			if (component == null || depth >= Depth)
				return;
			for (Type t = component.GetType(); t.Assembly == typeof(LGVObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector))
						&& !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(component) == null
						&& !(typeof(Component).IsAssignableFrom(f.FieldType) && stored(f)))
						f.SetValue(component, value(f, component, depth));
				foreach (MethodInfo m in t.GetMethods(Declared))
					found(m, component.transform);
			}
			// a grid's cells as a layout sizes them: as large as the grid, a page of one table
			if (component.GetType().GetField("cellSize") is FieldInfo cell && cell.FieldType == typeof(Vector2))
				cell.SetValue(component, ((RectTransform)component.transform).rect.size);
		}

		// the children a method looks up by a constant name (find<Text>("Title"), skinFind(skin, "XWhite"),
		// FindChild("card")), carrying the engine's component asked for; find<Text>() finds a child "Text"; a name
		// numbered by a value the code computes ("Cell {0}") stands for Numbered children. The project's own classes
		// found are views the code puts there itself.
		static void found(MethodInfo method, Transform owner)
		{
			byte[] il = method.GetMethodBody()?.GetILAsByteArray();
			for (int i = 5; il != null && i + 4 < il.Length; i++)
			{
				MethodInfo call = il[i] == OpCodes.Call.Value || il[i] == OpCodes.Callvirt.Value ? member(method, il, i) as MethodInfo : null;
				// an engine component the class gets from its own object (its grid's GridLayoutGroup)
				if (call?.Name == "GetComponent" && call.IsGenericMethod && il[i - 1] == OpCodes.Ldarg_0.Value && !method.IsStatic)
					component(owner.gameObject, call.GetGenericArguments()[0]);
				if (call == null || call.IsStatic || !(call.Name == "find" || call.Name.EndsWith("Find", StringComparison.Ordinal) || call.Name == "FindChild"))
					continue;
				Type kind = call.IsGenericMethod && call.GetGenericArguments()[0].Assembly != typeof(LGVObject).Assembly ? call.GetGenericArguments()[0] : null;
				string name = call.GetParameters().Length == 0 ? kind?.Name : il[i - 5] == OpCodes.Ldstr.Value ? text(method, il, i - 5) : null;
				string format = member(method, il, i - 5)?.Name != "Format" ? null
					: Enumerable.Range(i - 32, 27).Where(j => j >= 0 && il[j] == OpCodes.Ldstr.Value).Select(j => text(method, il, j)).LastOrDefault(f => f != null && f.Contains("{0}"));
				foreach (string n in format != null ? Enumerable.Range(0, Numbered).Select(k => string.Format(format, k)) : new[] { name })
					if (n != null)
						component((owner.Find(n) ?? Placeholders.child(owner, n).transform).gameObject, kind);
			}
		}

		// the engine's component of that kind on the object, added if missing
		static void component(GameObject go, Type kind)
		{
			if (kind != null && kind.Assembly != typeof(LGVObject).Assembly && typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract && go.GetComponent(kind) == null)
				go.AddComponent(kind);
		}

		// the string an ldstr at i loads, or null
		static string text(MethodInfo method, byte[] il, int i)
		{
			try
			{
				return method.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
			}
			catch (Exception)
			{
				return null;
			}
		}

		// whether the field's class sets it itself to something (not null), outside an editor's menu command
		static bool stored(FieldInfo field)
		{
			foreach (MethodInfo method in field.DeclaringType.GetMethods(Declared).Where(m => !m.IsDefined(typeof(ContextMenu))))
			{
				byte[] il = method.GetMethodBody()?.GetILAsByteArray();
				for (int i = 1; il != null && i + 4 < il.Length; i++)
					if (il[i] == OpCodes.Stfld.Value && il[i - 1] != OpCodes.Ldnull.Value && member(method, il, i) == (MemberInfo)field)
						return true;
			}
			return false;
		}

		object value(FieldInfo field, Component owner, int depth)
		{
			Type kind = field.FieldType;
			if (kind == typeof(string))
				return string.Empty;
			if (kind.IsArray)
				return Array.CreateInstance(kind.GetElementType(), 0);
			if (kind.IsGenericType && kind.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(kind);
			// a prefab the code copies with Instantiate (a seat's glows, timers, base) or hands to a builder of the project
			// (LGVBoardCell.cell(nardiCellPrefab, ...)): an entry of its own whose prefab carries the class the code takes
			// from the copy; any other object is a child of the prefab
			if (kind == typeof(GameObject))
				return copied(field) || taken(field, true) != null ? entry(copyClass(field).Name, copyClass(field)).defaultPrefab : child(owner.transform, field.Name);
			// a prefab the code copies with instantiate(): an entry of its own, outside the prefab, whose prefab carries
			// the class the field's name says, unless the code takes a kind of it from the copy or a view holding one (a
			// table info, its big table), else the class the code takes
			if (kind == typeof(LGVObject) || typeof(DeviceSpecificPrefabBase).IsAssignableFrom(kind))
			{
				Type held = Bars.TryGetValue(field.Name, out string bar) ? type(bar) : taken(field);
				Type name = named(field);
				held = name != null && (held == null || !name.IsAssignableFrom(held) && held.GetFields(Declared).All(f => f.FieldType != name)) ? name : held;
				held = held != null && typeof(Component).IsAssignableFrom(held) && !held.IsAbstract ? held : typeof(LGVObject);
				DeviceSpecificPrefabBase handle = field.Name == "blueprintType" ? blueprint(owner.GetType()) : entry(held.Name, held);
				return kind.IsInstanceOfType(handle) ? handle : null;
			}
			// a serializable plain class (an event, a settings group): the serializer never leaves it null
			if (kind.IsClass && !kind.IsAbstract && kind.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(kind) && kind.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(kind);
			// an abstract engine graphic (a MaskableGraphic) is an image
			if (kind.IsAbstract && typeof(UnityEngine.UI.Graphic).IsAssignableFrom(kind) && kind.IsAssignableFrom(typeof(UnityEngine.UI.Image)))
				kind = typeof(UnityEngine.UI.Image);
			// a game's view is the one the window holds: other objects only point at it
			if (!typeof(Component).IsAssignableFrom(kind) || kind.IsAbstract || type("LGVGame").IsAssignableFrom(kind))
				return null;
			Component component = child(owner.transform, field.Name).AddComponent(kind);
			// a slider as the engine's menu makes one: its fill is an image; a scroll view: its content
			if (component is UnityEngine.UI.Slider slider)
				slider.fillRect = child(slider.transform, "Fill").AddComponent<UnityEngine.UI.Image>().rectTransform;
			if (component is UnityEngine.UI.ScrollRect scroll)
				scroll.content = (RectTransform)child(scroll.transform, "Content").transform;
			fill(component, depth + 1);
			return component;
		}

		// the blueprint the scene's own code asks for: a tool bar if it handles tool bar buttons, a nav bar if it sends
		// the bar messages (caption, buttons), else none
		DeviceSpecificPrefabBase blueprint(Type scene)
		{
			List<MethodInfo> own = new List<MethodInfo>();
			for (Type t = scene; t != null && t != typeof(LGVSceneBase); t = t.BaseType)
				own.AddRange(t.GetMethods(Declared));
			string name = own.Any(m => m.Name.StartsWith("onToolbar", StringComparison.Ordinal)) ? "LGVSceneBlueprintNavbarToolbar"
				: own.Any(m => calls(m, "sendNavigationMessage")) ? "LGVSceneBlueprintNavbar" : "LGVSceneBlueprint";
			return entry(name, type(name));
		}

		// the class a prefab field names: bankBuyCellPrefab holds an LGVBankBuyCell
		Type named(FieldInfo field)
		{
			string name = field.Name;
			return name.Length > 6 && name.EndsWith("Prefab", StringComparison.Ordinal) ? type("LGV" + char.ToUpper(name[0]) + name.Substring(1, name.Length - 7)) : null;
		}

		// the class the code takes from a copy of the field's prefab: the class a builder the field is handed to makes, or
		// the first GetComponent<T>() or `as T` shortly after a method of the field's class reads the field; only the
		// builder's when handed
		static Type taken(FieldInfo field, bool handed = false)
		{
			foreach (MethodInfo method in field.DeclaringType.GetMethods(Declared))
			{
				byte[] il = method.GetMethodBody()?.GetILAsByteArray();
				for (int i = 0; il != null && i + 4 < il.Length; i++)
					if (il[i] == OpCodes.Ldfld.Value && member(method, il, i) == (MemberInfo)field)
					{
						Type t = built(method, il, i, field) ?? (handed ? null : got(method, il, i + 5, i + 96));
						if (t != null)
							return t;
					}
			}
			return null;
		}

		// when the method hands the field read at i to a builder of the project (LGVBoard.board(boardPrefab, ...)): the
		// kind the caller takes from the builder's answer (`as LGVNardiBoard`), else the class the builder takes
		static Type built(MethodInfo method, byte[] il, int i, FieldInfo field)
		{
			for (int j = i + 5; j + 4 < il.Length && j < i + 24; j++)
				if (il[j] == OpCodes.Call.Value && member(method, il, j) is MethodInfo b && b.IsStatic && b.DeclaringType.Assembly == field.DeclaringType.Assembly
					&& b.GetParameters().Any(p => p.ParameterType.IsAssignableFrom(field.FieldType)))
				{
					Type made = got(b, b.GetMethodBody().GetILAsByteArray(), 0, int.MaxValue);
					Type kind = j + 9 < il.Length && il[j + 5] == OpCodes.Isinst.Value ? member(method, il, j + 5) as Type : null;
					return kind != null && (made == null || made.IsAssignableFrom(kind)) ? kind : made;
				}
			return null;
		}

		// the first GetComponent<T>() or `as T` of a component or an interface between the offsets
		static Type got(MethodInfo method, byte[] il, int from, int to)
		{
			for (int j = from; j + 4 < il.Length && j < to; j++)
			{
				MemberInfo next = il[j] == OpCodes.Isinst.Value || il[j] == OpCodes.Call.Value || il[j] == OpCodes.Callvirt.Value ? member(method, il, j) : null;
				Type t = il[j] == OpCodes.Isinst.Value ? next as Type : next is MethodInfo m && m.Name == "GetComponent" && m.IsGenericMethod ? m.GetGenericArguments()[0] : null;
				if (t != null && (t.IsInterface || typeof(Component).IsAssignableFrom(t)))
					return t;
			}
			return null;
		}

		// the class the code takes from a copy of the field's prefab, a plain view when it takes none
		static Type copyClass(FieldInfo field)
		{
			Type t = taken(field);
			return t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? t : typeof(LGVObject);
		}

		// whether a method of the field's class passes the field straight to Instantiate
		static bool copied(FieldInfo field)
		{
			foreach (MethodInfo method in field.DeclaringType.GetMethods(Declared))
			{
				byte[] il = method.GetMethodBody()?.GetILAsByteArray();
				for (int i = 0; il != null && i + 9 < il.Length; i++)
					if (il[i] == OpCodes.Ldfld.Value && member(method, il, i) == (MemberInfo)field && (il[i + 5] == OpCodes.Call.Value || il[i + 5] == OpCodes.Callvirt.Value)
						&& member(method, il, i + 5)?.Name == "Instantiate")
						return true;
			}
			return false;
		}

		// whether the method's body calls a method of that name
		static bool calls(MethodInfo method, string name)
		{
			byte[] il = method.GetMethodBody()?.GetILAsByteArray();
			for (int i = 0; il != null && i + 4 < il.Length; i++)
				if ((il[i] == OpCodes.Call.Value || il[i] == OpCodes.Callvirt.Value) && member(method, il, i)?.Name == name)
					return true;
			return false;
		}

		// the field, method or type whose token follows the opcode at i (null when the bytes are no token)
		static MemberInfo member(MethodInfo method, byte[] il, int i)
		{
			try
			{
				return method.Module.ResolveMember(BitConverter.ToInt32(il, i + 1));
			}
			catch (Exception)
			{
				return null;
			}
		}

		internal Type type(string name)
		{
			return name != null && m_types.TryGetValue(name, out Type t) ? t : null;
		}

		internal static GameObject child(Transform parent, string name)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go;
		}

		// protected serialized fields, set as the engine's serializer sets them
		internal static void set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Declared);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
		}
	}
}
