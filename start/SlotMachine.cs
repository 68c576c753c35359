// The start's stand-in for the scene data of a slot machine: the prefab LGVSlots copies (slotPrefab) with the objects
// the machine's scripts ask for, sized by the game's data (reels and their symbols, line groups, coins), and the
// buttons and toggles calling the handlers the scene wires them to. No art: symbols are blank sprites, sounds are
// empty clips, animators only keep their parameters.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Slots;

namespace Start
{
	public static class SlotMachine
	{
		/// <summary>
		/// A persistent call of the scene data: the copy of a button or toggle calls the method of its target (a
		/// toggle passes its state). In a group, a toggle turned on turns its siblings off, as a toggle group does.
		/// </summary>
		public class PersistentCall : MonoBehaviour
		{
			public MonoBehaviour target;
			public string method;
			public bool group;

			void Awake()
			{
				Button button = GetComponent<Button>();
				if (button != null)
					button.onClick.AddListener(() => call(new object[0]));
				Toggle toggle = GetComponent<Toggle>();
				if (toggle != null)
					toggle.onValueChanged.AddListener(on => { if (on && group) siblingsOff(toggle); call(new object[] { on }); });
			}

			void call(object[] args)
			{
				target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
			}

			void siblingsOff(Toggle on)
			{
				foreach (Toggle t in transform.parent.GetComponentsInChildren<Toggle>(true))
					if (t != on)
						t.isOn = false;
			}
		}

