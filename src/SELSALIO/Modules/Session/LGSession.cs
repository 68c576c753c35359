/*
 * LGSession runs one client login session. It first fetches a configuration over HTTP. It then
 * logs the user in with one of several credential kinds through a proxy HTTP channel, opens a
 * socket, and loads the balance and then the profile before it announces the session as open.
 * Requests travel through two pipelines. The proxy pipeline uses pooled HTTP packs; the server
 * pipeline uses the socket, or a polled proxy query while the socket is not connected. Each
 * pipeline has wait, query and ready queues that onUpdate drains in send order. All progress is
 * tracked in the single integer m_state, and many checks compare it by numeric order, so the
 * numbering of the state constants matters. Failure paths end in close, which picks the event to
 * announce from the current state, wipes the session identity and calls clean.
 */
using UnityEngine;
using SELSALIO.Common.Http;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sockets;
using SELSALIO.Common;
using SELSALIO.Models;
using System.Collections;

namespace SELSALIO.Modules.Session {
  /// <summary>
  /// Сессия
  /// </summary>
  public class LGSession : LGObjectUpdate {

    /// <summary>
    /// Нет ошибки
    /// </summary>
    public static int errorNone = 0;
    /// <summary>
    /// Неизвестная ошибка
    /// </summary>
    public static int errorUnknown = 1;
    /// <summary>
    /// Ошибка конфигурации
    /// </summary>
    public static int errorConfig = 2;
    /// <summary>
    /// Соединение потеряно
    /// </summary>
    public static int errorLost = 3;

    /// <summary>
    /// Событие: try to remind
    /// </summary>
    public static string eventRemindTry = "/event/session/remind/try";
    /// <summary>
    /// Событие: remind
    /// </summary>
    public static string eventRemind = "/event/session/remind";

    /// <summary>
    /// Событие: updated config
    /// </summary>
    public static string eventConfig = "/event/session/config";

    /// <summary>
    /// Событие: create
    /// </summary>
    public static string eventCreate = "/event/session/create";
    /// <summary>
    /// Событие: restore 
    /// </summary>
    public static string eventRestore = "/event/session/restore";
    /// <summary>
    /// Событие: open 
    /// </summary>
    public static string eventOpen = "/event/session/open";

    /// <summary>
    /// Событие: location 
    /// </summary>
    public static string eventLocation = "/event/session/location";

    /// <summary>
    /// onSecretKey raises eventSecret. On success the sender is the resolved key string with error
    /// 0. On any failure the sender is the social agent name with error 1, so listeners must check
    /// the error before treating the sender as a key.
    /// </summary>
    public static string eventSecretTry = "/event/session/secret/try";
    public static string eventSecret = "/event/session/secret";

    public static string eventGlobalTry = "/event/session/global/try";
    public static string eventGlobal = "/event/session/global";

    public static string eventLocatorTry = "/event/session/locator/try";
    public static string eventLocator = "/event/session/locator";

    public static string eventLastTry = "/event/session/last/try";
    public static string eventLast = "/event/session/last";

    public static string eventRegisterTry = "/event/session/register/try";
    /// <summary>
    /// Событие: register 
    /// </summary>
    public static string eventRegister = "/event/session/register";

    /// <summary>
    /// Событие: try to logon
    /// </summary>
    public static string eventLogonTry = "/event/session/logon/try";
    /// <summary>
    /// Событие: logon 
    /// </summary>
    public static string eventLogon = "/event/session/logon";

    /// <summary>
    /// Событие: try to logon by account
    /// </summary>
    public static string eventLogonGalviraTry = "/event/session/logon/galvira/try";
    /// <summary>
    /// Событие: logon by account
    /// </summary>
    public static string eventLogonGalvira = "/event/session/logon/galvira";

    /// <summary>
    /// Событие: try to logon by social network account
    /// </summary>
    public static string eventLogonExternalTry = "/event/session/logon/external/try";
    /// <summary>
    /// Событие: logon by social network account
    /// </summary>
    public static string eventLogonExternal = "/event/session/logon/external";

    /// <summary>
    /// Событие: try o logon by guest
    /// </summary>
    public static string eventLogonGuestTry = "/event/session/logon/guest/try";
    /// <summary>
    /// Событие: logon by guest
    /// </summary>
    public static string eventLogonGuest = "/event/session/logon/guest";

    /// <summary>
    /// Событие: try to logon by quick code
    /// </summary>
    public static string eventLogonQuickTry = "/event/session/logon/quick/try";
    /// <summary>
    /// Событие: logon by quick code
    /// </summary>
    public static string eventLogonQuick = "/event/session/logon/quick";

    /// <summary>
    /// Событие: try to logon by gamecenter account
    /// </summary>
    public static string eventLogonGamecenterTry = "/event/session/logon/gamecenter/try";
    /// <summary>
    /// Событие: logon by gamecenter account
    /// </summary>
    public static string eventLogonGamecenter = "/event/session/logon/gamecenter";

    /// <summary>
    /// Событие: try to logon by secret key
    /// </summary>
    public static string eventLogonSocialTry = "/event/session/logon/social/try";
    /// <summary>
    /// Событие: logon by secret key
    /// </summary>
    public static string eventLogonSocial = "/event/session/logon/social";

    /// <summary>
    /// Событие: logout
    /// </summary>
    public static string eventLogout = "/event/session/logout";

    /// <summary>
    /// Событие: close
    /// </summary>
    public static string eventClose = "/event/session/close";

    /// <summary>
    /// Событие: sleep
    /// </summary>
    public static string eventSleep = "/event/session/sleep";
    /// <summary>
    /// Событие: try to sleep
    /// </summary>
    public static string eventSleepTry = "/event/session/sleep/try";
    /// <summary>
    /// Событие: wake
    /// </summary>
    public static string eventWake = "/event/session/wake";
    /// <summary>
    /// Событие: try to wake
    /// </summary>
    public static string eventWakeTry = "/event/session/wake/try";

    /// <summary>
    /// Событие: reconnect
    /// </summary>
    public static string eventReconnect = "/event/session/reconnect";
    /// <summary>
    /// Событие: disconnect
    /// </summary>
    public static string eventDisconnect = "/event/session/disconnect";
    /// <summary>
    /// Событие: lost
    /// </summary>
    public static string eventLost = "/event/session/lost";

    /// <summary>
    /// Событие: balance
    /// </summary>
    public static string eventBalance = "/event/user/balance/update";

    /// <summary>
    /// Событие: profile
    /// </summary>
    public static string eventProfile = "/event/user/profile/update";
    /// <summary>
    /// Событие: profile update
    /// </summary>
    public static string eventProfileSave = "/event/user/profile/save";

    /// <summary>
    /// Событие: rating
    /// </summary>
    public static string eventRating = "/event/user/rating/update";

    /// <summary>
    /// Событие: ban
    /// </summary>
    public static string eventBan = "/event/user/ban";

    /// <summary>
    /// Событие: block
    /// </summary>
    public static string eventBlock = "/event/user/block";

    /// <summary>
    /// Событие: drop
    /// </summary>
    public static string eventDrop = "/event/user/drop";

    /// <summary>
    /// Событие: kill
    /// </summary>
    public static string eventKill = "/event/user/kill";

    /// <summary>
    /// Событие: timeout
    /// </summary>
    public static string eventTimeout = "/event/user/timeout";

    /// <summary>
    /// Событие: global message
    /// </summary>
    public static string eventMessage = "/event/user/message";

    /// <summary>
    /// Нету состояния
    /// </summary>
    public static int stateNone = 0;
    /// <summary>
    /// Состояние: созданна
    /// </summary>
    public static int stateCreate = 1;
    /// <summary>
    /// Состояние: запрос конфигурации
    /// </summary>
    public static int stateConfigQuery = 2;
    /// <summary>
    /// Состояние: запрос конфигурации с открытием соединения
    /// </summary>
    public static int stateConfigQueryOpen = 3;
    /// <summary>
    /// Состояние: конфигурация получена
    /// </summary>
    public static int stateConfig = 4;

    /// <summary>
    /// Состояние: запрос соединения по соцсетевому ключу
    /// </summary>
    public static int stateLoginExternalQuery = 5;

    /// <summary>
    /// Состояние: запрос соединения по логину и паролю
    /// </summary>
    public static int stateLoginGalviraQuery = 6;

    /// <summary>
    /// Состояние: запрос соединения по gamecenter коду
    /// </summary>
    public static int stateLoginGamecenterQuery = 7;

    /// <summary>
    /// Состояние: запрос соединения по быстрому коду
    /// </summary>
    public static int stateLoginQuickQuery = 8;

    /// <summary>
    /// Состояние: запрос соединения как гость
    /// </summary>
    public static int stateLoginGuestQuery = 9;

    /// <summary>
    /// Состояние: запрос регистрации
    /// </summary>
    public static int stateRegisterGalviraQuery = 10;

    /// <summary>
    /// Состояние: подключение сокета
    /// </summary>
    public static int stateConnect = 11;
    /// <summary>
    /// onSocketConnect accepts this state alongside stateConnect and stateWake. It logs a restore
    /// message and moves on to stateBind, just as it does for a first connect.
    /// </summary>
    public static int stateReconnect = 12;
    /// <summary>
    /// Состояние: подключение, запрос баланса
    /// </summary>
    public static int stateBind = 13;
    /// <summary>
    /// Состояние: подключение, получение баланса
    /// </summary>
    public static int stateBalance = 14;
    /// <summary>
    /// Состояние: подключение, загрузка профиля
    /// </summary>
    public static int stateProfile = 15;
    /// <summary>
    /// Состояние: подключение, регистрация оповещений
    /// </summary>
    public static int stateNotify = 16;
    /// <summary>
    /// Состояние: подключено
    /// </summary>
    public static int stateOpen = 17;
    /// <summary>
    /// Состояние: спящий режим
    /// </summary>
    public static int stateSleep = 18;
    /// <summary>
    /// The sleep, wake and restore states all lie above stateOpen and below stateClose. isLogon
    /// therefore stays true while the session sleeps or wakes. close sends nothing for stateSleep
    /// and stateSleepQuery, and sends eventClose with errorNone for stateWake and stateWakeQuery.
    /// </summary>
    public static int stateSleepQuery = 19;
    public static int stateWake = 20;
    public static int stateWakeQuery = 21;
    public static int stateRestore = 22;
    /// <summary>
    /// Состояние: закрыта
    /// </summary>
    public static int stateClose = 23;
    /// <summary>
    /// Состояние: уничтожена
    /// </summary>
    public static int stateDestroy = 24;

    /*
     * Внутренние данные
     */

    /// <summary>
    /// Автоинкремет - id
    /// </summary>
    protected int m_id;
    /// <summary>
    /// Строка гостевого подключения
    /// </summary>
    protected string m_guest;
    /// <summary>
    /// Строка подключения через быстрый код
    /// </summary>
    protected string m_quick;
    /// <summary>
    /// Строка подключения через вторичный код социальной сети
    /// </summary>
    protected string m_secret;
    /// <summary>
    /// Строка подключения через учетную запись gamecenter
    /// </summary>
    protected string m_gcid;
    /// <summary>
    /// Строка подключения через учетную запись
    /// </summary>
    protected string m_login;
    /// <summary>
    /// Пароль подключения через учетную запись
    /// </summary>
    protected string m_password;
    /// <summary>
    /// Имя для регистрации через учетную запись
    /// </summary>
    protected string m_nick;

    /// <summary>
    /// Баланс
    /// </summary>
    protected long m_balance;

    /// <summary>
    /// Состояние соединения
    /// </summary>
    protected int m_state;

    /// <summary>
    /// Счетчик посылок по серверному сокету для сессии
    /// </summary>
    protected int m_seq;

    /// <summary>
    /// Идентификатор сессии
    /// </summary>
    protected string m_sid;

    /// <summary>
    /// Ключ сессии
    /// </summary>
    public string m_key;

    /// <summary>
    /// Хеш ключа сессии
    /// </summary>
    protected string m_hsh;

    /// <summary>
    /// onSocketConnect sets this flag when the connection was made from stateWake. onProfileLoad
    /// reads it to announce eventWake instead of eventOpen and to skip navigation and the token
    /// query, then clears it.
    /// </summary>
    protected bool m_wake;

