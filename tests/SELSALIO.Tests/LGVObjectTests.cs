using UnityEngine;
using Xunit;

public class LGVObjectTests
{
	// the animation runs frame by frame in Update and calls its end callback once at the target
	[Fact]
	public void MoveRunsOverFramesAndCallsItsEnd()
	{
		PlayerLoop.Reset();
		LGVObject view = new GameObject("view", typeof(RectTransform)).AddComponent<LGVObject>();
		LGVObject ended = null;
		view.onMoveEnd = o => ended = o;

		view.moveTo(30, -12, 0.2f, 0.1f);
		PlayerLoop.RunFrame();
		Assert.Null(ended);

		Assert.True(PlayerLoop.Run(() => ended != null, 3));
		Assert.Same(view, ended);
		Assert.Equal(30f, view.x());
		Assert.Equal(-12f, view.y());
	}
}
