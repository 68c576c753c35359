using System;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_ADS
using UnityEngine.Advertisements;
#endif

using SELSALIO;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Chat;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using MiniJSON;

public class LGVUserInfo : LGVObject {
	[SerializeField] protected LGVObject AvatarPrefab;
	[SerializeField] protected LGVObject flagPrefab;
	[SerializeField] protected LGVObject relationPrefab;
	[SerializeField] protected LGVObject projectPrefab;
	[SerializeField] protected LGVObject statPrefab;
	
	[SerializeField] protected RectTransform AvatarPlace;
	[SerializeField] protected RectTransform flagPlace;
	[SerializeField] protected RectTransform locFlagPlace;
	[SerializeField] protected RectTransform projectPlace;
	[SerializeField] protected RectTransform statPlace;
	[SerializeField] protected RectTransform relationPlace;

	[SerializeField] protected Text albumButtonLabel;
	[SerializeField] protected Text awardButtonLabel;
	[SerializeField] protected Text giftButtonLabel;
	[SerializeField] protected Text passButtonLabel;
	[SerializeField] protected Text FriendButtonLabel;
	[SerializeField] protected Text EnemyButtonLabel;
	[SerializeField] protected Text RemoveButtonLabel;
	[SerializeField] protected Text messageButtonLabel;
	[SerializeField] protected Text banButtonLabel;
	[SerializeField] protected Text unbanButtonLabel;
	
	
	[SerializeField] protected Text	ratingLabel;
	[SerializeField] protected Text registerDateLabel;
	[SerializeField] protected Text	genderLabel;
	[SerializeField] protected Text	relationLabel;
	[SerializeField] protected Text	birthdayLabel;
	[SerializeField] protected Text	languageLabel;
	[SerializeField] protected Text	countryLabel;
	[SerializeField] protected Text	locCountryLabel;
	[SerializeField] protected Text	cityLabel;
	[SerializeField] protected Text	nickLabel;
	
	[SerializeField] protected Button albumButton;
	[SerializeField] protected Button awardButton;
	[SerializeField] protected Button giftButton;
	[SerializeField] protected Button passButton;
	[SerializeField] protected Button FriendButton;
	[SerializeField] protected Button EnemyButton;
	[SerializeField] protected Button RemoveButton;
	[SerializeField] protected Button messageButton;
	[SerializeField] protected Button banButton;
	[SerializeField] protected Button unbanButton;
	

	public LGMUser		m_user;
	protected LGVAvatar		m_avatar;
	protected LGVFlag		m_flag;
	protected LGVFlag		m_localFlag;
	protected LGVRelation	m_relation;
	protected LGVProject	m_project;
	protected bool			m_open;

	protected LGVUserInfo() { }

	public void open() {
		nickLabel.text = string.Empty;
		albumButtonLabel.text = string.Empty;
		awardButtonLabel.text = string.Empty;
		giftButtonLabel.text = string.Empty;
		albumButton.interactable = false;
		awardButton.interactable = false;
		giftButton.interactable = false;
		if (m_open) return;
		eventSign(app().contact().eventName(), onContact);
		eventSign(m_user.eventCommon, onUserCommon);
		eventSign(m_user.eventShort, onUserShort);
		eventSign(m_user.eventStat, onUserStat);
		load();
	}

	public void reopen() {
		m_user.queryShort();
		m_user.queryCommon();
		m_user.queryStat();
	}

	public void close() {
		eventUnsignAll();
	}
	
	public void onContact(LGEvent	e){ 
		LGContactMessage message = e.m_data as LGContactMessage;
		if(m_user!=null && m_relation!=null && message.m_sender == m_user){
			resetRelation();
		}	
	}

	private void onUserShort(LGEvent e){
		if (e.m_error > 0L) {
			app().navigator().gotoScene("LGSError");
			return;
		}
		albumButtonLabel.text = m_user.m_photoCount.ToString();
		giftButtonLabel.text = m_user.m_giftCount.ToString();
		awardButtonLabel.text = m_user.m_awardCount.ToString();
		albumButton.interactable = true;
		giftButton.interactable = true;
		awardButton.interactable = true;
	}

	private void onUserCommon(LGEvent e) {
		if (e.m_error > 0L) {
			app().navigator().gotoScene("LGSError");
			return;
		}
		onProfileLoad(e);
	}