    /// <summary>
    /// The constructor builds the socket, onCreate creates it, and onUpdate updates it every frame.
    /// A successful login answer connects it, onWakeQuery reconnects it, and clean disconnects it.
    /// </summary>
    protected LGSocketPack m_socket;

    /// <summary>
    /// Built from the location.handle, location.room and location.table attributes of a login
    /// answer. For example, handle "a", room "b" and an empty table give "/a/b". A later part is
    /// added only when every earlier part is non-empty. onProfileLoad passes it to the navigator
    /// once the session opens.
    /// </summary>
    protected string m_locationServer;

    /// <summary>
    /// Данные конфигурации
    /// </summary>
    protected LGSessionConfig m_config;
    /// <summary>
    /// Данные о местоположении
    /// </summary>
    protected LGSessionLocation m_location;

    /// <summary>
    /// Свободный http пакет данных
    /// </summary>
    protected Queue m_httpDataFree;
    /// <summary>
    /// Занятые http пакет данных
    /// </summary>
    protected ArrayList m_httpDataBusy;

    /// <summary>
    /// Свободный http пакет запроса
    /// </summary>
    protected Queue m_httpPackFree;
    /// <summary>
    /// Занятые http пакет запроса
    /// </summary>
    protected ArrayList m_httpPackBusy;

    /// <summary>
    /// Интервал запросов
    /// </summary>
    protected long m_queryWait;
    /// <summary>
    /// Время последнего запроса
    /// </summary>
    protected long m_querySend;
    /// <summary>
    /// Время последнего ответа
    /// </summary>
    protected long m_queryRecv;
    /// <summary>
    /// This is the idle polling gap serverQuery uses while the socket is down. The constructor sets
    /// it to 2500, so a poll answered at t=10000 allows the next idle poll at t=12500 when no
    /// server requests are queued.
    /// </summary>
    protected long m_queryPeriod;

    /// <summary>
    /// These fields form the server request pipeline. The table maps r.m_index to each pending
    /// request so that socket or poll answers can be matched. Wait holds requests not yet sent,
    /// Query holds sent requests in send order, and Ready holds completed requests whose callbacks
    /// have not run. Count numbers the requests through r.m_id.
    /// </summary>
    protected Hashtable m_srvRequest;
    protected Queue m_srvRequestWait;
    protected Queue m_srvRequestQuery;
    protected Queue m_srvRequestReady;
    protected int m_srvRequestCount;

    /// <summary>
    /// The proxy pipeline mirrors the server one. Requests leave Wait only while a pooled
    /// LGHttpPack is free, and they pass from Query to Ready only in send order.
    /// </summary>
    protected Hashtable m_prxRequest;
    protected Queue m_prxRequestWait;
    protected Queue m_prxRequestQuery;
    protected Queue m_prxRequestReady;
    protected int m_prxRequestCount;

    /// <summary>
    /// Both fields are public. Within this class only onUpdate touches them: when now passes a
    /// positive m_waitSocket1, it clears that field and arms m_waitSocket2 for 5000 ms later, then
    /// clears m_waitSocket2 once that time passes.
    /// </summary>
    public long m_waitSocket1;
    public long m_waitSocket2;


    /*
     * Открытые данные
     */


    /// <summary>
    /// Конструктор
    /// </summary>
    public LGSession() {
      // параметры объекта
      m_uniqueName = "session";
      // состояние соединения
      m_state = stateNone;
      // счетчик пакетов
      m_seq = 0;
      // The session identity stays null until a login answer fills it. isOpen looks at m_key, and
      // close sets all three back to null.
      m_sid = null;
      m_key = null;
      m_hsh = null;
      m_wake = false;
      // данные подключения
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = null;
      m_password = null;
      m_nick = null;
      // баланс
      m_balance = 0;
      // сокет
      m_socket = new LGSocketPack();
      // класс конфигурации
      m_config = new LGSessionConfig();
      // класс текущей геопозиции
      m_location = new LGSessionLocation();
      // свободные и используемые http соединения
      m_httpDataFree = new Queue();
      m_httpDataBusy = new ArrayList();
      m_httpPackFree = new Queue();
      m_httpPackBusy = new ArrayList();


      // m_queryWait is the minimum gap in milliseconds between a poll reply and the next poll that
      // carries queued requests. m_querySend and m_queryRecv start at zero, which serverQuery
      // reads as "never polled" and uses to trigger the first poll at once.
      m_queryWait = 250;
      m_querySend = 0;
      m_queryRecv = 0;
      m_queryPeriod = 2500;

      // The request tables and queues exist from construction onward, so clean and close can clear
      // them even if onCreate never ran.
      m_srvRequest = new Hashtable();
      m_srvRequestWait = new Queue();
      m_srvRequestQuery = new Queue();
      m_srvRequestReady = new Queue();
      m_srvRequestCount = 0;

      m_prxRequest = new Hashtable();
      m_prxRequestWait = new Queue();
      m_prxRequestQuery = new Queue();
      m_prxRequestReady = new Queue();
      m_prxRequestCount = 0;

      // глобальные события
      eventSign(LGEventManager.eventWake, onWake);
      // Application wake and sleep events from the event manager drive wakeQuery and sleepQuery.
      // Events that carry an error are ignored.
      eventSign(LGEventManager.eventSleep, onSleep);

      // события сетевого соединения
      eventSign(LGSocketBasePack.eventConnect, onSocketConnect);
      // A socket connect moves the session into its bind, balance and profile chain. A disconnect
      // is only logged and tracked, and a lost connection closes the session only when it is open.
      eventSign(LGSocketBasePack.eventDisconnect, onSocketDisconnect);
      eventSign(LGSocketBasePack.eventLost, onSocketLost);
    }

    /// <summary>
    /// Pass true to pre-increment the counter and get the new value, so the first call after a
    /// reset returns 1. Pass false to read the value without changing it. clean and close reset the
    /// counter to zero.
    /// </summary>
    public int seq(bool next) {
      int result;
      if (next) {
        result = ++m_seq;
      } else {
        result = m_seq;
      }
      return result;
    }

    /// <summary>
    /// This uses the same counter that sendProxy increments. Taking a number here with next=true
    /// moves the counter on, so the next proxy request gets the following number.
    /// </summary>
    public int cmdProxy(bool next) {
      int result;
      if (next) {
        result = ++m_prxRequestCount;
      } else {
        result = m_prxRequestCount;
      }
      return result;
    }

    /// <summary>
    /// This counter is shared with sendServer in the same way that cmdProxy shares the proxy
    /// counter.
    /// </summary>
    public int cmdServer(bool next) {
      int result;
      if (next) {
        result = ++m_srvRequestCount;
      } else {
        result = m_srvRequestCount;
      }
      return result;
    }

    /// <summary>
    /// The value is null before the first login answer and again after close.
    /// </summary>
    public string sid() {
      return m_sid;
    }

    /// <summary>
    /// The key is public as a field as well. balanceDecode uses it to decode balances, and it is
    /// appended to photo URLs.
    /// </summary>
    public string key() {
      return m_key;
    }

    public string hsh() {
      return m_hsh;
    }

    /// <summary>
    /// The session counts as open only when the key is exactly 128 characters long; a null key
    /// gives false. This differs from isLogon, which tests the state and the user id instead.
    /// </summary>
    public bool isOpen() {
      if (m_key == null) {
        return false;
      }
      return m_key.Length == 128;
    }

    /// <summary>
    /// Создание
    /// </summary>
    protected override bool onCreate() {
      logMsg("session create...");
      // The base object has to be created before the state moves to stateCreate. If that fails,
      // the state stays unchanged.
      if (!base.onCreate()) {
        logMsg("session create failed");
        return false;
      }
      // The state must be stateCreate before configQuery runs below, because configQuery returns
      // false in every state other than stateCreate, stateConfig or stateClose.
      m_state = stateCreate;
      // сокет
      if (!m_socket.create()) {
        logMsg("session create failed");
        return false;
      }
      // http соединения
      int free = 10 - m_httpDataFree.Count;
      // Each pool is topped up to 10 by counting what it already holds, so repeated creation does
      // not grow it. For example, 3 free items lead to 7 new ones.
      for (int i = 0; i < free; i++) {
        m_httpDataFree.Enqueue(new LGHttpData());
      }
      free = 10 - m_httpPackFree.Count;
      for (int i = 0; i < free; i++) {
        m_httpPackFree.Enqueue(new LGHttpPack());
      }
      // If start fails, creation stops before the configuration query is sent.
      if (!start(20, 0)) {
        logMsg("session create failed");
        return false;
      }
      logMsg("session create ok");
      // Passing false fetches the configuration without any pending login. The state becomes
      // stateConfigQuery, or stays unchanged if a valid configuration is already held.
      configQuery(false);
      // Push registration is started here. tokenQuery later reads LGPush.m_token when the session
      // opens.
      LGPush.signPush();
      return true;
    }

    /// <summary>
    /// Уничтожение
    /// </summary>
    protected override void onDestroy() {
      logMsg("session destroy...");
      stop();
      m_state = stateDestroy;
      close();
      // close() returns at once past stateClose and tells no one; the socket and the requests are
      // still released.
      clean();
      base.onDestroy();
      logMsg("session destroy ok");
    }

    /// <summary>
    /// Pausing wipes the pending credentials and requests, disconnects the socket and cancels busy
    /// HTTP transfers. It leaves m_state, m_sid, m_key, m_hsh and m_id in place, so wakeQuery can
    /// still send the session identity.
    /// </summary>
    protected override void onPause() {
      clean();
    }

    /// <summary>
    /// Resuming changes nothing here. Waking the session is handled by onWake and wakeQuery, not by
    /// this hook.
    /// </summary>
    protected override void onResume() {
    }

    /// <summary>
    /// Обработка каждого цикла
    /// </summary>
    protected override void onUpdate(long now) {
      // сокет
      if (m_socket != null) {
        // The socket is updated before the isCreate check, so it keeps being serviced even before
        // creation has finished.
        m_socket.update();
      }
      if (!isCreate()) {
        return;
      }

      // Wait socket connection
      if (m_socket.isConnected()) {
        // All pending socket messages are drained in one tick. Each pack may bundle several
        // requests, and only those marked as coming from the server are dispatched. Null packs are
        // skipped.
        while (m_socket.hasMessages()) {
          LGSessionPack p = m_socket.receive();
          if (p == null) {
            continue;
          }
          for (int i = 0; i < p.requestCount(); i++) {
            if (p.request(i).isServer()) {
              onServerRecv(LGEvent.lgEvent(string.Empty, 0, this, p.request(i)));
            }
          }
        } // stream read
      } else {
        // Without a socket, server traffic is polled through the proxy channel instead.
        // serverQuery does nothing unless the session is in stateOpen.
        serverQuery();
      }

      // отправка прокси запросов
      while (m_prxRequestWait.Count > 0 && m_httpPackFree.Count > 0) {
        // Sending is limited by the free HTTP packs, because each onProxySend takes one. With 10
        // free packs and 12 waiting requests, 10 are sent now and 2 wait until onProxyRecv returns
        // packs to the pool.
        LGSessionRequest r = (LGSessionRequest)m_prxRequestWait.Dequeue();
        onProxySend(LGEvent.lgEvent(string.Empty, r.error(), this, r));
      }

      // ожидание ответов по прокси-серверу
      while (m_prxRequestQuery.Count > 0) {
        // The loop only peeks at the head, so callbacks fire in send order. If request 1 is still
        // pending and request 2 has completed, both stay queued until request 1 completes.
        LGSessionRequest r = (LGSessionRequest)m_prxRequestQuery.Peek();
        if (!r.complete()) {
          break;
        }
        m_prxRequestQuery.Dequeue();
        m_prxRequestReady.Enqueue(r);
      }

      // оповещенме ответов прокси-сервера
      while (m_prxRequestReady.Count > 0) {
        // Each request is removed from the table before its callback runs. A callback that issues
        // a new request therefore works on a table without the finished entry.
        LGSessionRequest r = (LGSessionRequest)m_prxRequestReady.Dequeue();
        m_prxRequest.Remove(r.m_index);
        r.cb().execute(LGEvent.lgEvent(string.Empty, r.error(), this, r));
      }


      // ожидание ответов сервера
      while (m_srvRequestQuery.Count > 0) {
        // Server answers are promoted in send order, as in the proxy pipeline. onServerMsg also
        // promotes when an answer arrives, so this loop catches anything left over.
        LGSessionRequest r = (LGSessionRequest)m_srvRequestQuery.Peek();
        if (!r.complete()) {
          break;
        }
        m_srvRequestQuery.Dequeue();
        m_srvRequestReady.Enqueue(r);
      }
      // оповещенме ответов сервера
      while (m_srvRequestReady.Count > 0) {
        // A request with no callback is broadcast on the event bus under its own path. onServerCmd
        // creates such requests for unrecognised server commands.
        LGSessionRequest r = (LGSessionRequest)m_srvRequestReady.Dequeue();
        m_srvRequest.Remove(r.m_index);
        if (r.cb() == null) {
          eventSend(r.path(), r, r.error());
        } else {
          r.cb().execute(LGEvent.lgEvent(string.Empty, r.error(), this, r));
        }
      }


      // отправка серверных запросов
      if (m_socket.isConnected()) {
        // Queued server requests go out over the socket only while it is connected. Otherwise they
        // stay in the wait queue, where serverQuery picks them up for the next poll. Sending
        // happens after this tick's answers have been handled.
        while (m_srvRequestWait.Count > 0) {
          LGSessionRequest r = (LGSessionRequest)m_srvRequestWait.Dequeue();
          onServerSend(LGEvent.lgEvent(string.Empty, r.error(), this, r));
        }
      }

      // When the first timer expires it arms the second, 5000 ms after the current time. If now is
      // 20000 and m_waitSocket1 is 19000, then m_waitSocket2 becomes 25000.
      if (now >= m_waitSocket1 && m_waitSocket1 > 0) {
        m_waitSocket1 = 0;
        m_waitSocket2 = now + 5000;
      }
      if (now >= m_waitSocket2 && m_waitSocket2 > 0) {
        m_waitSocket2 = 0;
      }
    }

