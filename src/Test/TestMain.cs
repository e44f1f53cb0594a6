/*
 * Samples the battery current every 10 seconds, plots each sample on a strip chart and keeps a
 * running sum, a sample count and an estimate of the charge used. The last reading, the integer
 * average and the total are shown in labels. The constructor builds the controls and then takes a
 * first reading. Reset clears all three totals and the chart and then reads again. Pause stops or
 * restarts the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ZENLALIA.GraphControls;
using ZENLALIA.SystemUtils;

namespace Test
{
	public class TestMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label AveCurrent;
		private float intervalHourFraction;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label LastCurrent;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.MenuItem menuItemPause;
		private System.Windows.Forms.MenuItem menuItemReset;
		private System.Windows.Forms.MenuItem menuItemExit;
		private uint numReadings = 0;

		private float power = 0;

		// necessary controls....
		private System.Windows.Forms.Timer readAmpsTimer;
		// manage the average myownself
		private uint sum = 0;

		private StripChart stripChart1;
		private System.Windows.Forms.Label TotalPower;

		public TestMain()
		{
			InitializeComponent();
			// This is one 10-second timer interval expressed in hours, so a reading in mA times
			// this value gives mAh. For example, a 360 mA reading adds 360 * 10 / 3600 = 1 mAh.
			intervalHourFraction = (10.0f / 3600.0f);
			// Without this reading, the chart and labels would show nothing until the first tick,
			// 10 seconds later.
			readCurrent();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			stripChart1.reset();
			readCurrent();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemMenu = new System.Windows.Forms.MenuItem();
			this.menuItemReset = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemPause = new System.Windows.Forms.MenuItem();
			this.readAmpsTimer = new System.Windows.Forms.Timer();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.LastCurrent = new System.Windows.Forms.Label();
			this.TotalPower = new System.Windows.Forms.Label();
			this.AveCurrent = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.stripChart1 = new ZENLALIA.GraphControls.StripChart();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemMenu);
			this.mainMenu1.MenuItems.Add(this.menuItemPause);
			// 
			// menuItemMenu
			// 
			this.menuItemMenu.MenuItems.Add(this.menuItemReset);
			this.menuItemMenu.MenuItems.Add(this.menuItemExit);
			this.menuItemMenu.Text = "Menu";
			this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);
			// 
			// menuItemReset
			// 
			this.menuItemReset.Text = "Reset";
			this.menuItemReset.Click += new System.EventHandler(this.menuItemReset_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemPause
			// 
			this.menuItemPause.Text = "Pause";
			this.menuItemPause.Click += new System.EventHandler(this.menuItemPause_Click);
			// 
			// readAmpsTimer
			// 
			this.readAmpsTimer.Enabled = true;
			this.readAmpsTimer.Interval = 10000;
			this.readAmpsTimer.Tick += new System.EventHandler(this.readAmpsTimer_Tick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 228);
			this.label1.Size = new System.Drawing.Size(41, 20);
			this.label1.Text = "Now: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(122, 248);
			this.label2.Size = new System.Drawing.Size(37, 20);
			this.label2.Text = "Total: ";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LastCurrent
			// 
			this.LastCurrent.Location = new System.Drawing.Point(50, 228);
			this.LastCurrent.Size = new System.Drawing.Size(53, 20);
			this.LastCurrent.Text = "9999 mA";
			// 
			// TotalPower
			// 
			this.TotalPower.Location = new System.Drawing.Point(165, 248);
			this.TotalPower.Size = new System.Drawing.Size(61, 20);
			this.TotalPower.Text = "2999 mAh";
			// 
			// AveCurrent
			// 
			this.AveCurrent.Location = new System.Drawing.Point(50, 248);
			this.AveCurrent.Size = new System.Drawing.Size(53, 20);
			this.AveCurrent.Text = "9999 mA";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(3, 248);
			this.label4.Size = new System.Drawing.Size(41, 20);
			this.label4.Text = "Avg: ";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// stripChart1
			// 
			this.stripChart1.decay = 0.1f;
			this.stripChart1.Location = new System.Drawing.Point(3, 3);
			this.stripChart1.showAverage = true;
			this.stripChart1.Size = new System.Drawing.Size(234, 222);
			this.stripChart1.Text = "stripChart1";
			this.stripChart1.unit = "mA";
			this.stripChart1.xInterval = System.TimeSpan.Parse("00:00:10");
			this.stripChart1.xMax = 100;
			this.stripChart1.xMin = 0;
			this.stripChart1.yMax = 10;
			this.stripChart1.yMin = 0;
			// 
			// TestMain
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.AveCurrent);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.TotalPower);
			this.Controls.Add(this.LastCurrent);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.stripChart1);
			this.Menu = this.mainMenu1;
			this.Text = "telmeVio";
		}


		private static void Main()
		{
			System.Windows.Forms.Application.Run(new TestMain());
		}

		private void menuItemMenu_Click(object sender, System.EventArgs e)
		{
			// do nothing
		}

		private void menuItemPause_Click(object sender, System.EventArgs e)
		{
			// While paused, no readings are taken and the menu item reads Resume. Reset does not
			// change the timer state.
			if (readAmpsTimer.Enabled == true)
			{
				readAmpsTimer.Enabled = false;
				menuItemPause.Text = "Resume";
			}
			else
			{
				readAmpsTimer.Enabled = true;
				menuItemPause.Text = "Pause";
			}
		}

		private void menuItemReset_Click(object sender, System.EventArgs e)
		{
			power = 0;
			sum = 0;
			numReadings = 0;
			TotalPower.Text = "0 mAh";
			stripChart1.reset();
			readCurrent();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void readAmpsTimer_Tick(object sender, System.EventArgs e)
		{
			readCurrent();
		}

		private void readCurrent()
		{
			uint cur = Current.getCurrentBatteryUsage();
			sum += cur;
			numReadings += 1;
			// The total is kept as a float so that fractions of a mAh build up between readings.
			// The label shows it truncated to a whole number.
			power += cur * intervalHourFraction;
			stripChart1.addData(cur);
			TotalPower.Text = ((uint)power).ToString() + " mAh";
			LastCurrent.Text = cur.ToString() + " mA";
			// numReadings was incremented just above, so it is at least 1 here. This is integer
			// division: a sum of 1001 over 2 readings shows 500 mA.
			AveCurrent.Text = (sum / numReadings).ToString() + " mA";
		}
	}
}
