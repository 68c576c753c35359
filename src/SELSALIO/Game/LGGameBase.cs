using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Data;
using SELSALIO.Models;

/*
 * Класс LGGameBase описывает на клиенте поведение адаптера конкретной игры.
 * Назначение адаптера это
 * 
 * -  Формировать объекты View и Model
 * -  Обеспечить обмен сообщениями между View и Model
 */
namespace SELSALIO.Game
{
#region [ LGGameBase ]

[System.Serializable]
public abstract class LGGameBase : LGObject
{
	private ILGAdapterCommon m_root = null;
	private ILGVGameWindow m_window = null;
	
	protected LGMGame m_model = null;
	protected ILGVGame m_view = null;
	protected GameObject m_viewGO = null;
	protected LGMGameConvention m_convention = null;
	protected ILGVGameConvention m_conventionView = null;
	
	public int m_myId = 0;
	public int m_myPlace = 0;
	public bool m_waiter = false;
	
	public int m_joinType = 0;
	private static int playerType = 1;
	private static int watcherType = 2;

	public LGGameBase()
	{
		m_root = null;
		m_window = null;
		
		m_model = null;
		m_view = null;
		
		m_convention = null;
		m_conventionView = null;

		m_myId = 0;
		m_myPlace = 0;
		m_waiter = false;
		m_joinType = 0;
	}
	public ILGAdapterCommon root
	{
		get { return m_root; }
	}
	public ILGVGameWindow window
	{
		get { return m_window; }
	}
	
	// ##########################################################################
	#region [ Конструктор и деструктор ]

	private void create()
	{
		// onCreate must set m_model and m_view; the lines after it use both without a null check.
		onCreate();
        // Links adapter, view and model both ways so events can pass between them.
        m_model.m_adapterHelper = this;
		m_view.m_adapterHelper = this;
		m_view.m_model = m_model;
		m_model.m_view = m_view;		
	}
	private void destroy()
	{
		// The convention view is hidden before it is destroyed, and this happens before subclass
		// cleanup in onDestroy.
		if (m_conventionView != null) {
			m_conventionView.hide();		
			m_conventionView.destroy();
		}
		
		onDestroy();
	}
	
	/// <summary>
	/// Takes a screenshot of the current frame and shows it as a front image so the old view stays
	/// on screen while it is replaced; finishReplace hides it.
	/// </summary>
	public void startReplace()
	{
		// генерируем скриншот
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// ReadPixels copies from the active render target; Apply uploads the pixels so the texture
		// can be shown.
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		texture.Apply();
		
		window.SetActiveFrontImage(true); 
		window.SetFrontImage(texture); // будем показывать старый вариант View
	}
	
	public void finishReplace()
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
		
		window.SetActiveFrontImage(false);
	}
	#endregion
	
	// ##########################################################################
	#region [ Переопределяемые методы наследников ]
	
	// разбор данных о состоянии игры, полученных с Сервера
	protected virtual void onParseTableData(LGData data)
	{
		// Logging calls toPrettyString, so data must not be null here.
		logMsg("<color=green><b>onParseTableData</b></color> " + data.toPrettyString());
		LGData convdata = data.node("convention");
		if (convdata == null) {
			return; // в некоторых играх сервер не присылает конвенцию!
		}
		// Subclasses that override onConventionReceive build the convention; the base returns
		// null.
		m_convention = onConventionReceive(data.node("convention"));
	}
	
	// разбор данных о состоянии игры, полученных с Сервера - когда наше состояние уже созданно, то есть после onAnalise...
	protected virtual void onAnalyseTableData(LGData data)
	{
		logMsg("<color=green><b>onAnalyseTableData</b></color> " + data.toPrettyString());
	}
	
	// переопределяется наследниками - интеллектуальная подгонка действия под состояние игры, возникающие в игре конфликты надо решать здесь
	protected virtual int onIntention(int intention)
	{
		// Base mapping: intention 1 becomes 3, and every other value becomes 2.
		if (intention == 1) return 3;
		return 2;
	}
	protected virtual LGMGameConvention onConventionReceive(LGData data)
	{
		return null;
	}
	protected virtual LGMGameContext onContextReceive(LGData data)
	{
		return null;
	}
	
	// переопределяется наследниками - здесь описываеться логика работы создателя стола
	protected virtual void onEnterAsCreator(LGMError error, LGMTable table, LGData data)
	{				
	}
	protected virtual void onLeaveAsCreator(LGMError error)
	{		
	}
	
