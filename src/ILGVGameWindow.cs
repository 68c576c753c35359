using UnityEngine;
using SELSALIO.Game.Common;

namespace SELSALIO.Modules
{
	/// <summary>
	/// The game window as its scene and the running game see it (filled by LGVGameWindow): it
	/// loads the game and convention views, switches its panels and bars, moves to other scenes
	/// and passes the scene's life events on.
	/// </summary>
	public interface ILGVGameWindow
	{
		ILGVGame LoadGameView();
		void destroyGameView();
		ILGVGameConvention LoadGameConvention();

		void SetActiveBackload(bool active);
		void SetActiveToolbarLobby(bool active);
		void SetActiveConvention(bool active);
		void SetActiveFrontImage(bool active);
		void SetFrontImage(Texture2D image);
		void setNavBarCaption(string caption);

		void goBack();
		void goToBank();
		void goToInfo();
		void goToProfile();
		void goToTableInfo();
		void openGameMenu();
		void prevwindow();
		void onHardBackButtonPress();

		void OnSceneCreate();
		void OnSceneShowBegin();
		void OnSceneHideBegin();
		void OnSceneDestroy();
		void onSleepTry();
		void onWakeTry();
		void onWake();
	}
}
