/*
 * Acts as the single application object of a Unity app. onCreate registers the first instance as a
 * static singleton together with the current root view and starts it. start then gathers device,
 * project and screen facts from Unity and the root, and creates the event manager. onStart builds
 * the other modules and subscribes to session, sleep, wake and escape events. While running,
 * onUpdate drives the modules with time-based throttling, static helpers build skin and prefab
 * paths from the cached device class, and sound and game options are kept in small per-session
 * text files.
 */
using System;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Common.Threads;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Bank;
using SELSALIO.Modules.Modal;

namespace SELSALIO.Modules
{
    /// <summary>
    /// Subclasses extend it through the virtual hooks onStart, onWake, onSleep and onEvent. Static
    /// state holds one instance at a time, so a second instance's onCreate returns false and leaves
    /// the first in place.
    /// </summary>
    public class LGApplication : LGObjectUpdate
    {
        ////////////////////////////////////////
        // uniq
        protected static string m_pathToImgPart1;
        /// <summary>
        /// Together with the field above, these three parts make up every skin path: the device
        /// folder, the resolution folder and an atlas-name suffix.
        /// </summary>
        protected static string m_pathToImgPart2;
        protected static string m_pathToImgPart3;
        /// <summary>
        /// Set by loadPathParts after its first run. Nothing in this class resets it, so the cached
        /// parts reflect the device flags as they were at the first path request.
        /// </summary>
        protected static bool m_pathToImgReady = false;
        /// <summary>
        /// start assigns platformAndroid to m_platform unconditionally; the other tags are not
        /// assigned anywhere in this class.
        /// </summary>
        public static string platformAndroid = "android";
        public static string platformIos = "ios";
        public static string platformWinphone = "winphone";
        public static string platformWeb = "web";
        public static string platformOsx = "osx";
        public static string platformWindows = "windows";
        /// <summary>
        /// Value of LGCommon.now at the previous escape handling. escape treats a new press less
        /// than 500 later as a double press.
        /// </summary>
        protected long LastHardBackPressed;
        ////////////////////////////////////////
        // uniq application
        private static LGApplication m_application = null;
        /// <summary>
        /// Captured from LGVRoot.current in onCreate. It supplies the project name, screen size,
        /// device and aspect flags, and the places where the navigator and modal manager are
        /// attached.
        /// </summary>
        private static LGVRoot m_root = null;
        ////////
        // system
        protected bool m_active = false;
        protected string m_friend = null;
        protected string m_device = null;
        protected string m_os = null;
        protected string m_vendor = null;
        protected string m_name = null;
        protected string m_project = null;
        protected string m_platform = null;
        protected string m_version = null;
        protected int m_width = 0;
        protected int m_height = 0;
        /// <summary>
        /// m_sound and m_gameOption mirror the per-session files written by saveUser and are
        /// reloaded by readUser.
        /// </summary>
        protected bool m_remember = true;
        protected bool m_sound = true;
        protected bool m_gameOption = true;
        /// <summary>
        /// Per-user launch counter, loaded from a file and incremented in onSessionOpen.
        /// </summary>
        protected int m_launchCount;
        // device
        protected bool m_phone = false;
        protected bool m_pad = false;
        protected bool m_pc = false;
        // resolution
        protected bool m_ld = false;
        protected bool m_sd = false;
        protected bool m_hd = false;
        // аспект широкий/длинный
        protected bool m_long = false;
        protected bool m_lockBackButton;
        ////////
        // user data
        public string m_nick;
        public string m_last;
        public string m_login;
        public string m_password;
        ////////
        // module
        protected LGLocalizator m_localizator = null;
        protected LGEventManager m_manager = null;
        protected LGStorage m_storage = null;
        protected LGContact m_contact = null;
        protected LGSession m_session = null;
        protected LGBank m_bank = null;
        protected LGGameCenter m_gameCenter = null;
        protected LGSocial m_social = null;
        protected LGTracker m_tracker = null;
        ////////
        // navigator
        protected LGVNavigator m_navigator = null;
        protected LGVModalManager m_modalmanager = null;
        ////////
        // thread
        protected LGThread m_thread = null;
        ////////
        // update setting
        private long deltaTimeForStorage = 400;//== 2.5 times per sec
        private long prevTimeForStorage;