	// переопределяется наследниками - здесь описываеться логика работы зрителя
	protected virtual void onEnterAsWaiter(LGMError error, LGMTable table, LGData data)
	{				
	}
	protected virtual void onLeaveAsWaiter(LGMError error)
	{		
	}

	// переопределяется наследниками - здесь описываеться логика работы игрока
	protected virtual void onEnterAsPlayer(LGMError error, LGMTable table, LGData data)
	{				
	}
	protected virtual void onLeaveAsPlayer(LGMError error)
	{		
	}

	// переопределяется наследниками - здесь описываеться логика работы наблюдателя
	protected virtual void onEnterAsWatcher(LGMError error, LGMTable table, LGData data)
	{				
	}
	protected virtual void onLeaveAsWatcher(LGMError error)
	{		
	}
	
	// переопределяется наследниками - здесь описываеться изменение состояния зрителя
	protected virtual void onWaiterEnter(LGMError error, LGMUser user)
	{				
	}
	protected virtual void onWaiterLeave(LGMError error, LGMUser user)
	{		
	}
	
	// переопределяется наследниками - здесь описываеться изменение состояния игроков
	protected virtual void onPlayerEnter(LGMError error, LGMUser user, LGMPlace place)
	{				
	}
	
	protected virtual void onPlayerLeave(LGMError error, LGMUser user, LGMPlace place)
	{		
	}
	
	// переопределяется наследниками - здесь описываеться изменение состояния наблюдателей
	protected virtual void onWatcherEnter(LGMError error, LGMUser user)
	{				
	}
	
	protected virtual void onWatcherLeave(LGMError error, LGMUser user)
	{		
	}
	
	
	// Решение о начале игры принято
	// переопределяется наследниками - здесь описываеться логика запуска игры игроками
	protected virtual void onGameBeginOffer(LGMError error)
	{		
	}
	protected virtual void onGameBeginVote(LGMError error, LGMPlace place, bool vote)
	{
	}

	protected virtual void onGameBegin(LGMError error, LGData data)
	{		
	}
	protected virtual void onGameEnd(LGMError error, LGData data)
	{		
	}
	
	protected virtual LGMGameResult onGameResultReceive(LGData data)
	{		
		LGMGameResult result = new LGMGameResult();
		
		int[] cash = new int[data.nodeCount()];
		int[] order = new int[data.nodeCount()];
		
		// Each result node is read into cash; each slot's index in order is the node's position
		// in data, so order maps a sorted slot back to its node.
		for(int i = 0; i < data.nodeCount(); i++)
		{
			LGData udata = data.node(i);
			cash[i] = udata.attrInt("result.cash");
			order[i] = i;
		}
		
		int value = 0;
		// Bubble sort, largest cash first: each pass carries the smallest remaining value to the
		// end, and every swap of cash is mirrored in order. Example: cash {10, 30, 20} gives order
		// {1, 2, 0}.
		for (int differ = 0; differ < cash.Length - 1; differ++)
		{
		    for (int i = 0; i < cash.Length - 1 - differ; i++)
		    {
		        if (cash[i] < cash[i + 1])
		        {
		        	// sort cash
		            value = cash[i];
		            cash[i] = cash[i + 1];
		            cash[i + 1] = value;
		            // save order
		            value = order[i];
		            order[i] = order[i+1];
		            order[i+1] = value;
		        }
		    }
		}

		// Rows are added richest first by reading node order[i].
		for(int i = 0; i < data.nodeCount(); i++)
		{
			LGData udata = data.node(order[i]);
			
			LGMUser user = LGMUser.lgUser(udata.attrInt("id"));
			
			LGData rdata = udata.node("result");
			
			int userCash = rdata.attrInt("cash");
			int before = rdata.attrInt("rate_before");
			int after = rdata.attrInt("rate_after");

			result.add(user, userCash, after, before, rdata.attrStr("result"), rdata.attrStr("reason"));
		}
		
		return result;
	}
	#endregion
	
	// ##########################################################################
	#region [ Events from ILGAdapterCommon ]
	public void rootView(ILGVGameWindow window)
	{
		m_window = window;
	}

	public void rootSleep()
	{
		logMsg("<color=green><b>rootSleep</b></color> " + m_window);
		
		// Cleanup runs while m_root is still set; after that the adapter is detached and all
		// events and timers are dropped.
		destroy();
		m_root = null;

		eventUnsignAll();
		eventUnscheduleAll();
	}
	public void rootShow()
	{
	}

	public void rootHide()
	{
	}
	
	public void rootHardButton()
	{
		if (m_view != null) m_view.exit();
		else LGApplication.app().navigator().sceneBack();
	}
	
