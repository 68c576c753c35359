using SELSALIO.Models;

/// <summary>
/// A screen that opens tables: the big table view calls it for the seat and watch buttons.
/// </summary>
public interface ILGNavbarSegue
{
	void open(LGMTable table);
	void updateLocationPlay();
	void updateLocationPlayPass();
	void updateLocationWatch();
	void updateLocationWatchPass();
}
