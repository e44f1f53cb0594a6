using System;
using System.Collections;
using System.Windows.Forms;
using Test;
using Xunit;
using ZENLALIA.GraphControls;
using ZENLALIA.SystemUtils;

namespace telmeVio.Tests
{
	public class TestMainTests
	{
		private static object[] Samples(TestMain form)
		{
			// Copied out so the samples compare directly with an array of floats.
			return Probe.Get<ArrayList>(Probe.Get<StripChart>(form, "stripChart1"), "m_values").ToArray();
		}

		// Raises readAmpsTimer's Tick as the 10-second timer does.
		private static void Tick(TestMain form, int milliamps)
		{
			Probe.Battery(milliamps);
			// Timer.OnTick is protected, so reflection calls it; the handler runs at once instead
			// of after the interval and sees the battery value set just before.
			typeof(Timer).GetMethod("OnTick", Probe.Any).Invoke(
				Probe.Get<Timer>(form, "readAmpsTimer"), new object[] { EventArgs.Empty });
		}

		[Fact]
		public void StartTakesTheFirstReading()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				Assert.Equal("250 mA", Probe.Text(form, "LastCurrent"));
				Assert.Equal("250 mA", Probe.Text(form, "AveCurrent"));
				Assert.Equal("0 mAh", Probe.Text(form, "TotalPower"));
				Assert.Equal(new object[] { 250f }, Samples(form));
			}
		}

		[Fact]
		public void EachTickAddsAReading()
		{
			Probe.Battery(3600);
			using (TestMain form = new TestMain())
			{
				Tick(form, 1800);
				Tick(form, 1801);
				Assert.Equal("1801 mA", Probe.Text(form, "LastCurrent"));
				// 7201 / 3 in whole numbers; 10 + 5 + 5.003 mAh at 10 s a reading.
				Assert.Equal("2400 mA", Probe.Text(form, "AveCurrent"));
				Assert.Equal("20 mAh", Probe.Text(form, "TotalPower"));
				Assert.Equal(new object[] { 3600f, 1800f, 1801f }, Samples(form));
			}
		}

		[Fact]
		public void PauseStopsAndResumeRestartsTheReadings()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				// The second top-level item toggles pausing, and its text names what the next
				// click will do.
				MenuItem pause = form.Menu.MenuItems[1];
				Timer timer = Probe.Get<Timer>(form, "readAmpsTimer");
				pause.PerformClick();
				Assert.False(timer.Enabled);
				Assert.Equal("Resume", pause.Text);
				pause.PerformClick();
				Assert.True(timer.Enabled);
				Assert.Equal("Pause", pause.Text);
			}
		}

		[Fact]
		public void ResetClearsTheRunAndReadsAgain()
		{
			Probe.Battery(3600);
			using (TestMain form = new TestMain())
			{
				Tick(form, 3600);
				Probe.Battery(100);
				// The first item of the first menu resets; with the battery now at 100, the labels
				// and samples show one fresh reading instead of the earlier 3600s.
				form.Menu.MenuItems[0].MenuItems[0].PerformClick();
				Assert.Equal("100 mA", Probe.Text(form, "LastCurrent"));
				Assert.Equal("100 mA", Probe.Text(form, "AveCurrent"));
				Assert.Equal("0 mAh", Probe.Text(form, "TotalPower"));
				Assert.Equal(new object[] { 100f }, Samples(form));
			}
		}

		[Fact]
		public void ExitEndsTheMessageLoop()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				bool hung = false;
				Timer guard = new Timer();
				guard.Interval = 15000;
				// If Exit fails to end the loop, after 15 s the guard marks the run hung and
				// closes the form so Application.Run still returns.
				guard.Tick += delegate { hung = true; form.Close(); };
				form.Shown += delegate
				{
					guard.Start();
					// Clicked from Shown so the message loop is already running when Exit acts.
					form.Menu.MenuItems[0].MenuItems[1].PerformClick();
				};
				Application.Run(form);
				guard.Stop();
				Assert.False(hung);
			}
		}

		[Fact]
		public void CurrentReportsTheDeviceReadingAndZeroWhenTheQueryFails()
		{
			Probe.Battery(123);
			Assert.Equal(123u, Current.getCurrentBatteryUsage());
			// Discharging, the device reports the current negative.
			Probe.Battery(-250);
			Assert.Equal(250u, Current.getCurrentBatteryUsage());
			Probe.Battery(null);
			Assert.Null(Current.GetPowerStatus2());
			Assert.Equal(0u, Current.getCurrentBatteryUsage());
		}
	}
}
