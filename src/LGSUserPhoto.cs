/*
 * Shows a user's photo album as a row of placeholder cells, one per photo, and fills each one with
 * a photo cell the first time it is centred. Scene creation builds the placeholders and, if the
 * photo list is not loaded yet, requests it. onPhotoList then requests each photo's info, and
 * onPhotoInfo calls onReady once enough replies arrive. onReady matches the placeholder count to
 * the photo count and centres the first photo. m_PhotoPlaces[i] and m_user.m_photoList[i] are used
 * as a pair throughout, and m_currentSelected is the index that deletion acts on.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using MiniJSON;

using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Modal;
using SELSALIO.Models;
using SELSALIO.Common;

public class LGSUserPhoto : LGVSceneBase {
	[SerializeField] protected GridLayoutGroup Glg;
	[SerializeField] protected LGVObject UserPhotoPlaceCellPrefab;
	[SerializeField] protected LGVObject UserPhotoCellPrefab;
	[SerializeField] protected RectTransform UserPhotoCellPlace;

	/// <summary>
	/// Index of the centred photo, -1 until onCenterPhoto first runs; del and onPhotoDel index both
	/// lists with it, so a photo must have been centred before they run.
	/// </summary>
	protected int m_currentSelected = -1;
	/// <summary>
	/// Placeholders under UserPhotoCellPlace; entry i hosts the cell for m_photoList[i].
	/// </summary>
	protected List<GameObject> m_PhotoPlaces;
	protected LGMUser		m_user;


	/// <summary>
	/// Photo info replies received since onPhotoList last reset it to zero.
	/// </summary>
	private int	photocounter;

	public LGSUserPhoto() { }

	public void onPhotoUpload(LGEvent e){
		app().modalmanager().modalWaitHide(false);
		LGImage image = e.m_data as LGImage;
		eventUnsign(image.eventImageUploaded,onPhotoUpload);
		// A failed upload drops the first photo from the model together with the first
		// placeholder, keeping the two lists aligned.
		if(e.isError()){
			m_user.photoDel(m_user.m_photoList[0],false);
			if (m_PhotoPlaces.Count > 0){
				DestroyImmediate(m_PhotoPlaces[0].gameObject);
				m_PhotoPlaces.RemoveAt(0);
			}
			m_navigator.gotoScene("LGSError");
		}
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("album.titleAlbum","Photo ") + (1).ToString() + "/" + m_user.m_photoCount.ToString()));
		if(m_user.m_photoList.Count>0)
			onCenterPhoto(0);		
	}
	protected override void onNavbarOption1ButtonPress(){
		// The four picker buttons call take, add, del and save, in that order.
		LGVPicker4Buttons picker = LGVModalManager.Button4PickerShow(take, add, del, save);
		picker.setButton1Label(localizable("profile.profile_album_take","take photo"));
		picker.setButton2Label(localizable("profile.profile_album_add","select from album"));
		picker.setButton3Label(localizable("profile.profile_album_del","select from album"));
		picker.setButton4Label(localizable("profile.profile_album_save","select from album"));
	}

	public void onPhotoDel(LGEvent e){
		LGApplication.app().modalmanager().modalWaitHide(true);
		if(e.isError())return;
		LGMUserPhoto p = m_user.m_photoList[m_currentSelected];
		m_user.photoDel(p,false);
		m_PhotoPlaces[m_currentSelected].gameObject.SetActive(false);
        UnityEngine.Object.Destroy(m_PhotoPlaces[m_currentSelected]);
		// After removal the next photo takes the same index and is centred; if the last one was
		// deleted, the one before it is. Example: with three photos, deleting index 2 leaves two,
		// 2 < 2 fails, so index 1 is centred; deleting the only photo centres nothing.
		m_PhotoPlaces.RemoveAt(m_currentSelected);
		if(m_currentSelected<m_PhotoPlaces.Count)onCenterPhoto(m_currentSelected);
		else if(m_PhotoPlaces.Count>0)onCenterPhoto(m_currentSelected - 1);  
	}

	public void take(){
		LGApplication.app().modalmanager().modalHideAll();
		LGApplication.app().gameCenter().m_skip = true;
	}

	public void add(){
		LGApplication.app().modalmanager().modalHideAll();
		LGApplication.app().gameCenter().m_skip = true;
	}

	public void del(){
		string url = LGApplication.app().session().photoUrlDel(m_user.m_photoList[m_currentSelected].m_id.ToString());
		// When no delete URL is produced, nothing is sent and the picker is not hidden.
		if(url==null || url.Length==0)return;
		LGApplication.app().session().urlSend(url,onPhotoDel);
		LGApplication.app().modalmanager().modalHideAll();
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
	}

	public void save(){
		LGApplication.app().modalmanager().modalHideAll();
		m_navigator.gotoScene("LGSNotAvailable");
	}

	public void onCenterPhoto(int nom){
		m_currentSelected = nom;
		GameObject obj = m_PhotoPlaces[nom];
		// The cell is built and its image download started only the first time a placeholder is
		// centred; later centring reuses it.
		LGVUserPhotoCell cell = obj.GetComponentInChildren<LGVUserPhotoCell>();
		if (cell == null){
			GameObject go = UserPhotoCellPrefab.instantiate();
			go.transform.SetParent(obj.transform, false);
			LGVUserPhotoCell newcell = go.GetComponent<LGVUserPhotoCell>();
			newcell.setLabel(m_user.m_photoList[nom].m_title);
			newcell.DownloadImageFromHttp(m_user.m_photoList[nom].m_url);
		}
		// The caption counts from one, so centring index 2 of 5 photos shows Photo 3/5.
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("album.titleAlbum","Photo ") + (nom+1).ToString() + "/" + m_user.m_photoCount.ToString()));
	}

	public void onScrollValueChanged(Vector2 vec){
		
	}

	public void onCenter(GameObject cenObj){
		
	}

	protected void onReady(){
		if(m_PhotoPlaces == null){
			m_PhotoPlaces = new List<GameObject>();
		}
		// Reconciles the placeholders with the photo count, which may differ from what scene
		// creation built.
		if (m_PhotoPlaces.Count != m_user.m_photoCount){
			if(m_PhotoPlaces.Count > m_user.m_photoCount){
				// Trims from the end: with 5 places and a count of 3, indexes 4 and then 3 are
				// destroyed.
				for (int i = m_PhotoPlaces.Count; i > m_user.m_photoCount; i--) {
					UnityEngine.Object.Destroy(m_PhotoPlaces[i - 1]);
					m_PhotoPlaces.RemoveAt(i - 1);
				}
			}else if(m_PhotoPlaces.Count < m_user.m_photoCount){
				for (int i = m_PhotoPlaces.Count; i < m_user.m_photoCount; i++) {
					GameObject go = UserPhotoPlaceCellPrefab.instantiate();
					go.transform.SetParent(UserPhotoCellPlace, false);
					// New places go to the front of both the list and the sibling order, so list
					// order matches on-screen order.
					m_PhotoPlaces.Insert(0, go);
					go.transform.SetAsFirstSibling();
				}
			}
		}
		if(m_user.m_photoList.Count>0)
			onCenterPhoto(0);
		SELSALIO.Modules.LGApplication.app().modalmanager().modalWaitHide(false);
	}

	public void onPhotoInfo(LGEvent e){
		LGMUserPhoto p = e.m_data as LGMUserPhoto;
		photocounter++;
		// onReady runs once the replies reach the photo count, not once per photo.
		if(photocounter>=m_user.m_photoCount){
			onReady();
			eventUnsign(p.eventInfoName(),onPhotoInfo);
		}
	}

	public void onPhotoList(LGEvent e){
		// On error the wait modal is hidden here, because onReady will not run.
		if(e.isError()){ LGApplication.app().modalmanager().modalWaitHide(false); return; }
		photocounter = 0;foreach(LGMUserPhoto p in m_user.m_photoList){
			eventSign(p.eventInfoName(),onPhotoInfo);
			app().storage().userPhotoInfo(p.m_id);
		}
	}

	protected override void OnLGSceneCreate() {
		base.OnLGSceneCreate();
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideBankButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideAwardButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideGiftButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideMessageButton));
		
		m_user = (LGMUser)content;

		// With no photos the caption reads Photo 0/0; otherwise it starts at 1.
		int n = m_user.m_photoCount > 0 ? 1 : 0;
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("album.titleAlbum","Photo ") + n.ToString() + "/" + m_user.m_photoCount.ToString()));

		// The option button is shown only when the shown user is the very object returned by
		// LGMUser.lgMe().
		if(m_user == LGMUser.lgMe()){
			sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.showOption1Button));
		}else{
			sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		}
		
		m_PhotoPlaces = new List<GameObject>();
		// With no photos, no placeholders are built and no request or onReady call follows.
		if (m_user.m_photoCount > 0){
			for (int i = 0; i < m_user.m_photoCount; i++){
				GameObject go = UserPhotoPlaceCellPrefab.instantiate();
				go.transform.SetParent(UserPhotoCellPlace, false);
				m_PhotoPlaces.Insert(0, go);
				go.transform.SetAsFirstSibling();
			}
			// An already loaded list is shown at once; otherwise the wait modal stays up until
			// onReady, or a failed list request, hides it.
			if(m_user.m_photoList!=null){
				onReady();
			}else{
				LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
				eventSign(m_user.eventPhotoList,onPhotoList);
				LGApplication.app().storage().userPhotoList(m_user.m_id);
			}
		}
	}
}
