/*
 * Gives toolbars the navigation-message members that scene blueprints wire up, and adds nothing
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules.Navigator;

public class LGVToolBarBase : LGVNavigationMessageClient
{
    public LGVToolBarBase()
        : base()
    {
    }

}