        private long deltaTimeForSession = 500;//== 2 times per sec
        private long prevTimeForSession;

        /// <summary>
        /// The device strings stay null until start runs, so isEmulator would throw a
        /// NullReferenceException if it were called before start.
        /// </summary>
        public LGApplication()
            : base()
        {
            m_uniqueName = "app";

            m_active = false;

            m_friend = null;
            m_device = null;
            m_os = null;
            m_vendor = null;
            m_name = null;
            m_project = null;
            m_platform = null;
            m_version = null;
            m_width = 0;
            m_height = 0;
            m_pad = false;
            m_phone = false;
            m_pc = false;
            m_ld = false;
            m_sd = false;
            m_hd = false;

            m_localizator = null;
            m_manager = null;
            m_storage = null;
            m_contact = null;
            m_session = null;
            m_bank = null;
            m_gameCenter = null;
            m_social = null;
            m_navigator = null;
            m_modalmanager = null;
        }

        //uniq
        public static LGApplication app()
        {
            // Returns the instance recorded in onCreate. It is null before creation and again
            // after onDestroy, and the static path helpers dereference it.
            return m_application;
        }

        //uniq
        public static LGVRoot root()
        {
            return m_root;
        }

        ///////////////////////////////////
        // life
        protected override bool onCreate()
        {
            // Returns false for any instance after the first, leaving the existing singleton
            // untouched. Otherwise it records the root and itself in the statics before calling
            // start(1, 10), because start and onStart read both of them through root() and m_root.
            UnityEngine.Debug.Log("\nstart application\n\n");
            if (m_application != null)
            {
                return false;
            }

            m_root = LGVRoot.current;
            m_application = this;

            start(1, 10);
            return true;
        }

        /////////////////////////
        // project name
        public string companyPrefix
        {
            get
            {
                // Maps the id from project() to a reverse-domain prefix: two specific ids each get
                // their own prefix, and any other id, including null, gets the default.
                if (project() == "46") return "org.dalroto";
                if (project() == "47") return "ru.galvira.lg";
                return "ru.galvira";
            }
        }

        /////////////////////////////////
        // url
        public string urlAward(int aid)
        {
            // Only isPhone is tested, so pads, PCs and unclassified devices all get the 240-size
            // image. The result of LGCommon.getRndWord(6) is appended as the query string.
            string url = app().isPhone()
                             ? "http://img.galvira.example/apple/award/iphone/award_" + aid.ToString() + "_120.png?" + LGCommon.getRndWord(6)
                             : "http://img.galvira.example/apple/award/ipad/award_" + aid.ToString() + "_240.png?" + LGCommon.getRndWord(6);

            return url;
        }

        /// <summary>
        /// Same scheme as urlAward, keyed by gift id.
        /// </summary>
        public string urlGift(int gid)
        {
            string url = app().isPhone()
                             ? "http://img.galvira.example/apple/gift/iphone/gift_" + gid.ToString() + "_120.png?" + LGCommon.getRndWord(6)
                             : "http://img.galvira.example/apple/gift/ipad/gift_" + gid.ToString() + "_240.png?" + LGCommon.getRndWord(6);

            return url;
        }

        ////////////////////
        // path to atlas

