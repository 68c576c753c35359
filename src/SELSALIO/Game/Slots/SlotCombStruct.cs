using SELSALIO.Common;

namespace SELSALIO.Game.Slots {
	/// <summary>
	/// Structure for symbol set in line  
	/// </summary>
	public class SlotCombStruct
	{
		public SlotCombination comb;
		public SlotPosition line;
		public System.Collections.Generic.List<int> cells;

		/// <summary>
		/// Initializes a new isntance of the <see cref="SlotCombStruct"/> structure
		/// </summary>
		/// <param name="cmb">Cmb.</param>
		/// <param name="l">Line</param>
		/// <param name="cl">Cells</param>
		public SlotCombStruct (SlotCombination cmb, SlotPosition l, System.Collections.Generic.List<int> cl)
		{
			comb = cmb;
			line = l;
			cells = cl;
		}
	}
}
