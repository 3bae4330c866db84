// Stand-in for NinjaTrader 8, the host program that loads the strategy: the EMA, CCI and
// CurrentDayOHL indicators that the strategy uses. They compute; they draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Data;
using NinjaTrader.Gui;

namespace NinjaTrader.NinjaScript.Indicators
{
	public abstract class Indicator
	{
		private readonly Plot[] plots = { new Plot() };
		protected readonly Series<double> Value = new Series<double>();

		public Plot[] Plots
		{
			get { return plots; }
		}

		public double this[int barsAgo]
		{
			get { return Value[barsAgo]; }
		}

		// Computes each bar up to barCount once.
		internal void Update(int barCount)
		{
			while (Value.Values.Count < barCount)
			{
				Value.Values.Add(Calculate(Value.Values.Count));
			}
		}

		protected abstract double Calculate(int bar);
	}

	public class EMA : Indicator
	{
		private readonly Series<double> input;
		private readonly int period;

		internal EMA(Series<double> input, int period)
		{
			this.input = input;
			this.period = period;
		}

		protected override double Calculate(int bar)
		{
			double k = 2.0 / (period + 1);
			return bar == 0 ? input.Values[0] : input.Values[bar] * k + Value.Values[bar - 1] * (1 - k);
		}
	}

	public class CCI : Indicator
	{
		private readonly Series<double> input;
		private readonly int period;

		internal CCI(Series<double> input, int period)
		{
			this.input = input;
			this.period = period;
		}

		// Over the bars there are while fewer than period.
		protected override double Calculate(int bar)
		{
			int first = Math.Max(0, bar - period + 1);
			List<double> window = input.Values.GetRange(first, bar - first + 1);
			double mean = window.Average();
			double deviation = window.Average(x => Math.Abs(x - mean));
			return deviation == 0 ? 0 : (input.Values[bar] - mean) / (0.015 * deviation);
		}
	}

	// Its value is the session's open; CurrentHigh and CurrentLow are the session's high and low so far.
	public class CurrentDayOHL : Indicator
	{
		private readonly Bars bars;
		private readonly Series<double> currentHigh = new Series<double>();
		private readonly Series<double> currentLow = new Series<double>();

		internal CurrentDayOHL(Bars bars)
		{
			this.bars = bars;
		}

		public Series<double> CurrentHigh
		{
			get { return currentHigh; }
		}

		public Series<double> CurrentLow
		{
			get { return currentLow; }
		}

		protected override double Calculate(int bar)
		{
			double high = bars.High.Values[bar];
			double low = bars.Low.Values[bar];
			if (bars.IsSessionStart(bar))
			{
				currentHigh.Values.Add(high);
				currentLow.Values.Add(low);
				return bars.Open.Values[bar];
			}
			currentHigh.Values.Add(Math.Max(high, currentHigh.Values[bar - 1]));
			currentLow.Values.Add(Math.Min(low, currentLow.Values[bar - 1]));
			return Value.Values[bar - 1];
		}
	}
}