    /// <summary>
    /// clean resets the credentials, the packet counter, both request pipelines and their counters,
    /// disconnects the socket, cancels busy HTTP objects and returns them to their free pools. It
    /// does not touch m_state, the session identity, m_id, m_balance or the configuration. Because
    /// both counters go back to zero, new requests are numbered from 1 again.
    /// </summary>
    public void clean() {
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = null;
      m_password = null;
      m_nick = null;
      m_seq = 0;
      m_srvRequest.Clear();
      m_srvRequestWait.Clear();
      m_srvRequestQuery.Clear();
      m_srvRequestReady.Clear();
      m_srvRequestCount = 0;
      m_prxRequest.Clear();
      m_prxRequestWait.Clear();
      m_prxRequestQuery.Clear();
      m_prxRequestReady.Clear();
      m_prxRequestCount = 0;

      // The socket is disconnected before the HTTP pools are drained. Neither step depends on the
      // other.
      m_socket.disconnect();

      // http
      foreach (LGHttpData http in m_httpDataBusy.ToArray()) {
        http.cancel();
        m_httpDataFree.Enqueue(http);
      }
      m_httpDataBusy.Clear();
      foreach (LGHttpPack http in m_httpPackBusy.ToArray()) {
        http.cancel();
        m_httpPackFree.Enqueue(http);
      }
      m_httpPackBusy.Clear();
    }


    /// <summary>
    /// Закрытие
    /// </summary>
    public void close() {
      // This is shorthand for closing without an error code.
      close(errorNone);
    }

    public void close(int error) {
      // Closing is idempotent. Once the state reaches stateClose or stateDestroy, further calls
      // return at once without sending events.
      if (m_state >= stateClose) {
        return;
      }
      if (error == 0) {
        logMsg("close...");
      } else {
        logMsg("close with error...");
      }
      // config состояния
      if (m_state == stateConfigQuery || m_state == stateConfigQueryOpen) {
      } else if (m_state == stateSleep || m_state == stateSleepQuery) {
      } else if (m_state == stateWake || m_state == stateWakeQuery) {
        // The event depends on the state being left. The config query and sleep states announce
        // nothing. The wake states send eventClose with errorNone whatever the error is. Any other
        // state below stateOpen, including stateCreate, stateConfig, the login queries, connect,
        // bind, balance and profile, sends eventOpen with the error, so a failed open is reported
        // on the open event. From stateOpen upward the session sends eventClose with the error.
        eventSend(eventClose, this, errorNone);
      } else if (m_state < stateOpen) {
        eventSend(eventOpen, this, error);
      } else if (m_state >= stateOpen) {
        eventSend(eventClose, this, error);
      }
      // clean up
      m_seq = 0;
      // The session identity, balance and user id are wiped before the state changes. m_config is
      // kept, so the next login can skip the configuration query while the configuration is still
      // valid.
      m_sid = null;
      m_key = null;
      m_hsh = null;
      m_wake = false;
      m_balance = 0;
      m_id = 0;
      // set state
      m_state = stateClose;
      // clean runs after the state is already stateClose. Because the state is set first, a nested
      // close reached from here returns at once.
      clean();
      logMsg("close ok");
    }

    /// <summary>
    /// The id is 0 before login and after close. isLogon, isGuest and every later server call
    /// depend on it being positive.
    /// </summary>
    public int id() {
      return m_id;
    }

    /**
     * Прокси запрос
     */
    public bool sendProxy(string path, LGData data, object receiver, System.Action<LGEvent> method) {
      // The default proxy request type is "cmd_ctp". Login, register, logout and wake use
      // "cmd_ctr" instead, through the overload that takes a request.
      return sendProxy("cmd_ctp", path, data, receiver, method);
    }

    /// <summary>
    /// The receiver and method are wrapped into one callback, which onUpdate runs once the answer
    /// reaches the ready queue.
    /// </summary>
    public bool sendProxy(string type, string path, LGData data, object receiver, System.Action<LGEvent> method) {
      LGSessionRequest r = LGSessionRequest.lgRequest(type, path, data);
      r.cb(LGCallback.lgCallback(receiver, method));
      return sendProxy(r);
    }

    public bool sendProxy(LGSessionRequest r) {
      // The request is numbered, registered under r.m_index and queued. The method returns true
      // without sending anything; the HTTP send happens on a later onUpdate, once a pack is free.
      r.m_id = ++m_prxRequestCount;
      m_prxRequest[r.m_index] = r;
      m_prxRequestWait.Enqueue(r);
      return true;
    }

    protected void onProxySend(LGEvent e) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // The request joins the query queue before its HTTP transfer starts, so its place in send
      // order is fixed even if another answer arrives first.
      m_prxRequestQuery.Enqueue(r);

      // The queue must not be empty here; onUpdate checks the free count before it calls this.
      // Dequeue on an empty Queue throws InvalidOperationException.
      LGHttpPack http = (LGHttpPack)m_httpPackFree.Dequeue();
      m_httpPackBusy.Add(http);
      LGSessionPack p = LGSessionPack.lgPack();
      p.requestAdd(r);
      // The URL is the active proxy's m_cgi plus a fresh 8-character random word, so no two
      // requests use the same URL.
      string url = m_config.proxyActive().m_cgi + "?rndwrd=" + LGCommon.getRndWord(8) + "&";
      http.queryPack(url, p, LGCallback.lgCallback(this, onProxyRecv));

    }

    protected void onProxyRecv(LGEvent e) {

      LGHttpPack h = (LGHttpPack)e.m_sender;
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // The pack is cleaned and returned to the free pool before the request is marked complete.
      // The freed pack can then be used by the next onUpdate send loop.
      h.clean();

      m_httpPackBusy.Remove(h);
      m_httpPackFree.Enqueue(h);
      // The request is marked complete even when the transfer failed. Any error stays on the
      // request, and the callback reads it through r.error().
      r.complete(true);

      // The loop is bounded by the queue length taken at the start and promotes completed requests
      // from the head. Callbacks can then run on the next onUpdate without waiting for its own
      // promotion loop.
      for (int i = m_prxRequestQuery.Count; i > 0; i--) {
        LGSessionRequest rx = (LGSessionRequest)m_prxRequestQuery.Peek();
        if (!rx.complete()) {
          break;
        }
        m_prxRequestQuery.Dequeue();
        m_prxRequestReady.Enqueue(rx);
      }

    }



    /**
     * Серверный запрос
     */
    public bool sendServer(string path, LGData data, object receiver, System.Action<LGEvent> method) {
      // The default server request type is "cmd_cts". ping, pong and balanceQuery also pass this
      // type explicitly.
      return sendServer("cmd_cts", path, data, receiver, method);
    }

    /// <summary>
    /// The callback is attached before numbering, so it is already in place if the answer comes
    /// back through a poll.
    /// </summary>
    public bool sendServer(string type, string path, LGData data, object receiver, System.Action<LGEvent> method) {
      LGSessionRequest r = LGSessionRequest.lgRequest(type, path, data);
      r.cb(LGCallback.lgCallback(receiver, method));
      return sendServer(r);
    }

    /// <summary>
    /// As with sendProxy, this only numbers, registers and queues the request and returns true.
    /// onUpdate sends it over the socket once connected, or serverQuery bundles it into a proxy
    /// poll.
    /// </summary>
    public bool sendServer(LGSessionRequest r) {
      r.m_id = ++m_srvRequestCount;
      m_srvRequest[r.m_index] = r;
      m_srvRequestWait.Enqueue(r);
      return true;
    }

    protected void onServerSend(LGEvent e) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // Each request is sent in its own pack. It is queued first so that its answer can be matched
      // and promoted in order.
      m_srvRequestQuery.Enqueue(r);