	private void onUserStat(LGEvent e) {
		if (e.m_error > 0L) {
			app().navigator().gotoScene("LGSError");
			return;
		}

		for (int i = statPlace.childCount - 1; i >= 0; --i)
			DestroyImmediate(statPlace.GetChild(i).gameObject);

		foreach (object key in m_user.m_statList.Keys) {
			if(LGConfig.isGameSupported((int)key,LGConfig.projectNameByProject(LGVRoot.current.ProjectName))){	
				GameObject go = statPrefab.instantiate();
				go.transform.SetParent(statPlace, false);
				LGVStatCell statCell = go.GetComponent<LGVStatCell>();
				statCell.setStat(m_user.stat((int)key));
			}
		}
	}

	private void load() {
		app().modalmanager().modalWaitShow("wait.Waiting");
		reopen();
	}

	private void onProfileLoad(LGEvent e) {
		app().modalmanager().modalWaitHide(true);

		if (app().session().isGuest()) return;

		if (e.m_error > 0L) {
			app().navigator().gotoScene("LGSError");
			return;
		}
        m_open = true;
        
        nickLabel.text = m_user.m_nick.Replace("#", string.Empty);
        registerDateLabel.text = m_user.m_enterFirst;
        birthdayLabel.text = m_user.m_birthday;
		ratingLabel.text = m_user.m_level.ToString();
        genderLabel.text = LGCommon.genderById(m_user.m_gender.ToString());
        countryLabel.text = LGCommon.countryById(m_user.m_country.ToString());
		languageLabel.text = LGCommon.languageById(m_user.m_language.ToString());
		locCountryLabel.text = LGCommon.countryById(m_user.m_countryGeo.ToString());
		cityLabel.text = m_user.m_cityGeoName;
		m_localFlag.setFlag(m_user.m_countryGeo);
        m_flag.setFlag(m_user.m_country);
        if (m_user.m_avatarImage != null) {
            m_avatar.setImage(m_user.m_avatarImage.image());
		} else {
			eventSign(m_user.eventAvatarDownloaded,onAvatarDownload);
        	m_avatar.showIndicator();
			m_user.avatarDownload();
		}
		resetRelation();
	}

	private void resetRelation() {
		m_relation.setRelation(m_user.m_relation,m_user.m_ignore);
		if(m_user.m_ignore)relationLabel.text =  localizable("relation.r5","");else relationLabel.text = localizable("relation.r"+m_user.m_relation,"");
		FriendButton.gameObject.SetActive(true);
		EnemyButton.gameObject.SetActive(true);
		RemoveButton.gameObject.SetActive(true);
		messageButton.gameObject.SetActive(true);
		banButton.gameObject.SetActive(true);
		unbanButton.gameObject.SetActive(true);
		passButton.gameObject.SetActive(true);

		if (m_user.m_ignore || m_user.m_relation==LGMUser.relationMe) {
			FriendButton.interactable  = false;
			EnemyButton.interactable = false;
			RemoveButton.interactable = false;
			messageButton.interactable = false;
			banButton.interactable = false;
			unbanButton.interactable = true;
			if(m_user.m_relation==LGMUser.relationMe){
				banButton.gameObject.SetActive(true);
				unbanButton.gameObject.SetActive(false);
			} else {
				banButton.gameObject.SetActive(false);
				unbanButton.gameObject.SetActive(true);
			}
		} else {
			banButton.interactable = true;
			unbanButton.interactable = false;
			if( m_user.m_relation == LGMUser.relationEnemy ||
				m_user.m_relation == LGMUser.relationFriend){
				FriendButton.interactable  = false;
				EnemyButton.interactable = false;
			} else {
				FriendButton.interactable  = true;
				EnemyButton.interactable = true;
			}
			if(m_user.m_relation!=LGMUser.relationNobody){
				RemoveButton.interactable = true;
			}else{
				RemoveButton.interactable = false;
			}
			messageButton.interactable = true;
			banButton.gameObject.SetActive(true);
			unbanButton.gameObject.SetActive(false);
		}
		passButton.interactable = false;
	}

	private void onAvatarDownload(LGEvent e) {
		m_avatar.setImage(m_user.m_avatarImage.image());
		eventUnsign(m_user.eventAvatarDownloaded,onAvatarDownload);
	}

