using System.Collections.Generic;
using System.Linq;
using SELSALIO.Game.Slots;
using Xunit;

// What the bogatyrs machine pays for a window the test sets: lines from the left with the wild, the best pay a
// line, only the lines played, scatters anywhere in their exact count, the dragons' bonus.
public class SlotSpinResultTests
{
	// symbols: 1..5 plain (three of 5 pay 20, five pay 100), 6 wild, 7 scatter (three pay 5), 8 dragon (three on a
	// line: bonus 16, pay 2); coin 2 is worth 10. Lines: 1 middle row, 2 top, 3 bottom, 4 V, 5 inverted V.
	[Theory]
	[InlineData(3, "1 2 3 4 1", "5 5 6 1 4", "2 3 4 1 2", 200, "13@1")]
	[InlineData(3, "1 2 3 4 1", "5 5 5 5 5", "2 3 4 1 2", 1000, "15@1")]
	[InlineData(1, "5 5 5 4 1", "1 2 3 4 1", "2 3 4 1 2", 0, "")]
	[InlineData(3, "7 2 3 4 1", "1 2 7 4 1", "2 3 4 1 7", 50, "16@6")]
	[InlineData(3, "1 2 7 1 3", "8 8 8 5 4", "7 6 5 4 5", 20, "19@1")]
	public void pays(int group, string top, string middle, string bottom, int win, string combinations)
	{
		SlotModel model = new SlotModel("slots_bogatyrs");
		model.groupCurrentSet(group);
		model.coinCurrentSet(2);
		SlotSpinResult result = new SlotSpinResult(model);
		int[][] rows = { row(top), row(middle), row(bottom) };
		// a reel lists its window from the bottom row up
		for (int x = 0; x < 5; x++)
			result.reelAdd(x + 1, new List<int> { rows[2][x], rows[1][x], rows[0][x] });
		result.combinationCalculation();

		Assert.Equal(win, result.win());
		Assert.Equal(combinations, string.Join(" ", Enumerable.Range(0, result.combinationCount())
			.Select(i => result.combination(i).id() + "@" + result.combination(i).position())));
		Assert.Equal(combinations == "19@1" ? new[] { 16 } : new int[0], result.bonus());
	}

	static int[] row(string symbols)
	{
		return symbols.Split(' ').Select(int.Parse).ToArray();
	}
}
