/*
 * Keeps a stack of scene blueprints under scenePlace, whose top is the current scene, and
 * navigates by pushing, popping or rewinding that stack. Public calls resolve a name through
 * SceneNomByName and then run one of three kinds of transition. An animated one uses LGVAnimBase
 * components that Update advances until the onAnim*End callbacks finish it. A no-anim one fires
 * the hide and show callbacks at once, and a silent one skips them. onCreate must run first, since
 * it builds the stack and pushes the app-load scene that the Peek calls depend on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common;
using SELSALIO.Modules.Session;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game;

namespace SELSALIO.Modules.Navigator
{
  public class LGVNavigator : LGObjectUpdate
  {
    /// <summary>
    /// Parent of every blueprint; the sibling order under it decides which scene draws on top.
    /// </summary>
    public RectTransform scenePlace;
    /// <summary>
    /// The top is the current scene; a scene covered by a push is deactivated and switched back on
    /// when a back transition reaches it.
    /// </summary>
    protected Stack<LGVSceneBlueprint> sceneStack;
    /// <summary>
    /// Running transitions; Update passes each one's index to its onAnimFin, which removes it from
    /// this list.
    /// </summary>
    protected List<LGVAnimBase> animations;
    /// <summary>
    /// Request saved when SceneNomByName starts a download; onSceneAssetLoad replays method 1 as
    /// gotoScene and method 2 as gotoSceneNoAnim.
    /// </summary>
    protected string pendingScene;
    protected System.Object pendingContext;
    protected int pendingMethod;
    protected bool m_disableAnimations;

    [SerializeField]
    public float AnimDuration = 0.3f;

    public LGVNavigator(RectTransform place) {
      scenePlace = place;
    }

    protected override bool onCreate()
    {
      // Called by hand; Awake must come first so the stack and animation list exist before Start
      // pushes the app-load scene.
      Awake();
      Start();

      start(1, 10);
      // Sleep and wake events reach only the scene on top of the stack.
      eventSign(LGSession.eventSleep, onSleep);
      eventSign(LGSession.eventWake, onWake);
      eventSign(LGSession.eventSleepTry, onSleepTry);
      eventSign(LGSession.eventWakeTry, onWakeTry);

      eventSign(LGEventManager.eventSleep, onAppSleep);
      eventSign(LGEventManager.eventWake, onAppWake);
      return true;
    }

    protected void onWake(LGEvent e) {
      sceneStack.Peek().scene.wake();
    }

    protected void onSleep(LGEvent e) {
      sceneStack.Peek().scene.sleep();
    }

    protected void onWakeTry(LGEvent e) {
      sceneStack.Peek().scene.wakeTry();
    }

    protected void onSleepTry(LGEvent e) {
      sceneStack.Peek().scene.sleepTry();
    }

    protected void onAppWake(LGEvent e) {
      sceneStack.Peek().scene.appWake();
    }

    protected void onAppSleep(LGEvent e) {
      sceneStack.Peek().scene.appSleep();
    }

    /// <summary>
    /// Ignored while a transition runs; otherwise the top blueprint gets the message, which
    /// initDelegates routes to its scene, by default ending in sceneBack.
    /// </summary>
    public void onHardBackButtonPress() {
      if (animations.Count == 0) {
        sceneStack.Peek().sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hardBackButtonPress));
      }
    }

    public void onDoubleHardBackButtonPress() {
      LGApplication.app().modalmanager().modalShow("LGVModalExit", true);
    }
    #region Animation callbacks
    /// <summary>
    /// Destroy here removes only the finished LGVAnimBase component, and RemoveAt keeps the list
    /// matching the transitions still running.
    /// </summary>
    private void onAnimShowEnd(int i) {
      if (i >= 0) {
        LGVSceneBlueprint os = animations[i].gameObject.GetComponent<LGVSceneBlueprint>();
        os.scene.LGSceneShowEnd();
        GameObject.Destroy(animations[i]);
        animations.RemoveAt(i);
      }
    }

    /// <summary>
    /// A covered scene stays in the stack, so after hiding it is only deactivated.
    /// </summary>
    private void onAnimHideEnd(int i) {
      if (i >= 0) {
        LGVSceneBlueprint os = animations[i].gameObject.GetComponent<LGVSceneBlueprint>();
        os.scene.LGSceneHideEnd();

        GameObject.Destroy(animations[i]);
        animations.RemoveAt(i);

        os.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// A popped scene gets its destroy callback and then loses its whole blueprint GameObject.
    /// </summary>
    private void onAnimHideAndDestroyEnd(int i) {
      if (i >= 0) {
        LGVSceneBlueprint os = animations[i].gameObject.GetComponent<LGVSceneBlueprint>();
        os.scene.LGSceneHideEnd();

        GameObject.Destroy(animations[i]);
        animations.RemoveAt(i);

        os.scene.LGSceneDestroy();

        GameObject.Destroy(os.gameObject);
      }
    }
    #endregion //Animation callbacks

    private LGVSceneBlueprint loadSceneBlueprint(LGVObject dsp)
    {
      GameObject gob_prefab = dsp.instantiate();
      gob_prefab.transform.SetParent(scenePlace, false);

      LGVSceneBlueprint os = gob_prefab.GetComponent<LGVSceneBlueprint>();
      return os;
    }

    /// <summary>
    /// Instantiates the scene prefab and the blueprint named by its blueprintType, nests the scene
    /// under mainContentPlace and links the two; pushing and lifecycle calls are left to the
    /// caller.
    /// </summary>
    private LGVSceneBase loadScene(DeviceSpecificPrefabBase prefab, System.Object content)
    {
      GameObject gob_prefab = prefab.instantiate();
      LGVSceneBase scene = gob_prefab.GetComponent<LGVSceneBase>();
      LGVSceneBlueprint osbs = loadSceneBlueprint(scene.blueprintType);
      osbs.init();

      gob_prefab.name = prefab.name;
      gob_prefab.transform.SetParent(osbs.mainContentPlace, false);

      scene.content = content;
      scene.m_navigator = this;
      scene.blueprint = osbs;

      osbs.scene = scene;
      return scene;
    }

    /// <summary>
    /// Resolves a name case-insensitively: the not-found and app-load prefabs first, then m_scenes
    /// by lowercase key. A scene that LGAssetStorage must fetch starts a download, saves the
    /// request for onSceneAssetLoad and returns the downloading placeholder; any other unknown name
    /// gives sceneNotFound.
    /// </summary>
    private DeviceSpecificPrefabBase SceneNomByName(string name, System.Object context, int method)
    {
      string _name = name.ToLower();

      if (LGVPrefabStorage.current.sceneNotFound.name.ToLower() == _name)
        return LGVPrefabStorage.current.sceneNotFound;
      if (LGVPrefabStorage.current.sceneAppLoad.name.ToLower() == _name)
        return LGVPrefabStorage.current.sceneAppLoad;

      // An LGMTable game that ObriVio does not support is downloaded when storage offers it, even
      // if LGSGame is registered; otherwise the normal lookup follows.
      if(_name == "lgsgame" && (context is LGMTable) && !ObriVio.isSupportedGame((context as LGMTable).m_handle))
        if(LGAssetStorage.storage().hasAvailableGame((context as LGMTable).m_handle))
        {
          eventSign(LGAssetStorage.eventLoad, onSceneAssetLoad);
          pendingScene = name;
          pendingContext = context;
          pendingMethod = method;

          LGAssetStorage.storage().downloadGame((context as LGMTable).m_handle);
          return LGVPrefabStorage.current.sceneDownloading;
        }

      if (LGVPrefabStorage.current.m_scenes.ContainsKey(_name))
        return LGVPrefabStorage.current.m_scenes[_name];
      else
        if(LGAssetStorage.storage().hasAvailableScene(name))
        {
          eventSign(LGAssetStorage.eventLoad, onSceneAssetLoad);
          pendingScene = name;
          pendingContext = context;
          pendingMethod = method;

          LGAssetStorage.storage().downloadScene(name);
          return LGVPrefabStorage.current.sceneDownloading;
        }
        else
          return LGVPrefabStorage.current.sceneNotFound;
    }

    /// <summary>
    /// Runs only while the downloading placeholder is still on top, so a load that arrives after
    /// the user moved on is ignored. The placeholder is popped without animation and the saved call
    /// repeats, resolving the name again.
    /// </summary>
    private void onSceneAssetLoad(LGEvent e)
    {
      eventUnsign(LGAssetStorage.eventLoad, onSceneAssetLoad);

      if (sceneStack.Peek().name != LGVPrefabStorage.current.sceneDownloading.name)
        return;

      if(pendingMethod == 1)
      {
        backSceneNoAnimInternal();
        gotoScene(pendingScene, pendingContext);
      }
      else if(pendingMethod == 2)
      {
        backSceneNoAnimInternal();
        gotoSceneNoAnim(pendingScene, pendingContext);
      }
      else if(pendingMethod == 3)
      {
        
      }
    }

    #region protected
    /// <summary>
    /// Removes every LGVAnimBase from a blueprint so Update never finishes a stale transition on
    /// it. DestroyImmediate matters here: callers add a new animation next and read it back with
    /// GetComponent, which would still find a component that Destroy had only queued.
    /// </summary>
    protected void clearSceneFromAnim(LGVSceneBlueprint os)
    {
      LGVAnimBase[] anims = os.GetComponents<LGVAnimBase>();
      for(int i = anims.Length - 1; i >= 0; i--)
      {
        anims[i].lgStop();
        animations.Remove(anims[i]);
        //drop all anims
        GameObject.DestroyImmediate(anims[i]);
      }
    }

    /// <summary>
    /// Animated pop that needs at least two scenes: the top gets hideAnim and is destroyed when it
    /// ends, and the one below gets showAnim; with one scene it logs and returns null.
    /// </summary>
    protected LGVSceneBlueprint backSceneInternal(Type showAnim, Type hideAnim, float AnimLength)
    {
      // Zero or negative lengths become the smallest positive float.
      if (AnimLength <= 0.0f) AnimLength = Single.Epsilon;

      if (sceneStack.Count > 1)
      {  
        LGVSceneBlueprint h_os = sceneStack.Pop();
        clearSceneFromAnim(h_os);
        h_os.gameObject.AddComponent(hideAnim);
        LGVAnimBase h_anim = h_os.gameObject.GetComponent<LGVAnimBase>();
        h_anim.length = AnimLength;
        h_anim.onAnimFin = onAnimHideAndDestroyEnd;
        animations.Add(h_anim);
        h_anim.lgStart();
        h_os.scene.LGSceneHideBegin();
        
        LGVSceneBlueprint s_os = sceneStack.Peek();
        // Reactivated because it was switched off when it was covered.
        s_os.gameObject.SetActive(true);

        clearSceneFromAnim(s_os);
        s_os.gameObject.AddComponent(showAnim);
        LGVAnimBase s_anim = s_os.gameObject.GetComponent<LGVAnimBase>();
        s_anim.length = AnimLength;
        s_anim.onAnimFin = onAnimShowEnd;
        animations.Add(s_anim);

        s_anim.lgStart();
        s_os.scene.LGSceneShowBegin();

        return s_os;
      }
      else
      {
        Debug.LogError("scene count < 2");
        return null;
      }
    }

    /// <summary>
    /// Same pop, with the hide, destroy and show callbacks all run at once.
    /// </summary>
    protected LGVSceneBlueprint backSceneNoAnimInternal()
    {
      if (sceneStack.Count > 1)
      {
        LGVSceneBlueprint h_os = sceneStack.Pop();

        clearSceneFromAnim(h_os);
        h_os.scene.LGSceneHideBegin();
        h_os.scene.LGSceneHideEnd();

        h_os.scene.LGSceneDestroy();
        GameObject.Destroy(h_os.gameObject);
        
        LGVSceneBlueprint s_os = sceneStack.Peek();
        s_os.gameObject.SetActive(true);

        clearSceneFromAnim(s_os);
        s_os.scene.LGSceneShowBegin();
        s_os.scene.LGSceneShowEnd();
        return s_os;
      }
      else
      {
        Debug.LogError("scene count < 2");
        return null;
      }
    }

    /// <summary>
    /// Drops the top with only its destroy callback and leaves the new top inactive and unshown;
    /// rewinds use it for the scenes hidden under the current one.
    /// </summary>
    protected LGVSceneBlueprint backSceneSilentInternal()
    {
      if (sceneStack.Count > 1)
      {
        LGVSceneBlueprint h_os = sceneStack.Pop();
        
        clearSceneFromAnim(h_os);

        h_os.scene.LGSceneDestroy();
        GameObject.Destroy(h_os.gameObject);
        
        LGVSceneBlueprint s_os = sceneStack.Peek();

        clearSceneFromAnim(s_os);
        return s_os;
      }
      else
      {
        Debug.LogError("scene count < 2");
        return null;
      }
    }
    #endregion //protected

    #region public
    public LGVSceneBlueprint sceneBack() {
      if (m_disableAnimations)
        return backSceneNoAnimInternal();
      else
        return backSceneInternal(typeof(LGVAnimNoAnim), typeof(LGVAnimFromCenterToRight), AnimDuration);
    }
    #endregion //public

    private void UntBackSceneEvent()
    {
      sceneBack();
    }

    /// <summary>
    /// Animated push: the old top stays in the stack with hideAnim ending in onAnimHideEnd, and the
    /// new scene is loaded, pushed and given showAnim.
    /// </summary>
    protected LGVSceneBlueprint gotoSceneInternal(DeviceSpecificPrefabBase prefab, Type showAnim, Type hideAnim, float AnimLength, System.Object content) {
      if (AnimLength <= 0.0f) AnimLength = Single.Epsilon;

      if (sceneStack.Count > 0)
      {
        LGVSceneBlueprint os = sceneStack.Peek();
        clearSceneFromAnim(os);

        os.gameObject.AddComponent(hideAnim);
        LGVAnimBase h_anim = os.gameObject.GetComponent<LGVAnimBase>();
        h_anim.length = AnimLength;
        h_anim.onAnimFin = onAnimHideEnd;
        animations.Add(h_anim);

        h_anim.lgStart();
        os.scene.LGSceneHideBegin();
      }

      LGVSceneBase scene = loadScene(prefab, content);
      sceneStack.Push(scene.blueprint);

      scene.blueprint.gameObject.AddComponent(showAnim);
      LGVAnimBase s_anim = scene.blueprint.gameObject.GetComponent<LGVAnimBase>();
      s_anim.length = AnimLength;
      s_anim.onAnimFin = onAnimShowEnd;
      animations.Add(s_anim);

      // Name lookups read the blueprint name, so it gets the prefab name; LGSceneShowBegin cuts
      // the " scene" suffix off again for tracking.
      scene.blueprint.gameObject.name = scene.gameObject.name;
      scene.gameObject.name += " scene";

        //system callbacks
      scene.initDelegates();

      // If LGSceneCreate navigates again, this scene is no longer on top, and its show animation
      // and show callback never start.
      scene.LGSceneCreate();
      if (sceneStack.Peek() == scene.blueprint)
      {
        if(s_anim != null)
        {
          s_anim.lgStart();
          scene.LGSceneShowBegin();
        }
      }
      return scene.blueprint;
    }

    /// <summary>
    /// Push with only the create callback: the old top is just deactivated, and nothing is shown or
    /// animated.
    /// </summary>
    protected LGVSceneBlueprint gotoSceneSilentInternal(DeviceSpecificPrefabBase prefab, System.Object content) {
      if (sceneStack.Count > 0)
      {
        LGVSceneBlueprint os = sceneStack.Peek();
        clearSceneFromAnim(os);
        os.gameObject.SetActive(false);
      }

      LGVSceneBase scene = loadScene(prefab, content);
      sceneStack.Push(scene.blueprint);


      scene.blueprint.gameObject.name = scene.gameObject.name;
      scene.gameObject.name += " scene";

      scene.initDelegates();

      scene.LGSceneCreate();
      return scene.blueprint;
    }

    /// <summary>
    /// Push without animation: the old top gets both hide callbacks, then the new scene gets create
    /// and, if it is still on top, both show callbacks.
    /// </summary>
    protected LGVSceneBlueprint gotoSceneNoAnimInternal(DeviceSpecificPrefabBase prefab, System.Object content) {
      if (sceneStack.Count > 0)
      {
        LGVSceneBlueprint os = sceneStack.Peek();
        clearSceneFromAnim(os);
        os.scene.LGSceneHideBegin();
        os.scene.LGSceneHideEnd();
        os.gameObject.SetActive(false);
      }

      LGVSceneBase scene = loadScene(prefab, content);
      sceneStack.Push(scene.blueprint);

      //system callbacks
      scene.initDelegates();

      scene.blueprint.gameObject.name = scene.gameObject.name;
      scene.gameObject.name += " scene";

      scene.LGSceneCreate();
      if (sceneStack.Peek() == scene.blueprint) {
        scene.LGSceneShowBegin();
        scene.LGSceneShowEnd();
      }

      return scene.blueprint;
    }

    #region public
    public LGVSceneBlueprint gotoScene(string sceneName)
    {
      return gotoScene(sceneName, null);
    }

    public LGVSceneBlueprint gotoScene(string sceneName, System.Object content) {
      if (m_disableAnimations)
        return gotoSceneNoAnimInternal(SceneNomByName(sceneName, content, 2), content);
      else
        return gotoSceneInternal(SceneNomByName(sceneName, content, 1), typeof(LGVAnimFromRightToCenter), typeof(LGVAnimNoAnim), AnimDuration, content);
    }

    public LGVSceneBlueprint gotoSceneNoAnim(string sceneName)
    {
      return gotoSceneNoAnim(sceneName, null);
    }

    public LGVSceneBlueprint gotoSceneNoAnim(string sceneName, System.Object content) {
      return gotoSceneNoAnimInternal(SceneNomByName(sceneName, content, 2), content);
    }
    #endregion //public

    private void Awake() {
      sceneStack = new Stack<LGVSceneBlueprint>();
      animations = new List<LGVAnimBase>();
    }

    public override void destroy()
    {
      base.destroy();
    }

    protected override void onUpdate(long now)
    {
      Update();
    }

    private void Start() {
      gotoSceneNoAnimInternal(LGVPrefabStorage.current.sceneAppLoad, null);
    }

    /// <summary>
    /// Touches stay blocked while any transition runs. The loop counts down because a finish
    /// callback removes entry i, which leaves the lower indices not yet visited unchanged.
    /// </summary>
    private void Update() {
      if (animations.Count > 0)
      {
        LGVRoot.current.blockSceneTouch(true);
        for (int i = animations.Count - 1; i >= 0; i--) {
          if (animations[i].lgUpdate(Time.deltaTime))
          {
            if(animations[i].onAnimFin != null)
              animations[i].onAnimFin(i);
            else
              Debug.LogError("NO OnAnimFin");
          }
        }
             
      }
      else
        LGVRoot.current.blockSceneTouch(false);
    }

    public bool noAnimPlaying {
      get { return animations.Count == 0; }
    }

    public bool canDoBack() {
      return noAnimPlaying && !LGApplication.app().isBackButtonLock();
    }

    #region public
    /// <summary>
    /// Rewinds to the scene nearest the top whose name is in path, ignoring case; the Stack
    /// enumerator runs from top to bottom. No match, or a match already on top, does nothing.
    /// </summary>
    public void scenePopTo(string[] path) {
      List<string> scenename_list = new List<string>();
      foreach (string scene_in_list in path)
        scenename_list.Add(scene_in_list.ToLower());

      bool found = false;
      string scene_sub = string.Empty;
      IEnumerator enm = sceneStack.GetEnumerator();
      while (enm.MoveNext() == true) {
        LGVSceneBlueprint os_scene = (LGVSceneBlueprint)enm.Current;
        if (scenename_list.Contains(os_scene.name.ToLower())) {
          scene_sub = os_scene.name;
          found = true;
          break;
        }
      }

      // The current scene is set aside, the scenes above the target are dropped silently, and the
      // current scene is pushed back so sceneBack animates it out over the target. Example:
      // [Lobby, Room, Game, Profile] with {"lobby"} becomes [Lobby, Profile], and then Lobby is
      // shown.
      if (found && sceneStack.Peek().name != scene_sub) {
        LGVSceneBlueprint sc_cur = sceneStack.Pop();
        while (sceneStack.Peek().name != scene_sub && sceneStack.Count > 1) {
          backSceneSilentInternal();
        }
        sceneStack.Push(sc_cur);

        sceneBack();
      }
    }

    public void scenePopToAndPush(string[] path, string sceneToPush, System.Object content)
    {
      List<string> scenename_list = new List<string>();
      foreach (string scene_in_list in path)
        scenename_list.Add(scene_in_list.ToLower());

      bool found = false;
      string scene_sub = string.Empty;
      IEnumerator enm = sceneStack.GetEnumerator();
      while (enm.MoveNext() == true) {
        LGVSceneBlueprint os_scene = (LGVSceneBlueprint)enm.Current;
        if (scenename_list.Contains(os_scene.name.ToLower())) {
          scene_sub = os_scene.name;
          found = true;
          break;
        }
      }

      // If the target is already on top, this is a plain gotoScene.
      if (found && sceneStack.Peek().name == scene_sub) {
        gotoScene(sceneToPush, content);
      }
      else if (found) {
        LGVSceneBlueprint sc_cur = sceneStack.Pop();
        while (sceneStack.Peek().name != scene_sub && sceneStack.Count > 1) {
          backSceneSilentInternal();
        }

        // The new scene goes silently onto the target and the current one goes back on top;
        // SetAsLastSibling draws it over the new blueprint until sceneBack reveals that blueprint.
        // Example: [Lobby, Room, Game] with {"lobby"} and LGSBank gives [Lobby, LGSBank, Game],
        // then [Lobby, LGSBank].
        gotoSceneSilentInternal(SceneNomByName(sceneToPush, content, 3), content);
        sceneStack.Push(sc_cur);
        sc_cur.transform.SetAsLastSibling();

        sceneBack();
      }
    }

    public void scenePopToAndPush(string[] path, string sceneToPush)
    {
      scenePopToAndPush(path, sceneToPush, null);
    }

    /// <summary>
    /// Splits on '/'. One segment is a plain gotoScene. With more, LGSLobby is brought to the top,
    /// by rewinding to one in the stack or pushing a new one, and the first segment is not read.
    /// </summary>
    public void location(string path) {
      string[] path_exp = path.Split('/');
      if(path_exp.Length == 1)
      {
        gotoScene(path_exp[0]);
        return;
      }

      if(path_exp.Length > 1 && sceneStack.Peek().name.ToLower() != "lgslobby")
      {
        bool found = false;
        string lobby = string.Empty;
            IEnumerator enm = sceneStack.GetEnumerator();
            while (enm.MoveNext() == true) {
        LGVSceneBlueprint os_scene = (LGVSceneBlueprint)enm.Current;
        if (os_scene.name.ToLower() == "lgslobby") {
          lobby = os_scene.name;
          found = true;
          break;
        }
            }

            if (found) {
        LGVSceneBlueprint sc_cur = sceneStack.Pop();
        while (sceneStack.Peek().name != lobby && sceneStack.Count > 1) {
          backSceneSilentInternal();
        }
        sceneStack.Push(sc_cur);
        sceneBack();
            }
            else {
        gotoScene("LGSLobby");
            }
      }

      // Three segments open LGSRoom with an LGMRoom made of the second and third joined by a dot:
      // "x/a/b" gives "a.b".
      if(path_exp.Length == 3 && SceneNomByName("LGSRoom", null, 0) != LGVPrefabStorage.current.sceneNotFound)
        gotoScene("LGSRoom", new LGMRoom(path_exp[1] + "." + path_exp[2]));

      // Longer paths place the room silently under LGSGame, which gets the original path string as
      // content.
      if(path_exp.Length > 3)
      {
        if(SceneNomByName("LGSRoom", null, 0) != LGVPrefabStorage.current.sceneNotFound)
          gotoSceneSilentInternal(SceneNomByName("LGSRoom", new LGMRoom(path_exp[1] + "." + path_exp[2]), 3), new LGMRoom(path_exp[1] + "." + path_exp[2]));
        if(SceneNomByName("LGSGame", null, 0) != LGVPrefabStorage.current.sceneNotFound)
          gotoScene("LGSGame", path);
      }
    }

    public LGVSceneBase LastSceneInStack() {
      return sceneStack.Peek().scene;
    }

    public int sceneCount() {
      return sceneStack.Count;
    }
    #endregion //public
  }
}
