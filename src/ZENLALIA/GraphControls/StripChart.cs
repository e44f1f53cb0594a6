using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

// StripChart - a display that continuously records and displays data
// in a scrolling manner, we also have an exponentially weighted
// average of the data, which decays over time.
namespace ZENLALIA.GraphControls
{
	/// <summary>
	/// Keeps every sample in m_values and plots sample n at x = 10 * n seconds. Each new point is
	/// drawn incrementally. When a point leaves the current axes, the scale is recomputed and the
	/// whole chart is repainted.
	/// </summary>
	public class StripChart : System.Windows.Forms.Control
	{
		public delegate void DelegateAddData(object sender, EventArgs args);
		private System.EventHandler m_addDataEventHandler;
		private DelegateAddData m_delegateAddData;
		// delta in Y direction for the displayed grid lines
		private float basicUnitY;
		// These are set when we the current scaling is exceeded
		private float currentXMax;
		private float currentYMax;
		// Properties
		// the means by which we add data, this is a "decay" rate
		// it should be (1-1/weight)
		private float m_decay;
		// internal drawing stuff
		private Graphics m_graphics;
		// do we display the weighted average or not?
		private bool m_showAverage;
		// units for Y axis data
		private string m_unit;
		// where does the data live
		private ArrayList m_values;
		// interval between data points
		private TimeSpan m_xInterval;
		// the maximum value along at the X axis, maps to the right edge of the chart
		private float m_xMax;
		// the minimum X
		private float m_xMin;
		private float m_yMax;
		// specified max and min values to use in the display
		private float m_yMin;
		// internal state...
		private float oldWeightedAverage;
		private float weightedAverage;
		private float xRange;
		// these two are calculated by the graphics object when the string to be output
		private int xScaleHeight;
		private float yRange;
		private int yScaleWidth;
		private Pen borderPen = new Pen(System.Drawing.Color.Black);

		private Pen dataPen = new Pen(System.Drawing.Color.Red);

		private Pen gridPen = new Pen(System.Drawing.Color.LightGray);

		private Brush labelBrush = new SolidBrush(System.Drawing.Color.Black);

		private Font labelFont = new Font("Arial", 10, System.Drawing.FontStyle.Regular);

		// the weighted average
		private Pen weightedPen = new Pen(System.Drawing.Color.DarkRed);

		private string xMaxLabel = "";
		public StripChart()
		{
			InitializeComponent();
			m_values = new ArrayList();
			m_delegateAddData = new DelegateAddData(_addData);
			m_addDataEventHandler = new EventHandler(m_delegateAddData.Invoke);
			// Used for incremental drawing and text measuring outside OnPaint. Lines drawn through
			// it are not kept, so any repaint rebuilds the chart from m_values.
			m_graphics = CreateGraphics();
			currentXMax = xMax;
			currentYMax = yMax;
			basicUnitY = getBasicUnit(currentYMax);
			weightedAverage = 0.0f;
			oldWeightedAverage = 0.0f;
			calcScale();
		}

		// Method: addData
		// Args: same as the EventHandler
		// Purpose: for multithreading, we don't want to allow the main thread
		// to do GDI manipulations, this method is pushed into the Message Queue to
		// to be executed by the thread that created the object.
		private void _addData(object sender, EventArgs args)
		{

			if (m_values.Count > 0)
			{
				int thisX = m_values.Count - 1;
				int lastX = thisX - 1;
				// With a single sample both ends are index 0, so only a point is drawn.
				if (lastX < 0)
					lastX = 0;
				// X is in seconds at a fixed 10 per sample, matching the caller's 10-second timer.
				Single lastXValue = 10 * lastX;
				Single thisXValue = 10 * thisX;
				Single lastYValue = (float)m_values[lastX];
				Single thisYValue = (float)m_values[thisX];

				// Only the upper bounds are checked. Nothing is drawn here in that case, because
				// the repaint draws this point at the new scale.
				if (thisXValue > currentXMax || thisYValue > currentYMax)
				{
					calcScale();
					Invalidate();
					return;
				}

				int thisPointX = calcX(thisXValue);
				int lastPointX = calcX(lastXValue);
				int thisPointY = calcY(thisYValue);
				int lastPointY = calcY(lastYValue);

				int lastWeightedY = calcY(oldWeightedAverage);
				int thisWeightedY = calcY(weightedAverage);

				m_graphics.DrawLine(dataPen, lastPointX, lastPointY, thisPointX, thisPointY);
				if (showAverage == true)
				{
					// Offsets of -1, 0 and +1 draw the average three pixels thick.
					m_graphics.DrawLine(weightedPen, lastPointX, lastWeightedY - 1, thisPointX,
						thisWeightedY - 1);
					m_graphics.DrawLine(weightedPen, lastPointX, lastWeightedY, thisPointX,
						thisWeightedY);
					m_graphics.DrawLine(weightedPen, lastPointX, lastWeightedY + 1, thisPointX,
						thisWeightedY + 1);
				}
			}
		}

