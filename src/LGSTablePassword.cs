/*
 * Asks for a private table's password and then opens the game with it. The table model arrives as
 * navigation content, and each input handler stores the URL-encoded text into the model's
 * m_password. Ending the edit or pressing join then navigates to LGSGame with that model. zombie()
 * turns the scene into a notice that the table is gone.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

using UnityEngine.UI;

/* LGSTablePassword - сцена ввода пароля к столу
 * 
 * 		Navigation
 * 				параметр LGMTable
 * 
 * 		Base classes
 * 				LGVSceneBase
 * 
 * 		Location
 * 				-
 * 
 * 		Methods
 * 			OnLGSceneCreate()
 * 				сбрасываем пароль, прячем элементы удаленного стола
 * 
 * 			zombie()
 * 				стол удален - прячем ввод пароля, показываем сообщение
 * 
 * 		Elements
 * 				PasswordInputField->
 * 					m_password стола
 * 
 * 				JoinButton->
 * 					LGSGame(tableModel), пароль уже входит в tableModel
 * 
 * 		Login:
 * 			false
 */
public class LGSTablePassword : LGVSceneBase
{
	[SerializeField]
	protected InputField PasswordInputField = null;
	[SerializeField]
	protected Text PasswordPlaceHolder = null;
	[SerializeField]
	protected Button JoinButton = null;
	[SerializeField]
	protected Text TextLabel = null;
	[SerializeField]
	protected Image ZombiePicture = null;
	[SerializeField]
	protected Text ZombieLabel = null;
		
	/// <summary>
	/// Table from the navigation content; null after zombie() or when the content is not an
	/// LGMTable.
	/// </summary>
	protected LGMTable m_table = null;

	public void onEnterTouch()
	{
		// The password is stored URL-encoded, so the game scene receives the encoded value, not
		// the raw input.
		m_table.m_password = LGCommon.urlEncode(PasswordInputField.text);
		m_navigator.gotoScene("LGSGame", m_table);
	}

	public void onPasswordEditChange(string pass)
	{
		// Keeps the model in step with each edit without navigating.
		m_table.m_password = LGCommon.urlEncode(pass);
	}

	public void onPasswordEditEnd(string pass)
	{
		m_table.m_password = LGCommon.urlEncode(pass);
		m_navigator.gotoScene("LGSGame", m_table);
	}

	public void onTopUpTouch()
	{
		m_navigator.gotoScene("LGSBank");
	}

	public void zombie()
	{
		// Drops the table, hides all password input and shows only the picture and the
		// deleted-table message.
		m_table = null;
		PasswordInputField.gameObject.SetActive(false);
		JoinButton.gameObject.SetActive(false);
		TextLabel.gameObject.SetActive(false);
		ZombiePicture.gameObject.SetActive(true);
		ZombieLabel.gameObject.SetActive(true);
		ZombieLabel.text = localizable("tablepassword.textDestroy");
		PasswordInputField.interactable = false;
	}

	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideOption1Button));
		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.hideProfileButton));

		sendNavigationMessage(new LGVNavigationMessage(LGVNavigationMessage.NavigationMessageType.setCaption, localizable("enter.titleHello", "Error")));
						
		// Starts with an empty field and hides the deleted-table elements; the label and the
		// placeholder show the same localized prompt.
		PasswordInputField.text = string.Empty;
		ZombiePicture.gameObject.SetActive(false);
		ZombieLabel.gameObject.SetActive(false);
		TextLabel.text = localizable("tablepassword.enterpassword");
		PasswordPlaceHolder.text = localizable("tablepassword.enterpassword");

		//в сообщении получаем инфо о столе
		m_table = content as LGMTable;
	}
}