		/// <summary>
		/// Gives the slot view the machine of the game, built from xml/games/handle/handle_model; nothing when the
		/// game has no data.
		/// </summary>
		public static void build(Transform holder, string handle, GameObject viewPrefab)
		{
			LGData data = LGData.lgDataFromResource("xml/games/" + handle + "/" + handle + "_model");
			LGVSlots view = viewPrefab == null ? null : viewPrefab.GetComponent<LGVSlots>();
			if (data == null || view == null)
				return;
			LGData automat = data.node("automat");

			GameObject root = child(holder, "Slot_" + handle);
			root.AddComponent<game>();
			SlotControls controls = root.AddComponent<SlotControls>();
			root.AddComponent<AnimHandler>();
			root.AddComponent<ShowWin>().m_animHandler = root.GetComponent<AnimHandler>();
			MaxbetHandler maxbet = root.AddComponent<MaxbetHandler>();

			// the reels: one a drum, each with a template a symbol (named by its id) that has its animation
			GameObject reels = child(root.transform, "Reels");
			for (int x = 1; x <= automat.node("drums").nodeCount(); x++)
			{
				SlotMovement2D reel = child(reels.transform, "Reel" + x).AddComponent<SlotMovement2D>();
				reel.id = x;
				setField(reel, "m_height", 1f);
				setField(reel, "m_between", 0.1f);
				for (int s = 1; s <= automat.node("symbols").nodeCount(); s++)
				{
					GameObject symbol = child(reel.transform, s.ToString());
					symbol.AddComponent<SpriteRenderer>();
					symbol.AddComponent<Symbol>().id = s;
					child(symbol.transform, "anim").AddComponent<AnimPlayer>();
				}
			}

			// the lines and their caps; the caps, spheres and cylinders are prefabs of their own
			GameObject lines = child(root.transform, "Lines");
			Caps caps = lines.AddComponent<Caps>();
			caps.capLeft = cap(holder, "CapLeft");
			caps.capRight = cap(holder, "CapRight");
			Lines drawn = lines.AddComponent<Lines>();
			drawn.m_sphere = shape(holder, "Sphere");
			drawn.m_cylinder = shape(holder, "Cylinder");

			GameObject sounds = child(root.transform, "Sounds");
			SlotSounds slotSounds = sounds.AddComponent<SlotSounds>();
			slotSounds.source = sounds.AddComponent<AudioSource>();
			slotSounds.sourceFade = sounds.AddComponent<AudioSource>();
			slotSounds.sourceDoubleLoop = sounds.AddComponent<AudioSource>();
			foreach (FieldInfo f in typeof(SlotSounds).GetFields())
				if (f.FieldType == typeof(AudioClip))
					f.SetValue(slotSounds, new AudioClip { name = f.Name });

			game gameScript = root.GetComponent<game>();
			GameObject panel = child(root.transform, "Interface");
			controls.m_interface = panel;
			controls.m_canvas = root;
			controls.m_canvasCaps = child(root.transform, "CanvasCaps");
			controls.m_canvasCaps.AddComponent<Canvas>();
			controls.m_lines = lines;
			SpinHandler spin = panel.AddComponent<SpinHandler>();
			controls.m_btnSpin = button(panel, "Spin", spin, "onSpin");
			controls.m_btnStop = button(panel, "Stop", spin, "onSpinStop");
			controls.m_btnAutoActive = button(panel, "AutoActive", spin, "autoplayOff");
			controls.m_btnPaytable = button(panel, "Paytable", gameScript, "onPayTable");
			controls.m_btnMaxbet = button(panel, "Maxbet", maxbet, "onMaxbet");
			controls.m_btnGamble = button(panel, "Gamble", gameScript, "onGamble");
			controls.m_btnBet = button(panel, "Bet", gameScript, "onBet");
			controls.m_btnLines = button(panel, "LinesButton", gameScript, "onLines");
			controls.m_textBet = text(panel, "TextBet").gameObject;
			controls.m_textBetLine = text(panel, "TextBetLine").gameObject;
			controls.m_textLines = text(panel, "TextLines").gameObject;
			controls.m_textWin = text(panel, "TextWin").gameObject;
			controls.m_textBalance = text(panel, "TextBalance").gameObject;
			controls.m_message = text(panel, "Message").gameObject;
			controls.m_preloader = child(panel.transform, "Preloader");
			controls.m_popup = child(panel.transform, "Popup");
			text(controls.m_popup, "Text");
			controls.m_popup.SetActive(false);

			// line groups and coins: toggles by id
			controls.m_linesGroup = child(panel.transform, "LinesGroup");
			controls.m_tLines = new GameObject[automat.node("groups").nodeCount()];
			for (int i = 0; i < controls.m_tLines.Length; i++)
			{
				LineSelect select = child(controls.m_linesGroup.transform, "Line" + (i + 1)).AddComponent<LineSelect>();
				select.id = i + 1;
				controls.m_tLines[i] = toggle(select.gameObject, select, "check");
			}
			controls.m_betGroup = child(panel.transform, "BetGroup");
			controls.m_tBets = new GameObject[automat.node("coins").nodeCount()];
			for (int i = 0; i < controls.m_tBets.Length; i++)
			{
				BetSelect select = child(controls.m_betGroup.transform, "Bet" + (i + 1)).AddComponent<BetSelect>();
				select.id = i + 1;
				controls.m_tBets[i] = toggle(select.gameObject, select, "check");
			}

			gamble(root);
			controls.m_bonusZmei = dragon(root);
			view.slotPrefab = root;
			// the slot view shows its machine, not a table of seats
			view.m_window = null;
		}

		// the gamble: the big card, red, black and take; shown when a gamble starts
		static void gamble(GameObject root)
		{
			GameObject go = child(root.transform, "Gamble");
			SlotGamble gamble = go.AddComponent<SlotGamble>();
			GameObject card = child(go.transform, "BigCard");
			card.AddComponent<AnimatorGambleCard>().m_animator = card.AddComponent<Animator>();
			gamble.m_bigCard = card;
			gamble.m_btnRed = button(go, "Red", gamble, "onRed").GetComponent<GameButton>();
			gamble.m_btnBlack = button(go, "Black", gamble, "onBlack").GetComponent<GameButton>();
			gamble.m_btnTake = button(go, "Take", gamble, "onTake").GetComponent<GameButton>();
			gamble.m_txtBet = text(go, "TextBet");
			gamble.m_txtWin = text(go, "TextWin");
			gamble.m_msg = text(go, "Message");
			go.SetActive(false);
		}

