using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using Xunit;

// Events signed by one LGObject and sent by another through the one running LGEventManager,
// which is built, created and started as LGApplication.start does and pumped as its onUpdate does.
public class LGEventTests : IDisposable
{
	// clears the process-wide manager so the next test (or application) can build its own
	class ManagerReset : LGEventManager
	{
		public static void reset() { m_manager = null; }
	}

	readonly LGEventManager m_manager;
	readonly LGObject m_sender = new LGObject();
	readonly LGObject m_receiver = new LGObject();
	readonly List<LGEvent> m_got = new List<LGEvent>();

	public LGEventTests()
	{
		ManagerReset.reset();
		m_manager = new LGEventManager();
		m_manager.create();
		m_manager.start(10);
	}

	public void Dispose()
	{
		m_manager.destroy();
		ManagerReset.reset();
	}

	// runs manager updates until `done` holds or the time is up
	bool pump(Func<bool> done, int ms)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done() && sw.ElapsedMilliseconds < ms)
		{
			m_manager.update();
			Thread.Sleep(1);
		}
		return done();
	}

	[Fact]
	public void SentEventReachesTheSignedReceiverUntilUnsigned()
	{
		Action<LGEvent> handler = e => m_got.Add(e);
		m_receiver.eventSign("/test/now", handler);

		Assert.NotNull(m_sender.eventSend("/test/now", "data", 5));
		Assert.Single(m_got);
		Assert.Same(m_sender, m_got[0].m_sender);
		Assert.Equal("data", m_got[0].m_data);
		Assert.Equal(5, m_got[0].m_error);

		m_receiver.eventUnsign("/test/now", handler);
		Assert.Null(m_sender.eventSend("/test/now", null));
		Assert.Single(m_got);
	}

	[Fact]
	public void DelayedEventArrivesOnALaterUpdate()
	{
		m_receiver.eventSign("/test/delay", e => m_got.Add(e));

		m_sender.eventDelay("/test/delay", "later", 0);
		Assert.Empty(m_got);

		Assert.True(pump(() => m_got.Count > 0, 2000));
		Assert.Equal("later", m_got[0].m_data);
	}

	[Fact]
	public void ScheduledEventFiresAfterItsDelayAsOftenAsAsked()
	{
		m_receiver.eventSign("/test/schedule", e => m_got.Add(e));
		Stopwatch sw = Stopwatch.StartNew();

		m_sender.eventSchedule("/test/schedule", 2, 50, 200, "tick");
		Assert.True(pump(() => m_got.Count >= 1, 3000));
		Assert.True(sw.ElapsedMilliseconds >= 190);

		pump(() => false, 400);
		Assert.Equal(2, m_got.Count);
		Assert.Equal("tick", m_got[1].m_data);

		m_sender.eventSchedule("/test/schedule", 0, 20, 0, null);
		Assert.True(pump(() => m_got.Count >= 4, 2000));
		Assert.Equal(1, m_sender.eventUnscheduleAll());
		Assert.Equal(1, m_receiver.eventUnsignAll());
	}
}
