/*
 * Lists a user's awards as scroll cells under AwardsPlace. setUser uses an award list the user
 * already has, or shows a wait modal and requests the list from storage, with onAwardList
 * receiving the answer. Rebuilding is deferred: reloadData only sets a flag, and the next onUpdate
 * rebuilds the cells.
 */
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;

public class LGVUserAwardList : LGVObject
{
	[SerializeField] protected RectTransform AwardsPlace;
	[SerializeField] protected LGVObject UserAwardCellPrefab;
	[SerializeField] protected LGVObject UserAwardCellHolderPrefab;

	protected LGMUser m_user;
	protected bool needToReload;



	protected void clearAwardsPlace()
	{
		while (AwardsPlace.childCount > 0)
		{
			// Children are taken from the end and detached before Destroy. Destroy only takes
			// effect later, and detaching is what makes childCount drop so the loop ends.
			Transform child = AwardsPlace.GetChild(AwardsPlace.childCount-1);
			child.SetParent(null);
			Destroy(child.gameObject);
		}
	}

	protected LGVScrollCellHolder createAwardCell(LGMUserAward award)
	{
		GameObject cellHolder = UserAwardCellHolderPrefab.instantiate();
		cellHolder.transform.SetParent(AwardsPlace,false);

		LGVScrollCellHolder view = cellHolder.GetComponent<LGVScrollCellHolder>();
		view.Prefab = UserAwardCellPrefab;
		view.setItem(award);

		return view;
	}

	protected void reloadData()
	{
		needToReload = true;
	}

	protected void reloadDataMain()
	{
		clearAwardsPlace();
		if (m_user.m_awardList == null)
			return;

		for (int i=0;i<m_user.m_awardList.Count;i++)
			createAwardCell(m_user.m_awardList[i]);
	}


	public void onAwardList(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (e.m_error > 0) return;
		
		// The user carried by the reply replaces the stored one, so the reply's award list is the
		// one that gets drawn.
		m_user = e.m_data as LGMUser;

		reloadData();
	}

	public void setUser(LGMUser user)
	{
		clearAwardsPlace();
		m_user = user;
		if (user == null) return;

		if (m_user.m_awardList == null)
		{
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			eventSign(m_user.eventAwardList,onAwardList);
			LGApplication.app().storage().userAwardList(m_user.m_id);
		}
		else
			reloadData();
	}


	public override void onUpdate ()
	{
		base.onUpdate();

		if (needToReload)
		{
			needToReload = false;
			reloadDataMain();
		}
	}
}