		// Method: addData
		// Args: yValue to add to the data set
		// Returns: void
		// Adds data to the set for plotting, then the exponential
		// weights are recalculated.  Sorta messy.
		public void addData(float yValue)
		{
			m_values.Add(yValue);
			// The first sample seeds the average, so the line does not climb from zero.
			if (m_values.Count == 1)
				weightedAverage = yValue;

			oldWeightedAverage = weightedAverage;

			// we want to weight the initial data. If we have only a few points
			// the decay component will be ignored
			Single thisDecay = 1.0f / m_values.Count;
			// Taking max(1/n, decay) makes the first points a plain running mean. With decay 0.1,
			// samples 1 to 10 weigh 1, 1/2 ... 1/10, and from the 11th on each weighs 0.1.
			Single theDecay = System.Math.Max(thisDecay, m_decay);

			weightedAverage = weightedAverage * (1.0f - theDecay)
				+ yValue * theDecay;

			_addData(null, null);
		}

		// Method: calcScale
		// Returns: void
		//
		// Recalculates the borders and data mapping for display.
		private void calcScale()
		{
			basicUnitY = getBasicUnit(currentYMax);
			if (currentXMax < xMax)
				currentXMax = xMax;
			if (currentYMax < yMax)
			{
				currentYMax = yMax;
				basicUnitY = getBasicUnit(currentYMax);
			}


			// need total number of points to make this accurate and pretty
			int totalSeconds = 0; // #points * 10
			Single maxY = 0.0f;

			for (int i = 0; i < m_values.Count; i++)
			{
				if ((float)m_values[i] > maxY)
					maxY = (float)m_values[i];
			}

			// The X axis end comes from the sample count rounded up to a step, so it always
			// exceeds the newest x of 10 * (Count - 1). Example: 40 samples give 400 s, which is
			// 6.7 minutes, so the step is 10 minutes and currentXMax is 600. With no samples the
			// fallback is currentXMax, e.g. 100 s becomes 2 minutes.
			totalSeconds = 10 * m_values.Count;
			if (totalSeconds <= 0)
				totalSeconds = (int)currentXMax;
			System.TimeSpan xSpan = new System.TimeSpan(0, 0, totalSeconds);
			if (xSpan.TotalDays >= 2)
			{
				int numDays = (int)System.Math.Ceiling(xSpan.TotalDays);
				currentXMax = 86400 * numDays;
				xMaxLabel = numDays + " days";
			}
			else if (xSpan.TotalHours >= 1.5)
			{
				int numHours = (int)System.Math.Ceiling(xSpan.TotalHours);
				currentXMax = 3600 * numHours;
				xMaxLabel = numHours + " hours";
			}
			else
			{
				Single numMinutes = (float)xSpan.TotalMinutes;
				int numMinutesCeil = 0;
				if (numMinutes <= 2)
					numMinutesCeil = 2;
				else if (numMinutes <= 5)
					numMinutesCeil = 5;
				else if (numMinutes <= 10)
					numMinutesCeil = 10;
				else if (numMinutes <= 15)
					numMinutesCeil = 15;
				else if (numMinutes <= 20)
					numMinutesCeil = 20;
				else if (numMinutes <= 30)
					numMinutesCeil = 30;
				else if (numMinutes <= 45)
					numMinutesCeil = 45;
				else if (numMinutes <= 60)
					numMinutesCeil = 60;
				else
					numMinutesCeil = 90;
				currentXMax = 60 * numMinutesCeil;
				xMaxLabel = numMinutesCeil + " minutes";
			}

			// now calculate the scales
			if (maxY > 0)
			{
				// Once any sample is positive, the top is rounded up to a whole number of grid
				// units from the data alone, and it can end below yMax. Example: a max of 230
				// gives unit 50 and top 250; a max of 3 gives unit 0.5 and top 3.
				basicUnitY = getBasicUnit(maxY);
				Single unitsY = maxY / basicUnitY;
				currentYMax = basicUnitY * (float)System.Math.Ceiling(unitsY);
			}

			// save array lengths for calcScale
			xRange = currentXMax - xMin;
			yRange = currentYMax - yMin;

			// now the display constraints....
			// first the y axis
			string labelY = getLabelY(currentYMax);
			// The width of the top label fixes the left margin that calcX keeps clear.
			yScaleWidth = (int)m_graphics.MeasureString(labelY, labelFont).Width;

			// The x label height fixes the bottom margin that calcY keeps clear.
			xScaleHeight = (int)m_graphics.MeasureString(xMaxLabel, labelFont).Height;
		}