        protected static void loadPathParts()
        {
            // Starts from phone/sd with no suffix, then switches pads to the tablet folder with
            // the _tab suffix. In every branch the resolution folder ends up as sd. Phone is
            // tested before pad, so a root reporting both gets the phone parts. app() must already
            // be set.
            m_pathToImgPart1 = "phone";
            m_pathToImgPart2 = "sd";
            m_pathToImgPart3 = string.Empty;

            if (app().isPhone())
            {
                m_pathToImgPart1 = "phone";
                if (app().isLD())
                    m_pathToImgPart2 = "sd";
                else if (app().isSD())
                    m_pathToImgPart2 = "sd";
                else if (app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if (app().isPad())
            {
                m_pathToImgPart1 = "tablet";
                m_pathToImgPart3 = "_tab";
                if (app().isLD())
                    m_pathToImgPart2 = "sd";
                else if (app().isSD())
                    m_pathToImgPart2 = "sd";
                else if (app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if (app().isPc())
            {
                m_pathToImgPart1 = "phone";
                m_pathToImgPart2 = "sd";
                m_pathToImgPart3 = string.Empty;
            }

            m_pathToImgReady = true;
        }

        public static string getPathToAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            // Example: on a pad this yields Skins/tablet/sd/atlas/common_sd_atlas_tab, and on a
            // phone Skins/phone/sd/atlas/common_sd_atlas.
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        /// <summary>
        /// The atlas helpers below differ only in the file stem placed between atlas/ and the
        /// resolution part.
        /// </summary>
        public static string getPathToAtlas2()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common2_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToAtlas3()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common3_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToNardiAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/nardi_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToRusDeckAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/rus_deck_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToGameAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/game_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToBgAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            // Here _bg sits between the resolution part and _atlas, so a phone gets
            // Skins/phone/sd/atlas/common_sd_bg_atlas.
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_bg_atlas" + m_pathToImgPart3;
        }

        public static string getPathToSliceAtlas()
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_slice_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        /// <summary>
        /// Images carry no suffix. Example: a phone with name x gives Skins/phone/sd/img/x.
        /// </summary>
        public static string getPathToImg(string name)
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/img/" + name;
        }

        /// <summary>
        /// The result is the tablet sd folder on every device. The lazy load only warms the shared
        /// cache and does not change the returned path.
        /// </summary>
        public static string getPathToUniImg(string name)
        {
            if (!m_pathToImgReady)
            {
                loadPathParts();
            }
            return @"Skins/tablet/sd/img/" + name;
        }

        /// <summary>
        /// Example: a pad with name a.png gives Skins/tablet/sd/img/projects/a.png.
        /// </summary>
        public static string getPathToProjectsImg(string name)
        {
            return getPathToImg(@"projects/" + name);
        }

        public static string getPathToFlag(string name)
        {
            return getPathToImg(@"flags/" + name);
        }

        /// <summary>
        /// Unlike the atlas helpers, this reads the device flags live through app() on every call
        /// and adds an aspect folder, long or wide. A PC always gets phone/long/, and a device that
        /// is none of the three gets plain Prefab/ plus the name. Example: a long phone with name X
        /// gives Prefab/phone/long/X.
        /// </summary>
        public static string getPathToPrefab(string name)
        {
            string path = @"Prefab/";
            if (app().isPhone())
            {
                path += "phone/";
                if (app().isLong())
                {
                    path += "long/";
                }
                else
                {
                    path += "wide/";
                }
            }
            else if (app().isPad())
            {
                path += "tablet/";
                if (app().isLong())
                {
                    path += "long/";
                }
                else
                {
                    path += "wide/";
                }
            }
            else if (app().isPc())
            {
                path += "phone/long/";
            }
            return path + name;
        }

        ////////////////////////////////
        // system_info
        public bool isActive()
        {
            return m_active;
        }

        /// <summary>
        /// Returns true when the device string contains Desktop or the OS string contains OS X or
        /// Windows. Both strings are set in start.
        /// </summary>
        public bool isEmulator()
        {
            if (m_device.Contains("Desktop"))
            {
                return true;
            }
            if (m_os.Contains("OS X") || m_os.Contains("Windows"))
            {
                return true;
            }
            return false;
        }

        public string friend()
        {
            return m_friend;
        }

        public string device()
        {
            return m_device;
        }

        public string os()
        {
            return m_os;
        }

        public string vendor()
        {
            return m_vendor;
        }

        public string name()
        {
            return m_name;
        }

        public string project()
        {
            return m_project;
        }

        public string platform()
        {
            return m_platform;
        }

        public string version()
        {
            return m_version;
        }

        /// <summary>
        /// Reads through the singleton rather than this. Example: device D, os O, name N and
        /// version 1 give [D].[O].[N 1].
        /// </summary>
        public string system()
        {
            return "[" + app().device() + "].[" + app().os() + "].[" + app().name() + " " + app().version() + "]";
        }

        public int launchCount()
        {
            return m_launchCount;
        }

        public bool isPhone()
        {
            return m_phone;
        }

        public bool isPad()
        {
            return m_pad;
        }

        public bool isPc()
        {
            return m_pc;
        }

        public bool isLD()
        {
            return m_ld;
        }

        public bool isSD()
        {
            return m_sd;
        }

        public bool isHD()
        {
            return m_hd;
        }

        public bool isLong()
        {
            return m_long;
        }

        public int width()
        {
            return m_width;
        }

        public int height()
        {
            return m_height;
        }

        public LGLocalizator localizator()
        {
            return m_localizator;
        }

        public LGStorage storage()
        {
            return m_storage;
        }

        public LGContact contact()
        {
            return m_contact;
        }

        public LGSession session()
        {
            return m_session;
        }

        public LGBank bank()
        {
            return m_bank;
        }

        public LGGameCenter gameCenter()
        {
            return m_gameCenter;
        }

        public LGSocial social()
        {
            return m_social;
        }

        public LGTracker tracker()
        {
            return m_tracker;
        }

        public LGVNavigator navigator()
        {
            return m_navigator;
        }

        public LGVModalManager modalmanager()
        {
            return m_modalmanager;
        }

        /////////////////////
        // system

        public void lockBackButton()
        {
            // The lock is only stored here and reported by isBackButtonLock; start clears it.
            m_lockBackButton = true;
        }

        public void unlockBackButton()
        {
            m_lockBackButton = false;
        }

        /// <summary>
        /// Reports the flag set by lockBackButton and cleared by unlockBackButton or by start.
        /// </summary>
        public bool isBackButtonLock()
        {
            return m_lockBackButton;
        }

        //////////////////////
        // life
        public override bool start(long period, long delay)
        {
            // If the base start fails, returns false before any setup happens. Otherwise the
            // device, project and screen fields are filled in before onStart and wake run.
            if (!base.start(period, delay))
            {
                logMsg("start failed");
                return false;
            }

            logMsg("start...");

            // Removes these cache folders on every start, so each run begins without earlier
            // downloaded awards, presents or avatars.
            LGFile.deleteDir("awards/");
            LGFile.deleteDir("presents/");
            LGFile.deleteDir("avatars/");

            // Keeps the screen from dimming or locking while the app runs.
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

            ////////
            // system
            m_friend = string.Empty;
            // Joins device type, model and name with spaces; isEmulator searches this string for
            // Desktop.
            m_device = UnityEngine.SystemInfo.deviceType.ToString() + " "
                + UnityEngine.SystemInfo.deviceModel + " "
                + UnityEngine.SystemInfo.deviceName; ;
            m_os = UnityEngine.SystemInfo.operatingSystem;
            // Holds Unity's deviceUniqueIdentifier.
            m_vendor = UnityEngine.SystemInfo.deviceUniqueIdentifier;
            logMsg("device " + m_device);
            logMsg("os " + m_os);
            logMsg("vendor " + m_vendor);
            logMsg("language " + LGLocalizator.language());

            ////////
            // project
            m_version = LGConfig.versionByProject(root().ProjectName);
            // Version, display name and id are looked up in LGConfig by the root's project name.
            // m_version also becomes part of the launch-count file path.
            m_version = LGConfig.versionByProject(root().ProjectName);
            m_name = LGConfig.projectNameByProject(root().ProjectName);
            m_project = LGConfig.projectIdByProject(root().ProjectName);

            m_platform = platformAndroid;

            logMsg("project " + m_name + "/" + m_project);
            logMsg("version " + m_version);

            ////////////
            // screen
            m_width = (int)root().ResultWidth();
            // Screen size and device class come from the root; the if-chains below log only the
            // first flag that is true in each group.
            m_height = (int)root().ResultHeight();
            m_pad = root().isPad();
            m_phone = root().isPhone();
            m_pc = root().isPc();
            m_ld = root().isLD();
            m_sd = root().isSD();
            m_hd = root().isHD();

            if (m_phone)
            {
                logMsg("for phone");
            }
            else if (m_pad)
            {
                logMsg("for pad");
            }
            else if (m_pc)
            {
                logMsg("for pc");
            }

            if (m_ld)
            {
                logMsg("resolution ld");
            }
            else if (m_sd)
            {
                logMsg("fresolution sd");
            }
            else if (m_hd)
            {
                logMsg("resolution hd");
            }

            m_long = root().isLong();
            if (m_long)
            {
                logMsg("device is long");
            }
            else
            {
                logMsg("device is short");
            }

            // Every start begins with the back button unlocked.
            m_lockBackButton = false;

            // The event manager is created and started with argument 10 before m_active is set and
            // before onStart subscribes to events.
            m_manager = new LGEventManager();
            m_manager.create();
            m_manager.start(10);

            m_active = true;

            // wake must follow onStart: it calls m_gameCenter.wake and m_tracker.trackLaunch, and
            // both objects are only created there.
            onStart();

            wake(null);

            logMsg("start ok");
            return true;
        }

        /// <summary>
        /// Creates the modules in this order. The bank gets no create call, game center is set up
        /// through initGameCenter, social through start, and the tracker through trackInit. The
        /// navigator and modal manager attach to places on the root. An override that skips
        /// base.onStart leaves these fields null, and onUpdate and wake then throw.
        /// </summary>
        public virtual void onStart()
        {
            m_localizator = new LGLocalizator();
            m_localizator.create();
            m_storage = new LGStorage();
            m_storage.create();
            m_contact = new LGContact();
            m_contact.create();
            m_session = new LGSession();
            m_session.create();
            m_bank = new LGBank();
            m_gameCenter = new LGGameCenter();
            m_gameCenter.initGameCenter();
            m_social = new LGSocial();
            m_social.start();
            m_tracker = new LGTracker();
            m_tracker.trackInit();

            m_navigator = new LGVNavigator(m_root.NavigatorPlace);
            m_navigator.create();
            m_modalmanager = new LGVModalManager(m_root.ModalPlace);
            m_modalmanager.create();

            // Schedules a repeating named event (arguments 0, 5000 and 1000) whose deliveries go
            // to the virtual onEvent hook.
            eventSchedule("zxcv", 0, 5000, 1000, this);
            eventSign("zxcv", onEvent);
            eventSign(LGSession.eventOpen, onSessionOpen);
            eventSign(LGSession.eventClose, onSessionClose);
            eventSign(LGEventManager.eventSleep, sleep);
            eventSign(LGEventManager.eventWake, wake);
            eventSign("escape", escape);
        }

        public override void destroy()
        {
            // Detaches every handler before the base teardown runs onDestroy.
            eventUnsignAll();

            base.destroy();
        }

        /// <summary>
        /// Destroys the modules that exist, so a partial start is tolerated. Game center, social
        /// and tracker receive no destroy call here.
        /// </summary>
        protected override void onDestroy()
        {
            if (m_navigator != null)
            {
                m_navigator.destroy();
                m_navigator = null;
            }
            if (m_modalmanager != null)
            {
                m_modalmanager.destroy();
                m_modalmanager = null;
            }
            if (m_bank != null)
            {
                m_bank.destroy();
                m_bank = null;
            }
            if (m_storage != null)
            {
                m_storage.destroy();
                m_storage = null;
            }
            if (m_contact != null)
            {
                m_contact.destroy();
                m_contact = null;
            }
            if (m_session != null)
            {
                m_session.destroy();
                m_session = null;
            }
            if (m_manager != null)
            {
                m_manager.destroy();
                m_manager = null;
            }
            if (m_localizator != null)
            {
                m_localizator.destroy();
                m_localizator = null;
            }

            // The singleton is cleared last, so app() still resolves while the modules above are
            // being destroyed.
            m_application = null;
        }

        /// <summary>
        /// Empty hook for the scheduled event subscribed in onStart.
        /// </summary>
        public virtual void onEvent(object o)
        {
        }

        /// <summary>
        /// Runs at the end of start and again on every eventWake. It starts clearing the HTTP
        /// cache, marks the app active, resumes the update loop, lets subclasses react through
        /// onWake, then reports a launch to the tracker.
        /// </summary>
        public void wake(LGEvent e)
        {
            logMsg("wake...");
            BestHTTP.Caching.HTTPCacheService.BeginClear();
            m_active = true;
            resume();
            onWake();

            // Subscribes for the game center auth event; onGameCenterAuth unsubscribes on the
            // first delivery, so each wake listens for one event.
            eventSign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);
            m_gameCenter.wake();
            m_tracker.trackLaunch();

            logMsg("wake ok");
        }

        /// <summary>
        /// Handles back presses in priority order. While a wait modal shows, only a repeat press
        /// quits. Otherwise the topmost LGVModal gets the press. Otherwise a repeat press goes to
        /// the navigator as a double press. Otherwise, with more than two scenes, the navigator
        /// steps back. Failing all of these, the exit modal opens.
        /// </summary>
        public void escape(LGEvent e)
        {
            UnityEngine.Debug.Log("3");
            long now = LGCommon.now();
            // Example: presses at 1000 and then 1300 while the wait modal is up. The second gives
            // 300, which is below 500, so the app quits; a single press does nothing.
            if (app().modalmanager().isModalWaitShow())
            {
                if (now - LastHardBackPressed < 500)
                {
                    UnityEngine.Debug.LogWarning("Here can be Application Exit");
                    UnityEngine.Application.Quit();
                }
            }

            else if (app().modalmanager().isModalShow(typeof(LGVModal)))
            {
                // The last index, modalCount minus one, is treated as the topmost modal.
                m_modalmanager.modal(app().modalmanager().modalCount() - 1).onHardBackButtonPress();
            }
            else if (now - LastHardBackPressed < 500)
                m_navigator.onDoubleHardBackButtonPress();
            else if (app().navigator().sceneCount() > 2)
            {
                m_navigator.onHardBackButtonPress();
            }
            else
            {
                m_modalmanager.modalShow("LGVModalExit", true);
            }
            LastHardBackPressed = now;
        }
        /// <summary>
        /// One-shot handler: it only detaches itself, pairing with the subscription made in wake.
        /// </summary>
        void onGameCenterAuth(LGEvent e)
        {
            eventUnsign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);
        }
        public virtual void onWake()
        {
        }

