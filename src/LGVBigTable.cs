/*
 * Renders one table from an LGMTable model, with a root for the empty, destroyed or seated state,
 * a seat layout picked by seat count, a user view per seat, and play or watch buttons.
 * setTableModel is the entry point. It switches the root through table_type, fills the bet, time
 * and info labels, shows the one seat group matching the seat count, and rebuilds each seat with
 * resetUserView. Seat and button handlers record on the model whether the user wants to watch,
 * then ask m_scene to open the table.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Modules;

public class LGVBigTable : LGVObject 
{
	/// <summary>
	/// Selects which of m_empty, m_destroyed and m_places is visible; setTableType treats any value
	/// other than Destroyed or Places as Empty.
	/// </summary>
	public enum tableType
	{
		Empty	=0,
		Destroyed =1,
		Places =2
	}

	[SerializeField] protected GameObject m_empty;
	[SerializeField] protected GameObject m_destroyed;
	[SerializeField] protected GameObject m_places;

	public LGMTable m_table;
	[SerializeField] protected Text m_betLabel;

	[SerializeField] protected Text m_timeLabel;
	[SerializeField] protected Text m_infoL;
	[SerializeField] protected Text m_infoM;
	[SerializeField] protected Text m_infoR;

	[SerializeField] protected GameObject m_buttonPlay;
	[SerializeField] protected GameObject m_buttonPlayPass;
	[SerializeField] protected GameObject m_buttonPlayLock;
	[SerializeField] protected GameObject m_buttonWatch;
	[SerializeField] protected GameObject m_buttonWatchPass;
	[SerializeField] protected GameObject m_buttonWatchLock;


	[SerializeField] protected LGVObject TLprefab;
	[SerializeField] protected LGVObject TRprefab;
	[SerializeField] protected LGVObject BLprefab;
	[SerializeField] protected LGVObject BRprefab;

	[SerializeField] protected Sprite SpritePlace_up;
	[SerializeField] protected Sprite SpritePlace_yellow_up;
	[SerializeField] protected Sprite SpritePlace_close;
	[SerializeField] protected Sprite SpritePlace_down;
	[SerializeField] protected Sprite SpritePlace_yellow_down;
	
	public ILGNavbarSegue m_scene;
	/// <summary>
	/// Index i holds the layout for i + 2 seats, so seat counts 2 to 10 use indices 0 to 8.
	/// </summary>
	[SerializeField] protected placeGroup[] places;
	protected tableType m_table_type;
	
	#region Private
	/// <summary>
	/// Editor helper that rebuilds places from the hierarchy. Under the Places child of m_places it
	/// expects groups Places 2 to Places 10, each holding children Place 1 to Place N; group Places
	/// 5 yields five RectTransforms stored at places[3].
	/// </summary>
	[ContextMenu("Find Places")]
	protected void findPlaces()
	{
		Transform root_places = m_places.transform.FindChild("Places");
		
		places = new placeGroup[9];
		
		for(int i=0; i<9; i++)
		{
			places.SetValue(new placeGroup(),i);
			
			Transform placeGroupTransform = root_places.FindChild("Places "+(i+2).ToString());
			
			places[i].placeGroupParent = placeGroupTransform.gameObject;
			
			places[i].place = new RectTransform[i+2];
			
			for(int j=0; j<(i+2); j++)
			{
				Transform placeTransform = placeGroupTransform.FindChild("Place "+(j+1));
				places[i].place.SetValue(placeTransform.GetComponent<RectTransform>(),j);
			}
		}
	}
	
	/// <summary>
	/// Fills seats with TLprefab first, then TRprefab, BRprefab and BLprefab in turn. For 7 seats,
	/// indices 0 and 1 get TLprefab, 2 and 3 TRprefab, 4 and 5 BRprefab, and 6 BLprefab. Layouts of
	/// 2 and 3 seats use no TRprefab, and any count or index not listed falls back to TLprefab.
	/// </summary>
	protected LGVObject getPlacePrefab(int placeCount, int nom)
	{
		switch(placeCount)
		{
		case 2: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return BRprefab;
					break;
		case 3: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return BRprefab;
					else
					if(nom == 2)return BLprefab;
					break;
		case 4: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TRprefab;
					else
					if(nom == 2)return BRprefab;
					else
					if(nom == 3)return BLprefab;
					break;
		case 5: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TRprefab;
					else
					if(nom == 3)return BRprefab;
					else
					if(nom == 4)return BLprefab;
					break;
		case 6: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TRprefab;
					else
					if(nom == 3)return BRprefab;
					else
					if(nom == 4)return BRprefab;
					else
					if(nom == 5)return BLprefab;
					break;
		case 7: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TRprefab;
					else
					if(nom == 3)return TRprefab;
					else
					if(nom == 4)return BRprefab;
					else
					if(nom == 5)return BRprefab;
					else
					if(nom == 6)return BLprefab;
					break;
		case 8: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TRprefab;
					else
					if(nom == 3)return TRprefab;
					else
					if(nom == 4)return BRprefab;
					else
					if(nom == 5)return BRprefab;
					else
					if(nom == 6)return BLprefab;
					else
					if(nom == 7)return BLprefab;
					break;
		case 9: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TLprefab;
					else
					if(nom == 3)return TRprefab;
					else
					if(nom == 4)return TRprefab;
					else
					if(nom == 5)return BRprefab;
					else
					if(nom == 6)return BRprefab;
					else
					if(nom == 7)return BLprefab;
					else
					if(nom == 8)return BLprefab;
					break;
		case 10: 	if(nom == 0)return TLprefab;
					else
					if(nom == 1)return TLprefab;
					else
					if(nom == 2)return TLprefab;
					else
					if(nom == 3)return TRprefab;
					else
					if(nom == 4)return TRprefab;
					else
					if(nom == 5)return BRprefab;
					else
					if(nom == 6)return BRprefab;
					else
					if(nom == 7)return BRprefab;
					else
					if(nom == 8)return BLprefab;
					else
					if(nom == 9)return BLprefab;
					break;
		}
		
		return TLprefab; 
	}
	protected LGVUser addUserView(RectTransform parent,  LGVObject prefab)
	{
		GameObject o = prefab.instantiate();
		o.transform.SetParent(parent,false);
		
		LGVUser LGVuser		= o.GetComponent<LGVUser>();
		
		return LGVuser;
	}

	/// <summary>
	/// Returns 3 when the table has no free place or its bet exceeds the session balance; otherwise
	/// it returns 1 for a public table and 2 for a private one. A bet of 500 against a balance of
	/// 300 gives 3 either way.
	/// </summary>
	protected int placeButtonType()
	{
		long b = LGApplication.app().session().balance();
		
		if(m_table.m_private == false)
		{
			if((m_table.m_placeFree == 0) || (m_table.m_bet > b))
				return 3;
			else
				return 1;
		}
		else
		{
			if((m_table.m_placeFree == 0) || (m_table.m_bet > b))
				return 3;
			else
				return 2;
		}
	}
	/// <summary>
	/// Kind 3 uses SpritePlace_close for both the normal and the pressed state, and unknown kinds
	/// give null.
	/// </summary>
	protected Sprite buttonSpriteNormal(int type)
	{
		switch(type)
		{
		case 1: return SpritePlace_up;
		case 2: return SpritePlace_yellow_up;
		case 3: return SpritePlace_close;
		default:	return null;
		}
	}
	protected Sprite buttonSpritePresed(int type)
	{
		switch(type)
		{
		case 1: return SpritePlace_down;
		case 2: return SpritePlace_yellow_down;
		case 3: return SpritePlace_close;
		default:	return null;
		}
	}

	/// <summary>
	/// Destroys every child under the seat anchor so repeated calls do not stack views, then adds a
	/// fresh view from getPlacePrefab. The model seat at the same index decides the content: an
	/// occupied seat shows its user and opens LGSUserInfo on click, while an empty seat gets
	/// sprites and a handler chosen by placeButtonType.
	/// </summary>
	protected void resetUserView(int placeCount, int nom)
	{
		RectTransform parent = places[placeCount-2].place[nom];

		if(parent.childCount>0)
			for(int i = parent.childCount-1; i>=0; i--) Object.Destroy(parent.GetChild(i).gameObject);
		
		LGVUser LGVuser = addUserView(parent, getPlacePrefab(placeCount,nom));	
		
		if(m_table.m_places[nom].m_user != null)
		{
			LGVuser.setUser(m_table.m_places[nom].m_user, true);
			LGVuser.m_gameId = m_table.gameId();
			LGVuser.setAvatarButtonSprites(null, null, null, null);
			LGVuser.turnOnButton(true);
			LGVuser.setAvatarButtonDelegateUser(onUserInfo);
		}
		else
		{
			LGVuser.setUser(null, true);
			LGVuser.reset();
			int ButtonType = placeButtonType(); 
			// The third slot takes the pressed sprite; the others take the normal one.
			LGVuser.setAvatarButtonSprites(buttonSpriteNormal(ButtonType), buttonSpriteNormal(ButtonType), buttonSpritePresed(ButtonType), buttonSpriteNormal(ButtonType));
			LGVuser.turnOnButton(true);
			
			switch(ButtonType)
			{
			case 1:  LGVuser.setAvatarButtonDelegate(onTablePlay);break;
			case 2:  LGVuser.setAvatarButtonDelegate(onTablePlayPass);break;
			// onTablePlayLock is empty, so a click on a locked seat does nothing.
			case 3:  LGVuser.setAvatarButtonDelegate(onTablePlayLock);break;
			default: LGVuser.setAvatarButtonDelegate(null);break;
			}
			
		}
	}

	private void onUserInfo(LGMUser user)
	{
		LGApplication.app().navigator().gotoScene("LGSUserInfo",user);
	}


	#endregion
	
/// <summary>
/// A null table switches to the empty root and stops. Otherwise the seated root is shown and
/// m_wantToPlayOnPlace is reset to -1. A seat count outside 2 to 10 stops there, leaving labels,
/// seats and buttons as they were.
/// </summary>
public void setTableModel(LGMTable table)
	{
		m_table = table;
		
		if(table == null)
		{
			table_type = tableType.Empty;
			return;
		}
		else
		{
			table_type = tableType.Places;
		}
		
		m_table.m_wantToPlayOnPlace = -1;
		
		int places_count = m_table.m_places.Count;
		int min_PlaceCount = 2;
		int max_PlaceCount = 10;
		
		if((places_count < min_PlaceCount) || (places_count > max_PlaceCount))return;
			
		// The label shows m_bet divided by 100, so a bet of 2500 is formatted from 25.
		m_betLabel.text = LGCommon.moneyFormatted(m_table.m_bet / 100);
		
		int dataTime = m_table.m_gameTime; if(dataTime == 0) dataTime = m_table.m_turnTime;
		
		m_timeLabel.text = LGCommon.timeFormatted(dataTime);

		// Two custom strings fill the left and right labels, one goes to the middle, and any other
		// count blanks all three.
		if(m_table.m_expandCustoms2.Length == 2)
		{
			m_infoL.text = m_table.m_expandCustoms2[0];
			m_infoM.text = "";
			m_infoR.text = m_table.m_expandCustoms2[1];
		}
		else
		if(m_table.m_expandCustoms2.Length == 1)
		{
			m_infoL.text = "";
			m_infoM.text = m_table.m_expandCustoms2[0];
			m_infoR.text = "";
		}
		else
		{
			m_infoL.text = "";
			m_infoM.text = "";
			m_infoR.text = "";
		}

		// All nine groups are hidden first so that only the group for the current count stays
		// visible; 6 seats show places[4].
		places[0].placeGroupParent.SetActive(false);
		places[1].placeGroupParent.SetActive(false);
		places[2].placeGroupParent.SetActive(false);
		places[3].placeGroupParent.SetActive(false);
		places[4].placeGroupParent.SetActive(false);
		places[5].placeGroupParent.SetActive(false);
		places[6].placeGroupParent.SetActive(false);
		places[7].placeGroupParent.SetActive(false);
		places[8].placeGroupParent.SetActive(false);
		
		places[places_count-2].placeGroupParent.SetActive(true);
		
		for(int i=0;i<places_count; i++)
		{
			resetUserView(places_count, i);
		}

		// The null checks let a table prefab leave out any of these buttons.
		if(m_buttonPlay != null)m_buttonPlay.SetActive(false);
		if(m_buttonPlayPass != null)m_buttonPlayPass.SetActive(false);
		if(m_buttonPlayLock != null)m_buttonPlayLock.SetActive(false);
		if(m_buttonWatch != null)m_buttonWatch.SetActive(false);
		if(m_buttonWatchPass != null)m_buttonWatchPass.SetActive(false);
		if(m_buttonWatchLock != null)m_buttonWatchLock.SetActive(false);

		long b = LGApplication.app().session().balance();
		
		// A public table uses m_buttonPlay and m_buttonWatch, and a private one uses the Pass
		// variants. Play gives way to m_buttonPlayLock under the same test as placeButtonType, and
		// m_observe chooses between the watch button and m_buttonWatchLock.
		if(m_table.m_private == false)
		{
			if(m_buttonPlay != null)m_buttonPlay.SetActive(true);
			
			if((m_table.m_placeFree == 0) || (m_table.m_bet > b))
			{
				if(m_buttonPlay != null)m_buttonPlay.SetActive(false);
				if(m_buttonPlayLock != null)m_buttonPlayLock.SetActive(true);
			}
			
			if(m_buttonWatch != null)m_buttonWatch.SetActive(m_table.m_observe);
			
			if(m_buttonWatchLock != null)m_buttonWatchLock.SetActive(!m_table.m_observe);
		}
		else
		{
			if(m_buttonPlayPass != null)m_buttonPlayPass.SetActive(true);
			
			if((m_table.m_placeFree == 0) || (m_table.m_bet > b))
			{
				if(m_buttonPlayPass != null)m_buttonPlayPass.SetActive(false);
				if(m_buttonPlayLock != null)m_buttonPlayLock.SetActive(true);
			}
			
			if(m_buttonWatchPass != null)m_buttonWatchPass.SetActive(m_table.m_observe);
			
			if(m_buttonWatchLock != null)m_buttonWatchLock.SetActive(!m_table.m_observe);
		}

		

	}
	
	#region View -----------------------------------
	
	protected void setTableType(tableType t)
	{
		// Destroyed -------------------------
		if((tableType)t == LGVBigTable.tableType.Destroyed)
		{
			if(m_destroyed != null)
				m_destroyed.SetActive(true);
			
			if(m_places != null)
				m_places.SetActive(false);
			
			if(m_empty != null)
				m_empty.SetActive(false);
			
			return;
		}
		
		// Places ----------------------------
		if((tableType)t == LGVBigTable.tableType.Places)
		{
			if(m_destroyed != null)
				m_destroyed.SetActive(false);
			
			if(m_places != null)
				m_places.SetActive(true);
			
			if(m_empty != null)
				m_empty.SetActive(false);
			
			return;
		}
		
		// Empty ---------------------------
		if(m_destroyed != null)
			m_destroyed.SetActive(false);
		
		if(m_places != null)
			m_places.SetActive(false);
		
		if(m_empty != null)
			m_empty.SetActive(true);
		
	}
	
	public tableType table_type
	{
		set { m_table_type = value; setTableType(m_table_type); }
		get { return m_table_type; }
	}
	#endregion
	
	// тут складываем всё что относится к событиям ---------------------------------
	
	public void onTablePlay()
	{
		// Each play and watch handler updates the location on m_scene, sets m_wantToWatch on the
		// model (false for play, true for watch), and then opens that same table through m_scene.
		m_scene.updateLocationPlay();
		m_table.m_wantToWatch = false;
		m_scene.open(m_table);
	}
	public void onTablePlayPass()
	{
		m_scene.updateLocationPlayPass();
		m_table.m_wantToWatch = false;
		m_scene.open(m_table);
	}
	
	public void onTablePlayLock()
	{
	}
	
	public void onTableWatch()
	{
		m_scene.updateLocationWatch();
		m_table.m_wantToWatch = true;
		m_scene.open(m_table);
	}
	public void onTableWatchPass()
	{
		m_scene.updateLocationWatchPass();
		m_table.m_wantToWatch = true;
		m_scene.open(m_table);
	}
	
	public void onTableWatchLock()
	{
	}
	
	/// <summary>
	/// Applies the stored type again when the object starts, so the visible root matches a type
	/// that was set before then.
	/// </summary>
	public override void onStart()
	{
		base.onStart();
		setTableType(m_table_type);
	}
}