		// Method: calcX
		// Argument: x value to map to the display array
		// Returns: integral point on the display for integral calculations.
		private int calcX(float xValue)
		{
			// Example: Width 234 and yScaleWidth 40 give xOffset 41 and 192 usable pixels, so x =
			// 300 on a 0 to 600 range maps to 41 + 96 = 137.
			int xOffset = yScaleWidth + 1;
			int pointsX = Width - xOffset - 1;

			float xFraction = (xValue - xMin) / xRange;
			return xOffset + (int)System.Math.Round(pointsX * xFraction);
		}

		// Method: calcY
		// Argument: Y to map to the display
		// Returns: an integral point on the screen to display (sorta)
		private int calcY(float yValue)
		{
			// Screen y grows downward, so the scaled value is subtracted from the baseline.
			// Example: Height 222 and xScaleHeight 16 give baseline 204, so y = 125 on a 0 to 250
			// range maps to 204 - 102 = 102.
			int yOffset = Height - 1 - xScaleHeight - 1;

			float yFraction = (yValue - yMin) / yRange;
			return yOffset - (int)System.Math.Round(yOffset * yFraction);
		}

		~StripChart()
		{
			m_graphics.Dispose();
		}

		// Method: Dispose
		// Releases the window graphics, pens, brush and font, since disposing
		// suppresses the finalizer.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_graphics.Dispose();
				borderPen.Dispose();
				dataPen.Dispose();
				gridPen.Dispose();
				weightedPen.Dispose();
				labelBrush.Dispose();
				labelFont.Dispose();
			}
			base.Dispose(disposing);
		}

		// Method: findListStart
		// Returns: index into the point array for display
		//
		// Helper function to find the left most part of the array
		// to update
		private int findListStart(Rectangle repaintArea)
		{
			int start = repaintArea.Left - 2;

			if (start < 0)
				start = 0;
			return start;
		}

		// Method: findListStop
		// Returns: last point in array to display
		// Find end of range to plot
		private int findListStop(Rectangle repaintArea)
		{
			int stop = repaintArea.Right + 2;

			if (stop >= m_values.Count)
				stop = m_values.Count - 1;

			return stop;
		}

		// Method: getBasicUnit
		// Argument: max Value to plot
		// Returns: float value for the basic unit of Y measure to draw cross lines
		private float getBasicUnit(float maxVal)
		{
			// start with 10^y < maxVal, 10^y+n
			// n == 1
			Single yUnit = (float)System.Math.Pow(10, System.Math.Floor(
				System.Math.Log10(maxVal)));
			// The unit is the power of ten not above maxVal, halved when maxVal spans fewer than
			// five of them: 230 gives 100 and then 50, while 800 stays at 100. maxVal must be
			// positive, since zero yields a unit of 0.
			Single unitsAway = maxVal / yUnit;
			if (unitsAway < 5)
				yUnit /= 2;
			return yUnit;
		}

		// Method: getInvalidRegion
		// Returns: Rectangle grom the original size of the array to now
		private Rectangle getInvalidRegion()
		{
			int thisX = m_values.Count - 1;
			// cause there are three values at the extreme of the data,
			// even
			return new Rectangle(thisX - 1, 0, 3, Height);
		}

		private string getLabelY(float yValue)
		{
			// Produces e.g. "250 mA". The number uses the current culture's float formatting.
			return string.Format("{0} {1}", yValue, unit);
		}

		private void InitializeComponent()
		{
			//
			// StripChart
			//

		}

		// Method: OnPaint
		// Arguments: PaintEventArgs
		// Returns: void
		// Draws the grid lines, the data, the weighted average, the labels
		// and a border around the data.
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			int zeroX = calcX(xMin);
			int zeroY = calcY(currentYMax);
			int pointsX = calcX(currentXMax) - zeroX;
			int pointsY = calcY(yMin) - zeroY;

			// Steps by basicUnitY, which must be above zero for the loop to end.
			for (Single y = basicUnitY; y < currentYMax; y += basicUnitY)
			{
				int gridY = calcY(y);
				e.Graphics.DrawLine(gridPen, zeroX, gridY, zeroX + pointsX - 1, gridY);
			}

			int prevPointX = -1;
			int prevPointY = -1;

			// The average is rebuilt from the stored values with the same weighting as addData,
			// in locals, so the running average that the next addData continues from is kept.
			Single paintAverage = 0.0f;
			if (m_values.Count >= 1)
				paintAverage = (float)m_values[0];
			for (int i = 0; i < m_values.Count; i++)
			{
				int pointX = calcX(10 * i);
				int pointY = calcY((float)m_values[i]);
				// The first point becomes its own predecessor, so its segment is a single point.
				if (prevPointX < 0)
				{
					prevPointX = pointX;
					prevPointY = pointY;
				}

				Single oldPaintAverage = paintAverage;
				Single theDecay = System.Math.Max(1.0f / (i + 1), decay);
				paintAverage = oldPaintAverage * (1.0f - theDecay)
					+ (float)m_values[i] * theDecay;

				int oldWeightedY = calcY(oldPaintAverage);
				int newWeightedY = calcY(paintAverage);
				e.Graphics.DrawLine(dataPen, prevPointX, prevPointY, pointX, pointY);
				if (showAverage == true)
				{
					e.Graphics.DrawLine(weightedPen, prevPointX, oldWeightedY + 1, pointX,
						newWeightedY + 1);
					e.Graphics.DrawLine(weightedPen, prevPointX, oldWeightedY, pointX, newWeightedY);
					e.Graphics.DrawLine(weightedPen, prevPointX, oldWeightedY - 1, pointX,
						newWeightedY - 1);
				}
				prevPointX = pointX;
				prevPointY = pointY;
			}

			string minLabelY = getLabelY(0);
			string maxLabelY = getLabelY(currentYMax);

			SizeF minLabelSize = e.Graphics.MeasureString(minLabelY, labelFont);
			int minLabelWidth = (int)minLabelSize.Width;
			int minLabelHeight = (int)minLabelSize.Height;
			SizeF xMaxLabelSize = e.Graphics.MeasureString(xMaxLabel, labelFont);
			int xMaxLabelWidth = (int)xMaxLabelSize.Width;

			// The x-axis end label sits at the right edge just below the baseline.
			e.Graphics.DrawString(xMaxLabel, labelFont, labelBrush, Width - 1 - xMaxLabelWidth,
				calcY(0) + 1);
			e.Graphics.DrawString(maxLabelY, labelFont, labelBrush, 0, 0);
			e.Graphics.DrawString(minLabelY, labelFont, labelBrush, yScaleWidth - minLabelWidth,
				calcY(0) - minLabelHeight);


			e.Graphics.DrawRectangle(borderPen, zeroX, zeroY, pointsX, pointsY);
		}

		// Method: OnResize
		// Arguments: EventArgs
		// Returns: void
		// A Graphics from CreateGraphics can stay clipped to the size the control had when it
		// was made, so the incremental drawing takes a new one at every resize. This also runs
		// while the constructor first creates the handle.
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			m_graphics = CreateGraphics();
		}

		// Method: reset
		// Arguments: none
		// Returns: none
		// Erases the data from previous Runs
		public void reset()
		{
			// Bounds go back to the configured xMax and yMax, then calcScale runs on the emptied
			// list. The average needs no reset here, because addData reseeds it when the count
			// returns to 1.
			currentXMax = xMax;
			currentYMax = yMax;
			m_values.Clear();
			calcScale();
			Invalidate();
		}

		// the exponent constant that we use to update data, becuase of the
		// watering-hole effect.  (new average is equal to (1-decay)*old average
		// + decay*new data value).
		public float decay
		{
			get
			{
				return m_decay;
			}
			set
			{
				m_decay = value;
			}
		}

		// controls visibility of the weighted average data.. if you're doing
		// something bad (old averages are way off, or new data is going to
		// slam the range) control the display of said data
		public bool showAverage
		{
			get
			{
				return m_showAverage;
			}
			set
			{
				m_showAverage = value;
			}
		}

		// Y axis label units
		public string unit
		{
			get
			{
				return m_unit;
			}
			set
			{
				m_unit = value;
			}
		}

		// the X axis is an arbitrary data type, but it's typically
		// a timestamp of some kind.  Since Timespan is the C# and .Net
		// way to define time we use that.
		// interval between data points
		public TimeSpan xInterval
		{
			get
			{
				return m_xInterval;
			}
			set
			{
				m_xInterval = value;
				calcScale();
			}
		}

		// maximum X axis value
		public float xMax
		{
			get
			{
				return m_xMax;
			}
			set
			{
				m_xMax = value;
				// Setters rescale but do not repaint.
				calcScale();
			}
		}

		// minimum X axis value
		public float xMin
		{
			get
			{
				return m_xMin;
			}
			set
			{
				m_xMin = value;
				calcScale();
			}
		}

		// Y scale - in lieu of scaling things some way, I specify the
		// top and bottom number to look at.  Useful for time-series
		// where I know the immediate values may be "high", and I want
		// them shown that way, but the scale indexes this number fairly
		// quickly.
		// maximum Y value
		public float yMax
		{
			get
			{
				return m_yMax;
			}
			set
			{
				m_yMax = value;
				calcScale();
			}
		}

		public float yMin
		{
			get
			{
				return m_yMin;
			}
			set
			{
				m_yMin = value;
				calcScale();
			}
		}
	}
}