        /// <summary>
        /// Mirrors wake in reverse: the app is marked inactive and subclasses react through onSleep
        /// before the loop pauses, and game center sleeps last.
        /// </summary>
        public void sleep(LGEvent e)
        {
            logMsg("sleep...");
            m_active = false;
            onSleep();
            pause();
            m_gameCenter.sleep();
            logMsg("sleep ok");
        }

        public virtual void onSleep()
        {
        }

        /// <summary>
        /// Returns an empty string when game center is missing or not yet initialised, otherwise
        /// the player id.
        /// </summary>
        public string gcId()
        {
            if (gameCenter() == null) return string.Empty;
            if (!gameCenter().isInit()) return string.Empty;
            return gameCenter().playerId();
        }

        /// <summary>
        /// The manager and contacts update on every call, storage and session only after their
        /// intervals, then the navigator and modal manager. Storage example: last run at 1000, a
        /// call at 1300 skips it, while a call at 1400 runs it and records 1400. Time left over
        /// beyond the interval is not carried forward.
        /// </summary>
        protected override void onUpdate(long now)
        {
            m_manager.update();
            m_contact.update();

            if (now - prevTimeForStorage >= deltaTimeForStorage)
            {
                prevTimeForStorage = now;
                m_storage.update();
            }
            if (now - prevTimeForSession >= deltaTimeForSession)
            {
                prevTimeForSession = now;
                m_session.update();
            }

            m_navigator.update();
            m_modalmanager.update();
        }

