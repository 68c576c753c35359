/*
 * Drives the on-screen view of one seat at a game table from its model. onAwake builds the timers,
 * five coloured shines, the base and an optional score block from prefabs. create must follow
 * Awake and model assignment: it wires the join button, creates the user view, refreshes, and
 * subscribes onTimer to an event keyed to this place. Game and round events call update and then a
 * protected virtual hook, while most other notifications only forward to their hook. update and
 * setState turn the model's state, light, times, user and scores into shine visibility, opacity,
 * timers and labels. destroy undoes create and removes the object.
 */
using System;
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
	public class LGVGamePlace : LGVGameObject, ILGVGamePlace
	{
		/// <summary>
		/// Backing store for the m_game property below; it is public, so it can also be read or set
		/// directly.
		/// </summary>
		public ILGVGame _m_game;
		
		/// <summary>
		/// Backing store for m_model; assign through the property so the model's m_view
		/// back-reference stays in step.
		/// </summary>
		protected LGMGamePlace _m_model;

		/// <summary>
		/// Prefabs instantiated once in onAwake, each parented under the matching RectTransform
		/// anchor declared after them.
		/// </summary>
		[SerializeField]
		protected GameObject placeBasePrefab;

		[SerializeField]
		protected GameObject placeTimerGamePrefab;
		
		[SerializeField]
		protected GameObject placeTimerTurnPrefab;
		
		[SerializeField]
		protected GameObject placeShinePrefab;
		
		[SerializeField]
		protected GameObject placeScorePrefab;

		/// <summary>
		/// Anchors that position each instantiated part; SetParent with worldPositionStays false
		/// keeps the prefab's local layout relative to these.
		/// </summary>
		[SerializeField]
		protected RectTransform placeBasePlace;

		[SerializeField]
		protected RectTransform placeTimerGamePlace;
		
		[SerializeField]
		protected RectTransform placeTimerTurnPlace;
		
		[SerializeField]
		protected RectTransform placeShinePlace;
		
		[SerializeField]
		protected RectTransform placeScorePlace;

		/// <summary>
		/// When true and the seat has no user, update shows and enables the join button and makes
		/// the seat fully opaque.
		/// </summary>
		[HideInInspector]
        public bool spectator;
		
		/// <summary>
		/// Assigned by the place factory from its align argument.
		/// </summary>
		[HideInInspector]
		public string m_align { get; set; }

		[HideInInspector]
		public bool m_straight;
		
		/// <summary>
		/// Filled in onAwake; create, destroy, init and update dereference m_placeBase, so they
		/// need Awake to have run first.
		/// </summary>
		protected LGVGamePlaceBase m_placeBase;

		/// <summary>
		/// Five overlays from one prefab, one per colour; setState decides which are visible and in
		/// which mode.
		/// </summary>
		protected LGVGamePlaceShine m_shineRed;
		
		protected LGVGamePlaceShine m_shineGreen;
		
		protected LGVGamePlaceShine m_shineBlue;
		
		protected LGVGamePlaceShine m_shineYellow;
		
		protected LGVGamePlaceShine m_shineWhite;

		/// <summary>
		/// Null only if the instantiated prefab lacks the timer component; every use below checks
		/// for that.
		/// </summary>
		protected LGVGamePlaceTimer m_timerTurn;
		
		protected LGVGamePlaceTimer m_timerGame;

		protected LGVGamePlaceScore m_score;
		
		/// <summary>
		/// Taken from the score prefab in onAwake and null when there is no prefab or no such
		/// label; gameBegin, gameEnd and update check the game and round labels before use.
		/// </summary>
		protected Text m_scoreGameLabel;
		
		protected Text m_scoreRoundLabel;
		
		protected Text m_scoreOrderLabel;

		/// <summary>
		/// True only when update last saw a seated user whose state is Active; decides whether the
		/// timers run.
		/// </summary>
		protected bool m_running;

		/// <summary>
		/// Controls the whole seat's opacity: 1 normally, 0.5 in the two miss states.
		/// </summary>
		[SerializeField]
		protected CanvasGroup mainViewCanvasGroup;
		
		// find places

		[ContextMenu("Find Components")]
		protected void findPlaces()
		{
			// Context-menu helper that picks up the CanvasGroup on this same object.
			mainViewCanvasGroup = GetComponent<CanvasGroup>();
		}

		// построители
		
		public static LGVGamePlace place(LGVObject prefab, LGVGame parent, string align)
		{
			// Instantiates the place prefab, parents it under the game view with its local layout
			// unchanged, and stores align on its LGVGamePlace component before returning it.
			var go = prefab.instantiate();
			go.transform.SetParent(parent.transform, false);
			var script = go.GetComponent<LGVGamePlace>();
			script.m_align = align;
			return script;
		}

		// LIFECYCLE

		protected override void onAwake() // Awake()
		{
			// Runs the base Awake step first, then builds the children that create and update rely
			// on.
			base.onAwake();

			// create timers

			var timerTurn = Instantiate(placeTimerTurnPrefab);
			// worldPositionStays false keeps the prefab's local offsets, so the timer sits exactly
			// on its anchor.
			timerTurn.transform.SetParent(placeTimerTurnPlace, false);
			m_timerTurn = timerTurn.GetComponent<LGVGamePlaceTimer>();

			var timerGame = Instantiate(placeTimerGamePrefab);
			timerGame.transform.SetParent(placeTimerGamePlace, false);
			m_timerGame = timerGame.GetComponent<LGVGamePlaceTimer>();

			// create shines

			var shineRed = Instantiate(placeShinePrefab);
			// All five shines come from the same prefab and differ only in the colour setter
			// called right after instantiation.
			shineRed.transform.SetParent(placeShinePlace, false);
			m_shineRed = shineRed.GetComponent<LGVGamePlaceShine>();
			m_shineRed.setShineRed();

			var shineGreen = Instantiate(placeShinePrefab);
			shineGreen.transform.SetParent(placeShinePlace, false);
			m_shineGreen = shineGreen.GetComponent<LGVGamePlaceShine>();
			m_shineGreen.setShineGreen();

			var shineBlue = Instantiate(placeShinePrefab);
			shineBlue.transform.SetParent(placeShinePlace, false);
			m_shineBlue = shineBlue.GetComponent<LGVGamePlaceShine>();
			m_shineBlue.setShineBlue();

			var shineYellow = Instantiate(placeShinePrefab);
			shineYellow.transform.SetParent(placeShinePlace, false);
			m_shineYellow = shineYellow.GetComponent<LGVGamePlaceShine>();
			m_shineYellow.setShineYellow();

			var shineWhite = Instantiate(placeShinePrefab);
			shineWhite.transform.SetParent(placeShinePlace, false);
			m_shineWhite = shineWhite.GetComponent<LGVGamePlaceShine>();
			m_shineWhite.setShineWhite();

			// create base

			var goPlaceBase = Instantiate(placeBasePrefab);
			goPlaceBase.transform.SetParent(placeBasePlace, false);
			m_placeBase = goPlaceBase.GetComponent<LGVGamePlaceBase>();

			// create score
			
			if (placeScorePrefab != null)
			{
				// The score part is optional; without a prefab every score label stays null.
				var scr = Instantiate(placeScorePrefab);
				scr.transform.SetParent(placeScorePlace, false);
				m_score = scr.GetComponent<LGVGamePlaceScore>();
				// Copy only the labels the score prefab actually has, leaving the others null.
				if (m_score.m_label1 != null) m_scoreGameLabel  = m_score.m_label1;
				if (m_score.m_label2 != null) m_scoreRoundLabel = m_score.m_label2;
				if (m_score.m_label3 != null) m_scoreOrderLabel = m_score.m_label3;
			}
		}

		// конструкторы
		
		public void create()
		{
			// init

			init();
			
			// create user

			m_placeBase.m_user.create(this, gameObject);

			// init

			if (m_model != null && m_model.m_user != null)
			{
				// A seat that already has a user goes through playerEnter, which registers it with
				// the game, binds the user view and calls update itself.
				playerEnter();
			}
			else
			{
				// Empty or modelless seat: only refresh; update reads m_model, so the model must
				// be assigned before create.
				update();
			}

			// The key joins the object name and m_uniqueId so each place subscribes under its own
			// name; onTimer runs whenever that event fires.
			eventSign("LGVGamePlaceUpdate" + gameObject.name + m_uniqueId, onTimer);
			// Scheduled under the same key with 0, 500 and 500; destroy removes it again through
			// eventUnscheduleAll.
			eventSchedule("LGVGamePlaceUpdate" + gameObject.name + m_uniqueId, 0, 500, 500, this);


			// Subclass hook runs last, after the seat is wired and refreshed.
			onCreate();
		}
		
		protected virtual void onCreate()
		{}

		// деструкторы
		
		public void destroy()
		{
			// Subclass hook runs first, while the model, user view and listeners are still in
			// place.
			onDestroy();

			// Drops the listener added in init so the button no longer calls join on this place.
			if (m_placeBase.m_joinButton)
			{
				m_placeBase.m_joinButton.onClick.RemoveAllListeners();
			}

			// Unsubscribing and unscheduling here stops onTimer from firing for a place that is
			// about to be destroyed.
			eventUnsignAll();
			eventUnscheduleAll();
			
			if (m_model != null)
			{
				// Break the link both ways; the m_model setter never clears an old model's m_view,
				// so it is done by hand.
				m_model.m_view = null;
				m_model = null;
			}
			
			// destroy user

			if (m_placeBase.m_user != null)
			{
				// Destroy the user view and drop the reference before the place object itself is
				// destroyed immediately.
				m_placeBase.m_user.destroy();
				m_placeBase.m_user = null;
			}
			
			// destroy self

			DestroyImmediate(gameObject);
		}
		
		protected virtual void onDestroy()
		{}

		// clear

		public override void clear() // Clear()
		{
			// Clearing is left entirely to subclasses; the base view resets nothing.
			onClear();
		}
		
		protected virtual void onClear()
		{}

		// events

		public void enterAsCreator()
		{
			// Each role enter and leave method only forwards to its protected hook; the base view
			// changes nothing for roles.
			onEnterAsCreator();
		}
		
		protected virtual void onEnterAsCreator()
		{}
		
		public void leaveAsCreator()
		{
			onLeaveAsCreator();
		}
		
		protected virtual void onLeaveAsCreator()
		{}
		
		public void enterAsWaiter()
		{
			onEnterAsWaiter();
		}
		
		protected virtual void onEnterAsWaiter()
		{}
		
		public void leaveAsWaiter()
		{
			onLeaveAsWaiter();
		}
		
		protected virtual void onLeaveAsWaiter()
		{}

		public void enterAsPlayer()
		{
			onEnterAsPlayer();
		}
		
		protected virtual void onEnterAsPlayer()
		{}
		
		public void leaveAsPlayer()
		{
			onLeaveAsPlayer();
		}
		
		protected virtual void onLeaveAsPlayer()
		{}
		
		public void enterAsWatcher()
		{
			onEnterAsWatcher();
		}
		
		protected virtual void onEnterAsWatcher()
		{}
		
		public void leaveAsWatcher()
		{
			onLeaveAsWatcher();
		}
		
		protected virtual void onLeaveAsWatcher()
		{}
		
		public void playerEnter()
		{
			// Registers the model with the game, then binds the user view before update, because
			// update checks the user view's model when deciding on the avatar frame.
			m_game.playerAdd(m_model);
			
			mainViewCanvasGroup.alpha = 1.0f;			// show
			
			m_placeBase.m_user.setModel(m_model.m_user);
			
			update();

			onPlayerEnter();
		}

		protected virtual void onPlayerEnter()
		{}

		public void playerLeave()
		{
			// Removes the player by seat id, then unbinds the user view and refreshes from the
			// model.
			m_game.playerDel(m_model.m_id);
			
			m_placeBase.m_user.setModel(null);

			update();
			
			onPlayerLeave();
		}

		protected virtual void onPlayerLeave()
		{}

		public void gameBeginOffer()
		{
			// Game and round events refresh from the model first, then let subclasses react.
			update();
			
			onGameBeginOffer();
		}
		
		protected virtual void onGameBeginOffer()
		{}

		public void gameBeginVote(bool vote)
		{
			update();
			
			onGameBeginVote(vote);
		}
		
		protected virtual void onGameBeginVote(bool vote)
		{}

		public void gameBegin(bool begin)
		{
			update();
			
			// Game and round score labels show only while a game has begun; the order label is
			// left as it is.
			if (m_scoreGameLabel != null) m_scoreGameLabel.gameObject.SetActive(begin);
			if (m_scoreRoundLabel != null) m_scoreRoundLabel.gameObject.SetActive(begin);

			onGameBegin(begin);
		}
		
		protected virtual void onGameBegin(bool begin)
		{}

		public void gameEnd()
		{
			update();
			
			if (m_scoreGameLabel != null) m_scoreGameLabel.gameObject.SetActive(false);
			if (m_scoreRoundLabel != null) m_scoreRoundLabel.gameObject.SetActive(false);

			onGameEnd();
		}
		
		protected virtual void onGameEnd()
		{}

		public void roundBeginOffer()
		{
			update();
			
			onRoundBeginOffer();
		}
		
		protected virtual void onRoundBeginOffer()
		{}

		public void roundBeginVote(bool vote)
		{
			update();

			// Runs after update, so these overrides beat what setState chose: yellow goes to light
			// mode and is hidden, white is hidden, green is shown shining, until the next update.
			if (m_shineYellow != null)
			{
				m_shineYellow.setStateLight();
				m_shineYellow.gameObject.SetActive(false);
			}
			
			if (m_shineWhite != null) m_shineWhite.gameObject.SetActive(false);
			
			if (m_shineGreen != null)
			{
				m_shineGreen.setStateShine();
				m_shineGreen.gameObject.SetActive(true);
			}
			
			onRoundBeginVote(vote);
		}
		
		protected virtual void onRoundBeginVote(bool vote)
		{}

		public void roundBegin(bool begin)
		{
			update();

			onRoundBegin(begin);
		}
		
		protected virtual void onRoundBegin(bool begin)
		{}

		public void roundEnd()
		{
			update();

			onRoundEnd();
		}
		
		protected virtual void onRoundEnd()
		{}
		
		public void surrenderOffer()
		{
			// Surrender, draw, turn, voting, receive, time-up and recovery calls only forward to
			// their hooks without calling update.
			onSurrenderOffer();
		}
		
		protected virtual void onSurrenderOffer()
		{}

		public void surrenderVote(bool vote)
		{
			onSurrenderVote(vote);
		}

		protected virtual void onSurrenderVote(bool vote)
		{}
		
		public void surrender(bool surrender)
		{
			onSurrender(surrender);
		}
		
		protected virtual void onSurrender(bool surrender)
		{}
		
		public void drawOffer()
		{
			onDrawOffer();
		}
		
		protected virtual void onDrawOffer()
		{}

		public void drawVote(bool vote)
		{
			onDrawVote(vote);
		}

		protected virtual void onDrawVote(bool vote)
		{}
		
		public void draw(bool draw)
		{
			onDraw(draw);
		}
		
		protected virtual void onDraw(bool draw)
		{}
		
		public void turnOffer()
		{
			onTurnOffer();
		}
		
		protected virtual void onTurnOffer()
		{}
		
		public void turnOffer(LGMGamePlace place)
		{
			onTurnOffer(place);
		}
		
		protected virtual void onTurnOffer(LGMGamePlace place)
		{}
		
		/// <summary>
		/// The list is passed through untouched; its element type is up to the overriding subclass.
		/// </summary>
		public void turnOffers(ArrayList places)
		{
			onTurnOffers(places);
		}
		
		protected virtual void onTurnOffers(ArrayList places)
		{}

		public void turnMake(bool make)
		{
			onTurnMake(make);
		}
		
		protected virtual void onTurnMake(bool make)
		{}

		public void turnMake(bool make, LGMGamePlace place)
		{
			onTurnMake(make, place);
		}
		
		protected virtual void onTurnMake(bool make, LGMGamePlace place)
		{}

		// set

		public bool isMyPlace()
		{
			// False when no model is bound; otherwise the model decides.
			return m_model != null ? m_model.isMyPlace() : false;
		}
		
		public virtual void setScoreGame(int score)
		{
			// Needs the game label to exist; update checks it before calling, and other callers
			// must do the same.
			m_scoreGameLabel.text = score.ToString();
		}
		
		public virtual void setScoreRound(int score)
		{
			m_scoreRoundLabel.text = score.ToString();
		}   
		
		public virtual void setScoreOrder(int score)
		{
			// Needs the order label to have come from the score prefab.
			m_scoreOrderLabel.text = score.ToString();
		}

		protected void init()
		{
			// Join starts hidden and disabled; update turns it on only for a spectator viewing a
			// seat with no user.
			if (m_placeBase.m_joinButton != null)
			{
				m_placeBase.m_joinButton.gameObject.SetActive(false);
				m_placeBase.m_joinButton.enabled = false;

				// Each call adds one more listener; destroy removes them all with
				// RemoveAllListeners.
				m_placeBase.m_joinButton.onClick.AddListener(join);
			}
		}
		
		public bool isSelf()
		{
			// Unlike isMyPlace, reads m_model directly, so a model must be bound.
			return m_model.isMyPlace();
		}

		private void join()
		{
			// The seat id is the model's: the view's name holds its on-screen index, placed relative
			// to the user.
			m_game.gamePlayerEnterToPlace(
				m_model.m_id
			);
		}
		
		// LGVGamePlace.Update()

		public virtual void update()
		{
			// Shines and opacity come from state and light first; the empty-seat branch below may
			// set opacity to 1 again for a spectator.
			setState(m_model.m_state, m_model.m_light);

			if (m_timerTurn != null)
			{
				// A timer shows only when its initial time is nonzero; e.g. initialTurnTime 0
				// hides the turn timer even for a seated player.
				m_timerTurn.gameObject.SetActive(m_model.initialTurnTime() != 0);
				m_timerTurn.setCurrentTime(m_model.turnTime());
			}
			
			if (m_timerGame != null)
			{
				m_timerGame.gameObject.SetActive(m_model.initialGameTime() != 0);
				m_timerGame.setCurrentTime(m_model.gameTime());
			}
			
			// Seated branch: set full durations, hide join, show the frame when the user view's
			// model has a user, run or stop the timers, and push scores.
			if (m_model.m_user != null)
			{
				if (m_timerTurn) m_timerTurn.setTime(m_model.initialTurnTime());

				if (m_timerGame) m_timerGame.setTime(m_model.initialGameTime());
				
				if (m_placeBase.m_joinButton != null)
				{
					m_placeBase.m_joinButton.gameObject.SetActive(false);
					m_placeBase.m_joinButton.enabled = false;
				}
				
				if (m_placeBase.m_user.m_model.m_user != null && m_placeBase.m_avatarFrame != null)
				{
					m_placeBase.m_avatarFrame.SetActive(true);
				}
				
				// Example: state Active starts both timers; any other state, such as OccupyVote,
				// stops them.
				m_running = m_model.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
				if (m_running)
				{
					if (m_timerTurn) m_timerTurn.start();

					if (m_timerGame) m_timerGame.start();
				}
				else
				{
					if (m_timerTurn) m_timerTurn.stop();

					if (m_timerGame) m_timerGame.stop();
				}

				// Labels may be null when the score prefab lacks them, so each setter call is
				// guarded.
				if (m_scoreGameLabel  != null) setScoreGame (m_model.m_scoreGame);
				if (m_scoreRoundLabel != null) setScoreRound(m_model.m_scoreRound);
			}
			else
			{
				// Empty seat: the avatar frame is hidden and the join button follows spectator.
				m_placeBase.m_avatarFrame.SetActive(false);
				
				if (spectator)
				{
					mainViewCanvasGroup.alpha = 1.0f;// show
					
					m_placeBase.m_joinButton.gameObject.SetActive(true);
					m_placeBase.m_joinButton.enabled = true;
				}
				else
				{
					m_placeBase.m_joinButton.gameObject.SetActive(false);
					m_placeBase.m_joinButton.enabled = false;
				}
			}
		}

		public void setState(LGMGamePlace.LGMGamePlaceState state, LGMGamePlace.LGMGamePlaceLight light)
		{
			// Maps state and light onto the five shines and canvas opacity; a state not listed
			// here leaves them as they were.
			switch (state)
			{
				// None, Empty, EmptyJoin and Occupy hide every shine at full opacity; all but None
				// also put the hidden white shine into light mode.
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateNone:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);
					
					mainViewCanvasGroup.alpha = 1.0f; // show
				}

					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmpty:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);

					m_shineWhite.setStateLight();
					
					mainViewCanvasGroup.alpha = 1.0f; // show
				}

					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateEmptyJoin:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);

					m_shineWhite.setStateLight();

					mainViewCanvasGroup.alpha = 1.0f; // show
				}

					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupy:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);

					m_shineWhite.setStateLight();
					
					mainViewCanvasGroup.alpha = 1.0f; // show					
				}

					break;
				
				// A pending vote shows yellow alone, in active mode.
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateOccupyVote:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(true);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);

					m_shineYellow.setStateActive();

					mainViewCanvasGroup.alpha = 1.0f; // show
				}

					break;
				
				// Both miss states hide all shines and dim the seat to half opacity.
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);
                   
					m_shineWhite.setStateLight();

					mainViewCanvasGroup.alpha = 0.5f; // hide
				}

					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMissEmpty:
				{
					m_shineGreen.gameObject.SetActive(false);
					m_shineRed.gameObject.SetActive(false);
					m_shineYellow.gameObject.SetActive(false);
					m_shineBlue.gameObject.SetActive(false);
					m_shineWhite.gameObject.SetActive(false);
                    
					m_shineWhite.setStateLight();
	
					mainViewCanvasGroup.alpha = 0.5f; // hide					
				}

					break;

				// The three lit states show only the shine whose colour equals light, e.g. Blue
				// shows blue alone, and differ only in the mode given to all five: light, shine or
				// active.
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight:
				{
					m_shineGreen.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen);
					m_shineRed.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed);
					m_shineYellow.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow);
					m_shineBlue.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightBlue);
					m_shineWhite.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite);

					m_shineGreen.setStateLight();
					m_shineRed.setStateLight();
					m_shineYellow.setStateLight();
					m_shineBlue.setStateLight();
					m_shineWhite.setStateLight();

					mainViewCanvasGroup.alpha = 1.0f;			// show
				}

					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateShine:
				{
					m_shineGreen.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen);
					m_shineRed.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed);
					m_shineYellow.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow);
					m_shineBlue.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightBlue);
					m_shineWhite.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite);

					m_shineGreen.setStateShine();
					m_shineRed.setStateShine();
					m_shineYellow.setStateShine();
					m_shineBlue.setStateShine();
					m_shineWhite.setStateShine();

					mainViewCanvasGroup.alpha = 1.0f;			// show
				}
					break;
				
				case LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive:
				{
					m_shineGreen.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen);
					m_shineRed.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightRed);
					m_shineYellow.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightYellow);
					m_shineBlue.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightBlue);
					m_shineWhite.gameObject.SetActive(light == LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite);

					m_shineGreen.setStateActive();
					m_shineRed.setStateActive();
					m_shineYellow.setStateActive();
					m_shineBlue.setStateActive();
					m_shineWhite.setStateActive();

					mainViewCanvasGroup.alpha = 1.0f;			// show
				}

					break;
			}
		}

		public void onTimer(LGEvent e)
		{
			// No ticking while the game model reports the game is not running; the timers keep
			// their last values.
			if (!m_game.m_model.isGameRun())
			{
				return;
			}

			// Each tick pushes the model's current time first, then calls the timer's own onTimer.
			if (m_timerTurn)
			{
				m_timerTurn.setCurrentTime(m_model.turnTime());
				m_timerTurn.onTimer();
			}

			if (m_timerGame)
			{
				m_timerGame.setCurrentTime(m_model.gameTime());
				m_timerGame.onTimer();
			}				
		}

		public void receive(LGData data)
		{
			// Data goes straight to the subclass; the base view does not read it.
			onReceive(data);
		}
		
		protected virtual void onReceive(LGData data)
		{}

		public void turnTimeIsUpForPlace()
		{
			onTurnTimeIsUpForPlace();
		}
			
		protected virtual void onTurnTimeIsUpForPlace()
		{}

		public void gameTimeIsUpForPlace()
		{
			onGameTimeIsUpForPlace();
		}
			
		protected virtual void onGameTimeIsUpForPlace()
		{}

		public void votingStarted(string subject)
		{
			onVotingStarted(subject);
		}
			
		protected virtual void onVotingStarted(string subject)
		{}

		public void votingAccept(string subject)
		{
			onVotingAccept(subject);
		}
			
		protected virtual void onVotingAccept(string subject)
		{}

		public void votingSuccessful(string subject)
		{
			onVotingSuccessful(subject);
		}
					
		protected virtual void onVotingSuccessful(string subject)
		{}

		public void votingFailed(string subject)
		{
			onVotingFailed(subject);
		}
					
		protected virtual void onVotingFailed(string subject)
		{}

		public void loadRecoverData(LGData data, bool immediate)
		{
			// immediate is forwarded unchanged for the subclass to interpret.
			onLoadRecoverData(data, immediate);
		}
		
		protected virtual void onLoadRecoverData(LGData data, bool immediate)
		{}

		/// <summary>
		/// Plain wrapper over the public _m_game field with no extra logic.
		/// </summary>
		public ILGVGame m_game 
		{ 
			get
			{
				return this._m_game;
			}

			set
			{
				this._m_game = value;
			}
		}

		public LGMGamePlace m_model
		{
			get
			{
				return _m_model;
			}

			set
			{
				_m_model = value;
				// Points the model's m_view at this view unless it already does; assigning null
				// leaves the previous model's m_view untouched.
				if (value != null && !this.Equals(value.m_view))
				{
					value.m_view = this;
				}
			}
		}
	}
}