	public void onAlbumTouch(){
		app().navigator().gotoScene("LGSUserPhoto",m_user);
	}
	public void onAwardTouch(){
		app().navigator().gotoScene("LGSUserAward",m_user);
	}
	public void onGiftTouch(){
		app().navigator().gotoScene("LGSUserGift",m_user);
	}
	public void onPassTouch(){
		
	}
	public void onAddFriendTouch(){
		if(m_user.isNobody()){
			LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			message.m_relation = LGContact.relationFriend();
			app().contact().send(message);
		} else {
			LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactChange(), m_user, string.Empty);
			message.m_relation = LGContact.relationFriend();
			app().contact().send(message);
		}
	}

	public void onAddEnemyTouch(){
		if(m_user.isNobody()){
			LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			message.m_relation = LGContact.relationEnemy();
			app().contact().send(message);
		} else {
			LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactChange(), m_user, string.Empty);
			message.m_relation = LGContact.relationEnemy();
			app().contact().send(message);
		}
	}

	public void onRemoveTouch(){
		LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactDel(), m_user, string.Empty);
		message.m_relation = m_user.m_relation;
		app().contact().send(message);
	}

	public void onMessageTouch() {
		if(m_user.isNobody()){
			LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserContactAdd(), m_user, string.Empty);
			message.m_relation = LGContact.relationNeutral();
			app().contact().send(message);
		}
		app().navigator().gotoScene("LGSContacts",m_user);
	}

	public void onBanTouch(){
		LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserIgnoreAdd(), m_user, string.Empty);
		message.m_ignore = true;
		app().contact().send(message);
		if(m_user.m_ignore){
			banButton.gameObject.SetActive(false);
			unbanButton.gameObject.SetActive(true);
		}else{
			banButton.gameObject.SetActive(true);
			unbanButton.gameObject.SetActive(false);
		}
	}

	public void onUnbanTouch(){
		LGContactMessage message = LGContactMessage.message(LGContactMessage.typeUserIgnoreDel(), m_user, string.Empty);
		message.m_ignore = false;
		app().contact().send(message);
		if(m_user.m_ignore){
			banButton.gameObject.SetActive(false);
			unbanButton.gameObject.SetActive(true);
		}else{
			banButton.gameObject.SetActive(true);
			unbanButton.gameObject.SetActive(false);
		}
	}
	
	private void firstinit(){
		locCountryLabel.text = localizable("country.c0","");
		cityLabel.text = localizable("country.c0","");
		GameObject go = projectPrefab.instantiate();
		go.transform.SetParent(projectPlace, false);
		m_project = go.GetComponent<LGVProject>();
		GameObject goRelation = relationPrefab.instantiate();
		goRelation.transform.SetParent(relationPlace, false);
		m_relation = goRelation.GetComponent<LGVRelation>();
		GameObject localGo = flagPrefab.instantiate();
		localGo.transform.SetParent(locFlagPlace, false);
		m_localFlag = localGo.GetComponent<LGVFlag>();
		GameObject goFlag = flagPrefab.instantiate();
		goFlag.transform.SetParent(flagPlace, false);
		m_flag = goFlag.GetComponent<LGVFlag>();
		GameObject avatarGO = AvatarPrefab.instantiate();
		avatarGO.transform.SetParent(AvatarPlace, false);
		m_avatar = avatarGO.GetComponent<LGVAvatar>();
		FriendButton.gameObject.SetActive(false);
		EnemyButton.gameObject.SetActive(false);
		RemoveButton.gameObject.SetActive(false);
		messageButton.gameObject.SetActive(false);
		banButton.gameObject.SetActive(false);
		unbanButton.gameObject.SetActive(false);
		passButton.gameObject.SetActive(false);
		FriendButtonLabel.text = localizable("userinfo.relation_to_friend","Add friend");
		EnemyButtonLabel.text = localizable("userinfo.relation_to_enemy","Add enemy");
		RemoveButtonLabel.text = localizable("userinfo.relation_remove","Remove");
		messageButtonLabel.text = localizable("userinfo.relation_message","Message");
		banButtonLabel.text = localizable("userinfo.relation_to_ban","Ignore");
		unbanButtonLabel.text = localizable("userinfo.relation_to_unban","Forgive");
		passButtonLabel.text = localizable("userinfo.profile_pass","Play together ->");
	}

	public override void onStart() {
		base.onStart();
		firstinit();
		open();
	}
}
