/*
 * Drives the signed-in user's profile panel. onAwake localizes labels, creates the avatar and flag
 * views, subscribes to user and session events, and calls load; onProfileLoad then fills the
 * fields and starts the short, common and stat queries whose events enable the buttons and build
 * stat cells. Pickers write both an int id and a string selection for each field, and save sends
 * the ids through the session. Sleep and wake events defer a save that comes in while sleeping.
 * The remember-me toggle decides whether login, password and nick are written to the userData
 * files or blanked there.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using System;
using SELSALIO;
using SELSALIO.Common.Media;
using SELSALIO.Modules;
using SELSALIO.Models;
using SELSALIO.Modules.Modal;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Common.File;

public class LGVProfile:LGVObject
{
	//=========================================================================
	// PREFABS' AND SCENE'S PARAMS
	//=========================================================================

	[SerializeField] protected LGVObject		AvatarPrefab;
	[SerializeField] protected LGVObject		flagPrefab;
	[SerializeField] protected LGVObject		statPrefab;

    [SerializeField] protected RectTransform	AvatarPlace;
	[SerializeField] protected RectTransform	flagPlace;
	[SerializeField] protected RectTransform	statPlace;

	[SerializeField] protected Text		saveCaptionLabel;
	[SerializeField] protected Text		logoutCaptionLabel;
	[SerializeField] protected Text		buildAvatarButtonLabel;
	[SerializeField] protected Text		albumButtonLabel;
	[SerializeField] protected Text		takeButtonLabel;
	[SerializeField] protected Text		giftButtonLabel;
	[SerializeField] protected Text		awardButtonLabel;
	[SerializeField] protected Text		saveButtonLabel;
	[SerializeField] protected Text		exitButtonLabel;
	//---------------------
	[SerializeField] protected Button	rotateButton;
	[SerializeField] protected Button	buildAvatarButton;
	[SerializeField] protected Button	albumButton;
	[SerializeField] protected Button	takeButton;
	[SerializeField] protected Button	giftButton;
	[SerializeField] protected Button	awardButton;
	[SerializeField] protected Button	saveButton;
	[SerializeField] protected Button	exitButton;
	[SerializeField] protected Text		rememberToggleLabel;
	[SerializeField] protected Text		gameOptionToggleLabel;
	[SerializeField] protected Text		soundToggleLabel;
	[SerializeField] protected LGVToggle	rememberToggle;
	[SerializeField] protected LGVToggle	gameOptionToggle;
    [SerializeField] protected LGVToggle	soundToggle;
	[SerializeField] protected Text		balanceLabel;
	[SerializeField] protected Text		loginLabel;
	[SerializeField] protected InputField	passwordInput;
	[SerializeField] protected Text		passwordPlaceHolder;
	[SerializeField] protected Text		ratingLabel;
	[SerializeField] protected Text		registerDateLabel;
	[SerializeField] protected InputField	nickInput;
	[SerializeField] protected Text		nickPlaceHolder;
	[SerializeField] protected Text		genderLabel;
	[SerializeField] protected Text		birthdayLabel;
	[SerializeField] protected Text		languageLabel;
	[SerializeField] protected Text		countryLabel;


    /// <summary>
    /// Created in onAwake and used without null checks by the later callbacks, so onAwake must run
    /// before any of them.
    /// </summary>
    protected LGVAvatar m_avatar;
	protected LGVFlag m_flag;
    /// <summary>
    /// These ids are what save sends; onProfileLoad seeds them from the user, and the pickers or an
    /// avatar upload replace them.
    /// </summary>
    protected int m_avatarId;
	protected int m_genderId;
	protected int m_countryId;
	protected int m_languageId;
	/// <summary>
	/// String forms of the same ids, kept so that a reopened picker can preselect the current
	/// value.
	/// </summary>
	protected string m_languageSelected;
	protected string m_countrySelected;
	protected string m_genderSelected;
	/// <summary>
	/// The birthday parts stay as separate strings until save joins them with LGCommon.getDate.
	/// </summary>
	protected string m_birthdaySelectedM;
	protected string m_birthdaySelectedD;
	protected string m_birthdaySelectedY;
	protected LGMUser m_user;
	/// <summary>
	/// Set by onProfileLoad; once set, onAwake returns before subscribing and loading again.
	/// </summary>
	protected bool m_open;
	/// <summary>
	/// True between eventSleepTry and eventWake; save only sets m_needSave while it is true, and
	/// onWake replays it.
	/// </summary>
	protected bool m_sleep; 
	protected bool m_needSave;

	//=========================================================================
	// GUI CALLBACKS
	//=========================================================================
    public void onRotateTouch()
    {
        // The quarter turn below only works on square images, so any other shape disables rotation
        // and returns.
        int l_w = m_user.m_avatarImage.image().height;
        if(m_user.m_avatarImage.image().height!=m_user.m_avatarImage.image().width)
        {
            rotateButton.interactable = false;
            return;
        }
        // The pixels are copied first so every read comes from the unrotated image while SetPixel
        // overwrites it.
        Color[] l_c = m_user.m_avatarImage.image().GetPixels();
        for(int i=0;i<l_w;i++)
        {
            for(int j=0;j<l_w;j++)
            {
                // New (x=i, y=j) takes the old pixel at x=l_w-1-j, y=i; for l_w=4, pixel (0,0)
                // receives l_c[3], the old pixel at x=3, y=0.
                m_user.m_avatarImage.image().SetPixel(i, j,l_c[(i+1) * l_w - j - 1]);
            }
        }
        // Apply pushes the changed pixels to the texture; without it the avatar would show the old
        // image.
        m_user.m_avatarImage.image().Apply();
        m_avatar.setImage(m_user.m_avatarImage.image());
        rotateButton.interactable = m_user.m_avatarImage.image().height == m_user.m_avatarImage.image().width;
        // The wait modal stays up until onAvatarUploaded, through onAvatarChange, hides it.
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        m_user.avatarUpload(m_user.m_avatarImage);
    }

    public void onBuildAvatarTouch()
    {

    }

    public void onTakeTouch()
    {
        // take and upload become the two button handlers, labelled on the next lines.
        LGVPicker2Buttons l_p = LGVModalManager.Button2PickerShow(take, upload);
        l_p.setButton1Label(localizable("profile.profile_album_take", "take photo"));
        l_p.setButton2Label(localizable("profile.profile_album_add", "select from album"));
    }

    public void onAlbumTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSUserPhoto",m_user);
    }

    public void onGiftTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSUserGift", m_user);
    }

    public void onAwardTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSUserAward",m_user);
    }

    public void onBalanceTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSBank");
    }

	/// <summary>
	/// num is the language id as text; it is parsed for save and kept as a string for the picker.
	/// </summary>
	public void onLanguageChange(string value, string num)
	{
		m_languageId = LGCommon.stringToInt(num);
		languageLabel.text = value ;
		m_languageSelected = num;
        checkSaveButtonOnOff();
	}

	public void onCountryChange(string value,string num)
	{
	    m_countryId = LGCommon.stringToInt(num);
		countryLabel.text = value ;
        m_countrySelected = num;
		// The flag follows the new country right away, before any save.
		m_flag.setFlag(LGCommon.stringToInt( m_countrySelected));
		
        checkSaveButtonOnOff();
	}

	public void onGenderChange(string value, string num)
	{
        m_genderId = LGCommon.stringToInt(num);
        genderLabel.text = value ;
        m_genderSelected = num;
		
        checkSaveButtonOnOff();
	}

	public void onBirthdayChange(string value,string Month,string Day,string Year)
	{
		birthdayLabel.text = value ;
		m_birthdaySelectedM = Month;
		m_birthdaySelectedD = Day;
		m_birthdaySelectedY = Year;
		
        checkSaveButtonOnOff();
	}
    
    public void onGenderTouch()
    {
        // The current gender string preselects the picker row.
        LGVSinglePicker l_p = LGVModalManager.genderPickerShow(onGenderChange) as LGVSinglePicker;
		l_p.selectedItem = m_genderSelected;
    }

	public void onBirthdayTouch()
    {
        LGVDatePicker l_p = LGVModalManager.DataPickerShow(onBirthdayChange) as LGVDatePicker;
		l_p.selectedMonth = m_birthdaySelectedM;
        l_p.selectedYear = m_birthdaySelectedY;
		l_p.selectedDay = m_birthdaySelectedD;
    }

	public void onLanguageTouch()
    {
        LGVSinglePicker l_p = LGVModalManager.languagesPickerShow(onLanguageChange)  as LGVSinglePicker;
		l_p.selectedItem = m_languageSelected;
    }

    public void onCountryTouch()
    {
		logMsg(m_countrySelected);
        LGVSinglePicker l_p = LGVModalManager.countryPickerShow(onCountryChange)  as LGVSinglePicker;
		l_p.selectedItem = m_countrySelected;
    }

	public void onSaveTouch()
    {
        save();
    }

    public void onSoundsChange(bool value)
    {
        LGApplication.app().setSound(value);
    }

	public void onGameOptionChange(bool value)
    {
		LGApplication.app().setGameOption(value);
    }

	/// <summary>
	/// The toggle value is ignored because onRememberMeTouch reads rememberToggle.boolValue itself.
	/// </summary>
	public void onRememberMeChange(bool remember)
	{
		onRememberMeTouch();
	}
    //=========================================================================
    // IMPLEMENTATION
    //=========================================================================.
    protected void checkSaveButtonOnOff()
    {
        // Save needs both a password and a nick; the hint caption is shown only while Save is
        // enabled.
        saveButton.interactable = passwordInput.text.Length > 0 && nickInput.text.Length > 0;
        saveCaptionLabel.gameObject.SetActive(saveButton.interactable);
    }

    public void onPasswordChange(string s)
    {
        checkSaveButtonOnOff();
    }

    public void onPasswordEnd(string s)
    {
        checkSaveButtonOnOff();
    }

    public void onNickChange(string s)
    {
        checkSaveButtonOnOff();
    }

    public void onNickEnd(string s)
    {
        checkSaveButtonOnOff();
    }

    

	public void onRememberMeTouch()
	{
		// Off blanks all three userData files; on stores the app's current login and password and
		// the user's nick.
		if (rememberToggle.boolValue == false)
		{
			var file = new LGFileString();
			file.contentStringSet(string.Empty);
			file.save("userData/login");
			var file1 = new LGFileString();
			file1.contentStringSet(string.Empty);
			file1.save("userData/password");
			var file3 = new LGFileString();
			file3.contentStringSet(string.Empty);
			file3.save("userData/nick");
		} else
		{
				var file = new LGFileString();
				file.contentStringSet(LGApplication.app().m_login);
				file.save("userData/login");
				var file1 = new LGFileString();
				file1.contentStringSet(LGApplication.app().m_password);
				file1.save("userData/password");
				var file3 = new LGFileString();
				file3.contentStringSet(m_user.m_nick);
				file3.save("userData/nick");
		}
	}

    protected void logout()
    {
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        LGApplication.app().session().logout();
    }

    /// <summary>
    /// The remember-me files are written before logout starts.
    /// </summary>
    public void onExitTouch()
    {
        onRememberMeTouch();
        logout();
    }

    public void take()
    {
        // Closes the two-button picker, listens for the image event, sets the game center skip
        // flag and opens the camera modal.
        LGApplication.app().modalmanager().modalHide(typeof(LGVPicker2Buttons), true);
        eventSign(LGVModalCamera.cameraTakeEvent,onImagePicked2);
        LGApplication.app().gameCenter().m_skip = true;
        LGApplication.app().modalmanager().modalShow("LGVModalCamera",true);
    }

    public void upload()
    {
        LGApplication.app().modalmanager().modalHide(typeof(LGVPicker2Buttons), true);
        // The gallery path uses the same cameraTakeEvent subscription, so the gallery result
        // reaches onImagePicked2 only through that event.
        eventSign(LGVModalCamera.cameraTakeEvent,onImagePicked2);
        LGApplication.app().gameCenter().m_skip = true;
        OpenGallery.Instance.ButtonOpenGallery();
    }

	private void onImagePicked2(LGEvent e)
	{
        logMsg("OnImagePicked2");
        Debug.LogWarning("onImagePicked2 1");
        // Any other data type, or null, comes out as null and takes the else branch, which
        // disables rotation.
        Sprite l_sprite = e.m_data as Sprite;

		if (l_sprite != null)
		{
            // The picked texture is shown at once, then wrapped in an LGImage and uploaded under a
            // wait modal.
            m_avatar.setImage(l_sprite.texture);
            Debug.LogWarning("onImagePicked2 11");
            rotateButton.interactable = l_sprite.texture.height == l_sprite.texture.width;
            Debug.LogWarning("onImagePicked2 12");
            var l_image = new LGImage();
            Debug.LogWarning("onImagePicked2 13");
            l_image.imageSet(l_sprite.texture);
            Debug.LogWarning("onImagePicked2 14");
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            Debug.LogWarning("onImagePicked2 15");
            m_user.avatarUpload(l_image);
            Debug.LogWarning("onImagePicked2 16");
        }
		else
		{
            Debug.LogWarning("onImagePicked2 2");
			rotateButton.interactable = false;
        }
        Debug.LogWarning("onImagePicked2 3");
        // Unsubscribing here makes each take or upload handle exactly one image; the next tap
        // subscribes again.
        eventUnsign(LGVModalCamera.cameraTakeEvent, onImagePicked2);
    }

    protected void save()
    {
        // A save during sleep is only flagged, and onWake calls save again later.
        if (m_sleep)
        {
            m_needSave = true;
            return;
        }

        // A missing login, password or nick makes save return silently, with no error shown.
        if (loginLabel.text.Length == 0 || passwordInput.text.Length == 0 || nickInput.text.Length == 0)
        {
            return;
        }

        // Save is disabled and the wait modal shown until onProfileSave answers.
        saveButton.interactable = false;
        saveCaptionLabel.gameObject.SetActive(saveButton.interactable);
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        // A false return means the request was not sent, so the modal is hidden and the error
        // scene opens; otherwise the result arrives through eventProfileSave.
        if (!LGApplication.app().session().profileSave(loginLabel.text, passwordInput.text, nickInput.text, m_genderId, LGCommon.getDate(m_birthdaySelectedY, m_birthdaySelectedM, m_birthdaySelectedD), m_languageId, m_countryId, m_avatarId, null))
        {
            LGApplication.app().modalmanager().modalWaitHide(false);
            LGApplication.app().navigator().gotoScene("LGSError", "errors.error11007");
        }
    }

    //=========================================================================
    // DATA COLLBACKS
    //=========================================================================

	private void onUserCommon(LGEvent e)
	{
		// Only errors are handled; a successful common query changes nothing here.
		if(e.m_error>0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
	}

	private void onUserShort(LGEvent e)
	{
		if(e.m_error>0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		// The counts become the button labels, and the buttons disabled in onAwake are enabled.
		albumButtonLabel.text = m_user.m_photoCount.ToString();
		giftButtonLabel.text = m_user.m_giftCount.ToString();
		awardButtonLabel.text = m_user.m_awardCount.ToString();
		takeButton.interactable = true;
		albumButton.interactable = true;
		giftButton.interactable = true;
		awardButton.interactable = true;
	}

    private void onUserStat(LGEvent e)
    {
        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
        foreach (var l_item in m_user.m_statList.Keys)
        {
            // A stat cell is created only for games that the current project supports, in the
            // order of the stat keys.
            if (LGConfig.isGameSupported((int)l_item, LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
            {
                GameObject l_obj = statPrefab.instantiate();
                // Passing false keeps the prefab's local layout under statPlace.
                l_obj.transform.SetParent(statPlace, false);
                LGVStatCell l_cell = l_obj.GetComponent<LGVStatCell>();
                l_cell.setStat(m_user.stat((int)l_item));
            }
        }
    }

    private void onAvatarDownload(LGEvent e)
    {
        
		// Runs once per download and then unsubscribes; the permanent onAvatarChange handler on
		// the same event also runs, hiding the wait modal and setting m_avatarId to 0.
		m_avatar.setImage(m_user.m_avatarImage.image());
        eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
        rotateButton.interactable = m_user.m_avatarImage.image().height == m_user.m_avatarImage.image().width;
    }

	private void onProfileLoad(LGEvent e)
	{
		// The wait modal from load is hidden first; guests return with the fields left blank and
		// m_open still false.
		LGApplication.app().modalmanager().modalWaitHide(true);
		if(LGApplication.app().session().isGuest())
		{
		return;
		}
		else
		{
		if(e.m_error>0)
		{
		LGApplication.app().navigator().gotoScene("LGSError");
		return;
		}

        m_open = true;
		loginLabel.text = m_user.m_login;
		passwordInput.text = m_user.m_password;
		rememberToggle.boolValue = LGApplication.app().remember();
		// Every '#' is stripped from the nick before display.
		nickInput.text = m_user.m_nick.Replace("#", string.Empty);
		registerDateLabel.text = m_user.m_enterFirst;
        try
        {
            // The label shows month name, day and year; if any date helper throws, the raw
            // birthday string is shown.
            birthdayLabel.text = LGCommon.MonthById(LGCommon.getMonthFromDate(m_user.m_birthday)) + " " + LGCommon.getDayFromDate(m_user.m_birthday) + " " + LGCommon.getYearFromDate(m_user.m_birthday);
        }
        catch
        {
            birthdayLabel.text = m_user.m_birthday;
        }
        
		string l_lev1 = localizable("profile.profile_level1", "Level ");
		string l_lev2 = localizable("profile.profile_level2", " of Level ");
		// For level 3, progress 40 and next level 4 this gives "Level 3 (40% of Level 4)".
		ratingLabel.text = l_lev1 + m_user.m_level + " (" + m_user.m_levelNextProgress + "%" + l_lev2 + m_user.m_levelNext + ")";
		// The balance is divided by 100, so 12345 is shown as "123.45".
		balanceLabel.text = ((float)LGApplication.app().session().balance() / 100).ToString("0.00");
		genderLabel.text = LGCommon.genderById(m_user.m_gender.ToString());
		countryLabel.text = LGCommon.countryById(m_user.m_country.ToString());
		languageLabel.text = LGCommon.languageById(m_user.m_language.ToString());
		m_genderSelected = m_user.m_gender.ToString();
		m_countrySelected = m_user.m_country.ToString();
		m_languageSelected = m_user.m_language.ToString();
		m_birthdaySelectedM = LGCommon.getMonthFromDate(m_user.m_birthday);
		m_birthdaySelectedD = LGCommon.getDayFromDate(m_user.m_birthday);
		m_birthdaySelectedY = LGCommon.getYearFromDate(m_user.m_birthday);
		
		// The ids start as the stored values, so a save with no picker changes sends them back
		// unchanged.
		m_avatarId = m_user.m_avatar;
		m_genderId = m_user.m_gender;
		m_countryId = m_user.m_country;
		m_languageId = m_user.m_language;
		m_flag.setFlag(m_user.m_country);
		
		// A cached avatar is shown directly; otherwise rotation stays disabled and
		// onAvatarDownload fills the image when the download ends.
		if (m_user.m_avatarImage != null)
		{			
			m_avatar.setImage(m_user.m_avatarImage.image());
			rotateButton.interactable = m_user.m_avatarImage.image().height == m_user.m_avatarImage.image().width;
		}
		else
		{
			rotateButton.interactable = false;
			eventSign(m_user.eventAvatarDownloaded,onAvatarDownload);
			m_avatar.showIndicator();
            m_user.avatarDownload();
        }
		
		soundToggle.boolValue = LGApplication.app().sound();
		gameOptionToggle.boolValue = LGApplication.app().gameOption();

		// Filling the fields by code leaves Save off until the user changes something.
		saveButton.interactable = false;
		saveCaptionLabel.gameObject.SetActive(false);
		
		// Their results arrive through onUserShort, onUserCommon and onUserStat.
		m_user.queryShort();
        m_user.queryCommon();
		m_user.queryStat();
		}
	}

    protected void onProfileSave(LGEvent e)
    {
        // Clears any deferred save, whether this one succeeded or failed.
        m_needSave = false;
        LGApplication.app().modalmanager().modalWaitHide(true);
        
        if (e.m_error > 0)
        {
            // Save is enabled again from the field contents before the error scene opens.
            checkSaveButtonOnOff();
            LGApplication.app().navigator().gotoScene("LGSError", "errors.error11007");
            return;
        }

        saveButton.interactable = false;
        saveCaptionLabel.gameObject.SetActive(saveButton.interactable);
        // With remember-me off, the stored credentials are blanked again after each successful
        // save.
        if (rememberToggle.boolValue == false)
        {
            var file = new LGFileString();
            file.contentStringSet(string.Empty);
            file.save("userData/login");
            var file1 = new LGFileString();
            file1.contentStringSet(string.Empty);
            file1.save("userData/password");
            var file3 = new LGFileString();
            file3.contentStringSet(string.Empty);
            file3.save("userData/nick");
        }
    }

    protected void onAvatarUploaded(LGEvent e)
	{
        // After an upload, m_avatarId is 0, and save sends that when the session is open.
        onAvatarChange(e);
		if(LGApplication.app().session().isOpen())
		{
            save();
		}
	}

	protected void onAvatarChange(LGEvent e)
	{
        LGApplication.app().modalmanager().modalWaitHide(true);
		if(e.m_error>0)
		{
            LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		// Also reached on avatar download, so any later save sends avatar id 0.
		m_avatarId = 0;
    }

	protected void onLogout(LGEvent e)
	{
        LGApplication.app().modalmanager().modalWaitHide(true);
		if(e.m_error>0)
		{
            LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
    }

	protected void onSleep(LGEvent e)
	{
        m_sleep = true;
	}

	protected void onWake(LGEvent e)
	{
        // Sleep always ends, but an error wake skips the deferred save and leaves m_needSave set.
        m_sleep = false;
        if (e.isError())
        {
            return;
        }

        if (m_needSave)
        {
            save();
        }
    }
    //=========================================================================
    // API
    //=========================================================================
    private void load()
    {
        // Save stays disabled while the profile loads; onProfileLoad hides the wait modal shown
        // here.
        saveButton.interactable = false;
        saveCaptionLabel.gameObject.SetActive(saveButton.interactable);

        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        LGApplication.app().session().profileLoad();
    }

    //=========================================================================
    // VIEW INTERFACE
    //=========================================================================
    protected override void onAwake()
    {
        base.onAwake();

        saveButtonLabel.text = localizable("profile.profile_save", "Save");
        saveCaptionLabel.text = localizable("profile.profile_save_need", "please tap 'save' to confirm changes");
        exitButtonLabel.text = localizable("profile.profile_exit", "Exit");

        passwordInput.text = string.Empty;
        passwordPlaceHolder.text = localizable("profile.profile_password", "Password");
        nickInput.text = string.Empty;
        nickPlaceHolder.text = localizable("profile.profile_nick", "Nick");

        logoutCaptionLabel.text = localizable("profile.profile_exit_title", "Logout from game server");

        rememberToggleLabel.text = localizable("profile.profile_remember", "Remember me");
        soundToggleLabel.text = localizable("profile.profile_sound", "Sound");
        gameOptionToggleLabel.text = localizable("profile.profile_option", "Auto-end turn");
        buildAvatarButtonLabel.text = localizable("profile.profile_take", "Take");
        takeButtonLabel.text = localizable("profile.profile_take", "Take");
        albumButtonLabel.text = string.Empty;
        giftButtonLabel.text = string.Empty;
        awardButtonLabel.text = string.Empty;

        // The avatar and flag views are created on every awake, before the m_open check.
        GameObject l_objAvatar = AvatarPrefab.instantiate();
        l_objAvatar.transform.SetParent(AvatarPlace, false);
        m_avatar = l_objAvatar.GetComponent<LGVAvatar>();

        GameObject l_objFlag = flagPrefab.instantiate();
        l_objFlag.transform.SetParent(flagPlace, false);
        m_flag = l_objFlag.GetComponent<LGVFlag>();

        // These stay disabled until onUserShort enables them; the build avatar button is hidden.
        buildAvatarButton.gameObject.SetActive(false);
        takeButton.interactable = false;
        albumButton.interactable = false;
        giftButton.interactable = false;
        awardButton.interactable = false;
        
        // Once a profile is open, the subscriptions and load are skipped.
        if (m_open)
            return;

        m_user = LGMUser.lgMe();
        eventSign(m_user.eventCommon, onUserCommon);
        eventSign(m_user.eventShort, onUserShort);
        eventSign(m_user.eventStat, onUserStat);
        eventSign(LGSession.eventProfile, onProfileLoad);
        eventSign(LGSession.eventProfileSave, onProfileSave);
        // Download completion goes to onAvatarChange, so it also resets m_avatarId to 0.
        eventSign(m_user.eventAvatarDownloaded, onAvatarChange);
        eventSign(m_user.eventAvatarUploaded, onAvatarUploaded);
        eventSign(LGSession.eventLogout, onLogout);
        eventSign(LGSession.eventSleepTry, onSleep);
        eventSign(LGSession.eventWake, onWake);
 
        // Starts the flow that onProfileLoad continues.
        load();
    }
}
