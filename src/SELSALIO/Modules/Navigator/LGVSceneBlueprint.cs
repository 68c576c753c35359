/*
 * Layout wrapper around a scene: the navigator stacks these, parents the scene under
 * mainContentPlace, and passes navigation messages through onNavigationMessage, which forwards
 * them on.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Modules.Navigator
{
  public class LGVSceneBlueprint : LGVNavigationMessageClient
  {
    public RectTransform mainContentPlace;
    
    public RectTransform BG;
    [HideInInspector]
    public LGVSceneBase scene;

    public LGVSceneBlueprint() : base()
    {
    }

    public override void onNavigationMessage(LGVNavigationMessage message)
    {
      base.onNavigationMessage(message);
      sendNavigationMessage(message);
    }

    public virtual void init()
    {
    }
  }
}
