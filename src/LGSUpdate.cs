using UnityEngine;

using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

using UnityEngine.UI;

/* LGSUpdate - сцена об обновлении прилложения
 * 
 * 		Navigation
 * 				Navigation param = none
 * 
 * 		Base classes
 * 				LGVSceneBase
 * 
 * 		Location
 * 				не меняется
 * 
 * 		Events
 * 				none
 * 
 * 		Methods
 * 				OnLGSceneCreate()
 * 					готовим сцену
 * 
 * 		Elements
 * 				captionLabel Text - содержит слова "Dear player!"
 * 				contextLabel	- содержит инструкцию для пользователя
 * 				updateButtonLine1Label - содержит слово "update"
 * 				updateButtonLine2Label	- содержит слово "available"
 * 				footerLabel	- содержит слова "Enjoy your game!"
 * 
 * 				onButtonDown()
 * 					переводит на скачивание актуальной версии игры
 * 
 * 		Popups
 * 				none
 * 
 * 		Login:
 * 				none
 */
public class LGSUpdate : LGVSceneBase
{
	[SerializeField]
	protected Text captionLabel = null;
	[SerializeField]
	protected Text contextLabel = null;
	[SerializeField]
	protected Text footerLabel = null;
	[SerializeField]
	protected Text updateButtonLine1Label = null;
	[SerializeField]
	protected Text updateButtonLine2Label = null;	
		
	/// <summary>
	/// Opens the Android market page for this app's own bundle id.
	/// </summary>
	public void onButtonDown()
	{
		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
	}

	/// <summary>
	/// Every label has an English fallback in case its localization key is missing.
	/// </summary>
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		captionLabel.text = localizable("update.caption", "Dear player!");
		contextLabel.text = localizable("update.context", "The version of the app you are running is no longer supported. You should update your app to the latest version to continue playing.");
		footerLabel.text = localizable("update.footer", "Enjoy your game!");
		updateButtonLine1Label.text = localizable("update.button_line_1", "update");
		updateButtonLine2Label.text = localizable("update.button_line_2", "available");
	}
}
