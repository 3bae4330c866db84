// The start: does what NinjaTrader does when a user runs the strategy on an instrument's bars.
// The playing itself (states, bars, orders) is the NinjaTrader stand-in's, in stubs/NinjaTrader/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Strategies;

namespace BounceTraderAlgo
{
	public static class Program
	{
		private const string Usage = "usage: BounceTraderAlgo.exe BARS [--tick-size T] [--point-value V] [--realtime-from \"yyyyMMdd HHmmss\"] [--chart] [Name=Value ...]";

		[STAThread]
		public static int Main(string[] args)
		{
			try
			{
				Run(args);
				return 0;
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IOException || e is UnauthorizedAccessException)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		private static void Run(string[] args)
		{
			double tickSize = 0.25;
			double pointValue = 50;
			// MaxValue plays every bar as history, so no realtime bar plays and RealTimeTrades
			// stays empty.
			DateTime realtimeFrom = DateTime.MaxValue;
			bool chart = false;
			List<string> settings = new List<string>();
			// BARS must be the first argument, so the loop below starts at 1.
			if (args.Length == 0 || args[0].StartsWith("--"))
			{
				throw new ArgumentException(Usage);
			}
			for (int i = 1; i < args.Length; i++)
			{
				if (args[i] == "--chart")
				{
					chart = true;
				}
				else if (!args[i].StartsWith("--"))
				{
					settings.Add(args[i]);
				}
				else if (i + 1 == args.Length)
				{
					throw new ArgumentException(Usage);
				}
				else if (args[i] == "--tick-size")
				{
					tickSize = double.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else if (args[i] == "--point-value")
				{
					pointValue = double.Parse(args[++i], CultureInfo.InvariantCulture);
				}
				else if (args[i] == "--realtime-from")
				{
					realtimeFrom = DateTime.ParseExact(args[++i], "yyyyMMdd HHmmss", CultureInfo.InvariantCulture);
				}
				else
				{
					throw new ArgumentException(Usage);
				}
			}

			Bars bars = Bars.Load(args[0]);
			Strategy strategy = new BounceTraderAlgoV2();
			// SetDefaults runs before the settings, so Name=Value overrides what the strategy sets
			// there.
			strategy.SetState(State.SetDefaults);
			foreach (string setting in settings)
			{
				strategy.ApplySetting(setting);
			}
			Instrument instrument = new Instrument(tickSize, pointValue);
			if (!chart)
			{
				strategy.PlayHistory(bars, instrument, realtimeFrom, null);
				while (strategy.PlayRealtimeBar())
				{
				}
				Finish(strategy);
				return;
			}

			// On the chart the history plays before the window shows, then a realtime bar a second.
			Application application = new Application();
			Chart chartWindow = new Chart();
			strategy.PlayHistory(bars, instrument, realtimeFrom, chartWindow.ChartControl);
			DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
			timer.Tick += (sender, e) =>
			{
				if (!strategy.PlayRealtimeBar())
				{
					timer.Stop();
				}
			};
			// On the chart the trades print only when the window closes, even if bars are left.
			chartWindow.Closing += (sender, e) =>
			{
				timer.Stop();
				Finish(strategy);
			};
			timer.Start();
			application.Run(chartWindow);
		}

		// State.Terminated, then a line a trade and the totals.
		private static void Finish(Strategy strategy)
		{
			strategy.Terminate();
			foreach (Trade trade in strategy.SystemPerformance.AllTrades)
			{
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2:yyyyMMdd HHmmss} {3} {4:yyyyMMdd HHmmss} {5} {6} {7}",
					trade.EntryName, trade.MarketPosition, trade.EntryTime, trade.EntryPrice, trade.ExitTime, trade.ExitPrice, trade.Quantity, trade.ProfitCurrency));
			}
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "AllTrades: {0}, cumulative profit {1}",
				strategy.SystemPerformance.AllTrades.Count, strategy.SystemPerformance.AllTrades.TradesPerformance.Currency.CumProfit));
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "RealTimeTrades: {0}, cumulative profit {1}",
				strategy.SystemPerformance.RealTimeTrades.Count, strategy.SystemPerformance.RealTimeTrades.TradesPerformance.Currency.CumProfit));
		}
	}
}
