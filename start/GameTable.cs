// The start's stand-in for the scene data of a game's table (a view of LGVGame: LGVDurak, LGVBura, ...): the table
// layouts the view copies by seat count (a template a seat, "Place0" the local player's, and the spots the card views
// go in: deck, trump and its suit, trash, field, the local player's hand, Bura's turner, each holding a "card" of a
// card's size), the seat views the templates name (the game's <view>PlaceMy and <view>Place, a board game's the common
// ones), and the card storage with the
// prefabs of a card, a deck, a trump, a trash, a trick, a field and the hands; and the seats of a lobby's tables (the big
// table's, the table cells'). No art.
using System;
using System.Reflection;
using UnityEngine;
using SELSALIO.Modules.Prefab;

namespace Start
{
	public static class GameTable
	{
		// the card storage's prefab fields and the class each prefab carries
		static readonly string[,] Cards = {
			{ "CardPrefab", "LGVCard" }, { "DeckPrefab", "LGVCardDeck" }, { "CardTrumpPrefab", "LGVCardTrump" },
			{ "TrashPrefab", "LGVCardTrash" }, { "TrickPrefab", "LGVCardTrick" }, { "FieldPrefab", "LGVCardField" },
			{ "FieldRoundPrefab", "LGVCardField" }, { "FieldActivePrefab", "LGVCardFieldActive" },
			{ "HandFanPrefab", "LGVCardHandFan" }, { "HandLinePrefab", "LGVCardHandLine" }, { "HandActivePrefab", "LGVCardHandActive" } };
		// the spots the card views are put in
		static readonly string[] Spots = { "Deck", "Trump", "Suit", "Trash", "Field", "Player 0 Field", "Turner" };
		// layouts by seat count; 22 is the layout of teams of two
		static readonly int[] Layouts = { 2, 3, 4, 5, 6, 22 };

		/// <summary>What the games' tables share: the card storage, a module the default module wakes (LGModule.load),
		/// the rows of the results dialog (one a seat of the largest table) and the chat's button and dialog.</summary>
		public static Component shared(Placeholders p, Transform parent)
		{
			Type row = p.type("LGVGameResultElement");
			GameObject result = p.entry("LGVGameResult", p.type("LGVGameResult")).defaultPrefab;
			Array rows = Array.CreateInstance(row, 6);
			for (int i = 0; i < rows.Length; i++)
				rows.SetValue(p.prefab(result.transform, "Player" + i, row).GetComponent(row), i);
			Placeholders.set(result.GetComponent(p.type("LGVGameResult")), "Player", rows);
			// the chat's button flashes on a new line; its dialog holds the chat's lines
			p.entry("Button", typeof(UnityEngine.UI.Button)).defaultPrefab.AddComponent<Animator>();
			p.prefab(p.entry("LGVGameChatModal", p.type("LGVGameChatModal")).defaultPrefab.transform, "Chat", p.type("LGVChat"));

			GameObject go = Placeholders.child(parent, "CardStorage");
			Component storage = go.AddComponent(p.type("LGVCardSpriteStorage"));
			Placeholders.set(storage, "m_specific", string.Empty);
			Placeholders.set(storage, "cardBG", Placeholders.child(go.transform, "cardBG").AddComponent(p.type("DeviceSpecificSpriteBase")));
			foreach (string sprites in new[] { "cardCenters", "cardNames", "cardSuits" })
				Placeholders.set(storage, sprites, Array.CreateInstance(p.type("DeviceSpecificSpriteBase"), 0));
			for (int i = 0; i < Cards.GetLength(0); i++)
				Placeholders.set(storage, Cards[i, 0], p.entry(Cards[i, 1], p.type(Cards[i, 1])));
			return storage;
		}