	/// <summary>
	/// Session data is reset before create, and the root is told that loading is done only after
	/// the model and view are linked.
	/// </summary>
	public void rootCreate(ILGAdapterCommon adapter)
	{
		m_root = adapter;
		
		// сбрасываем все данные для нового сеанса
		
		m_myId = 0;
		m_myPlace = 0;
		
		m_convention = null;
		
		// создаем механизм обработки данных
		
		create();
		
		// сообщяем корню, что загрузка закончена
		
		m_root.gameLoaded();
	}

	public void rootDestroy(bool down)
	{
		logMsg("<color=green><b>rootDestroy</b></color> " + down + " " + m_window);

		// запускаем механизм обработки завершения игры
		destroy();
		
		// отвязываемся от корня
		m_root = null;

		// отписываемся от всех событий
		eventUnsignAll();
		eventUnscheduleAll();
		
		// только в случае когда мы инициировали завершения процесса, сами завершяемся
		if (down) return;

		// сообщяем окну, что нужно завершить работу игры и перейти к лобби
		if (m_window != null) m_window.goBack();
		m_window = null;
	}
	
// ----------------------------------------------------------------------
// корень сообщяет, что намерение пользователя получено от сервера
// и просит выполнить соответствующее действие
// ----------------------------------------------------------------------	
	public void rootIntention(int intention)
	{
		// Forwards the intention only while a root is attached.
		if (m_root != null) m_root.gameIntention(onIntention(intention));
	}
	
// ----------------------------------------------------------------------
// корень сообщяет, что он сдесь и нужно перключить весь интерфейс в соответствующий режим
// ----------------------------------------------------------------------		
	public void rootCreatorEnter(LGMTable t)
	{
		// Turns off the lobby toolbar and the backload; m_window must already be set by rootView.
		m_window.SetActiveToolbarLobby(false);
		m_window.SetActiveBackload(false);
		
		onEnterAsCreator(null, t, null);
		// The model state changes after the subclass hook has run.
		m_model.enterAsCreator(null);
	}
	public void rootCreatorLeave(LGMError e)
	{
		onLeaveAsCreator(e);
		m_model.leaveAsCreator();

		// A non-null error means the root declined the convention; that is only logged.
		if (e != null) 
		{
			logMsg("rootCreatorLeave Root declined convention!");

			return;
		}
	}

	public void rootWaiterEnter(LGMError error, LGMTable table, LGData data)
	{
		// All enter paths follow the same order: set identity, parse the table, build the context,
		// hand the convention to the model, run the subclass hook, stop on error, and only then
		// change model state and analyse the data.
		m_myId = LGApplication.app().session().id();
		m_myPlace = 0;
		m_waiter = true;
		m_joinType = 0;

		// парсим таблицу
		onParseTableData(data);
		// строим контекст - из данных таблицы
		LGMGameContext context = onContextReceive(data);
		// onContextReceive returns null in the base, and m_convention stays null when the server
		// sends no convention, so subclasses must override both for these lines to work.
		context.m_table = table;			
		
		m_model.m_convention = m_convention;
		m_model.m_convention.m_table = table;
		
		m_window.SetActiveBackload(false);
		onEnterAsWaiter(error, table, data);
		// On error the hook has already run and the view is shown, but the model state is left
		// unchanged.
		if (error != null) return;
		
		// формируем состояние зрителя
		m_model.enterAsWaiter(context);
		// готовое состояние - агализируем его - выводим на дисплей состояния! обычно это continue...
		onAnalyseTableData(data);
	}
	public void rootWaiterLeave(LGMError error)
	{
		onLeaveAsWaiter(error);
		if (error != null) return;
		
		m_model.leaveAsWaiter();
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (error == null)
		{
			m_waiter = false;
		}
	}

	// входим как игрок
	public virtual void rootPlayerEnter(LGMError error, LGMTable table, LGMPlace place, LGData data)
	{
		// table, place and data are dereferenced here, so none of them may be null even when the
		// call carries an error.
		logMsg("<color=green><b>rootPlayerEnter</b></color> table = " + table.m_id + " place = " + place.m_id + " data = " + data.toPrettyString());
		
		m_myId = LGApplication.app().session().id();
		// A player takes the server place id; waiters and watchers keep place 0.
		m_myPlace = place.m_id;
		m_waiter = false;
		m_joinType = playerType;
		
		// парсим таблицу
		onParseTableData(data);
		// строим контекст - из данных таблицы
		LGMGameContext context = onContextReceive(data);
		context.m_table = table;
		
		m_model.m_convention = m_convention;
		m_model.m_convention.m_table = table;
		
		m_window.SetActiveBackload(false);
		onEnterAsPlayer(error, table, data);
		if (error != null) return;
		
		// формируем состояние игрока
		m_model.enterAsPlayer(context);
		// готовое состояние - агализируем его - выводим на дисплей состояния! обычно это continue...
		onAnalyseTableData(data);
	}
	public virtual void rootPlayerLeave(LGMError error)
	{
		onLeaveAsPlayer(error);
		if (error != null) return;
		// The null check on m_model lets this run after destroy; the other leave paths have no
		// such check.
		if (m_model != null) m_model.leaveAsPlayer();
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (error == null)
		{
			m_waiter = false;
			m_joinType = 0;
			m_myPlace = 0;
		}
	}

