using SELSALIO.Models;

/// <summary>
/// A scene that tables can be opened from (room, table info): a seat or play/watch button first
/// records the kind of departure, then opens the table.
/// </summary>
public interface ILGNavbarSegue
{
	void open(LGMTable table);

	void updateLocationPlay();

	void updateLocationPlayPass();

	void updateLocationWatch();

	void updateLocationWatchPass();
}