      LGSessionPack p = LGSessionPack.lgPack();
      p.requestAdd(r);
      m_socket.send(p);
    }

    /// <summary>
    /// Commands are unsolicited server pushes and go to onServerCmd. Messages are answers, looked
    /// up by r.m_index among pending server requests; the payload is copied into the original
    /// request and then completed. Packets that are neither are ignored.
    /// </summary>
    protected void onServerRecv(LGEvent e) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isCmd()) {
        onServerCmd(r);
      } else if (r.isMsg()) {
        LGSessionRequest rm = (LGSessionRequest)m_srvRequest[r.m_index];
        // When no pending request matches, rm stays null and onServerMsg closes the session with
        // errorUnknown.
        if (rm != null) rm.msgSet(r.msg());
        onServerMsg(rm);
      }
    }

    protected void onServerCmd(LGSessionRequest r) {
      if (r == null) {
        logMsg("server command failed - invalid server request");
        close(errorUnknown);
        return;
      }
      // Known push paths are mapped to handlers by exact string comparison. For example,
      // "/lobby/ping" goes to onPing, which answers with pong.
      if (r.path() == "/bankerfun/balance_update") {
        r.cb(LGCallback.lgCallback(this, onBalanceUpdate));
      } else if (r.path() == "/gamer/stat_rating_update") {
        r.cb(LGCallback.lgCallback(this, onRatingUpdate));
      } else if (r.path() == "/lobby/ping") {
        r.cb(LGCallback.lgCallback(this, onPing));
      } else if (r.path() == "/lobby/user_ban") {
        r.cb(LGCallback.lgCallback(this, onBan));
      } else if (r.path() == "/lobby/user_block") {
        r.cb(LGCallback.lgCallback(this, onBlock));
      } else if (r.path() == "/lobby/user_kill") {
        r.cb(LGCallback.lgCallback(this, onKill));
      } else if (r.path() == "/lobby/lobby_drop") {
        r.cb(LGCallback.lgCallback(this, onDrop));
      } else if (r.path() == "/lobby/lobby_timeout") {
        r.cb(LGCallback.lgCallback(this, onTimeout));
      } else if (r.path() == "/chat/global_message") {
        r.cb(LGCallback.lgCallback(this, onMessage));
      } else {
        // A null callback makes onUpdate broadcast the command with eventSend under its path, so
        // other modules can subscribe to pushes this class does not handle.
        r.cb(null);
      }
      // Commands skip the query queue and go straight to ready, so they are dispatched on the next
      // onUpdate even if earlier answers are still pending. Removing their missing index from the
      // table afterwards is a no-op for a Hashtable.
      r.complete(true);
      m_srvRequestReady.Enqueue(r);
    }

    protected void onServerMsg(LGSessionRequest r) {
      if (r == null) {
        logMsg("server answer failed - invalid server answer");
        close(errorUnknown);
        return;
      }

      // Completion is recorded before promotion. An answer to a request that is not at the head
      // still has to wait for the requests ahead of it.
      r.complete(true);

      for (int i = m_srvRequestQuery.Count; i > 0; i--) {
        LGSessionRequest rx = (LGSessionRequest)m_srvRequestQuery.Peek();
        if (!rx.complete()) {
          break;
        }
        m_srvRequestQuery.Dequeue();
        m_srvRequestReady.Enqueue(rx);
      }

    }

    /// <summary>
    /// Отправка сообщения
    /// </summary>
    public void scriptSend(string path, System.Action<LGEvent> cb) {
    }

    protected void onScriptSend(LGEvent e) {
    }

    protected void onScriptRecv(LGEvent e) {
    }

    /// <summary>
    /// Each call builds a new LGHttpData outside the pools with standard headers. The method always
    /// returns true, so the outcome arrives only through cb.
    /// </summary>
    public bool urlSend(string path, System.Action<LGEvent> cb) {
      LGHttpData http = new LGHttpData();
      http.headerAddStandart();
      http.query(path, cb);
      return true;
    }
    /// <summary>
    /// The LGData overload posts a structured body. remindQuery and secretKey use it.
    /// </summary>
    public bool urlSend(string path, LGData data, System.Action<LGEvent> cb) {
      LGHttpData http = new LGHttpData();
      http.headerAddStandart();
      http.queryData(path, data, cb);
      return true;
    }
    /// <summary>
    /// The string overload uses LGHttpString rather than LGHttpData. The body is passed unchanged
    /// to queryStr.
    /// </summary>
    public bool urlSend(string path, string data, System.Action<LGEvent> cb) {
      LGHttpString http = new LGHttpString();
      http.headerAddStandart();
      http.queryStr(path, data, cb);
      return true;
    }

    /// <summary>
    /// Событие пробуждения приложения
    /// </summary>
    protected void onWake(LGEvent e) {
      // Wake and sleep events that carry an error are ignored, leaving the session state
      // unchanged.
      if (e.isError()) {
        return;
      }
      wakeQuery();
    }

    /// <summary>
    /// Событие перехода приложения в спящий режим
    /// </summary>
    protected void onSleep(LGEvent e) {
      if (e.isError()) {
        return;
      }
      sleepQuery();
    }

    protected void onSocketConnect(LGEvent e) {
      // Connect events are handled only while a connection is expected. A late connect after close
      // or during sleep is ignored.
      if (m_state != stateConnect && m_state != stateReconnect && m_state != stateWake) {
        return;
      }
      if (e.isError()) {
        if (m_state == stateConnect) {
          logMsg("open session failed, socket connection error = " + e.m_error);
        } else if (m_state == stateReconnect) {
          logMsg("socket connection restore error");
        } else if (m_state == stateWake) {
          logMsg("socket connection wake error");
        }
        close(errorUnknown);
        return;
      }
      if (m_state == stateConnect) {
        logMsg("socket connect ok");
      } else if (m_state == stateReconnect) {
        logMsg("socket connection restored ok");
      } else if (m_state == stateWake) {
        logMsg("socket connection wake ok");
      }
      // Whether the connection came from a wake is recorded before the state is overwritten, so
      // onProfileLoad can choose between eventWake and eventOpen.
      m_wake = m_state == stateWake;
      m_state = stateBind;
      // The bind chain runs in order: balanceQuery, then onBalanceQuery moves to stateBalance and
      // calls profileLoad, then onProfileLoad sets stateOpen.
      balanceQuery();
    }

    /// <summary>
    /// A disconnect only logs and tracks; the state stays as it is. Closing on connection loss is
    /// handled by onSocketLost.
    /// </summary>
    protected void onSocketDisconnect(LGEvent e) {
      logMsg("socket disconnect");
      LGApplication.app().tracker().trackEvent("disconnect", string.Empty, 0);
    }

    protected void onSocketLost(LGEvent e) {
      logMsg("socket connection lost");

      // A lost socket closes only an open session. In states such as sleep or bind the event is
      // just logged.
      if (m_state == stateOpen) {
        close(errorUnknown);
      }

    }

    /// <summary>
    /// This is the public entry point to the configuration query, without a pending login.
    /// </summary>
    public bool config() {
      return configQuery(false);
    }

    /// <summary>
    /// Unlike configQuery, which checks only isValid, this also requires an active proxy. The proxy
    /// is chosen by proxySelect in parseConfig.
    /// </summary>
    public bool isConfig() {
      if (m_config != null && m_config.isValid() && m_config.proxyActive() != null) {
        return true;
      }
      return false;
    }

    protected bool configQuery(bool open) {
      // Configuration can only be requested outside an active session. It is refused while a
      // login, a connection or an open session is in progress.
      if (m_state != stateCreate && m_state != stateConfig && m_state != stateClose) {
        return false;
      }

      // если конфигурация актуальна, то дальнейший запрос не нужен
      if (m_config != null && m_config.isValid()) {
        // A valid configuration returns true without changing state. The login methods call
        // configQuery only when the configuration is invalid, so their pending login is never lost
        // here.
        return true;
      }

      // The state records whether a login is waiting on this answer. onConfigQueryResult reads it
      // to decide whether to dispatch that login.
      m_state = open ? stateConfigQueryOpen : stateConfigQuery;

      logMsg("config query...");

      // The request carries the client's system string (URL-encoded), vendor, project, version and
      // interface language. onConfigQuery receives the answer.
      LGHttpData http = new LGHttpData();
      LGData data = new LGData("data");
      data.nodeAdd("client");
      data.attrAddStr("client.url", LGCommon.urlEncode(LGApplication.app().system()));
      data.attrAddStr("client.code", LGApplication.app().vendor());
      data.attrAddStr("client.project", LGApplication.app().project());
      data.attrAddStr("client.version", LGApplication.app().version());
      data.attrAddStr("client.interface", LGLocalizator.language());

      http.headerAddStandart();
      http.queryData("https://info.portal.example/tools/locator.php", data, onConfigQuery);
      return true;
    }

    protected void onConfigQuery(LGEvent e) {
      // Answers that arrive outside the two config query states are dropped, for example after
      // close or after a second query finished first.
      if (m_state != stateConfigQuery && m_state != stateConfigQueryOpen) {
        return;
      }

      // The whole seconds since startup are sorted into buckets for tracking. For example, 12.7 s
      // truncates to 12 and gives "10-15 sec", while 45 or more gives "45-.. sec". The raw seconds
      // are tracked as well, each with the event's error code.
      int time = (int)Time.realtimeSinceStartup;
      string str = string.Empty;
      if (time < 10) {
        str = "00-10 sec";
      } else if (time < 15) {
        str = "10-15 sec";
      } else if (time < 20) {
        str = "15-20 sec";
      } else if (time < 25) {
        str = "20-25 sec";
      } else if (time < 45) {
        str = "25-45 sec";
      } else {
        str = "45-.. sec";
      }

      LGApplication.app().tracker().trackEvent("locator", str, (int)e.m_error);
      LGApplication.app().tracker().trackEvent("locator2", time.ToString(), (int)e.m_error);

      LGHttpData http = (LGHttpData)e.m_data;

      // On a transport error the result is reported first, then close(errorConfig) runs. From a
      // config query state, close itself announces nothing, so eventConfig (and eventOpen if a
      // login was pending) are the only signals.
      if (e.isError()) {
        http.cancel();
        logMsg("config open failed - connection error");
        onConfigQueryResult(errorConfig);
        close(errorConfig);
        return;
      }

      LGData data = http.responseData();
      parseConfig(http, data);
    }

    private void parseConfig(LGHttpData http, LGData data) {
      // The parse steps are ordered. A null answer means bad XML, the root must be named "ok", the
      // "client" node fills the location, and the "config" node fills the configuration. Each
      // failure cancels the HTTP object, reports and closes.
      if (data == null) {
        if(http != null){ http.cancel(); }
        logMsg("config open failed - bad xml");
        onConfigQueryResult(errorConfig);
        close(errorConfig);
        return;
      }

      // A script error passes the server's own error code to onConfigQueryResult, but close still
      // receives errorConfig.
      if (data.name() != "ok") {
        if (http != null) {
          http.cancel();
        }
        logMsg("config open failed - script error");
        onConfigQueryResult(data.error());
        close(errorConfig);
        return;
      }

      // Location is parsed before configuration. Login requests later read m_language, m_city and
      // m_country from it.
      if ( !m_location.fromData(data.node("client")) ) {
        if(http != null){ http.cancel(); }
        logMsg("config open failed - location error");
        onConfigQueryResult(errorConfig);
        close(errorConfig);
        return;
      }

      if ( !m_config.fromData(data.node("config")) ) {
        if (http != null) {
          http.cancel();
        }
        logMsg("config open failed - config error");
        onConfigQueryResult(errorConfig);
        close(errorConfig);
        return;
      }

      // An active proxy is picked only after both parts parsed. Its m_cgi and m_sock are later
      // used for HTTP requests and the socket.
      m_config.proxySelect();

      logMsg("config query ok");
      onConfigQueryResult(errorNone);
    }

    protected void onConfigQueryResult(int error) {
      // событие конфигурации
      eventSend(eventConfig, this, error);

      // проверяем на ошибку
      if (error != errorNone) {
        // On failure with a login pending, eventOpen carries the error if any credential is set.
        // The branch order matches the dispatch below.
        if (m_state == stateConfigQueryOpen) {
          if( m_guest != null ) {
            eventSend( eventOpen, this, error );
          } else if( m_login != null && m_password != null && m_nick != null ) {
            eventSend( eventOpen, this, error );
          } else if( m_quick != null && m_gcid != null ) { 
            eventSend( eventOpen, this, error );
          } else if( m_quick != null ) { 
            eventSend( eventOpen, this, error );
          } else if( m_secret != null ) {
            eventSend( eventOpen, this, error );
          } else if( m_login != null && m_password != null ) {
            eventSend( eventOpen, this, error );
          }
        }
        return;
      }

      // конфигурация получена
      if (m_state == stateConfigQueryOpen) {
        // The state becomes stateConfig before dispatching, because every login query refuses to
        // start unless the state is stateCreate, stateConfig or stateClose.
        m_state = stateConfig;
        // Credentials are dispatched in priority order: guest, registration (login, password and
        // nick), gamecenter (quick and gcid), quick, secret, then login and password.
        // loginGalviraQuery leaves m_nick null so that it falls through to the last branch rather
        // than registration.
        if (m_guest != null) {
          loginGuestQuery();
        } else if (m_login != null && m_password != null && m_nick != null) {
          registerGalviraQuery(m_login, m_password, m_nick);
        } else if (m_quick != null && m_gcid != null) {
          loginGamecenterQuery(m_quick, m_gcid);
        } else if (m_quick != null) {
          loginQuickQuery(m_quick);
        } else if (m_secret != null) {
          loginSocialQuery(m_secret);
        } else if (m_login != null && m_password != null) {
          loginGalviraQuery(m_login, m_password);
        } else {
          // This is reached only if configQuery(true) was called while every credential field was
          // null.
          throw new System.Exception("Invalid state while open session");
        }
      } else {
        m_state = stateConfig;
      }
    }


    public bool remind( string email ) {
      return remindQuery( email );
    }

    protected bool remindQuery( string email ) {
      // A password reminder is allowed only outside an active session, in the same states that
      // allow configuration and login.
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }

      logMsg("remind password...");

      LGData data = LGData.lgData("info");
      data.attrAddStr( "email", LGCommon.urlEncode(email) );

      // The email is URL-encoded both into the query string and into the body attribute.
      return urlSend( "https://cgi.portal.example/tools/passremind.php?RemindPasswd&email=" + LGCommon.urlEncode(email), data, onRemindQuery );
    }

    protected void onRemindQuery( LGEvent e ) {
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return;
      }

      LGHttpData http = (LGHttpData)e.m_data;
      // A transport error and a server error inside the response both report through eventRemind
      // with their code. Only the success path cancels the HTTP object.
      if( e.isError() ) {
        logMsg("remind password error = " + e.m_error);
        eventSend( eventRemind, this, e.m_error );
        return;
      }
      if( http.responseData().isError() ) {
        logMsg("remind password error = " + http.responseData().error());
        eventSend( eventRemind, this, http.responseData().error() );
        return;
      }
      // On success the HTTP object is cancelled before eventRemind is sent with errorNone.
      http.cancel();
      logMsg("remind password ok");
      eventSend( eventRemind, this, errorNone );
    }



    /**
     * Регистрация
     */
    public bool registerGalvira( string login, string password, string nick ) {
      return registerGalviraQuery( login, password, nick );
    }

    protected bool registerGalviraQuery( string login, string password, string nick ) {
      // Registration follows the same state rule as the logins. Null or empty login and password
      // are rejected, but nick may be null.
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }
      if( login == null || password == null ) {
        return false;
      }
      if( login.Length < 1 || password.Length < 1 ) {
        return false;
      }
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = login;
      m_password = password;
      // A null nick becomes an empty string. That keeps m_nick non-null, so a pending dispatch
      // after configuration chooses registration rather than plain login.
      m_nick = nick == null ? string.Empty : nick;
      // Without a valid configuration the credentials are stored and the method returns true.
      // Registration resumes from onConfigQueryResult, and if the query cannot start the stored
      // credentials are rolled back.
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_login = null;
          m_password = null;
          m_nick = null;
          return false;
        }
        return true;
      }

      // The state is set before the request is queued. onRegisterGalviraQuery closes the session
      // if the state has changed by the time the answer arrives.
      m_state = stateRegisterGalviraQuery;


      logMsg("open session...");
      logMsg("register new galvira user...");
      // The "session" node describes the client: location fields, then application name, system,
      // vendor, friend, project and version. Every login builds the same node.
      LGData data = LGData.lgData("data");
      LGData user = data.nodeAdd("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());

      // Credentials are URL-encoded into a separate "user" node. The answer handler URL-decodes
      // the values it receives back.
      LGData account = new LGData("user");
      account.attrAdd("login", LGCommon.urlEncode(m_login));
      account.attrAdd("password", LGCommon.urlEncode(m_password));
      account.attrAdd("nick", LGCommon.urlEncode(m_nick));
      data.nodeAdd(account);

      data.nodeAdd("code");
      data.attrAddStr("code.check", "0");
      data.attrAddStr("code.value", "0");
      data.attrAddStr("code.hash", "0");

      // Registration uses request type "cmd_ctr" through the proxy channel, not the socket,
      // because no socket exists yet.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/register", data);
      r.cb(LGCallback.lgCallback(this, onRegisterGalviraQuery));

      return sendProxy(r);
    }

    protected void onRegisterGalviraQuery(LGEvent e) {
      // The registration result is tracked under two names with the same error code.
      LGApplication.app().tracker().trackEvent("register_galvira", string.Empty, (int)e.m_error);
      LGApplication.app().tracker().trackEvent("login_register", string.Empty, (int)e.m_error);

      // An answer that arrives after the state has changed closes the session. Unlike the login
      // handlers, it sends no eventOpen first.
      if (m_state != stateRegisterGalviraQuery) {
        logMsg("register failed, invalid state");
        close(errorUnknown);
        return;
      }

      // The transport error and the server error in r are checked separately. Each sends eventOpen
      // with its own code before closing.
      if (e.isError()) {
        logMsg("session open failed, register error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, register error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      // The session identity and user id come from the answer. m_id must be positive for isLogon
      // to hold later.
      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      // The stored credentials are replaced with the server's URL-decoded values, which may differ
      // from what was sent.
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      // The shared user model in app storage is filled from the same answer, so other modules see
      // the profile before the socket connects.
      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      // "user.place_city" is read both as a string and as an int. The localized city name is taken
      // from the "_ru" or "_en" attribute depending on the interface language.
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("register galvira user ok");
      // stateConnect must be set before connect, because onSocketConnect ignores connect events in
      // any state other than stateConnect, stateReconnect or stateWake.
      m_state = stateConnect;

      // The location path is rebuilt from empty for every login. It stays empty when no handle is
      // given.
      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      // The socket connects to the active proxy's m_sock. A false return closes the session; a
      // true return waits for onSocketConnect.
      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }
    }

    /**
     * Вход как гость
     */
    public bool loginGuest() {
      return loginGuestQuery();
    }

    protected bool loginGuestQuery() {
      // Guest login needs no credentials, so the state check is its only precondition.
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }

      // m_guest holds the fixed marker "guest". isGuest compares against it, and it takes first
      // priority in onConfigQueryResult's dispatch.
      m_guest = "guest";
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = null;
      m_password = null;
      m_nick = null;
      // A pending guest login is undone only by clearing the marker when the configuration query
      // cannot start.
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_guest = null;
          return false;
        }
        return true;
      }

      // The state is set once the configuration is known to be valid.
      m_state = stateLoginGuestQuery;

      logMsg("open session...");
      logMsg("login as guest...");

      LGData data = new LGData("data");

      LGData user = new LGData("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());
      data.nodeAdd(user);

      LGData account = new LGData("user");
      // An empty "guest" attribute in the user node is the only credential sent.
      account.attrAdd("guest", string.Empty);
      data.nodeAdd(account);


      // The guest login uses the same logon path as the other credential kinds, differing only in
      // the user node.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon", data);
      r.cb(LGCallback.lgCallback(this, onLoginGuestQuery));
      return sendProxy(r);
    }

    protected void onLoginGuestQuery(LGEvent e) {
      // The callback is tracked before the state check, so stale answers are counted too.
      LGApplication.app().tracker().trackEvent("login_guest", string.Empty, (int)e.m_error);

      // A stale answer sends eventOpen with errorUnknown, then close sends another open event for
      // the current state unless it is already closed.
      if (m_state != stateLoginGuestQuery) {
        logMsg("login as guest failed, invalid state");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

      if (e.isError()) {
        logMsg("session open failed, login as guest error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, login as guest error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      // The guest marker is restored from the answer handler, so isGuest holds once the session
      // reaches stateOpen.
      m_guest = "guest";
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      // Even a guest receives a login, password and nick from the server, stored in the session
      // and in the user model.
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      // The city name follows the interface language, as in every login answer.
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("login as guest ok");
      // From here the guest path is the same as the others: build the location path, connect the
      // socket, then wait for onSocketConnect.
      m_state = stateConnect;

      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      // A socket failure reports errorUnknown on eventOpen before closing.
      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

    }


    /**
     * Вход по логину
     */
    public bool loginGalvira( string login, string password ) {
      return loginGalviraQuery( login, password );
    }

    protected bool loginGalviraQuery( string login, string password ) {
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }
      // A null login or password is not rejected. Both are replaced by the fixed strings below, so
      // only empty strings fail the next check.
      if( login == null || password == null ) {
        login = "LOGIN_PLACEHOLDER";
        password = "PASSWORD_PLACEHOLDER";
      }
      if( login.Length < 1 || password.Length < 1 ) {
        return false;
      }
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = login;
      m_password = password;
      // m_nick is cleared so the pending dispatch after configuration takes the login branch, not
      // registration.
      m_nick = null;
      // The configuration query starts with open=true, so onConfigQueryResult calls back into this
      // method once the configuration arrives.
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_login = null;
          m_password = null;
          return false;
        }
        return true;
      }

      // The state is set after the configuration check and before the request is built.
      m_state = stateLoginGalviraQuery;

      logMsg("open session...");
      logMsg("login via galvira...");

      LGData data = new LGData("data");

      LGData user = new LGData("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());
      data.nodeAdd(user);

      LGData account = new LGData("user");
      // Login and password are URL-encoded. The answer handler stores the server's decoded copies.
      account.attrAdd("login", LGCommon.urlEncode(m_login));
      account.attrAdd("password", LGCommon.urlEncode(m_password));
      data.nodeAdd(account);


      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon", data);
      r.cb(LGCallback.lgCallback(this, onLoginGalviraQuery));
      return sendProxy(r);
    }

    protected void onLoginGalviraQuery(LGEvent e) {
      // Tracking happens before the state check, as in the other login handlers.
      LGApplication.app().tracker().trackEvent("login_galvira", string.Empty, (int)e.m_error);

      // Answers that arrive in another state are treated as failures, reported on eventOpen, and
      // closed.
      if (m_state != stateLoginGalviraQuery) {
        logMsg("login via galvira failed, invalid state");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

      if (e.isError()) {
        logMsg("session open failed, login via galvira error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, login via galvira error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      // The server's session identity replaces any earlier values. close cleared them anyway
      // before a new login could start.
      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      m_guest = null;
      m_quick = null;
      m_secret = null;
      m_gcid = null;
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("login via galvira account ok");
      // stateConnect is required before the socket connect, as in every login answer handler.
      m_state = stateConnect;

      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      // Connect failure closes with errorUnknown after reporting eventOpen.
      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }


    }

    /**
     * Вход по быстрому коду
     */
    public bool loginQuick( string quick ) {
      return loginQuickQuery( quick );
    }

    protected bool loginQuickQuery( string quick ) {
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }
      // A null or empty quick code is refused without changing any state.
      if( quick == null ) {
        return false;
      }
      if( quick.Length < 1 ) {
        return false;
      }
      m_guest = null;
      // m_secret is left as it was. onConfigQueryResult checks m_quick before m_secret, so the
      // quick branch is still chosen.
      m_quick = quick;
      m_gcid = null;
      m_login = null;
      m_password = null;
      m_nick = null;
      // When configuration is missing only m_quick is rolled back on failure, because it is the
      // only credential this path set.
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_quick = null;
          return false;
        }
        return true;
      }
      // The state is set only after the configuration check passes.
      m_state = stateLoginQuickQuery;

      logMsg("open session...");
      logMsg("login quick...");


      LGData data = new LGData("data");

      LGData user = new LGData("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());
      data.nodeAdd(user);

      LGData account = new LGData("user");
      // The quick code goes URL-encoded into the user node.
      account.attrAdd("quick", LGCommon.urlEncode(m_quick));
      data.nodeAdd(account);


      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon", data);
      r.cb(LGCallback.lgCallback(this, onLoginQuickQuery));
      return sendProxy(r);
    }

    protected void onLoginQuickQuery(LGEvent e) {
      // The quick login result is tracked under its own name.
      LGApplication.app().tracker().trackEvent("login_quick", string.Empty, (int)e.m_error);

      if (m_state != stateLoginQuickQuery) {
        logMsg("login quick failed, invalid state");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

      if (e.isError()) {
        logMsg("session open failed, login quick error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, login quickv error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      m_guest = null;
      // The quick code is read from r.cmd(), the request side, not from the answer msg(), so it
      // matches what was sent.
      m_quick = LGCommon.urlDecode(r.cmd().attrStr("user.quick"));
      m_gcid = null;
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("login via galvira account ok");
      // The connect step is shared with every other login.
      m_state = stateConnect;

      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      // Connect failure handling matches the other logins.
      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }
    }

    /**
     * Вход по gamecenter коду
     */
    public bool loginGamecenter( string quick, string gcid ) {
      return loginGamecenterQuery( quick, gcid );
    }

    protected bool loginGamecenterQuery( string quick, string gcid ) {
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }
      // Both the quick code and the gcid must be non-null and non-empty.
      if( quick == null || gcid == null ) {
        return false;
      }
      if( quick.Length < 1 || gcid.Length < 1 ) {
        return false;
      }
      m_guest = null;
      m_quick = quick;
      // Setting both m_quick and m_gcid makes the pending dispatch choose gamecenter over plain
      // quick login.
      m_gcid = gcid;
      m_login = null;
      m_password = null;
      m_nick = null;
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_quick = null;
          m_gcid = null;
          return false;
        }
        return true;
      }

      // The gcid is combined with the quick code by LGCommon.xorEncode2 before sending. m_gcid
      // keeps the raw argument until the answer replaces it.
      string xorStr = LGCommon.xorEncode2(gcid, quick);
      // Dashes are inserted every 4 characters from the end, and at least 4 characters stay in
      // front of the first dash. For 12 characters, i=8 then i=4 gives "xxxx-xxxx-xxxx". For 10
      // characters only i=6 runs, giving "xxxxxx-xxxx". For 7 characters nothing is inserted.
      // Walking backwards keeps the earlier insert positions valid.
      for (int i = xorStr.Length - 4; i >= 4; i -= 4) {
        xorStr = xorStr.Insert(i, "-");
      }

      m_state = stateLoginGamecenterQuery;

      logMsg("open session...");
      logMsg("login via gc...");

      LGData data = new LGData("data");

      LGData user = new LGData("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());
      data.nodeAdd(user);

      LGData account = new LGData("user");
      account.attrAdd("quick", LGCommon.urlEncode(m_quick));
      // The dashed encoded string is sent as gcid, URL-encoded.
      account.attrAdd("gcid", LGCommon.urlEncode(xorStr));
      data.nodeAdd(account);


      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon", data);
      r.cb(LGCallback.lgCallback(this, onLoginGamecenterQuery));
      return sendProxy(r);
    }

    protected void onLoginGamecenterQuery(LGEvent e) {
      // The gamecenter login result is tracked before the state check.
      LGApplication.app().tracker().trackEvent("login_gamecenter", string.Empty, (int)e.m_error);

      if (m_state != stateLoginGamecenterQuery) {
        logMsg("login via gc failed, invalid state");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

      if (e.isError()) {
        logMsg("session open failed, login via gc error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, login via gc error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      m_guest = null;
      // Quick code and gcid are read back from the request side through r.cmd().
      m_quick = LGCommon.urlDecode(r.cmd().attrStr("user.quick"));
      // Because r.cmd() carries the value loginGamecenterQuery sent, m_gcid now holds the dashed
      // encoded form rather than the raw argument.
      m_gcid = LGCommon.urlDecode(r.cmd().attrStr("user.gcid"));
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("login via galvira account ok");
      // From here the flow matches every other login: location path, socket connect, then
      // onSocketConnect.
      m_state = stateConnect;

      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

    }

    /**
     * Вход по соцсетевому коду
     */
    public bool loginSocial( string key ) {
      return loginSocialQuery( key );
    }

    protected bool loginSocialQuery( string key ) {
      if( m_state != stateCreate && m_state != stateConfig && m_state != stateClose ) {
        return false;
      }
      // A null or empty key is refused without changing state.
      if( key == null ) {
        return false;
      }
      if( key.Length < 1 ) {
        return false;
      }
      m_guest = null;
      m_quick = null;
      // The secret key is the fifth choice in the pending dispatch, after guest, registration,
      // gamecenter and quick.
      m_secret = key;
      m_gcid = null;
      m_login = null;
      m_password = null;
      m_nick = null;
      if( !m_config.isValid() ) {
        // установка запроса конфигурации
        if( !configQuery(true) ) {
          m_secret = null;
          return false;
        }
        return true;
      }

      // Social login uses stateLoginExternalQuery, and onLoginSocialQuery checks for that state.
      m_state = stateLoginExternalQuery;

      logMsg("open session...");
      logMsg("login external...");

      LGData data = new LGData("data");

      LGData user = new LGData("session");
      user.attrAdd("language", m_location.m_language);
      user.attrAdd("city", m_location.m_city);
      user.attrAdd("name", LGApplication.app().name());
      user.attrAdd("url", LGApplication.app().system());
      user.attrAdd("code", LGApplication.app().vendor());
      user.attrAdd("friend", LGApplication.app().friend());
      user.attrAdd("project", LGApplication.app().project());
      user.attrAdd("country", m_location.m_country);
      user.attrAdd("version", LGApplication.app().version());
      data.nodeAdd(user);

      LGData account = new LGData("user");
      // The key goes URL-encoded as the "secret" attribute.
      account.attrAdd("secret", LGCommon.urlEncode(m_secret));
      data.nodeAdd(account);


      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon", data);
      r.cb(LGCallback.lgCallback(this, onLoginSocialQuery));
      return sendProxy(r);
    }

    protected void onLoginSocialQuery(LGEvent e) {
      // The social login result is tracked under the name "login_external".
      LGApplication.app().tracker().trackEvent("login_external", string.Empty, (int)e.m_error);

      if (m_state != stateLoginExternalQuery) {
        logMsg("login external failed, invalid state");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

      if (e.isError()) {
        logMsg("session open failed, login external error = " + e.m_error);
        eventSend(eventOpen, this, e.m_error);
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("session open failed, login quickv error = " + r.error());
        eventSend(eventOpen, this, r.error());
        close(errorUnknown);
        return;
      }

      m_sid = r.msg().attrStr("session.sid");
      m_key = r.msg().attrStr("session.key");
      m_hsh = r.msg().attrStr("session.hsh");
      m_id = r.msg().attrInt("user.id");
      m_guest = null;
      // m_secret is restored from the request side, the same way the quick code is.
      m_secret = LGCommon.urlDecode(r.cmd().attrStr("user.secret"));
      m_quick = null;
      m_gcid = null;
      m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));

      LGMUser me = LGApplication.app().storage().me();
      me.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
      me.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
      me.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
      me.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
      me.m_enterLast = LGCommon.nowDateTime();
      me.m_gender = r.msg().attrInt("user.gender");
      me.m_birthday = r.msg().attrStr("user.birthday");
      me.m_avatar = r.msg().attrInt("user.avatar");
      me.m_color = r.msg().attrStr("user.color");
      me.m_status = r.msg().attrInt("user.status");
      me.m_rating = r.msg().attrInt("user.rating");
      me.m_language = r.msg().attrInt("user.language");
      me.m_languageGeo = r.msg().attrInt("user.place_language");
      me.m_country = r.msg().attrInt("user.country");
      me.m_countryGeo = r.msg().attrInt("user.place_country");
      me.m_city = r.msg().attrStr("user.place_city");
      me.m_cityGeo = r.msg().attrInt("user.place_city");
      me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      logMsg("user = " + m_id);
      logMsg("login via galvira account ok");
      m_state = stateConnect;

      string handle = r.msg().attrStr("location.handle");
      string room = r.msg().attrStr("location.room");
      string table = r.msg().attrStr("location.table");
      m_locationServer = string.Empty;
      if( handle != null && handle.Length > 0 ) {
        m_locationServer = "/" + handle;
        if( room != null && room.Length > 0 ) {
          m_locationServer += "/" + room;
          if( table != null && table.Length > 0 ) {
            m_locationServer += "/" + table;
          }
        }
      }

      if (!m_socket.connect(m_config.proxyActive().m_sock)) {
        logMsg("session open failed, cant open socket");
        eventSend(eventOpen, this, errorUnknown);
        close(errorUnknown);
        return;
      }

    }


    /*
      Секретный ключ
    */
    public bool secretKey( string name, string token, string uid ) {

      // A social name, token and id are exchanged for a secret key over HTTP. The method always
      // returns true, and the outcome comes only through eventSecret.
      string url = "https://auth.portal.example/auth/index.php";

      LGData data = LGData.lgData("data");
      data.nodeAdd("user");

      // All four attributes go into one "user" node. onSecretKey reads "user.social" back from the
      // request data.
      data.attrAddStr("user.social", name);
      data.attrAddStr("user.token", token);
      data.attrAddStr("user.socid", uid);
      data.attrAddStr("user.project", LGApplication.app().project());

      // urlSend's result is ignored; the answer arrives in onSecretKey.
      urlSend(url, data, onSecretKey);

      return true;
    }

    private void onSecretKey(LGEvent e) {

      logMsg("LGSession onSecretKey");

      // Both the response and the request data are read from the HTTP object. The request is
      // needed to recover the social name for error reports.
      LGHttpData h = e.m_data as LGHttpData;
      LGData respond = h.responseData();
      LGData request = h.requestData();

      // The agent name is used as the event sender on every failure path, so listeners know which
      // social login failed.
      string agent = request.attrStr("user.social");

      if( e.isError() ) {
        logMsg("LGSession onSecretKey error");
        // Every failure reports error code 1 on eventSecret. This covers a transport error, a
        // server error, and a missing or empty "user.external_key".
        eventSend( eventSecret, agent, 1 );
        return;
      }

      string secret = string.Empty;

      if( respond.isError() ) {
        logMsg("SESSION: secret key not found");
        eventSend( eventSecret, agent, 1 );
        return;
      }

      // The key is taken from "user.external_key". A null and an empty value are rejected by
      // separate checks with the same result.
      secret = respond.attrStr("user.external_key");
      if( secret == null ) {
        logMsg("SESSION: secret key not found");
        secret = string.Empty;
        eventSend( eventSecret, agent, 1 );
        return;
      }
      if( secret.Length < 1 ) {
        logMsg("SESSION: secret key not found");
        eventSend( eventSecret, agent, 1 );
        return;
      }
      logMsg("LGSession onSecretKey social = " + agent);
      // On success the key string itself is the event sender, with error 0. A listener would then
      // pass it to loginSocial.
      eventSend( eventSecret, secret, 0 );
    }



    /// <summary>
    /// Проверка успешного соединения
    /// </summary>
    public bool isLogon() {
      // A session counts as logged on from stateOpen up to, but not including, stateClose, and
      // only with a positive user id. The sleep and wake states are included.
      return m_state >= stateOpen && m_state < stateClose && m_id > 0;
    }

    /// <summary>
    /// In addition, the guest marker must be set. Only loginGuestQuery and onLoginGuestQuery set
    /// it, and the other logins clear it.
    /// </summary>
    public bool isGuest() {
      return m_state >= stateOpen && m_state < stateClose && m_id > 0 && m_guest == "guest";
    }

    /**
     * Выход
     */
    public bool logout() {
      return logoutQuery();
    }

    protected bool logoutQuery() {
      // Logout requires isLogon, so it can also be sent while the session is asleep or waking.
      if (!isLogon()) {
        return false;
      }

      logMsg("logout user = " + m_id + "...");

      // The session identity and user id are sent through the proxy channel with request type
      // "cmd_ctr".
      LGData data = LGData.lgData("data");
      data.nodeAdd("session");
      data.attrAddStr("session.hsh", m_hsh);
      data.attrAddStr("session.sid", m_sid);
      data.attrAddStr("session.key", m_key);
      data.nodeAdd("user");
      data.attrAddInt("user.id", m_id);

      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logout", data);
      r.cb(LGCallback.lgCallback(this, onLogoutQuery));
      return sendProxy(r);
    }

    protected void onLogoutQuery(LGEvent e) {
      LGApplication.app().tracker().trackEvent("leave", string.Empty, (int)e.m_error);

      // On failure, all modals and the wait modal are hidden, eventLogout is sent with
      // errorUnknown, and the session is closed.
      if (e.isError()) {
        logMsg("logout failed, logout error = " + e.m_error);
        eventSend(eventLogout, this, errorUnknown);
        // The modals are hidden before close, so nothing is left waiting on a session that is
        // going away.
        LGApplication.app().modalmanager().modalHideAll();
        LGApplication.app().modalmanager().modalWaitHide( true );
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if (r.isError()) {
        logMsg("logout failed, login error = " + r.error());
        eventSend(eventLogout, this, errorUnknown);
        LGApplication.app().modalmanager().modalHideAll();
        LGApplication.app().modalmanager().modalWaitHide( true );
        close(errorUnknown);
        return;
      }
      logMsg("logout ok");
      // On success no eventLogout is sent. close() reports instead: from stateOpen it sends
      // eventClose with errorNone.
      close();
    }

    protected bool serverQuery() {
      
      // проверяем состояние
      if( m_state != stateOpen ) {
        // Polling runs only in stateOpen. Requests queued during bind or profile loading wait for
        // the socket or for the open state.
        return false;
      }
      
      
      // текущее время
      long now = LGCommon.now();

      // новый запрос
      bool newQuery =
        ( m_querySend < 1 && m_queryRecv < 1 ) ||
        ( m_queryRecv > 0 && m_srvRequestWait.Count > 0 &&
          now - m_queryRecv >= m_queryWait );

      // ожидание ответа
      bool waitReply =
        ( m_querySend > 0 && m_queryRecv < 1 );
      
      // периодический запрос
      bool periodQuery = 
        ( !waitReply && 
          !newQuery &&
          m_queryRecv + m_queryPeriod <= now );

      // A poll is due when the session has never polled, or when a reply has arrived, requests are
      // waiting and at least m_queryWait has passed. An idle poll is due m_queryPeriod after the
      // last reply if no poll is in flight. For example, with a reply at 1000 and a request
      // queued, the next poll goes at 1250; with nothing queued it goes at 3500.
      if( !newQuery && !periodQuery ) {
        return true;
      }


      // параметры
      m_querySend = LGCommon.now();
      // m_queryRecv is reset to zero to mark a poll in flight. That makes waitReply true and
      // blocks further polls until onServerQuery records the reply time.
      m_queryRecv = 0;

      LGData data = LGData.lgData("data");
      LGData qury = data.nodeAdd("query");
      // The poll tells the server the wait interval in milliseconds.
      qury.attrAdd("wait", m_queryWait );

      // Every waiting server request moves to the query queue, and its command is embedded in the
      // poll. Answers come back as nodes of the poll reply and are matched by index.
      while (m_srvRequestWait.Count > 0) {
        LGSessionRequest r = (LGSessionRequest)m_srvRequestWait.Dequeue ();
        m_srvRequestQuery.Enqueue(r);
        qury.nodeAdd(r.cmd());
      }


      // The poll itself travels as an ordinary proxy request of type "cmd_ctp". It is numbered and
      // queued like any other, and onServerQuery receives it.
      LGSessionRequest rq = LGSessionRequest.lgRequest("cmd_ctp", "/session/query", data);
      rq.cb(LGCallback.lgCallback(this, onServerQuery));

      return sendProxy(rq);
    }

    protected void onServerQuery(LGEvent e) {


      // The reply time is recorded before the error checks. On failure, close takes the session
      // out of stateOpen, so no further polls are sent.
      m_queryRecv = LGCommon.now();

      if (e.isError()) {
        logMsg("query failed - unknown error");
        close(errorUnknown);
        return;
      }

      LGSessionRequest rr = (LGSessionRequest)e.m_data;
      // Any answer root other than "ok" closes the session.
      if (rr.msg().name() != "ok") {
        logMsg("query failed - answer error");
        close(errorUnknown);
        return;
      }

      // Each node of the answer is wrapped as a request and handled like a socket packet. Commands
      // go to onServerCmd, and messages are matched to pending server requests.
      for (int i = 0; i < rr.msg().nodeCount(); i++) {
        onServerRecv(LGEvent.lgEvent(string.Empty, 0, this, LGSessionRequest.lgRequest(rr.msg().node(i))));
      }

    }

    protected bool wakeQuery() {
      // состояние неверно
      if( m_state != stateSleep ) {
        // Waking is possible only from stateSleep. Any other state returns false without events.
        return false;
      }
      // resume is called before the wake request is queued.
      resume();
      m_state = stateWakeQuery;
      // eventWakeTry is announced with errorNone before the request is sent.
      eventSend( eventWakeTry, this, errorNone );
      logMsg("wake query...");
      LGData root = LGData.lgData("data");
      root.nodeAdd("session");
      root.attrAddStr("session.hsh", m_hsh);
      root.attrAddStr("session.sid", m_sid);
      root.attrAddStr("session.key", m_key);
      root.nodeAdd("user");
      root.attrAddInt("user.id", m_id);
      // The wake request carries the session identity through the proxy with type "cmd_ctr".
      // onWakeQuery receives the answer.
      LGSessionRequest r = LGSessionRequest.lgRequest( "cmd_ctr", "/session/user/wake", root );
      r.cb(LGCallback.lgCallback(this,onWakeQuery));

      return sendProxy(r);
    }

    protected void onWakeQuery( LGEvent e ) {

      // The wake result is tracked before the state check.
      LGApplication.app().tracker().trackEvent("wake", string.Empty, (int)e.m_error);

      // состояние неверно
      if( m_state != stateWakeQuery ) {
        // An answer outside stateWakeQuery is dropped without closing.
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;
      // A server error reports eventWake with errorUnknown and closes the session. Because the
      // state is stateWakeQuery, close then also sends eventClose with errorNone.
      if( r.isError() ) {
        logMsg("wake query failed, session has expired error = " + r.error());
        eventSend( eventWake, this, errorUnknown );
        close(errorUnknown);
        return;
      }

      logMsg("wake query ok");
      // stateWake must be set before reconnecting, because onSocketConnect accepts stateWake and
      // records m_wake from it.
      m_state = stateWake; 

      logMsg("try to wake socket connection");
      // The socket is reconnected rather than connected anew. On success the bind, balance and
      // profile chain runs again, and onProfileLoad sends eventWake.
      if (!m_socket.reconnect()) {
        logMsg("session open failed, cant open socket");
        eventSend( eventWake, this, errorUnknown );
        close(errorUnknown);
        return;
      }

    }

    protected bool sleepQuery() {
      // спящий
      if( m_state == stateSleep ) {
        // Sleeping again while already asleep succeeds without doing anything.
        return true;
      }
      // состояние неверно
      if( m_state != stateOpen ) {
        // Only an open session can go to sleep.
        return false;
      }
      // The state moves to stateSleepQuery and eventSleepTry is announced with errorNone before
      // the transition completes.
      m_state = stateSleepQuery;
      eventSend( eventSleepTry, this, errorNone );
      logMsg("sleep query...");
      // No server round trip takes place. onSleepQuery runs directly with a null event, so the
      // whole transition finishes within this call.
      onSleepQuery(null);
      return true;
    }

    protected void onSleepQuery( LGEvent e ) {
      // состояние неверно
      if( m_state != stateSleepQuery ) {
        return;
      }
      // A null event means the local transition started by sleepQuery and is accepted. An event
      // carrying a request is checked for a server error.
      LGSessionRequest r = e == null ? null : (LGSessionRequest)e.m_data;
      if( r == null ){
      } else if( r.isError() ) {
        logMsg("sleep query failed, session has expired error = " + r.error());
        eventSend( eventSleep, this, errorUnknown );
        close(errorUnknown);
        return;
      }
      logMsg("sleep query ok");
      // stateSleep is set and eventSleep is sent with errorNone before pause runs.
      m_state = stateSleep; 
      logMsg("now is sleeping");
      eventSend( eventSleep, this, errorNone );
      // pause is called last, after listeners have heard about the sleep.
      pause();
    }

    protected bool ping() {
      // состояние неверно
      if (m_state != stateOpen) {
        // Pings are sent only while the session is open.
        return false;
      }

      logMsg("ping server...");

      // The current time is sent as "timer.value" over the server channel, type "cmd_cts".
      long now = LGCommon.now();

      LGData data = LGData.lgData("data");
      data.nodeAdd("timer");
      data.attrAddLong("timer.value", now);

      // onPing handles both the answer to this request and a "/lobby/ping" command pushed by the
      // server.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_cts", "/lobby/ping", data);
      r.cb(LGCallback.lgCallback(this, onPing));


      return sendServer(r);
    }

    protected void onPing(LGEvent e) {


      // An event that carries an error closes the session.
      if (e.isError()) {
        logMsg("ping failed - unknown error");
        close(errorUnknown);
        return;
      }

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // The handler branches on the name of r.cmd(). "cmd_stc" is answered with pong, echoing the
      // received "timer.value". "msg_stc" is only logged. Any other name closes the session.
      if (r.cmd().name() == "cmd_stc") {
        logMsg("ping from server ok");

        LGData data = r.cmd();
        long value = data.attrLong("timer.value");

        pong(value);

      } else if (r.cmd().name() == "msg_stc") {
        // This branch only logs.
        logMsg("ping server ok");
      } else {
        // A packet that matches neither name is treated as invalid and closes the session with
        // errorUnknown.
        logMsg("ping failed - invalid packet");
        close(errorUnknown);
        return;
      }


    }


    protected bool pong( long value ) {
      // состояние неверно
      if ( m_state != stateOpen ) {
        // A pong is sent only in stateOpen. A ping received during bind gets no reply.
        return false;
      }
      logMsg("pong to server...");

      LGData data = LGData.lgData("data");
      data.nodeAdd("timer");
      // The server's timer value is echoed unchanged to "/lobby/pong".
      data.attrAddLong("timer.value", value);
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_cts", "/lobby/pong", data);
      r.cb(LGCallback.lgCallback(this, onPong));
      return sendServer(r);
    }

    protected void onPong(LGEvent e) {

      if (e.isError()) {
        logMsg("pong failed - unknown error");
        close(errorUnknown);
        return;
      }
      LGSessionRequest r = (LGSessionRequest)e.m_data;
      if (r.isError()) {
        logMsg("Spong failed - unknown error");
        close(errorUnknown);
        return;
      }

      // The latency is read with attrInt and widened to long. It is only logged.
      long late = r.msg().attrInt("timer.late");
      logMsg("ping ok, latency = " + late + "ms");
    }

    /// <summary>
    /// Получение текущего баланса
    /// </summary>
    public long balance() {
      // The cached balance, which is 0 before the first answer and after close.
      return m_balance;
    }

    public long balance(bool query) {
      // The cached value is returned at once. A requested update arrives later through
      // eventBalance, so the returned value is the old one.
      if (query) {
        balanceQuery();
      }
      return m_balance;
    }

    protected bool balanceQuery() {
      // состояние неверно
      if (m_state != stateBind && m_state != stateOpen ) {
        // Balance is queried during bind, as the first step after the socket connects, or as a
        // refresh while open.
        return false;
      }

      logMsg("balance query...");

      LGData data = LGData.lgData("data");
      data.nodeAdd("user");
      data.attrAddInt("user.id", m_id);

      // The request is sent on the server channel with type "cmd_cts" and is answered in
      // onBalanceQuery.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_cts", "/bankerfun/balance_get", data);
      r.cb(LGCallback.lgCallback(this, onBalanceQuery));

      return sendServer(r);
    }

    protected void onBalanceQuery(LGEvent e) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;
      // An OK answer updates the balance before any state check, so the cache is updated even if
      // the state has moved on.
      if (r.isOk()) {
        // The balance string is decoded with m_key, so decoding depends on the current session
        // key.
        m_balance = LGCommon.balanceDecode(r.msg().attrStr("user.balance"), m_key);
        logMsg("balance query ok = " + m_balance);
      }
      
      // Outside stateBind the answer is a refresh: eventBalance carries the error, and an error
      // closes the session.
      if (m_state != stateBind) {
        eventSend(eventBalance, this, r.error());
        if (r.isError()) {
          logMsg("balance query error = " + r.error());
          close( errorUnknown );
          return;
        }
        return;
      }
      
      // During bind an error closes the session. Since the state is stateBind, close reports
      // eventOpen with errorUnknown.
      if (r.isError()) {
        logMsg("open session failed - balance query error = " + r.error());
        close(errorUnknown);
        return;
      }
      
      // The chain advances to stateBalance, which profileLoad requires, before the profile is
      // requested.
      m_state = stateBalance;
      profileLoad();
    }

    public bool profileLoad() {
      // состояние неверно
      if (m_state != stateBalance && m_state != stateOpen ) {
        // The profile is loaded either as the last open step (stateBalance) or as a refresh
        // (stateOpen).
        return false;
      }
      logMsg("profile load...");
      LGData data = LGData.lgData("data");
      data.nodeAdd("user");
      data.attrAddInt("user.id", m_id);


      // The profile travels through the proxy channel with type "cmd_ctp", not the socket.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctp", "/session/user/profile/common/load", data);
      r.cb(LGCallback.lgCallback(this, onProfileLoad));
      return sendProxy(r);
    }

    private void onProfileLoad(LGEvent e) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // An OK answer fills the stored user model and the app's nick before any state check, so a
      // refresh updates the shared data too.
      if (r.isOk()) {
        logMsg("profile load ok");

        // The avatar download starts on LGMUser.lgMe(), which is separate from the storage user
        // filled below.
        LGMUser me = LGMUser.lgMe();
        me.avatarDownload();

        LGMUser s = LGApplication.app().storage().me();
        s.m_login = LGCommon.urlDecode(r.msg().attrStr("user.login"));
        s.m_password = LGCommon.urlDecode(r.msg().attrStr("user.password"));
        s.m_nick = LGCommon.urlDecode(r.msg().attrStr("user.nick"));
        // The application's copy of the nick is updated as well.
        LGApplication.app().m_nick = s.m_nick;
        s.m_enterFirst = LGCommon.localDateTime(r.msg().attrStr("user.register"));
        s.m_enterLast = LGCommon.nowDateTime();
        s.m_gender = r.msg().attrInt("user.gender");
        s.m_birthday = r.msg().attrStr("user.birthday");
        s.m_avatar = r.msg().attrInt("user.avatar");
        s.m_color = r.msg().attrStr("user.color");
        s.m_status = r.msg().attrInt("user.status");
        s.m_rating = r.msg().attrInt("user.rating");
        s.m_language = r.msg().attrInt("user.language");
        s.m_languageGeo = r.msg().attrInt("user.place_language");
        s.m_country = r.msg().attrInt("user.country");
        s.m_countryGeo = r.msg().attrInt("user.place_country");
        s.m_city = r.msg().attrStr("user.place_city");
        s.m_cityGeo = r.msg().attrInt("user.place_city");
        s.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(r.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(r.msg().attrStr("user.place_city_en"));

      }

      // Outside stateBalance the answer is a refresh: eventProfile carries the error, and an error
      // closes the session.
      if (m_state != stateBalance) {
        logMsg("profile load error = " + r.error());
        eventSend(eventProfile, this, r.error());
        if (r.isError()) {
          close(errorUnknown);
          return;
        }
        return;
      }
      
      // An error at the last open step closes from stateBalance, which reports eventOpen with
      // errorUnknown.
      if (r.isError()) {
        logMsg("open session failed - profile load error = " + r.error());
        close(errorUnknown);
        return;
      }
      
      // The session is open from here. isLogon becomes true, and serverQuery starts polling if no
      // socket is connected.
      m_state = stateOpen;
      
      // A woken session announces eventWake and eventBalance only. A fresh open also announces
      // eventOpen, moves the navigator to the location path, tracks "enter" and sends the push
      // token.
      if (m_wake) {
        m_wake = false;
        logMsg("wake session ok");
        eventSend(eventWake, this, errorNone);
        eventSend(eventBalance, this, errorNone);
      } else {
        logMsg("open session ok");
        eventSend(eventOpen, this, errorNone);
        eventSend(eventBalance, this, errorNone);

        // The navigator receives the location path built from the login answer; it is empty when
        // the server gave none.
        LGApplication.app().navigator().location(m_locationServer);

        LGApplication.app().tracker().trackEvent("enter", string.Empty, 0);
        tokenQuery();
      }
    }

    public bool profileSave(
      string login,
      string password,
      string nick,
      int gender,
      string birthday,
      int language,
      int country,
      int avatar,
      string color) {
      // состояние неверно
      if( !isLogon() ) {
        // A profile save requires isLogon, so it can also be sent while asleep or waking.
        return false;
      }

      // Null means "keep the current value". A given login shorter than 3 characters, or a given
      // password or nick that is empty, is refused.
      if( login != null && login.Length < 3 ) {
        return false;
      }
      if( password != null && password.Length < 1 ) {
        return false;
      }
      if( nick != null && nick.Length < 1 ) {
        return false;
      }

      // The stored user model supplies the current value for every field left out.
      LGMUser me = LGApplication.app().storage().me();

      logMsg("profile save...");
      LGData data = LGData.lgData("data");
      data.nodeAdd("user");
      data.attrAddStr( "user.login", login == null ? LGCommon.urlEncode(me.m_login) : LGCommon.urlEncode(login) );
      data.attrAddStr( "user.password", password == null ? LGCommon.urlEncode(me.m_password) : LGCommon.urlEncode(password) );
      data.attrAddStr( "user.nick", nick == null ? LGCommon.urlEncode(me.m_nick) : LGCommon.urlEncode(nick) );
      // Number fields out of range fall back to the stored value. Gender outside 1..3, language or
      // country at 0 or below, and avatar below 0 all keep the current value, so avatar 0 is
      // accepted. For example, profileSave(null, null, "Bob", 0, null, 0, 0, -1, null) changes
      // only the nick.
      data.attrAddInt( "user.gender", gender < 1 || gender > 3 ? me.m_gender : gender );
      data.attrAddStr( "user.birthday", birthday == null ? me.m_birthday : birthday );
      data.attrAddInt( "user.language", language <= 0 ? me.m_language : language );
      data.attrAddInt( "user.country", country <= 0 ? me.m_country : country );
      data.attrAddInt( "user.avatar", avatar < 0 ? me.m_avatar : avatar );
      // The color falls back first to the stored color, then to "FFFFFF" when neither is set.
      data.attrAddStr( "user.color", color == null ? me.m_color == null ? "FFFFFF" : me.m_color : color );
      
      // Saving goes through the proxy with type "cmd_ctp", and onProfileSave receives the answer.
      LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctp", "/session/user/profile/common/save", data);
      r.cb(LGCallback.lgCallback( this,onProfileSave));
      
      
      return sendProxy(r);
    }

    private void onProfileSave( LGEvent e ) {
      LGSessionRequest r = (LGSessionRequest)e.m_data;

      // On success, and only while still logged on, the values are copied from the request that
      // was sent (r.cmd()), not from the answer.
      if ( !r.isError() && isLogon() ) {
        m_login = LGCommon.urlDecode(r.cmd().attrStr("user.login"));
        m_password = LGCommon.urlDecode(r.cmd().attrStr("user.password"));
        m_nick = LGCommon.urlDecode(r.cmd().attrStr("user.nick"));

        LGMUser me = LGApplication.app().storage().me();
        me.m_login = LGCommon.urlDecode(r.cmd().attrStr("user.login"));
        me.m_password = LGCommon.urlDecode(r.cmd().attrStr("user.password"));
        me.m_nick = LGCommon.urlDecode(r.cmd().attrStr("user.nick"));
        me.m_gender = r.cmd().attrInt("user.gender");
        me.m_birthday = r.cmd().attrStr("user.birthday");
        me.m_language = r.cmd().attrInt("user.language");
        me.m_country = r.cmd().attrInt("user.country");
        me.m_avatar = r.cmd().attrInt("user.avatar");
        me.m_color = r.cmd().attrStr("user.color");
      }

      // eventProfileSave is sent in every case with the request's error. A save that arrives after
      // logout still reports, but changes nothing.
      eventSend(eventProfileSave, this, r.error());
    }



    /// <summary>
    /// This handler is a server push routed by onServerCmd. The new balance is read from the
    /// command itself and decoded with the session key.
    /// </summary>
    protected void onBalanceUpdate( LGEvent e ) {
      logMsg("balance update notification");

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if( r.isOk() ) {
        m_balance = LGCommon.balanceDecode(r.cmd().attrStr("user.balance"), m_key);
        logMsg("balance = " + m_balance);
      }

      // eventBalance is sent before the error check, so listeners hear about errors as well. An
      // error then closes the session.
      eventSend( eventBalance, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    /// <summary>
    /// The "user" node of the push updates the shared stats object through LGMUserStat.
    /// </summary>
    protected void onRatingUpdate( LGEvent e ) {
      logMsg("rating update notification");

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      if( r.isOk() ) {
        LGData data = r.cmd().node("user");
        LGMUserStat stat = LGMUserStat.lgStat();
        stat.update(data);
      }

      // eventRating carries the push's error, and an error closes the session.
      eventSend( eventRating, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    /// <summary>
    /// The remaining push handlers only relay: each sends its event with the push's error, and an
    /// error closes the session with errorUnknown.
    /// </summary>
    protected void onBan( LGEvent e ) {
      logMsg("user ban/unban notification");

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      eventSend( eventBan, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }
    
    /// <summary>
    /// Block and unblock pushes are relayed on eventBlock.
    /// </summary>
    protected void onBlock( LGEvent e ) {
      logMsg("user block/unblock notification");

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      eventSend( eventBlock, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }
    
    /// <summary>
    /// Kill pushes are relayed on eventKill. Whatever the listeners do, the session itself closes
    /// only on an error.
    /// </summary>
    protected void onKill( LGEvent e ) {
     logMsg("user kill notification");
      LGSessionRequest r = (LGSessionRequest)e.m_data;
      eventSend( eventKill, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    /// <summary>
    /// Lobby drop pushes are relayed on eventDrop.
    /// </summary>
    protected void onDrop( LGEvent e ) {
     logMsg("user drop notification");
      LGSessionRequest r = (LGSessionRequest)e.m_data;
      eventSend( eventDrop, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    /// <summary>
    /// Lobby timeout pushes are relayed on eventTimeout.
    /// </summary>
    protected void onTimeout( LGEvent e ) {
     logMsg("user timeout notification");
      LGSessionRequest r = (LGSessionRequest)e.m_data;
      eventSend( eventTimeout, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    /// <summary>
    /// Global chat messages are relayed on eventMessage. The message content is left on the request
    /// for listeners to read.
    /// </summary>
    protected void onMessage( LGEvent e ) {
      logMsg("global message notification");

      LGSessionRequest r = (LGSessionRequest)e.m_data;

      eventSend( eventMessage, this, r.error() );
      if (r.isError()) {
        close(errorUnknown);
        return;
      }
    }

    private static string getDefaultPhotoUrlUpload(string key){
      // The key is concatenated into the query string as given.
      return "https://img.portal.example/tools/adduserpic.php?AddUserpic&key="+key+"&type=0";
    }
    public string photoUrlUpload() {
      // Without a logged-on session the method returns null. Otherwise it uses the current session
      // key.
      if( !isLogon() ) {
        return null;
      }
      return photoUrlUpload(m_key);
    }

    public string photoUrlUpload( string key ){
      // This overload accepts any key, so a URL can be built without an open session.
      return getDefaultPhotoUrlUpload(key);
    }

    public string photoUrlDel( string images ) {
      // Like photoUrlUpload, it returns null unless logged on.
      if( !isLogon() ) {
        return null;
      }
      return photoUrlDel(m_key, images);
    }

    public string photoUrlDel( string key, string images ){
      return getDefaultPhotoUrlDel(key, images);
    }

    public static string getDefaultPhotoUrlDel( string key, string images ){
      // The image list and the key are concatenated in that order, as given.
      return "https://img.portal.example/tools/adduserpic.php?DelUserpic&images=" + images + "&key=" + key;
    }

    public void tokenQuery() {
      // The push token comes from LGPush.m_token. When it is null or empty the query is skipped
      // and only logged. The method runs on a fresh open, not on wake.
      string token = LGPush.m_token;
      if(token == null || token.Length == 0){
        logMsg("token query faifed - no token");
        return;
      }

      logMsg("token query...");
      LGHttpData http = new LGHttpData();
      LGData data = new LGData("data");
      data.nodeAdd("session");
      data.attrAddStr("session.hsh",m_hsh);
      data.attrAddStr("session.sid",m_sid);
      data.attrAddStr("session.key",m_key);
      data.nodeAdd("user");
      data.attrAddInt("user.id",m_id);
      // The token query sends the session identity, user id, project, vendor, interface language
      // and URL-encoded token.
      data.attrAddStr("user.guest","0");
      data.attrAddStr("user.project", LGApplication.app().project());
      data.attrAddStr("user.code", LGApplication.app().vendor());
      data.attrAddStr("user.language", LGLocalizator.language());
      data.attrAddStr("user.token", LGCommon.urlEncode(token));
      
      http.headerAddStandart();
      // The request is sent on a new LGHttpData outside the pools, and onTokenQuery receives the
      // answer.
      http.queryData("https://auth.portal.example/social/push.php", data, onTokenQuery);
    }

    protected void onTokenQuery(LGEvent e) {
      // The result is only logged. A transport error cancels the HTTP object and leaves the
      // session unchanged.
      LGHttpData http = (LGHttpData)e.m_data;
      if(e.isError()) {
        http.cancel();
        logMsg("token query failed - connection error");
        return;
      }
      LGData data = http.responseData();
      // The whole response is logged as text; no field is read from it.
      logMsg("token query complete: " + data.toString());
    }
  } // class LGSession
} // namespace SELSALIO.Modules.Session
