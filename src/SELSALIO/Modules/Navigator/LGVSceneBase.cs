/*
 * Base for the scene content components that the navigator creates, pushes and removes. Its public
 * LGScene* methods are the create, show, hide and destroy steps the navigator calls. Each one
 * calls a protected virtual hook that subclasses override, and some of them first add a side
 * effect of their own. Navigation messages from the blueprint are switched to virtual button
 * handlers, whose defaults call back into the navigator.
 */
using UnityEngine;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

namespace SELSALIO.Modules.Navigator
{
  public class LGVSceneBase : LGVNavigationMessageClient
  {
    /// <summary>
    /// Set by loadScene before LGSceneCreate; holds whatever the navigation call passed, such as an
    /// LGMTable, an LGMRoom, a path string or null.
    /// </summary>
    public System.Object content;
    [HideInInspector]
    public LGVNavigator m_navigator;
    [HideInInspector]
    public LGVSceneBlueprint blueprint;

    /// <summary>
    /// Blueprint prefab that loadScene instantiates to wrap this scene.
    /// </summary>
    [SerializeField]
    public LGVObject blueprintType;

    public LGVSceneBase() : base()
    {
    }

    protected virtual void onWake() {
    }

    protected virtual void onSleep() {
    }

    protected virtual void onWakeTry() {
    }

    protected virtual void onSleepTry() {
    }

    protected virtual void onAppWake() {
    }

    protected virtual void onAppSleep() {
    }

    /// <summary>
    /// The navigator calls these only on the top scene.
    /// </summary>
    public void wake() {
      onWake();
    }

    public void sleep() {
      onSleep();
    }

    public void wakeTry() {
      onWakeTry();
    }

    public void sleepTry() {
      onSleepTry();
    }

    public void appWake() {
      onAppWake();
    }

    public void appSleep() {
      onAppSleep();
    }

    //Navigator callbacks
    protected virtual void OnLGSceneCreate()
    {
      //do nothing dude
    }

    /// <summary>
    /// Called after the scene is pushed and its delegates are wired, so the hook may already
    /// navigate.
    /// </summary>
    public void LGSceneCreate()
    {
      OnLGSceneCreate();
    }

    protected virtual void OnLGSceneShowBegin()
    {
      //do nothing dude
    }

    public void LGSceneShowBegin()
    {

      
      // Tracks the object name up to the first space; the navigator renames the scene object to
      // the prefab name plus " scene", so "LGSBank scene" is tracked as "LGSBank".
      LGApplication.app().tracker().trackScreen(this.gameObject.name.Split(' ')[0]);

      OnLGSceneShowBegin();
    }

    protected virtual void OnLGSceneShowEnd()
    {
      
      //do nothing dude
    }

    public void LGSceneShowEnd()
    {
      OnLGSceneShowEnd();
    }

    protected virtual void OnLGSceneHideBegin()
    {

      //do nothing dude
    }

    public void LGSceneHideBegin()
    {
      // The modal manager is asked to hide LGVPickerBase modals before the subclass hook runs.
      LGApplication.app().modalmanager().modalHide(typeof(LGVPickerBase), true);
      OnLGSceneHideBegin();
    }


    protected virtual void OnLGSceneHideEnd()
    {
      //do nothing dude
    }

    public void LGSceneHideEnd()
    {
      OnLGSceneHideEnd();
    }

    protected virtual void OnLGSceneDestroy()
    {
      //do nothing dude
    }

    public void LGSceneDestroy()
    {
      // Event subscriptions are dropped before the hook runs and before the navigator destroys the
      // GameObject.
      eventUnsignAll();
      OnLGSceneDestroy();
    }

    //Unity callbacks...
    protected virtual void OnLGSceneAwake()
    {
      //do nothing dude
    }

    /// <summary>
    /// Unity runs Awake inside Instantiate for an active prefab, before loadScene sets content,
    /// m_navigator and blueprint, so OnLGSceneAwake cannot rely on them.
    /// </summary>
    private void Awake()
    {
      OnLGSceneAwake();
    }

    private void OnEnable()
    {
    }

    private void Start()
    {
    }

    #region Unity Per Frame Periodical Functions Block
    protected virtual void LGScUpdate()
    {
      //do nothing dude
    }

    private void Update()
    {
      LGScUpdate();
    }
    #endregion

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    #region Navigator callbacks
    /// <summary>
    /// Default for the hardware back button, reached through onNavigationMessage.
    /// </summary>
    public virtual void onHardBackButtonPress()
    {
      m_navigator.sceneBack();
    }

    protected virtual void onNavbarProfileButtonPress()
    {
      m_navigator.gotoScene("LGSProfile");
    }

    protected virtual void onNavbarBackButtonPress()
    {
      m_navigator.sceneBack();
    }

    protected virtual void onNavbarBankButtonPress()
    {
      m_navigator.gotoScene("LGSBank");
    }

    /// <summary>
    /// The award and gift scenes receive the current user from LGMUser.lgMe as content.
    /// </summary>
    protected virtual void onNavbarAwardButtonPress()
    {
      m_navigator.gotoScene("LGSUserAward", LGMUser.lgMe());
    }

    protected virtual void onNavbarGiftButtonPress()
    {
      m_navigator.gotoScene("LGSUserGift", LGMUser.lgMe());
    }

    protected virtual void onNavbarMessageButtonPress()
    {
      m_navigator.gotoScene("LGSContacts");
    }

    protected virtual void onNavbarInfoButtonPress()
    {
    }

    protected virtual void onNavbarOption1ButtonPress()
    {
    }

    protected virtual void onToolbarBankButtonPress()
    {
      m_navigator.gotoScene("LGSBank");
    }

    protected virtual void onToolbarProfileButtonPress()
    {
      m_navigator.gotoScene("LGSProfile");
    }

    protected virtual void onToolbarInfoButtonPress()
    {
      m_navigator.gotoScene("LGSHelp");
    }
    #endregion

    #region Blueprint callbacks
    /// <summary>
    /// Links both directions: the blueprint's sendToNavigationMessage feeds this scene's
    /// onNavigationMessage, and this scene's delegate feeds the blueprint's. The navigator calls it
    /// once per scene; a second call would add the handlers twice.
    /// </summary>
    public virtual void initDelegates() {
      blueprint.sendToNavigationMessage += new LGVNavigationMessageClient.NavigationMessageDelegate(onNavigationMessage);
      sendToNavigationMessage += new LGVNavigationMessageClient.NavigationMessageDelegate(blueprint.onNavigationMessage);
    }

    /// <summary>
    /// Message types without a case are ignored.
    /// </summary>
    public override void onNavigationMessage(LGVNavigationMessage message) {
      switch(message.type) {
        case LGVNavigationMessage.NavigationMessageType.backButtonPress: onNavbarBackButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.profileButtonPress: onNavbarProfileButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.bankButtonPress: onNavbarBankButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.awardButtonPress: onNavbarAwardButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.giftButtonPress: onNavbarGiftButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.messageButtonPress: onNavbarMessageButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.infoButtonPress: onNavbarInfoButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.option1ButtonPress: onNavbarOption1ButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.hardBackButtonPress: onHardBackButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.bankToolbarButtonPress: onToolbarBankButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.profileToolbarButtonPress: onToolbarProfileButtonPress();
          break;
        case LGVNavigationMessage.NavigationMessageType.infoToolbarButtonPress: onToolbarInfoButtonPress();
          break;
      }
    }
    #endregion
  }
}