		/// <summary>The layouts and seat views of a game's view prefab (once for the handles that share it).</summary>
		public static void build(Placeholders p, Transform holder, GameObject viewPrefab)
		{
			Component view = viewPrefab.GetComponent<LGVObject>();
			string name = view.GetType().Name;
			// a board game's view has no seat views of its own: the common ones, the other player on the right (DR); a watcher
			// sees the first player on the left (DL)
			Type mine = p.type(name + "PlaceMy") ?? p.type("LGVGamePlaceMy"), other = p.type(name + "Place") ?? p.type("LGVGamePlace");
			string across = p.type(name + "Place") != null ? "top" : "dr";
			if (p.entry(name + "Place_MY", null) != null)
				return;
			Component my = seat(p, holder, name + "Place_MY", mine), top = seat(p, holder, name + "Place_" + across.ToUpper(), other);
			// the local seat's base holds its buttons
			Placeholders.set(my, "placeBasePrefab", p.entry("LGVGamePlaceBaseMy", p.type("LGVGamePlaceBaseMy")).defaultPrefab);
			Placeholders.set(view, "placeViewPrefabs", across == "top" ? new LGVObject[] { (LGVObject)my, (LGVObject)top }
				: new LGVObject[] { (LGVObject)my, (LGVObject)top, (LGVObject)seat(p, holder, name + "Place_DL", other) });
			Placeholders.set(view, "placePPrefabs", Array.ConvertAll(Layouts, n => layout(holder, name + "P_" + n, n, "my", across)));
			Placeholders.set(view, "placeWPrefabs", Array.ConvertAll(Layouts, n => layout(holder, name + "W_" + n, n, across == "top" ? across : "dl", across)));
			Placeholders.set(view, "gameChatModalPrefab", p.entry("LGVGameChatModal", null));
			// the team tables' backgrounds, which the view keeps when it clears the table (by these names)
			foreach (string back in new[] { "back22P", "back22W" })
				if (view.GetType().GetField(back, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(view) is GameObject go)
					go.name = "B" + back.Substring(1);
			// the layer the moving cards are brought to the front in: the view's own object, as a game's prefab holds it, so
			// the view's clear of its table takes the cards and keeps the layer; the blank child made for the field goes
			RectTransform layer = (RectTransform)view.GetType().GetField("m_gameLayer").GetValue(view);
			UnityEngine.Object.DestroyImmediate(layer.gameObject);
			Placeholders.set(view, "m_gameLayer", view.transform);
		}

		/// <summary>The seats of a lobby's tables, 2 to 10: the big table's seat groups as its prefab's hierarchy holds them
		/// ("Places/Places N/Place k", read by its own findPlaces) and the user view a seat shows; the table cells' seat
		/// groups, one a seat count, of LGVQuickUserPlace seats.</summary>
		public static void lobby(Placeholders p, Transform holder)
		{
			Type big = p.type("LGVBigTable"), seat = p.type("LGVQuickUserPlace");
			Component table = p.entry(big.Name, big).defaultPrefab.GetComponent(big);
			Transform places = Placeholders.child(((GameObject)big.GetField("m_places", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table)).transform, "Places").transform;
			LGVObject[] groups = new LGVObject[9];
			for (int n = 2; n <= 10; n++)
			{
				Transform group = Placeholders.child(places, "Places " + n).transform;
				GameObject cell = Placeholders.child(holder, "Places " + n);
				for (int k = 1; k <= n; k++)
				{
					Placeholders.child(group, "Place " + k);
					p.prefab(cell.transform, "Place " + k, seat);
				}
				groups[n - 2] = cell.AddComponent<LGVObject>();
			}
			big.GetMethod("findPlaces", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, null);
			foreach (string corner in new[] { "TLprefab", "TRprefab", "BLprefab", "BRprefab" })
				Placeholders.set(table, corner, p.entry("LGVUser", p.type("LGVUser")));
			foreach (string cell in new[] { "LGVQuickTableCell", "LGVTableTableCell" })
				Placeholders.set(p.entry(cell, p.type(cell)).defaultPrefab.GetComponent(p.type(cell)), "placesPrefab", groups);
		}

		// a seat view (an entry, so it is made once), with the spot its hand of cards goes to
		static Component seat(Placeholders p, Transform holder, string name, Type type)
		{
			GameObject go = p.entry(name, type).defaultPrefab;
			Placeholders.child(go.transform, "View - avatar");
			return go.GetComponent(type);
		}

		// a layout of a player (whose seat is Place0, the local one) or of a watcher, Place0's context first, the others' across
		static LGVObject layout(Transform holder, string name, int count, string first, string across)
		{
			GameObject go = Placeholders.child(holder, name);
			for (int i = 0; i < (count == 22 ? 4 : count); i++)
			{
				GameObject place = Placeholders.child(go.transform, "Place" + i);
				place.AddComponent<SELSALIO.Game.Common.LGVTemplate>().context = i == 0 ? first : across;
				card(place.transform);
			}
			foreach (string spot in Spots)
				card(Placeholders.child(go.transform, spot).transform);
			Placeholders.child(go.transform, "ChatButtonPlace");
			return go.AddComponent<LGVObject>();
		}

		// the size of a card at a spot
		static void card(Transform spot)
		{
			((RectTransform)Placeholders.child(spot, "card").transform).sizeDelta = new Vector2(100, 140);
		}
	}
}
