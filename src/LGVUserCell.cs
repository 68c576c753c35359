/*
 * Scroll cell for one user entry: SetItem casts the item to a user and passes it to the embedded
 * user view.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;

public class LGVUserCell : LGVScrollCell
{
	[SerializeField] protected LGVUser UserView;

	public override void SetItem(object Context)
	{
		base.SetItem(Context);
		UserView.setUser(Context as LGMUser, false);
	}
}