		// the dragon bonus: three heads, the hero, the fires, the damage bar, exit and result; shown for a bonus
		static SlotBonusZmei dragon(GameObject root)
		{
			GameObject go = child(root.transform, "BonusZmei");
			SlotBonusZmei bonus = go.AddComponent<SlotBonusZmei>();
			bonus.m_head1 = head(go, bonus, 1);
			bonus.m_head2 = head(go, bonus, 2);
			bonus.m_head3 = head(go, bonus, 3);
			bonus.m_exit = button(go, "Exit", bonus, "onExit").GetComponent<GameButton>();
			bonus.m_pointsText = text(go, "Points");
			bonus.m_message = text(go, "Message");
			bonus.m_fire1 = fire(go, 1);
			bonus.m_fire2 = fire(go, 2);
			bonus.m_fire3 = fire(go, 3);
			bonus.m_ilya = child(go.transform, "Ilya");
			bonus.m_ilya.AddComponent<Animator>();
			AnimIlya ilya = bonus.m_ilya.AddComponent<AnimIlya>();
			ilya.m_bonus = bonus;
			ilya.m_stby = child(bonus.m_ilya.transform, "Stby");
			ilya.m_attack = child(bonus.m_ilya.transform, "Attack");
			ilya.m_block = child(bonus.m_ilya.transform, "Block");
			ilya.m_dead = child(bonus.m_ilya.transform, "Dead");
			bonus.m_damageControl = child(go.transform, "Damage").AddComponent<SlotBonusZmeiDamage>();
			bonus.m_damageControl.m_anim1 = child(bonus.m_damageControl.transform, "1").AddComponent<Animator>();
			bonus.m_damageControl.m_anim2 = child(bonus.m_damageControl.transform, "2").AddComponent<Animator>();
			bonus.m_damageControl.m_anim3 = child(bonus.m_damageControl.transform, "3").AddComponent<Animator>();
			bonus.m_damageControl.m_anim4 = child(bonus.m_damageControl.transform, "4").AddComponent<Animator>();
			bonus.m_damageControl.m_anim5 = child(bonus.m_damageControl.transform, "5").AddComponent<Animator>();
			bonus.m_result = child(go.transform, "Result");
			text(bonus.m_result, "Text");
			go.SetActive(false);
			return bonus;
		}

		static GameButton head(GameObject parent, SlotBonusZmei bonus, int n)
		{
			GameObject head = button(parent, "Head" + n, bonus, "onHead" + n);
			head.AddComponent<Animator>();
			return head.GetComponent<GameButton>();
		}

		static GameObject fire(GameObject parent, int n)
		{
			GameObject fire = child(parent.transform, "Fire" + n);
			fire.AddComponent<MMT.MobileMovieTexture>();
			return fire;
		}

		static GameObject button(GameObject parent, string name, MonoBehaviour target, string method)
		{
			GameObject go = child(parent.transform, name);
			go.AddComponent<GameButton>().m_btn = go.AddComponent<Button>();
			call(go, target, method);
			return go;
		}

		static GameObject toggle(GameObject go, MonoBehaviour target, string method)
		{
			GameToggle toggle = go.AddComponent<GameToggle>();
			toggle.m_tgl = go.AddComponent<Toggle>();
			call(go, target, method).group = true;
			text(go, "Text");
			return go;
		}

		static PersistentCall call(GameObject go, MonoBehaviour target, string method)
		{
			PersistentCall call = go.AddComponent<PersistentCall>();
			call.target = target;
			call.method = method;
			return call;
		}

		static Text text(GameObject parent, string name)
		{
			return child(parent.transform, name).AddComponent<Text>();
		}

		static Button cap(Transform holder, string name)
		{
			GameObject go = child(holder, name);
			go.AddComponent<LineCapOver>();
			text(go, "Text");
			return go.AddComponent<Button>();
		}

		static GameObject shape(Transform holder, string name)
		{
			GameObject go = child(holder, name);
			go.AddComponent<Renderer>().material = new Material();
			return go;
		}

		static void setField(object target, string name, object value)
		{
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		static GameObject child(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go;
		}
	}
}
