// Stand-in for NinjaTrader 8, the host program that loads the strategy: its states and settings,
// the price series, the bars and the few Gui and Core members that the strategy uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;

namespace NinjaTrader.NinjaScript
{
	public enum State { SetDefaults, Configure, DataLoaded, Historical, Realtime, Terminated }

	public enum Calculate { OnBarClose }

	public enum EntryHandling { AllEntries }

	public enum MaximumBarsLookBack { TwoHundredFiftySix }

	public enum OrderFillResolution { Standard }

	public enum StartBehavior { WaitUntilFlat }

	public enum RealtimeErrorHandling { StopCancelClose }

	public enum StopTargetHandling { PerEntryExecution }

	[AttributeUsage(AttributeTargets.Property)]
	public class NinjaScriptPropertyAttribute : Attribute
	{
	}

	// One value a bar; [0] is the bar being updated, [1] the bar before it.
	public class Series<T>
	{
		internal readonly List<T> Values = new List<T>();

		public T this[int barsAgo]
		{
			get { return Values[Values.Count - 1 - barsAgo]; }
		}
	}
}

namespace NinjaTrader.NinjaScript.DrawingTools
{
}

namespace NinjaTrader.Data
{
	using NinjaTrader.NinjaScript;

	public class Bars
	{
		internal readonly Series<DateTime> Time = new Series<DateTime>();
		internal readonly Series<double> Open = new Series<double>();
		internal readonly Series<double> High = new Series<double>();
		internal readonly Series<double> Low = new Series<double>();
		internal readonly Series<double> Close = new Series<double>();

		public bool IsFirstBarOfSession
		{
			get { return IsSessionStart(Count - 1); }
		}

		internal int Count
		{
			get { return Time.Values.Count; }
		}

		// A session is a calendar day.
		internal bool IsSessionStart(int bar)
		{
			return bar == 0 || Time.Values[bar].Date != Time.Values[bar - 1].Date;
		}

		internal void Add(DateTime time, double open, double high, double low, double close)
		{
			Time.Values.Add(time);
			Open.Values.Add(open);
			High.Values.Add(high);
			Low.Values.Add(low);
			Close.Values.Add(close);
		}

		// Reads minute bars in the text export format, "yyyyMMdd HHmmss;open;high;low;close;volume"
		// a line, the time being the bar's close.
		internal static Bars Load(string path)
		{
			Bars bars = new Bars();
			string[] lines = File.ReadAllLines(path);
			for (int i = 0; i < lines.Length; i++)
			{
				string[] fields = lines[i].Split(';');
				DateTime time;
				double open, high, low, close, volume;
				if (fields.Length != 6
					|| !DateTime.TryParseExact(fields[0], "yyyyMMdd HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time)
					|| !double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out open)
					|| !double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out high)
					|| !double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out low)
					|| !double.TryParse(fields[4], NumberStyles.Float, CultureInfo.InvariantCulture, out close)
					|| !double.TryParse(fields[5], NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
				{
					throw new FormatException(path + ", line " + (i + 1) + ": not a bar: " + lines[i]);
				}
				bars.Add(time, open, high, low, close);
			}
			return bars;
		}
	}
}

namespace NinjaTrader.Core.FloatingPoint
{
	public static class DoubleExtensions
	{
		// -1, 0 or 1 as value is below, equal to or above other, within 1E-10.
		public static int ApproxCompare(this double value, double other)
		{
			if (Math.Abs(value - other) < 1E-10)
			{
				return 0;
			}
			return value < other ? -1 : 1;
		}
	}
}

namespace NinjaTrader.Gui
{
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyEditorAttribute : Attribute
	{
		public PropertyEditorAttribute(string editorKey)
		{
		}
	}

	public class Plot
	{
		public Brush Brush { get; set; }
		public float Width { get; set; }
	}
}

namespace NinjaTrader.Gui.Tools
{
}