	// входим как наблюдателя
	public void rootWatcherEnter(LGMError error, LGMTable table, LGData data)
	{
		m_myId = LGApplication.app().session().id();
		m_myPlace = 0;
		m_waiter = false;
		m_joinType = watcherType;

		// парсим таблицу
		onParseTableData(data);
		// строим контекст - из данных таблицы
		LGMGameContext context = onContextReceive(data);
		context.m_table = table;			
		
		m_model.m_convention = m_convention;
		m_model.m_convention.m_table = table;

		m_window.SetActiveBackload(false);
		onEnterAsWatcher(error, table, data);
		if (error != null) return;
		
		// формируем состояние наблюдателя
		m_model.enterAsWatcher(context);
		// готовое состояние - агализируем его - выводим на дисплей состояния! обычно это continue...
		onAnalyseTableData(data);
	}
	public void rootWatcherLeave(LGMError error)
	{
		onLeaveAsWatcher(error);
		if (error != null) return;

		m_model.leaveAsWatcher();
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (error == null)
		{
			m_waiter = false;
			m_joinType = 0;
			m_myPlace = 0;
		}
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что состояние данного игрока изменилось
// ----------------------------------------------------------------------
	public void rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order)
	{
		doPlayerAdd(error, place, order);
	}
	
	public void rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order)
	{
		doPlayerDel(error, place, order);
	}

	/// <summary>
	/// New place order is applied before the player is seated, while on removal it is applied after
	/// the player leaves, so placeById always finds the place under the order in force at that
	/// moment.
	/// </summary>
	private void doPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order)
	{
		if (order != null) m_model.placeOrder(order);
		
		// The hook gets the user and the place even on error; after an error the model is left
		// untouched.
		onPlayerEnter(error, place.m_user, place);
		if (error != null) return;

		LGMGamePlace gamePlace = m_model.placeById(place.m_id);

        LGMGameUser user = new LGMGameUser(place.m_user.m_id);
		m_model.playerEnter(user, gamePlace);
	}
	private void doPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order)
	{
		onPlayerLeave(error, place.m_user, place);
		if (error != null) return;
		
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		// The model place must still hold its user here.
		LGMGameUser user = gamePlace.m_user;
		m_model.playerLeave(user, gamePlace);
		
		if (order != null) m_model.placeOrder(order);
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что состояние зрителя изменилось
// ----------------------------------------------------------------------
	public void rootWaiterAdd(LGMUser waiter)
	{
		onWaiterEnter(null, waiter);
	}
	
	public void rootWaiterDel(LGMUser waiter)
	{
		onWaiterLeave(null, waiter);
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что положение игроков за столом изменилось
// ----------------------------------------------------------------------
	public void rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order)
	{
		doPlayerAdd(null, place, order);
	}
	
	public void rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order)
	{
		doPlayerDel(null, place, order);
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что состояние наблюдателя изменилось
// ----------------------------------------------------------------------
	public void rootWatcherAdd(LGMUser watcher)
	{
		onWatcherEnter(null, watcher);
	}
	
	public void rootWatcherDel(LGMUser watcher)
	{
		onWatcherLeave(null, watcher);
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что нужно принять или отклонить игру
// ----------------------------------------------------------------------
	public virtual void rootGameOffer(LGMError error)
	{
		onGameBeginOffer(error);
		if (error != null) return;
		
		m_model.gameBeginOffer();
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что один из игроков принял или отклонил запрос на начало игры
// ----------------------------------------------------------------------
	public void rootGameAccept(LGMError error, LGMPlace place)
	{
		// Errors are dropped before the hook, so onGameBeginVote is called only on success, and
		// the vote passed to the model is always true.
		if (error != null)
		{
			return;
		}
		
		onGameBeginVote(error, place, true);
		
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.gameBeginVote(gamePlace, (error == null));
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что нужно все готово к началу игры и необходимо перключить весь интерфейс в соответствующий режим
// ----------------------------------------------------------------------
	public virtual void rootGameBegin(LGMError error, LGData data)
	{
		onGameBegin(error, data);
		// The model is told about start or failure even after an error.
		m_model.gameBegin(error == null);
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что нужно завершить игру
// ----------------------------------------------------------------------
	public void rootGameEnd(LGData data)
	{
		onGameEnd(null, data);
		// Results are built and passed to the model after the subclass hook.
		LGMGameResult gameResult = onGameResultReceive(data);
		m_model.gameEnd(gameResult);
	}

	public void rootTop(LGMError error, LGData top)
	{
	}

// ----------------------------------------------------------------------
// сервер сообщяет, что нужно произошла нестандартная обработка
// ----------------------------------------------------------------------
	public void rootError(LGMError error)
	{
		if (error == null) return;
		
		logMsg("<color=red><b>rootError</b></color> with error - " + error.m_id);
	}
	#endregion
	
	// ##########################################################################
	#region [ Touch моих подчиненных информацией о состоянии игры ]

	protected virtual bool onIsGameRun()
	{
		// With no root the game and round always count as not running, and the id getters below
		// return 0 or an empty handle.
		if (m_root != null) return m_root.isGameRun();
		
		return false;
	}
	protected virtual bool onIsRoundRun()
	{
		if (m_root != null) return m_root.isRoundRun();
		
		return false;
	}

	public string gameHandle()
	{
		if (m_root != null) return m_root.handle();
		
		return string.Empty;
	}
	public int roomId()
	{
		if (m_root != null) return m_root.roomId();
		
		return 0;
	}
	public int gameId()
	{
		if (m_root != null) return m_root.gameId();
		
		return 0;
	}
	public int gameTable()
	{
		if (m_root != null) return m_root.tableId();
		
		return 0;
	}
	
	public int gameBet()
	{
		if (m_root != null) return m_root.gameBet();
		
		return 0;
	}

	public int gameFee()
	{
		if (m_root != null) return m_root.gameFee();
		
		return 0;
	}
	
	public bool isGameRun()
	{
		return onIsGameRun();
	}

	public bool isRoundRun()
	{
		return onIsRoundRun();
	}
	#endregion
	
	// ##########################################################################
	#region [ Touch My root by next action ]

	public void gamePlayerEnterToPlace()
	{
		if (m_root != null) m_root.gamePlayerEnterToPlace();
	}
	public void gamePlayerEnterToPlace(int pid)
	{
		if (m_root != null) m_root.gamePlayerEnterToPlace(pid);
	}
	public void gameWatcherEnter()
	{
		if (m_root != null) m_root.gameWatcherEnter();
	}
	
	public void gameApplyConvention(LGMGameConvention convention)
	{
		// The convention is stored locally even when there is no root, and it is serialized before
		// it is sent.
		m_convention = convention;
		LGData d = m_convention.saveConvention();
		if (m_root != null) m_root.gameApplyConvention(d);
	}
	public void gameAccept()
	{
		if (m_root != null) m_root.gameAccept();
	}

	public void gameVotingSurrender()
	{
		if (m_root != null) m_root.gameVotingSurrender();
	}
	
	public void gameVotingDraw()
	{
		if (m_root != null) m_root.gameVotingDraw();
	}
	
	public void gameVotingAccept()
	{
		if (m_root != null) m_root.gameVotingAccept();
	}
	
	public void gameVotingDecline()
	{
		if (m_root != null) m_root.gameVotingDecline();
	}
	
	public void gameDrop()
	{
		if (m_root != null) m_root.gameDrop();
	}
	public virtual void gameSurrender()
	{
	}
	public virtual void gameDraw()
	{
	}
	#endregion
}
#endregion

// ########################## LGGameCentralizedBase ##############################
#region [ LGGameCentralizedBase ]

public abstract class LGGameCentralizedBase : LGGameBase, ILGGameCentralized1, ILGGameCentralized2
{
	protected LGGameCentralizedBase()
	{
	}

	// ##########################################################################
	#region [ Переопределяемые методы наследников ]
	protected virtual void onRoundBeginOffer(LGMError error)
	{		
	}
	protected virtual void onRoundBeginVote(LGMError error, LGMPlace place, bool vote)
	{
	}

	protected virtual void onRoundBegin(LGMError error, LGData data)
	{		
	}
	protected virtual void onRoundEnd(LGMError error, LGData data)
	{		
	}

	protected virtual LGMGameRoundResult onRoundResultReceive(LGData data)
	{
		LGMGameRoundResult result = new LGMGameRoundResult();
		foreach(LGMGamePlace p in m_model.m_places)
		{
		    // Round total is game score plus round score; for example 40 and 15 give 55.
		    result.add(p.m_user.m_user, p.m_scoreRound, string.Empty, p.m_scoreGame + p.m_scoreRound, string.Empty);
		}
		return result;
	}
	
	// 	решение о ходе принятое игроком place
	protected virtual void onTurnOffer(LGMError error, LGData data, LGMPlace place)
	{		
	}
	// 	решение о ходе принятое несколькими игроками
	protected virtual void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places)
	{		
	}
	// отказ от хода принятое игроком place
	protected virtual void onTurnOfferCancel(LGMError error, LGMPlace place)
	{		
	}
	// фактический ход
	protected virtual void onTurnMake(LGMError error, LGData data)
	{		
	}
	// фактический ход
	protected virtual void onTurnMake(LGMError error, LGData data, LGMPlace place)
	{		
	}
	
	// Предложение о досрочном завершении игры
	// переопределяется наследниками - здесь описываеться логика запуска игры игроками
	protected virtual void onSurrenderOffer(LGMError error)
	{		
	}
	protected virtual void onSurrenderVote(LGMError error, LGMPlace place, bool vote)
	{		
	}
	protected virtual void onSurrender(LGMError error)
	{		
	}
	// Предложение о ничьей
	// переопределяется наследниками - здесь описываеться логика запуска игры игроками
	protected virtual void onDrawOffer(LGMError error)
	{		
	}
	protected virtual void onDrawVote(LGMError error, LGMPlace place, bool vote)
	{		
	}
	protected virtual void onDraw(LGMError error)
	{		
	}
	#endregion
	
	// ##########################################################################
	#region [ Events from ILGGameCentralized1 ]

	// ----------------------------------------------------------------------
	// Решение о начале раунда принято
	// ----------------------------------------------------------------------
	public void rootRoundOffer()
	{
		onRoundBeginOffer(null);
		m_model.roundBeginOffer();
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков принял запрос на начало раунда
	// ----------------------------------------------------------------------
	public void rootRoundAccept(LGMError error, LGMPlace place)
	{
		// The hook is told about accept or decline even on error; the model changes only on
		// success.
		onRoundBeginVote(error, place, true);
		if (error != null) return;
		
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.roundBeginVote(gamePlace, true);
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков отклонил запрос на начало раунда
	// ----------------------------------------------------------------------
	public void rootRoundDecline(LGMError error, LGMPlace place)
	{
		onRoundBeginVote(error, place, false);
		if (error != null) return;
		
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.roundBeginVote(gamePlace, false);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что нужно все готово к началу раунда и необходимо перключить весь интерфейс в соответствующий режим
	// ----------------------------------------------------------------------
	public void rootRoundBegin(LGMError error, LGData data)
	{
		onRoundBegin(error, data);
		m_model.roundBegin(error == null);
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что раунд завершен и необходимо перключить весь интерфейс в соответствующий режим и показать результаты
	// ----------------------------------------------------------------------
	public void rootRoundEnd(LGData data)
	{
		onRoundEnd(null, data);
		LGMGameRoundResult result = onRoundResultReceive(data);
		m_model.roundEnd(result);
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что этот игрок отдал предпочтение выполнению текущего хода
	// ----------------------------------------------------------------------
	public void rootTurnOffer(LGData data, LGMPlace place)
	{
		onTurnOffer(null, data, place);
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.turnOffer(gamePlace);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что эти игроки отдали предпочтение выполнению текущего хода
	// ----------------------------------------------------------------------
	public void rootTurnOffers(LGData data, List<LGMPlace> places)
	{
		onTurnOffers(null, data, places);
		ArrayList gamePlaces = new ArrayList();
		foreach(LGMPlace p in places)
		{
			LGMGamePlace gamePlace = m_model.placeById(p.m_id);
			gamePlaces.Add(gamePlace);
		}
		m_model.turnOffers(gamePlaces);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что этот игрок отказался выполнять текущий ход
	// ----------------------------------------------------------------------
	public void rootTurnOfferCancel(LGMError error, LGMPlace place)
	{
		onTurnOfferCancel(error, place);
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.turnOfferCancel(error == null, gamePlace);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что сейчас ход выполняет этот игрок
	// ----------------------------------------------------------------------
	public void rootTurnMake(LGMError error, LGData data, LGMPlace place)
	{
		onTurnMake((LGMError)null, data, place);
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.turnMake(error == null, gamePlace);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что сейчас ход выполняет этот игрок
	// ----------------------------------------------------------------------
	public void rootTurnMake(LGData data)
	{
		onTurnMake((LGMError)null, data);
		m_model.turnMake(true);
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что все игроки получили предложение о сдачи игры
	// ----------------------------------------------------------------------
	public void rootSurrenderOffer(LGMError error)
	{
	}

	// ----------------------------------------------------------------------
	// Решение о ничьей принято
	// ----------------------------------------------------------------------
	public void rootDrawOffer(LGMError error, LGMPlace place)
	{
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков принял запрос на ничью
	// ----------------------------------------------------------------------
	public void rootDrawAccept(LGMError error, LGMPlace place)
	{
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков отклонил запрос на ничью
	// ----------------------------------------------------------------------
	public void rootDrawDecline(LGMError error, LGMPlace place)
	{
	}

	// ----------------------------------------------------------------------
	// Решение о завершении принято
	// ----------------------------------------------------------------------
	public void rootFinishOffer(LGMError error, LGMPlace place)
	{
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков принял запрос на завершение
	// ----------------------------------------------------------------------
	public void rootFinishAccept(LGMError error, LGMPlace place)
	{
	}

	// ----------------------------------------------------------------------
	// сервер сообщяет, что один из игроков отклонил запрос на завершение
	// ----------------------------------------------------------------------
	public void rootFinishDecline(LGMError error, LGMPlace place)
	{
	}
	#endregion
	
	// ##########################################################################
	#region [ Actions for centralized games ]

	public void gameRoundAccept()
	{
		if (root != null) root.gameRoundAccept();
	}
	
	public void gameRoundDecline()
	{
		if (root != null) root.gameRoundDecline();
	}
	
	public void gameTurnMake(LGData data)
	{
		if (root != null) root.gameTurnMake(data);
	}
	
	public override void gameDraw()
	{
		// In centralized games, draw and surrender are sent as votes.
		gameVotingDraw();
	}
	
	public override void gameSurrender()
	{
		gameVotingSurrender();
	}
	#endregion
}
#endregion

#region [ LGGameCentralizedCasino ]
public abstract class LGGameCentralizedCasino : LGGameBase, ILGGameCasinoCentralized1, ILGGameCasinoCentralized2
{
	protected LGGameCentralizedCasino()
	{
	}

	// ##########################################################################
	#region [ Переопределяемые методы наследников ]
	// 	решение о ходе принятое игроком place
	protected virtual void onTurnOffer(LGMError error, LGData data, LGMPlace place)
	{		
	}
	// 	решение о ходе принятое несколькими игроками
	protected virtual void onTurnOffers(LGMError error, LGData data, List<LGMPlace> places)
	{		
	}
	// отказ от хода принятое игроком place
	protected virtual void onTurnOfferCancel(LGMError error, LGMPlace place)
	{		
	}
	// фактический ход
	protected virtual void onTurnMake(LGMError error, LGData data)
	{		
	}
	// фактический ход
	protected virtual void onTurnMake(LGMError error, LGData data, LGMPlace place)
	{		
	}
	#endregion
	
	// ##########################################################################
	#region [ Events from ILGGameCasinoCentralized1 ]

	// ----------------------------------------------------------------------
	// сервер сообщяет, что этот игрок отдал предпочтение выполнению текущего хода
	// ----------------------------------------------------------------------
	public void rootTurnOffer(LGData data, LGMPlace place)
	{
		onTurnOffer(null, data, place);
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.turnOffer(gamePlace);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что эти игроки отдали предпочтение выполнению текущего хода
	// ----------------------------------------------------------------------
	public void rootTurnOffers(LGData data, List<LGMPlace> places)
	{
		onTurnOffers(null, data, places);
		ArrayList gamePlaces = new ArrayList();
		foreach(LGMPlace p in places)
		{
			LGMGamePlace gamePlace = m_model.placeById(p.m_id);
			gamePlaces.Add(gamePlace);
		}
		m_model.turnOffers(gamePlaces);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что этот игрок отказался выполнять текущий ход
	// ----------------------------------------------------------------------
	public void rootTurnOfferCancel(LGMError error, LGMPlace place)
	{
		onTurnOfferCancel(error, place);
		LGMGamePlace gamePlace = m_model.placeById(place.m_id);
		m_model.turnOfferCancel(error == null, gamePlace);
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что сейчас ход выполняет этот игрок
	// ----------------------------------------------------------------------
	public void rootTurnMake(LGMError error, LGData data, LGMPlace place)
	{
		onTurnMake((LGMError)null, data, place);
		// Casino turns can come without a place, and then only the hook runs.
		if (place != null) {
			LGMGamePlace gamePlace = m_model.placeById(place.m_id);
			m_model.turnMake(error == null, gamePlace);
		}
	}
	
	// ----------------------------------------------------------------------
	// сервер сообщяет, что сейчас ход выполняет этот игрок
	// ----------------------------------------------------------------------
	public void rootTurnMake(LGData data)
	{
		onTurnMake((LGMError)null, data);
		m_model.turnMake(true);
	}

	#endregion

	// ##########################################################################
	#region [ Actions for casino centralized games ]
	
	public void gameTurnMake(LGData data)
	{
		if (root != null) root.gameTurnMake(data);
	}
	#endregion
	
}
#endregion

#region [ LGGameCommandChain ]
/// <summary>
/// Timed voting queue: each place in turn gets one timer tick, and this client's reaction fires
/// when its own place comes to the head.
/// </summary>
public class LGGameCommandChain : LGObject
{
	private int place;
	
	public string subject;
	public LGCallback reaction;
	
	private List<int> m_responsibles;

	public LGGameCommandChain(int pid)
	{
		place = pid;
		
		// The timeout handler is signed once per instance; closeVoting and destroy unsign it, so a
		// closed chain does not react to later ticks, even if vote is called again.
		eventSign("voting_timeout", onTimeout);
	}
	public void vote()
	{
		logMsg("<color=green><b>vote</b></color> subject = " + subject);
		
		// Default queue of places 0 to 6; one tick is scheduled per entry, so the timer can empty
		// the whole queue.
		m_responsibles = new List<int>{0, 1, 2, 3, 4, 5, 6};
		// Schedules 7 ticks, 2000 apart, that call onTimeout on this object.
		eventSchedule("voting_timeout", m_responsibles.Count, 2000, 0, this);
	}
	
	public void voteWithResponsibles(List<int> responsibles)
	{
		logMsg("<color=green><b>voteWithResponsibles</b></color> subject = " + subject);
		
		// The list is copied, so later edits to the caller's list do not change the queue.
		m_responsibles = new List<int>(responsibles);
		// One tick per responsible place; an empty list schedules no ticks.
		eventSchedule("voting_timeout", responsibles.Count, 2000, 0, this);
	}
	
	/// <summary>
	/// Both unsigns the handler and unschedules the timer, so pending ticks stop. The result flag
	/// only tells whether a timer was still scheduled.
	/// </summary>
	public void closeVoting()
	{
		logMsg("<color=green><b>closeVoting</b></color> subject = " + subject);
		
		subject = string.Empty;
		
		eventUnsignAll();
		bool result = eventUnschedule("voting_timeout");
		logMsg("<color=green><b>closeVoting</b></color> eventUnschedule = " + (result ? "YES" : "NO"));
	}

	public void destroy()
	{
		logMsg("<color=green><b>destroy</b></color> subject = " + subject);

		eventUnsignAll();
		bool result = eventUnschedule("voting_timeout");
		logMsg("<color=green><b>destroy</b></color> eventUnschedule = " + (result ? "YES" : "NO"));
			   
		// After destroy, m_responsibles is null, so onTimeout must not run again; the unsign and
		// unschedule above come first for that reason.
		subject = string.Empty;
		reaction = null;
		m_responsibles = null;
	}
	
    /// <summary>
    /// Each tick drops the head of the queue, the place whose turn to vote has run out. When the
    /// new head is this client's place, reaction runs once and voting closes; an empty queue also
    /// closes voting.
    /// </summary>
    private void onTimeout(LGEvent data)
    {
		// A tick with nobody left only closes voting, so further ticks do nothing more.
		if (m_responsibles.Count == 0)
		{
			closeVoting();
			
			logMsg("<color=green><b>onTimeout</b></color> Voting timeout, return!");
			return;
		}
		
		logMsg("<color=green><b>onTimeout</b></color> Voting timeout, player " + m_responsibles[0] + " must vote!");
		
		m_responsibles.RemoveAt(0);
		
		// После удаления всегда следущий игрок на очереди
		if (m_responsibles.Count > 0 && m_responsibles[0] == place)
		{
			// Reaction is called without a null check, so it must be set before vote or
			// voteWithResponsibles is called.
			reaction.execute();
			closeVoting();
		}
		
		if (m_responsibles.Count == 0) closeVoting();
	}
}
#endregion
}
