using SELSALIO.Models;
using SELSALIO.Modules;

namespace SELSALIO.Game
{
	/// <summary>
	/// What the game window asks of the adapter that talks to the server for its table.
	/// </summary>
	public interface ILGAdapter
	{
		bool createGame(LGMTable table, ILGVGameWindow view);
		void sleepGame();
		bool wakeGame();
		void hardButtonPress();
		bool isCreated();
		void showGame();
		void hideGame();
		void destroy(bool down);
	}
}
