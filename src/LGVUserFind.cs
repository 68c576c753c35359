/*
 * Search form for users. Three pickers set gender, country and the Glonas country filter; each
 * keeps the picker's id string, its parsed number and a shown label, and a toggle sets the online
 * flag. onFindTouch clears the results, subscribes to an event keyed by all the filters and asks
 * storage to search. onUserFind then copies up to 50 users and rebuilds the result cells. onStart
 * creates both flag views and applies the default filters, and the country handlers need those
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Models;
using SELSALIO.Modules.Modal;

public class LGVUserFind : LGVObject
{
	#region property
	[SerializeField] protected InputField Nick;
	[SerializeField] protected Text NickPlaceHolder;

	[SerializeField] protected Text genderLabel;
	[SerializeField] protected Text countryLabel;
	[SerializeField] protected Text locCountryLabel;
	[SerializeField] protected Text onlineLabel;
	[SerializeField] protected LGVToggle online;
	[SerializeField] protected Text findButtonLabel;
	[SerializeField] protected LGVObject flagPrefab;
	[SerializeField] protected RectTransform flagPlace;
	[SerializeField] protected RectTransform locFlagPlace;

	[SerializeField] protected LGVObject UserCellHolderPrefab;
	[SerializeField] protected LGVObject UserCellPrefab;
	[SerializeField] protected RectTransform ResultsPlace;

	protected LGVFlag countryFlag;
	protected LGVFlag locCountryFlag;

	/// <summary>
	/// Each *Selected field keeps the raw id string used to preselect its picker; the matching *Id
	/// field holds the same value parsed for the query.
	/// </summary>
	protected string m_countrySelected;
	protected string m_genderSelected;
	protected string m_glonasSelected;
	protected int m_genderId;
	protected int m_countryId;
	protected int m_glonasId;
	protected bool m_online;
	protected List<LGMUser> m_users;
	protected List<LGVScrollCellHolder> m_userViews;

	protected LGVUserFind() {}


	#endregion

	#region handler
	public void onGenderTouch()
	{
		LGVSinglePicker picker = LGVModalManager.genderWithUnknownPickerShow(onGenderChange) as LGVSinglePicker;
		// The current choice is preselected so the picker opens on it.
		picker.selectedItem = m_genderSelected;
	}

	public void onCountryTouch()
	{
		LGVSinglePicker picker = LGVModalManager.countryPickerShow(onCountryChange) as LGVSinglePicker;
		picker.selectedItem = m_countrySelected;
	}

	public void onLocCountryTouch()
	{
		LGVSinglePicker picker = LGVModalManager.countryPickerShow(onLocCountryChange) as LGVSinglePicker;
		picker.selectedItem = m_glonasSelected;
	}

	public void onFindTouch()
	{
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		delUsers();
		// The event name comes from makeKey with the same values passed to findUser. Subscribing
		// before the request means a reply raised during the call still finds a listener.
		eventSign("/event/find/user/"+LGMFindUser.makeKey(Nick.text,m_genderId,m_online,m_countryId,m_glonasId), onUserFind);
		LGApplication.app().storage().findUser(Nick.text,m_genderId,m_online,m_countryId, m_glonasId);
	}

	public void onOnlineChange(bool ionline)
	{
		m_online = ionline;
	}

	public void onCountryChange(string value,string num)
	{
		m_countryId = LGCommon.stringToInt(num);
		countryLabel.text = value;
		m_countrySelected = num;
		// countryFlag is only set by firstinit, which creates the flags before its first call to
		// this handler.
		countryFlag.setFlag(LGCommon.stringToInt(m_countrySelected));
	}

	public void onLocCountryChange(string value,string num)
	{
		m_glonasId = LGCommon.stringToInt(num);
		locCountryLabel.text = value;
		m_glonasSelected = num;
		locCountryFlag.setFlag(LGCommon.stringToInt(m_glonasSelected));
	}

	public void onGenderChange(string value,string num)
	{
		m_genderId = LGCommon.stringToInt(num);
		genderLabel.text = value;
		m_genderSelected = num;
	}

	#endregion

	#region Internal methods
	//------------------ results
	protected LGVScrollCellHolder createUserCell(LGMUser user)
	{
		GameObject cellHolder = UserCellHolderPrefab.instantiate();
		cellHolder.transform.SetParent(ResultsPlace,false);
		cellHolder.transform.SetParent(ResultsPlace,false);

		LGVScrollCellHolder view = cellHolder.GetComponent<LGVScrollCellHolder>();
		view.Prefab = UserCellPrefab;
		view.setItem(user);

		return view;
	}

	/// <summary>
	/// Every earlier result holder is destroyed before one holder is created per entry in m_users,
	/// so the shown cells follow m_users.
	/// </summary>
	protected void reloadData()
	{
		if (m_userViews == null)
			m_userViews = new List<LGVScrollCellHolder>();
		else
		{
			foreach (LGVScrollCellHolder view in m_userViews)
				Destroy(view.gameObject);
			m_userViews.Clear();
		}

		for (int i=0;i<m_users.Count;i++)
			m_userViews.Add(createUserCell(m_users[i]));
	}

	protected void addUsers(LGMFindUser f)
	{
		if (m_users == null)
			m_users = new List<LGMUser>();
		else
			m_users.Clear();

		// The results are capped at 50: a reply with 80 users shows the first 50, and one with 12
		// shows all 12.
		for (int i=0;i<Mathf.Min(f.m_users.Count,50);i++)
			m_users.Add(f.m_users[i]);

		reloadData();
	}

	/// <summary>
	/// Called before a search, so old results disappear while the wait modal is shown.
	/// </summary>
	protected void delUsers()
	{
		if (m_users == null)
			m_users = new List<LGMUser>();
		else
			m_users.Clear();

		reloadData();
	}

	#endregion
	#region Response
	public void onUserFind(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
		// The wait modal is hidden on success and on error alike; an error leaves the result list
		// empty.
		if (e.m_error > 0) return;

		addUsers(e.m_data as LGMFindUser);
	}



	private void firstinit()
	{
		//locFlag		
		GameObject locFlag = flagPrefab.instantiate();
		locFlag.transform.SetParent(locFlagPlace,false);
		locCountryFlag = locFlag.GetComponent<LGVFlag>();

		GameObject flag = flagPrefab.instantiate();
		flag.transform.SetParent(flagPlace,false);
		countryFlag = flag.GetComponent<LGVFlag>();

		NickPlaceHolder.text = localizable("userfind.userfind_nick","Nick");
		onlineLabel.text = localizable("userfind.userfind_online","Online");
		findButtonLabel.text = localizable("userfind.userfind_find","Find");

		// Each filter starts at the entry with id "0" through the normal change handlers, so the
		// labels, ids and flags agree.
		onCountryChange(LGCommon.countryById("0"), "0");
		onLocCountryChange(LGCommon.countryById("0"), "0");
		onGenderChange(LGCommon.genderWithUnknownById("0"), "0");
	}

	#endregion

	#region Base Class Methods



	public override void onStart()
	{
		base.onStart();
		firstinit();
	}

	#endregion
}
