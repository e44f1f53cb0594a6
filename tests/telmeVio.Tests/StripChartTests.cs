using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Test;
using Xunit;
using ZENLALIA.GraphControls;

namespace telmeVio.Tests
{
	public class StripChartTests
	{
		// The chart as the program configures it, emptied.
		private static StripChart Chart(TestMain form)
		{
			StripChart chart = Probe.Get<StripChart>(form, "stripChart1");
			// Building the form already added one sample; reset drops it so counts and averages
			// start from nothing.
			chart.reset();
			return chart;
		}

		private static void FillTo(StripChart chart, int count)
		{
			// Only adds samples of 1, never removes any, so a count below the current size adds
			// nothing.
			while (Probe.Get<ArrayList>(chart, "m_values").Count < count)
				chart.addData(1);
		}

		private static void AssertXAxis(StripChart chart, float xMax, string label)
		{
			Assert.Equal(xMax, Probe.Get<float>(chart, "currentXMax"));
			Assert.Equal(label, Probe.Get<string>(chart, "xMaxLabel"));
		}

		private static bool HasColour(Bitmap bitmap, Color colour)
		{
			for (int x = 0; x < bitmap.Width; x++)
				for (int y = 0; y < bitmap.Height; y++)
					if (bitmap.GetPixel(x, y).ToArgb() == colour.ToArgb())
						return true;
			return false;
		}

		[Fact]
		public void SamplesBeyondTheAxesRescaleThemAndResetRestoresTheBounds()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				StripChart chart = Chart(form);
				AssertXAxis(chart, 120, "2 minutes");
				chart.addData(230);
				Assert.Equal(250f, Probe.Get<float>(chart, "currentYMax"));
				// Each count sits one sample past a boundary if samples are 10 s apart: 13 span
				// 120 s and fit, 14 span 130 s; 542 span 5410 s, past an hour; 17282 span 172810
				// s, past two days.
				FillTo(chart, 13);
				AssertXAxis(chart, 120, "2 minutes");
				FillTo(chart, 14);
				AssertXAxis(chart, 300, "5 minutes");
				FillTo(chart, 542);
				AssertXAxis(chart, 7200, "2 hours");
				FillTo(chart, 17282);
				AssertXAxis(chart, 3 * 86400, "3 days");

				chart.reset();
				AssertXAxis(chart, 120, "2 minutes");
				Assert.Equal(10f, Probe.Get<float>(chart, "currentYMax"));
				Assert.Empty(Probe.Get<ArrayList>(chart, "m_values"));
			}
		}

		[Fact]
		public void WeightedAverageIsARunningMeanThenDecays()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				StripChart chart = Chart(form);
				foreach (float sample in new float[] { 10, 20, 30, 20, 20, 20, 20, 20, 20, 20 })
					chart.addData(sample);
				Assert.Equal(20f, Probe.Get<float>(chart, "weightedAverage"), 3);
				// A repaint leaves the running average as it is.
				using (Bitmap painted = new Bitmap(chart.Width, chart.Height))
					chart.DrawToBitmap(painted, chart.ClientRectangle);
				chart.addData(120);
				// Past ten samples the new one is weighted 1/10: 0.9 × 20 + 0.1 × 120 = 30, where
				// a plain eleven-sample mean would give about 29.09.
				Assert.Equal(30f, Probe.Get<float>(chart, "weightedAverage"), 3);
			}
		}

		[Fact]
		public void ThePaintAndEachNewSampleDrawTheData()
		{
			Probe.Battery(250);
			using (TestMain form = new TestMain())
			{
				form.Show();
				StripChart chart = Chart(form);
				// Lets the first full paint finish before the samples arrive, so any Red the
				// capture finds came from drawing each new sample.
				Application.DoEvents();
				// Within the axes, so only the incremental drawing puts them on the screen.
				chart.addData(1);
				chart.addData(9);
				Rectangle onScreen = chart.RectangleToScreen(chart.ClientRectangle);
				using (Bitmap screen = new Bitmap(onScreen.Width, onScreen.Height))
				{
					using (Graphics graphics = Graphics.FromImage(screen))
						graphics.CopyFromScreen(onScreen.Location, Point.Empty, onScreen.Size);
					Assert.True(HasColour(screen, Color.Red));
				}

				chart.reset();
				chart.addData(4);
				chart.addData(6);
				using (Bitmap painted = new Bitmap(chart.Width, chart.Height))
				{
					chart.DrawToBitmap(painted, chart.ClientRectangle);
					Assert.True(HasColour(painted, Color.Red));
					Assert.True(HasColour(painted, Color.DarkRed));
				}
			}
		}
	}
}