        /// <summary>
        /// Does nothing when the open event reports an error.
        /// </summary>
        protected void onSessionOpen(LGEvent e)
        {
            if (e.isError())
            {
                return;
            }

            LGFileString file = new LGFileString();
            // The path includes the version and the user id, so each user has a separate counter
            // per version, and a new version starts counting from zero.
            if (file.load("userData" + m_version + "/" + LGMUser.lgMe().m_id + "/launchCount"))
            {
                string content = file.contentString();
                m_launchCount = LGCommon.stringToInt(content);
            }
            else
            {
                m_launchCount = 0;
            }

            // Example: a file holding 4 gives 5, which is then saved back as 5.
            m_launchCount++;
            file.contentStringSet(m_launchCount.ToString());
            file.save("userData" + m_version + "/" + LGMUser.lgMe().m_id + "/launchCount");

            // Contacts are reopened for the current user, with true as the second argument, and
            // their info is requested once the counter is stored.
            m_contact.reopen(LGMUser.lgMe().m_id, true);
            m_contact.info();
        }

        /// <summary>
        /// On success, pops back to the LGSEnter scene. On error, hides all modals and the wait
        /// modal, then passes LGSLogonLast and LGSEnter with LGSFatal to scenePopToAndPush.
        /// Contacts are closed in both cases.
        /// </summary>
        protected void onSessionClose(LGEvent e)
        {
            bool ok = !e.isError();

            if (ok)
            {
                string[] popName = { "LGSEnter", };
                app().navigator().scenePopTo(popName);
            }
            else
            {
                logMsg("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
                logMsg("<color=#FFFF00>Fatal</color>");
                logMsg("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");

                string[] popFromName = { "LGSLogonLast", "LGSEnter", };
                app().modalmanager().modalHideAll();
                app().modalmanager().modalWaitHide(true);
                app().navigator().scenePopToAndPush(popFromName, "LGSFatal");
            }

            m_contact.close();
        }

        //////////////////////
        // option

        public bool remember()
        {
            return m_remember;
        }

        public void setRemember(bool r)
        {
            m_remember = r;
        }

        public bool sound()
        {
            // Re-reads both files on every call, so an in-memory value that setSound did not save
            // would be replaced by what is on disk.
            readUser();
            return m_sound;
        }

        public void setSound(bool r)
        {
            m_sound = r;
            saveUser();
        }

        //////////////////////
        // user setting
        public void readUser()
        {
            // The files store inverted flags: 1 means off and any other parsed value means on.
            // Example: a file holding 1 sets m_sound to false. Paths are keyed by session id, so
            // each session id has its own settings.
            string url = "userData/user" + app().session().id() + "/sound";
            LGFileString file = new LGFileString();
            file.load(url);
            string content = file.contentString();
            m_sound = !(LGCommon.stringToInt(content) == 1);

            url = "userData/user" + app().session().id() + "/option";
            file = new LGFileString();
            file.load(url);
            content = file.contentString();
            m_gameOption = !(LGCommon.stringToInt(content) == 1);
        }

        /// <summary>
        /// Writes 0 for on and 1 for off. Both files are rewritten on each call, so setSound also
        /// saves the current in-memory game option, and setGameOption saves the current sound
        /// value.
        /// </summary>
        public void saveUser()
        {
            string url = "userData/user" + app().session().id() + "/sound";
            LGFileString file = new LGFileString();
            file.contentStringSet(m_sound == true ? "0" : "1");
            file.save(url);

            url = "userData/user" + app().session().id() + "/option";
            file = new LGFileString();
            file.contentStringSet(m_gameOption == true ? "0" : "1");
            file.save(url);
        }

        /// <summary>
        /// Re-reads both files before returning, like sound.
        /// </summary>
        public bool gameOption()
        {
            readUser();
            return m_gameOption;
        }

        public void setGameOption(bool r)
        {
            m_gameOption = r;
            saveUser();
        }
    }
}
