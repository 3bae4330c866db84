/*
 * Runs an unmanaged intraday strategy that, once per closed bar, tests a fixed sequence of
 * price-pattern setups around four configurable EMAs, a CCI and the current day's high and low. It
 * sends a market entry named after the first setup that matches. OnBarUpdate allows entries only
 * inside a time window taken from the previous bar, only while flat, and only while a per-session
 * realtime profit stays inside a band that OnPositionUpdate keeps current. When an entry fill
 * reaches OnOrderUpdate, it places a limit target and a stop-market stop that share one OCO id
 * around the fill price. Chart toolbar buttons are added on the UI dispatcher when Historical
 * starts and removed at Terminated; they switch long or short entries on and off and flatten the
 * position.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.Data;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Tools;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

namespace NinjaTrader.NinjaScript.Strategies
{
	/// <summary>
	/// Uses unmanaged order handling, so every entry, target, stop and flatten order is submitted
	/// and cancelled explicitly in this class.
	/// </summary>
	public class BounceTraderAlgoV2 : Strategy
	{

		/// <summary>
		/// Built in DataLoaded from Close and CCIPeriodUsed.
		/// </summary>
		private CCI cciIndicator;
		/// <summary>
		/// FastEMAPeriod (default 8) and SlowEMAPeriod (default 34) EMAs. Their gap now and
		/// BarsBefore bars ago is the slope test for the 34B setups. slowEMA is the line most
		/// setups must pierce and then close back across.
		/// </summary>
		private EMA		fastEMA;
		private EMA		slowEMA;
		/// <summary>
		/// EMA of CEMAPeriod (default 89). It is the pivot line for C34B, C34R, DW89 and 89B, and
		/// the side test in 34R.
		/// </summary>
		private EMA		cEMA89;
		/// <summary>
		/// EMA600Period (default 600) EMA, read only by the 600B setups.
		/// </summary>
		private EMA		EMA600;
		/// <summary>
		/// Toggled by the toolbar buttons and read by OnBarUpdate. When false, every long (or
		/// short) setup block is skipped, but open positions and their exit orders are left
		/// untouched.
		/// </summary>
		private bool		longsOn = true;
		private bool		shortsOn = true;
		private double	EmaDistance;
		private double	MarginEMA;
		/// <summary>
		/// Cumulative realtime realized profit, refreshed in OnPositionUpdate each time the
		/// position goes flat.
		/// </summary>
		private double	totalPnL;
		private double	cumPnL;
		/// <summary>
		/// Session profit, reset to zero at each session's first bar and compared with
		/// DailyLossLimit and DailyProfitLimit before any entry.
		/// </summary>
		private double	dailyPnL;
		private int		currentCount = 0;
		/// <summary>
		/// Last submitted entry, target and stop. targetOrder and stopOrder are what the Close All
		/// button cancels before it flattens.
		/// </summary>
		private Order		entryOrder = null;
		private Order		stopOrder  = null;
		private Order		targetOrder = null;
		/// <summary>
		/// Chart window that hosts the buttons. It is set by AddButtonToToolbar and is non-null
		/// only after that window was found and the buttons were added, which Terminated relies on
		/// when deciding whether to remove them.
		/// </summary>
		private Chart					chartWindow;
		private Button 				btnLongsOn;
		private Button 				btnShortsOn;
		private Button 				btnCloseAll;
		/// <summary>
		/// Set at the end of AddButtonToToolbar and checked in the Historical branch before
		/// AddButtonToToolbar is queued.
		/// </summary>
		private bool 					IsToolBarButtonAdded = false;



		/// <summary>
		/// Calls the platform's vendor licensing hook with fixed product identifiers when the
		/// strategy is constructed.
		/// </summary>
		public BounceTraderAlgoV2()
		{
			base.VendorLicense("ExampleVendor", "BounceTraderAlgo", "www.vendor.example", "support@vendor.example");
		}


		/// <summary>
		/// Drives the lifecycle. SetDefaults sets parameter values, DataLoaded creates indicators
		/// and chart plots, the start of Historical sets up the toolbar, and Terminated removes it.
		/// </summary>
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description											= @"";
				Name														= "Bounce Trader AlgoV2";
				// With OnBarClose, OnBarUpdate runs once per completed bar, so index 0 is the bar
				// that just closed and index 1 is the one before it.
				Calculate												= NinjaTrader.NinjaScript.Calculate.OnBarClose;

				// The flat-position test in OnBarUpdate is what limits this strategy to one open
				// entry at a time.
				EntriesPerDirection									= 1;
				EntryHandling										= EntryHandling.AllEntries;
				// The session-close exit flattens open positions ExitOnSessionCloseSeconds (30)
				// before the session ends.
				IsExitOnSessionCloseStrategy					= true;
				ExitOnSessionCloseSeconds							= 30;
				IsFillLimitOnTouch									= false;
				MaximumBarsLookBack									= MaximumBarsLookBack.TwoHundredFiftySix;
				OrderFillResolution									= OrderFillResolution.Standard;
				Slippage												= 0;
				StartBehavior											= StartBehavior.WaitUntilFlat;
				TimeInForce												= Cbi.TimeInForce.Gtc;
				TraceOrders												= false;
				RealtimeErrorHandling								= RealtimeErrorHandling.StopCancelClose;
				StopTargetHandling									= StopTargetHandling.PerEntryExecution;
				// Together with BarsBefore, this sets the first bar OnBarUpdate evaluates; see the
				// guard there.
				BarsRequiredToTrade									= 20;
				IsInstantiatedOnEachOptimizationIteration	= true;
				// Unmanaged mode: orders go through SubmitOrderUnmanaged, and the exits are placed
				// from OnOrderUpdate.
				IsUnmanaged = true;
				
				// Strategy
				Trade34B = true;
				// Setup switches. Each enables one named entry pattern for both directions.
				// Trade34BCCI defaults off because it repeats 34B with a CCI test added.
				Trade89B = true;
				C34B = true;
				Trade600B = true;
				C34R = true;
				Trade34R = true;
				DW89 = true;
				Trade34BCCI = false;
				CandyCane = true;
				
				// Zero means the 34BCCI close only needs to be beyond the slow EMA, not some
				// number of ticks past it.
				ABEMA34BCCI = 0;
				
				// The distances below are in ticks and are multiplied by TickSize where used. For
				// example, DistanceToOHL 40 on an instrument with a 0.25 tick is 10.0 points.
				FastEMAPeriod = 8;
	         SlowEMAPeriod = 34;
            CEMAPeriod = 89;
            DistanceToOHL = 40;
            EMA600Period = 600;
            DFor600B = 30;
            DForDW89 = 10;
            EMAAngulation = 5;
            EMAAngulation34R = 1;
            EMAAngulationXBarsBefore = 5;
            BarsBefore = 5;
            ABEMA34B = 1;
            WickSize = 10;
            MarginClose = 5;
            MarginLH = 2;
            TradeSize = 5;
				// StopLoss (42 ticks) and ProfitTarget (20 ticks) are applied around the average
				// fill price in OnOrderUpdate.
				StopLoss 		= 	42;
				ProfitTarget 	= 	20;
				// Only the time of day of Start and End is compared in OnBarUpdate; the date part
				// produced by parsing plays no role.
				Start 			= 	DateTime.Parse("09:30", System.Globalization.CultureInfo.InvariantCulture);
				End 				= 	DateTime.Parse("16:00", System.Globalization.CultureInfo.InvariantCulture);
				
				// Currency amounts compared with dailyPnL. The loss limit is stored as a positive
				// number and negated at the comparison.
				DailyProfitLimit 	= 1000;
				DailyLossLimit 	= 500;
				
				// A long 34BCCI needs CCI above 100 and a short 34BCCI needs CCI below -80, both
				// on a 7-period CCI.
				CCILongLevel = 100;
				CCIShortLevel = -80;
				CCIPeriodUsed = 7;

			}
			else if (State == State.Configure)
			{
			}
			else if (State == State.DataLoaded)
			{
				// The indicators are created here, once bars exist, so their periods come from the
				// configured property values.
				fastEMA = EMA(FastEMAPeriod);
				slowEMA = EMA(SlowEMAPeriod);
				cEMA89 = EMA(CEMAPeriod);
				EMA600 = EMA(EMA600Period);
				// For example, DFor600B 30 with a 0.25 tick gives 7.5.
				EmaDistance = DFor600B * TickSize;
				cciIndicator = CCI(Close, CCIPeriodUsed);
				
				// Plots
				fastEMA.Plots[0].Brush = Brushes.Blue;
				// Plot colours and widths are set before AddChartIndicator, so the chart draws the
				// four EMAs with these styles.
				fastEMA.Plots[0].Width = 3;
				
				slowEMA.Plots[0].Brush = Brushes.DarkOrange;
				slowEMA.Plots[0].Width = 3;
				
				cEMA89.Plots[0].Brush = Brushes.Cyan;
				cEMA89.Plots[0].Width = 2;
				
				EMA600.Plots[0].Brush = Brushes.Black;
				EMA600.Plots[0].Width = 1;
				
				AddChartIndicator(fastEMA);
				AddChartIndicator(slowEMA);
				AddChartIndicator(cEMA89);
				AddChartIndicator(EMA600);
			}
			else if (State == State.Historical)
			{
				// Buttons are added only when a chart hosts the strategy. Without one,
				// ChartControl is null and there is no toolbar.
				if (ChartControl != null && !IsToolBarButtonAdded)
				{
					// WPF controls must be created and attached on the chart's UI thread, so the
					// work is queued to that dispatcher instead of running on the strategy thread.
					ChartControl.Dispatcher.InvokeAsync((() => AddButtonToToolbar()));
				}
			}
			else if (State == State.Terminated)
			{
				// chartWindow is non-null only if AddButtonToToolbar found the window, so cleanup
				// is skipped when no buttons were added.
				if (chartWindow != null)
				{
					// Removal also runs on the chart's UI thread, for the same reason as adding.
					ChartControl.Dispatcher.InvokeAsync((() => DisposeCleanUp()));
				}
			}
		}
		

		/// <summary>
		/// Called on every position change, but does its work only once the position has become
		/// flat, because only then has a trade closed and its profit been realized.
		/// </summary>
		protected override void OnPositionUpdate(Cbi.Position position, double averagePrice,
			int quantity, Cbi.MarketPosition marketPosition)
		{
			if (Position.MarketPosition != MarketPosition.Flat)
			{
				return;
			}
			// With no completed trades there is nothing to measure yet.
			if (SystemPerformance.AllTrades.Count <= 0)
			{
				return;
			}
			
			// get total profit from real time trades object
			totalPnL = SystemPerformance.RealTimeTrades.TradesPerformance.Currency.CumProfit;
			// cumPnL holds totalPnL as it stood at the session's first bar, so dailyPnL is this
			// session's realtime profit. Historical trades are not in RealTimeTrades, so they add
			// nothing here.
			dailyPnL = totalPnL - cumPnL;
			
			// Debug output; it appears only when both print switches are on.
			if (SystemPrint && DailyPnlPrints)
			{
				Print("Current PNL Realized >> " + totalPnL + " << " + Time[0]);
				Print("cumPnL >> " + cumPnL + " << " + Time[0]);
				Print("dailyPnL >> " + dailyPnL + " << " + Time[0]);
				
				
			}
			
			// These branches only print. The limits take effect through the dailyPnL test in
			// OnBarUpdate, which blocks new entries once dailyPnL is at or beyond either limit.
			// Example: with DailyLossLimit 500 and dailyPnL -520, the test -520 > -500 fails and
			// no more entries are sent this session.
			if ( dailyPnL <= -DailyLossLimit)
			{
				if (SystemPrint && DailyPnlPrints)
				{
				Print("Daily Loss of " + DailyLossLimit + " has been hit. No More Entries! Daily PnL >> " + dailyPnL +" <<" + Time[0]);
				}
				
			}
			
			if ( dailyPnL >= DailyProfitLimit)
			{
				if (SystemPrint && DailyPnlPrints)
				{
				Print("Daily Profit of " + DailyProfitLimit + " has been hit. No more Entries! Daily PnL >>" + dailyPnL +" <<" + Time[0]);
				}
				
			}
		}
		
		/// <summary>
		/// Evaluates every setup once per closed bar in a fixed order, longs before shorts. The
		/// first match submits a market order and returns, so at most one entry is sent per bar,
		/// and the order of the blocks decides which setup wins when several match together.
		/// </summary>
		protected override void OnBarUpdate()
		{
			// Rebases session profit: cumPnL takes the running total so dailyPnL restarts at zero.
			// This runs before the warm-up return, so no session change is missed.
			if (Bars.IsFirstBarOfSession)
			{
				cumPnL = totalPnL;
				dailyPnL = 0;
			}

			// Warm-up guard: waits until there are enough bars for BarsRequiredToTrade and for the
			// fastEMA[BarsBefore] lookback. Example: BarsRequiredToTrade 20 and BarsBefore 5 pass
			// this guard from CurrentBar 20, but the entry gate below also needs CurrentBar above
			// 20, so entries begin at bar 21.
			if (CurrentBar < Math.Max(BarsRequiredToTrade, BarsBefore))
			{
				return;
			}

			// Fast-minus-slow EMA gap now and BarsBefore bars ago. For longs both must exceed the
			// angulation thresholds in ticks; for shorts both must fall below their negatives.
			double FastEMASlowEMADifference;
			double FastEMASlowEMADifferenceXBars;
			
			
			
			
			// Entry gate: the previous bar's time of day must lie within Start..End inclusive, the
			// strategy must be flat, and dailyPnL must be strictly inside (-DailyLossLimit,
			// DailyProfitLimit). Because Time[1] is tested, the first bar to close after End can
			// still trade if the bar before it closed at or before End.
			if(Time[1].TimeOfDay >= Start.TimeOfDay && Time[1].TimeOfDay <= End.TimeOfDay 
			&& Position.MarketPosition == MarketPosition.Flat
			&& CurrentBar > BarsRequiredToTrade
			&& dailyPnL > -DailyLossLimit && dailyPnL < DailyProfitLimit)
			{
				// Example: fastEMA 4001.50, slowEMA 4000.00, EMAAngulation 5 and TickSize 0.25
				// give 1.50 > 1.25, so the current slope test passes.
				FastEMASlowEMADifference = fastEMA[0]-slowEMA[0];
				
				FastEMASlowEMADifferenceXBars = fastEMA[BarsBefore]-slowEMA[BarsBefore];
				
				// Long setups. Each one needs price to dip below a reference EMA or level and
				// close back above it.
				if((longsOn))
				{

				
					// 34B long: an upward EMA slope now and BarsBefore bars ago, a down bar
					// before, and then a bar that makes a lower low, pierces the slow EMA and
					// closes at least ABEMA34B ticks above it.
					if (Trade34B
						&& FastEMASlowEMADifference > EMAAngulation*TickSize 
						&& FastEMASlowEMADifferenceXBars > EMAAngulationXBarsBefore*TickSize
						&& Close[1] < Open[1] 
						&& Low[0] < Low[1] && Low[0] < slowEMA[0] 
							&& Close[0] > slowEMA[0]+ABEMA34B*TickSize 
						)
					{
						// Skips the setup when the previous bar's high is above its open and the
						// current close has not exceeded that high. It passes if the previous bar
						// opened at its high or the close breaks above it. The 34BCCI, C34B, 600B
						// and CandyCane longs use the same test, and the shorts mirror it with
						// lows.
						if(!(Open[1] < High[1] && Close[0] < High[1]))
						{
							// Extra 34B filters: the 200-period EMA must be below the slow EMA,
							// and the close must be more than DistanceToOHL ticks under the
							// session high as it stood four bars ago.
							if(EMA(200)[0] < slowEMA[0] && Close[0] < (CurrentDayOHL().CurrentHigh[4]-DistanceToOHL*TickSize))
							{
							// Market entry of TradeSize. OnOrderUpdate matches the signal name
							// "34B" to attach the target and stop, so a name changed here must
							// also be changed there.
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "34B");
							
								return;	// Lets wait until next bar for another entry signal
							}
						}
					}

					// How this works
					// We pick up some CCI directions here
					// On Long Signal CCI needs to be more than 100

					if (Trade34BCCI
						&& FastEMASlowEMADifference > EMAAngulation*TickSize 
						&& FastEMASlowEMADifferenceXBars > EMAAngulationXBarsBefore*TickSize
						&& Close[1] < Open[1] 
						&& Low[0] < Low[1] && Low[0] < slowEMA[0] 
							&& Close[0] > slowEMA[0]+ABEMA34BCCI*TickSize 
						)
					{
						// Same shape as 34B, but with ABEMA34BCCI and a CCI threshold instead of
						// the 200 EMA and session-high filters.
						if(!(Open[1] < High[1] && Close[0] < High[1]))
						{
							// A new CCI is requested here instead of reusing the cached cciIndicator
							// field. Both use Close and CCIPeriodUsed, so they give the same
							// value.
							if (CCI(Close, CCIPeriodUsed)[0] > CCILongLevel)
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "34BCCI");
							
								return;	// Lets wait until next bar for another entry signal
							}
						}
					}
					
					// C34B long: a down bar before, then a lower low that pierces both the slow
					// EMA and the CEMAPeriod EMA and closes above both.
					if (C34B
						&& Close[1] < Open[1] 
						&& Low[0] < Low[1] && Low[0] < slowEMA[0] 
							&& Close[0] > slowEMA[0] 
						&& Low[0] < cEMA89[0] 
							&& Close[0] > cEMA89[0])
					{
						if(!(Open[1] < High[1] && Close[0] < High[1]))
						{
							// Also requires the previous bar to be bearish with no wick above its
							// open (High[1] <= Open[1]).
							if(Open[1] > Close[1] && High[1] <= Open[1])
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "C34B");
							
								return;
							}
						}
					}
					
					
					// C34R long: like C34B, but after an up bar and without the wick filter.
					if (C34R
						&& Close[1] > Open[1] 
						&& Low[0] < Low[1] && Low[0] < slowEMA[0] 
							&& Close[0] > slowEMA[0] 
						&& Low[0] < cEMA89[0] 
							&& Close[0] > cEMA89[0] 
						)
					{

							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "C34R");

							return;
					}
					
					
					// 34R long: an up bar before, then a lower low that pierces the slow EMA and
					// closes above it, with the CEMAPeriod EMA above the slow EMA.
					if (Trade34R
					   && Close[1] > Open[1] 
						&& Low[0] < Low[1] && Low[0] < slowEMA[0] 
							&& Close[0] > slowEMA[0] 
						&& cEMA89[0] > slowEMA[0] 
						)
					{

							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "34R");

							return;
					}
					
					// 600B Long
					
					if (Trade600B 
						&& Close[1] < Open[1] 
						&& Low[0] < Low[1] 
						&& Low[0] < EMA600[0] 
							&& Close[0] > EMA600[0])
					{
						// 600B long begins with a down bar followed by a lower low that pierces
						// the 600 EMA and closes above it.
						if(!(Open[1] < High[1] && Close[0] < High[1]))
						{
							
							// Also needs the previous open above the 600 EMA and the slow EMA more
							// than DFor600B ticks above it; 30 ticks at 0.25 is 7.5 points.
							if(Open[1] > EMA600[0] 
								&& slowEMA[0] > EMA600[0] + (DFor600B*TickSize))
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "600B");

							return;
							}
						}
					}
					
					
					// DW89 long: two up bars in a row, each with its low under its open. The
					// current low stays above the previous low, pierces the CEMAPeriod EMA and
					// closes above it. The previous low pierced that EMA's previous value, and the
					// slow EMA sits more than DForDW89 ticks above it.
					if (DW89&& Close[1] > Open[1] 
						&& Low[1] < Open[1]
						&& Close[0] > Open[0] 
						&& Low[0] < Open[0]
							&& Low[1] < Low [0] 
						&& Low[0] < cEMA89[0] 
							&& Close[0] > cEMA89[0] 
						&& Low[1] < cEMA89[1] 
						&& Close[1] > cEMA89[0] 
						&& slowEMA[0] > cEMA89[0] + (DForDW89*TickSize) 
						)
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "DW89");

							return;	// Lets wait until next bar for another entry signal
					}
					
					// 89B long: two down bars, then an up bar whose low undercuts the previous
					// low, pierces the CEMAPeriod EMA and closes above it. The previous low must
					// also be under that EMA, and the slow EMA more than DForDW89 ticks above it.
					if (Trade89B && Close[1] < Open[1] 
						&& Close[2] < Open[2] 
						&& Close[0] > Open[0] 
						&& Low[0] < Open[0] 
						&& Low[0] < Low [1] 
						&& Low[0] < cEMA89[0] && Close[0] > cEMA89[0] 
						&& Low[1] < cEMA89[1] 
						&& slowEMA[0] > cEMA89[0] + (DForDW89*TickSize) 
						)
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "89B");

							return;
					}


					// CandyCane long starts from two down bars before the current one.
					if (CandyCane 
						&& Close[1] < Open[1] 
							&& Close[2] < Open[2])
					   {
							if(!(Open[1] < High[1] && Close[0] < High[1]))
							{
							// The current bar must close up; make a low more than MarginLH ticks
							// under the previous low; have a lower wick of at least WickSize
							// ticks; close more than MarginClose ticks above the session low of
							// one bar ago; and pierce and close above the session low of four bars
							// ago. Example with a 0.25 tick: Open 4000.00 and Low 3997.25 meet the
							// 10-tick wick test, since the limit is 3997.50.
							if(Close[0] > Open[0] 
								&& Low[0] < Open[0]
								&& Low[0] < (Low [1] - MarginLH*TickSize) 
								&& Close[0] > CurrentDayOHL().CurrentLow[1]+(MarginClose*TickSize) 
								&& (Low[0]<=Open[0]-(WickSize*TickSize))
								&& (Low[0] < CurrentDayOHL().CurrentLow[4] 
									&& Close[0] > CurrentDayOHL().CurrentLow[4])

								)
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.Buy, OrderType.Market, TradeSize, 0, 0, "", "CC");

							return;	// Lets wait until next bar for another entry signal
							}
							}
					   }
				}
				
				// Short setups mirror the long ones with highs, the opposite EMA sides and negated
				// thresholds. They are reached only when no long setup submitted on this bar.
				if (shortsOn)
				{			   
				   // 34B short: both EMA gaps below the negated angulation thresholds, an up bar
				   // before, and a higher high that pierces the slow EMA and closes at least
				   // ABEMA34B ticks under it.
				   if (Trade34B && FastEMASlowEMADifference < -EMAAngulation*TickSize 
					   && FastEMASlowEMADifferenceXBars < -EMAAngulationXBarsBefore*TickSize
						
						&& Close[1] > Open[1] 
						&& High[0] > High[1] && High[0] > slowEMA[0] 
							&& Close[0] < slowEMA[0]-ABEMA34B*TickSize 
						)
					{
						// Mirror of the long wick filter: skips when the previous bar's low is
						// below its open and the close has not broken under that low.
						if(!(Open[1] > Low[1] && Close[0] > Low[1]))
						{
							// Needs the 200 EMA above the slow EMA, and the close more than
							// DistanceToOHL ticks above the session low of four bars ago.
							if(EMA(200)[0] > slowEMA[0] 
								&& Close[0] > (CurrentDayOHL().CurrentLow[4]+DistanceToOHL*TickSize))
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "34B");
																			
							return;	// Lets wait until next bar for another entry signal
							}
						}
					}


					if (Trade34BCCI && FastEMASlowEMADifference < -EMAAngulation*TickSize 
					   && FastEMASlowEMADifferenceXBars < -EMAAngulationXBarsBefore*TickSize
						
						&& Close[1] > Open[1] 
						&& High[0] > High[1] && High[0] > slowEMA[0] 
							&& Close[0] < slowEMA[0]-ABEMA34BCCI*TickSize 
						)
					{
						if(!(Open[1] > Low[1] && Close[0] > Low[1]))
						{
							// CCI must be strictly below CCIShortLevel (default -80).
							if (CCI(Close, CCIPeriodUsed)[0] < CCIShortLevel)
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "34BCCI");
																			
							return;	// Lets wait until next bar for another entry signal
							}
						}
					}
					
					if (C34B
						&& Close[1] > Open[1] 
						&& High[0] > High[1] && High[0] > slowEMA[0] 
							&& Close[0] < slowEMA[0] 
						&& High[0] > cEMA89[0] 
							&& Close[0] < cEMA89[0])
					{
						if(!(Open[1] > Low[1] && Close[0] > Low[1]))
						{
							// The previous bar must be bullish with no wick below its open.
							if(Open[1] < Close[1] && Low[1] >= Open[1])
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "C34B");
								
							return;
							}
						}
					}
					
					// C34R short: like C34B short, but after a down bar and without the wick
					// filter.
					if (C34R
						&& Close[1] < Open[1] 
						&& High[0] > High[1] && High[0] > slowEMA[0] 
							&& Close[0] < slowEMA[0] 
						&& High[0] > cEMA89[0] 
							&& Close[0] < cEMA89[0] 
						)
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "C34R");
							
							return;
					}
					
					if (Trade34R
					   && Close[1] < Open[1] 
						&& High[0] > High[1] && High[0] > slowEMA[0] 
							&& Close[0] < slowEMA[0] 
						&& cEMA89[0] < slowEMA[0] 
						)
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "34R");
							
							return;
					}

					
					// 600B
					
					if (Trade600B 
						&& Close[1] > Open[1] 
						&& High[0] > High[1] 
						&& High[0] > EMA600[0] 
							&& Close[0] < EMA600[0] 
							&& Open[1] < EMA600[0])
					{
						if(!(Open[1] > Low[1] && Close[0] > Low[1]))
						{
							// Needs the 600 EMA more than DFor600B ticks above the slow EMA. The
							// previous open being under the 600 EMA is tested in the outer
							// condition.
							if(EMA600[0] > slowEMA[0] + (DFor600B*TickSize))
							{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "600B");
							
							return;
							}
						}
					}
					
					
					// DW89 short mirrors the long: two down bars with highs above their opens, and
					// a current high below the previous high that pierces the CEMAPeriod EMA and
					// closes under it, with the slow EMA more than DForDW89 ticks below that EMA.
					if (DW89
						&& Close[1] < Open[1] 
						&& High[1] > Open[1] 
						&& Close[0] < Open[0] 
						&& High[0] > Open[0] 
						&& High[1] > High [0] 
						&& High[0] > cEMA89[0] 
							&& Close[0] < cEMA89[0] 
						&& High[1] > cEMA89[1] 
						&& Close[1] < cEMA89[0]
						&& slowEMA[0] < cEMA89[0] - (DForDW89*TickSize) 
					   )
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "DW89");
							
							return;	// Lets wait until next bar for another entry signal
					}
					
					// 89B short: two up bars, then a down bar whose high exceeds the previous
					// high, pierces the CEMAPeriod EMA and closes under it. The previous high must
					// also be above that EMA's current value.
					if (Trade89B&& Close[1] > Open[1] 
						&& Close[2] > Open[2] 
						&& Close[0] < Open[0] 
						&& High[0] > Open[0] 
						&& High[0] > High [1] 
						&& High[0] > cEMA89[0] 
							&& Close[0] < cEMA89[0] 
						&& High[1] > cEMA89[0] 
						&& slowEMA[0] < cEMA89[0] - (DForDW89*TickSize) 
					   )
					{
							entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "89B");
							
							return;
					}
					
					if (CandyCane 
						&& Close[1] > Open[1] 
							&& Close[2] > Open[2])
					   {
							if(!(Open[1] > Low[1] && Close[0] > Low[1]))
							{
							   // The current bar must close down; make a high more than MarginLH
							   // ticks above the previous high; have an upper wick of at least
							   // WickSize ticks; close more than MarginClose ticks under the
							   // session high of one bar ago; and pierce the session high of four
							   // bars ago while closing under it.
							   if(Close[0] < Open[0] 
									&& High[0] > Open[0] 
									&& High[0] > (High [1] + MarginLH*TickSize) 
									&& High[0] >= Open[0]+ (WickSize*TickSize)
									&& Close[0] < CurrentDayOHL().CurrentHigh[1]-(MarginClose*TickSize) 
									&& High[0] > CurrentDayOHL().CurrentHigh[4] 
										&& Close[0] < CurrentDayOHL().CurrentHigh[4]
										
									)
							{
								// This is the last setup in the sequence, so nothing follows it on
								// this bar.
								entryOrder = SubmitOrderUnmanaged(0, OrderAction.SellShort, OrderType.Market, TradeSize, 0, 0, "", "CC");
							}
							}
					   }

					}
			}

		}

	   #region ButtonProfit

		/// <summary>
		/// Runs on the chart's UI thread. It finds the hosting Chart window, gives three buttons
		/// one shared style, adds them to the chart's main menu bar and wires their click handlers.
		/// If no Chart window is found, it prints a message and returns without adding anything.
		/// </summary>
		private void AddButtonToToolbar()
		{
			chartWindow = Window.GetWindow(ChartControl.Parent) as Chart;

			if (chartWindow == null)
			{
				Print("chartWindow == null");

				return;
			}
			
			// One Style sets font, spacing, colours and alignment for all three buttons.
			Style buttonItemStyle = new System.Windows.Style();
   		buttonItemStyle.TargetType = typeof(Button);
			buttonItemStyle.Setters.Add(new Setter(Button.FontSizeProperty, (double)(11)));
         buttonItemStyle.Setters.Add(new Setter(Button.FontFamilyProperty, new System.Windows.Media.FontFamily("Arial")));
         buttonItemStyle.Setters.Add(new Setter(Button.FontWeightProperty, FontWeights.Bold));
         buttonItemStyle.Setters.Add(new Setter(Button.MarginProperty, new Thickness(2, 0, 2, 0)));
         buttonItemStyle.Setters.Add(new Setter(Button.PaddingProperty, new Thickness(4, 2, 4, 2)));
         buttonItemStyle.Setters.Add(new Setter(Button.ForegroundProperty, System.Windows.Media.Brushes.WhiteSmoke));
         buttonItemStyle.Setters.Add(new Setter(Button.BackgroundProperty, System.Windows.Media.Brushes.DimGray));
         buttonItemStyle.Setters.Add(new Setter(Button.IsEnabledProperty, true));
         buttonItemStyle.Setters.Add(new Setter(Button.HorizontalAlignmentProperty, HorizontalAlignment.Center));
         
         btnLongsOn = new Button();
         btnShortsOn = new Button();
         btnCloseAll = new Button();
         btnLongsOn.Content = "Longs On";
         btnShortsOn.Content = "Shorts On";
         btnCloseAll.Content = "Close All";
         
         // It can have it's own unique button styles
			btnLongsOn.Style = buttonItemStyle;
			btnShortsOn.Style = buttonItemStyle;
			btnCloseAll.Style = buttonItemStyle;
			
			// We add it to cahrt Main Meny items list.
			chartWindow.MainMenu.Add(btnLongsOn);
			chartWindow.MainMenu.Add(btnShortsOn);
			chartWindow.MainMenu.Add(btnCloseAll);
			
			// Make it visible for the items on the list
			btnLongsOn.Visibility = Visibility.Visible;
			btnShortsOn.Visibility = Visibility.Visible;
			btnCloseAll.Visibility = Visibility.Visible;
			

			// The handlers change fields that OnBarUpdate reads when evaluating setups.
			btnLongsOn.Click += btnLongsOnClick;
			   btnShortsOn.Click += btnShortsOnClick;
			   btnCloseAll.Click += btnCloseAllClick;
			   
			   IsToolBarButtonAdded = true;
		}
		
		/// <summary>
		/// Toggles longsOn and relabels the button to show the new state. Turning longs off blocks
		/// only new long entries.
		/// </summary>
		private void btnLongsOnClick(object sender, RoutedEventArgs e)
		{
			Button clickedButton = sender as Button;

			if (clickedButton != null)
			{
				if (!longsOn)
				{
					longsOn = true;
					btnLongsOn.Content = "Longs On";
					return;
				}

				longsOn = false;
				btnLongsOn.Content = "Longs Off";
			}
		}
		
		/// <summary>
		/// Same toggle for shorts, using shortsOn and its own button label.
		/// </summary>
		private void btnShortsOnClick(object sender, RoutedEventArgs e)
		{
			Button clickedButton = sender as Button;

			if (clickedButton != null)
			{
				if (!shortsOn)
				{
					shortsOn = true;
					btnShortsOn.Content = "Shorts On";
					return;
				}

				shortsOn = false;
				btnShortsOn.Content = "Shorts Off";
			}
		}
		
		/// <summary>
		/// Flattens the current position at market after cancelling the stored target and stop, so
		/// the exit pair is not left working once the position is gone.
		/// </summary>
		private void btnCloseAllClick(object sender, RoutedEventArgs e)
		{
			Button clickedButton = sender as Button;

			if (clickedButton != null)
			{
				Dispatcher.InvokeAsync(() =>
									{
										// Sells a long or buys to cover a short, sized by
										// Position.Quantity. When the position is flat, nothing is
										// sent.
										if(Position.MarketPosition == MarketPosition.Long)
										{
											CancelOrder(targetOrder);
											CancelOrder(stopOrder);
											SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Market, Position.Quantity, 0, 0, "", "Close All");
										}
										else if(Position.MarketPosition == MarketPosition.Short)
										{
											CancelOrder(targetOrder);
											CancelOrder(stopOrder);
											SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Market, Position.Quantity, 0, 0, "", "Close All");
										}
								});
				

			}
		}

		/// <summary>
		/// Runs on the chart's UI thread at Terminated. It takes each button off the chart's main
		/// menu and detaches its click handler, so the ended strategy no longer reacts to clicks.
		/// </summary>
		private void DisposeCleanUp()
		{
			// Long Button
			if (btnLongsOn != null)
			{
				chartWindow.MainMenu.Remove(btnLongsOn);
			}
			
			btnLongsOn.Click -= btnLongsOnClick;
			// Short Button
			if (btnShortsOn != null)
			{
				chartWindow.MainMenu.Remove(btnShortsOn);
			}
			btnShortsOn.Click -= btnShortsOnClick;
			// btnCloseAll Button
			if (btnCloseAll != null)
			{
				chartWindow.MainMenu.Remove(btnCloseAll);
			}
			btnCloseAll.Click -= btnCloseAllClick;
		           
		}
		#endregion
		
		/// <summary>
		/// Places the exit pair when an entry fills. Each block matches one entry signal name and
		/// the blocks differ only in that name, so an entry whose name matches no block gets no
		/// target or stop.
		/// </summary>
		protected override void OnOrderUpdate(
		Order order, double limitPrice, double stopPrice, int quantity, int filled,
		double averageFillPrice, OrderState orderState, DateTime time,
		ErrorCode error, string nativeError)
		{
			// Acts only on the final Filled state, where filled is the whole entry quantity; that
			// quantity becomes the size of both exits.
			if (orderState == OrderState.Filled && order.Name == "34B")
			{
				// The current ask and bid decide whether each exit price is still on the correct
				// side of the market. A price the market has already crossed is not submitted.
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				// A fresh GUID links target and stop as an OCO pair, so a fill of one cancels the
				// other.
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					// The target is ProfitTarget ticks above the average fill, rounded to a valid
					// tick. Example: a fill at 4000.00 with 20 ticks of 0.25 gives 4005.00, which
					// is sent only if it is above the ask.
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					// The stop is StopLoss ticks below the fill: 42 ticks of 0.25 under 4000.00 is
					// 3989.50, which is sent only if it is below the bid.
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					// For shorts the pair is reversed: the target goes below the fill and must be
					// under the bid, the stop goes above it and must be over the ask, and both
					// close with BuyToCover.
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			// Same target and stop logic for fills of C34B entries.
			if (orderState == OrderState.Filled && order.Name == "C34B")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			
			// Same logic for C34R entries.
			if (orderState == OrderState.Filled && order.Name == "C34R")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			
			// Same logic for DW89 entries.
			if (orderState == OrderState.Filled && order.Name == "DW89")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			
			// Same logic for 600B entries.
			if (orderState == OrderState.Filled && order.Name == "600B")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			// Same logic for 34R entries.
			if (orderState == OrderState.Filled && order.Name == "34R")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}			
			
			
			
			if (orderState == OrderState.Filled && order.Name == "34B2")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			
			// Same logic for 89B entries.
			if (orderState == OrderState.Filled && order.Name == "89B")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			// Same logic for 34BCCI entries.
			if (orderState == OrderState.Filled && order.Name == "34BCCI")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
			
			
			// Same logic for CandyCane entries, which are submitted under the name "CC".
			if (orderState == OrderState.Filled && order.Name == "CC")
			{
				double tempAP	= GetCurrentAsk();
				double tempBP	= GetCurrentBid();
				string ocoId	= Guid.NewGuid().ToString();

				if (order.IsLong)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (ProfitTarget * TickSize));
			        if (this.ProfitTarget > 0 && tpp.ApproxCompare(tempAP) > 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp = Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (StopLoss * TickSize));
			        if (this.StopLoss > 0 && spp.ApproxCompare(tempBP) < 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.Sell, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
				if (order.IsShort)
				{
					double tpp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice - (ProfitTarget * TickSize));
			        if (ProfitTarget > 0 && tpp.ApproxCompare(tempBP) < 0)
			          targetOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.Limit, filled, tpp, 0, ocoId, "PT");
					double spp	= Instrument.MasterInstrument.RoundToTickSize(averageFillPrice + (StopLoss * TickSize));
			        if (StopLoss > 0 && spp.ApproxCompare(tempAP) > 0)
			          stopOrder = SubmitOrderUnmanaged(0, OrderAction.BuyToCover, OrderType.StopMarket, filled, 0, spp, ocoId, "SL");
				}
			}
		}

		#region Properties

		/// <summary>
		/// Setup switches shown in the Strategies group. Each is tested first in its setup's
		/// condition in OnBarUpdate.
		/// </summary>
		[NinjaScriptProperty]
		[Display(Name = "34B", Order = 0, GroupName = "Strategies")]
		public bool Trade34B { get; set; }
		
		/// <summary>
		/// Runs alongside 34B if both are on. Because 34B is checked first, an entry is named 34B
		/// when both match on the same bar.
		/// </summary>
		[NinjaScriptProperty]
		[Display(Name = "Trade34BCCI", Description= "It is a 34B with CCI Indicator. Use either 34B or Trade34BCCI", Order = 0, GroupName = "Strategies")]
		public bool Trade34BCCI { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "600B", Order =2,  GroupName = "Strategies")]
		public bool Trade600B { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "89B", Order = 3,  GroupName = "Strategies")]
		public bool Trade89B { get; set; }

		[NinjaScriptProperty]
		[Display(Name = "DW89", Order = 4,  GroupName = "Strategies")]
		public bool DW89 { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "C34R", Order = 5,  GroupName = "Strategies")]
		public bool C34R { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "34R", Order = 6,  GroupName = "Strategies")]
		public bool Trade34R { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "C34B", Order = 7,  GroupName = "Strategies")]
		public bool C34B { get; set; }
		
		[NinjaScriptProperty]
		[Display(Name = "CandyCane", Order = 8,  GroupName = "Strategies")]
		public bool CandyCane { get; set; }
		
		

		#region 34B Params
		/// <summary>
		/// Period of fastEMA, which is created in DataLoaded.
		/// </summary>
		[Range(1, int.MaxValue), NinjaScriptProperty]
		[Display(Name="Fast EMA Period", Description = "Fast EMA Period", Order=0, GroupName="34B Param")]     
		public int FastEMAPeriod
		{ get; set; }
		
		[Range(1, int.MaxValue), NinjaScriptProperty]
        [Display(Name="Slow EMA Period", Description = "Slow EMA Period", Order=1, GroupName="34B Param")]    
		public int SlowEMAPeriod
		{ get; set; }
		
		/// <summary>
		/// Minimum current fast-minus-slow EMA gap, in ticks, for 34B and 34BCCI. For shorts the
		/// gap must be below its negative.
		/// </summary>
		[NinjaScriptProperty]
		[Range(0, double.MaxValue)]
		[Display(Name="EMA Angulation", Description = "EMA  Angulation", Order=2, GroupName="34B Param")]
		public double EMAAngulation
		{ get; set; }
		
		/// <summary>
		/// The same kind of threshold, applied to the gap BarsBefore bars ago.
		/// </summary>
		[NinjaScriptProperty]
		[Display(Name="EMA Angulation X Bars Before", Description = "EMA Angulation X Bars Before", Order=3, GroupName="34B Param")]
		[Range(0, double.MaxValue)]
		public double EMAAngulationXBarsBefore
		{ get; set; }
		
		/// <summary>
		/// Lookback for the second EMA gap; it is also part of the warm-up guard in OnBarUpdate.
		/// </summary>
		[NinjaScriptProperty]
		[Display(Name="Bars Before", Description = "Bars Before", Order=4, GroupName="34B Param")]
		[Range(1, int.MaxValue)]
		public int  BarsBefore
		{ get; set; }

		/// <summary>
		/// Ticks the 34B close must reach beyond the slow EMA. With 0 the close only has to be
		/// across it.
		/// </summary>
		[NinjaScriptProperty]
		[Range(0, int.MaxValue)]
		[Display(Name="Close Above/Below Ema", Description = "How far close of signal bar is Above/Below Ema in Ticks", Order=10, GroupName="34B Param")]
		public int ABEMA34B
		{ get; set; }
		
		/// <summary>
		/// Ticks the 34B close must keep from the session high (longs) or low (shorts) of four bars
		/// ago.
		/// </summary>
		[NinjaScriptProperty]
		[Display(Name="Distance To OHL", Description = "Minimum Distance from close of 34B to CurrentDay High/Low indicator", Order=11, GroupName="34B Param")]
		[Range(0, int.MaxValue)]
		public int DistanceToOHL
		{ get; set; }
		
		#endregion
		
		#region 600B Param
		 
		/// <summary>
		/// Period of the EMA600 indicator read by 600B.
		/// </summary>
		[Range(1, int.MaxValue)]
		[NinjaScriptProperty]		
        [Display(Name="600B", Description = "600B Setup, enter EMA period 600", Order=0, GroupName="600B Params")]     
		public int EMA600Period
		{ get; set; }
		
		/// <summary>
		/// Minimum separation between the slow EMA and the 600 EMA, in ticks, for both 600B
		/// directions.
		/// </summary>
		[Range(0, double.MaxValue)]
		[NinjaScriptProperty]
        [Display(Name="Distance from 600 EMA", Description = "Distance from 600 to 34EMA, we make sure there is enough distance and 600 and 34 EMA are not overlapping", Order=1, GroupName="600B Params")]    
		public double DFor600B
		{ get; set; }
		
		#endregion
		
		#region 89B Params
		
		/// <summary>
		/// Period of the cEMA89 indicator read by C34B, C34R, 34R, DW89 and 89B.
		/// </summary>
		[Range(1, int.MaxValue)]
		[NinjaScriptProperty]
        [Display(Name="Compound Period", Description = "Compound EMA 89, enter EMA period 89", Order=5, GroupName="89B Params")]    
		public int CEMAPeriod
		{ get; set; }

		/// <summary>
		/// Minimum separation between the slow EMA and cEMA89, in ticks, shared by DW89 and 89B.
		/// </summary>
		[Range(0, double.MaxValue)]
		[NinjaScriptProperty]
        [Display(Name="Distance from 89 EMA", Description = "Distance between 89 and 34 for DW89 Setup, make sure they are not overlapping", Order=2, GroupName="89B Params")]    
		public double DForDW89
		{ get; set; }
		
		#endregion
		
		#region 34R Params
		
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
        [Display(Name="EMA Angulation ", Description = "Angulation for 34R", Order=0, GroupName="34R Params")]    
		public int EMAAngulation34R
		{ get; set; }
		#endregion
		

		/// <summary>
		/// Only the time of day is compared, against the previous bar's timestamp. TimeEditorKey
		/// shows a time picker in the properties grid.
		/// </summary>
		[NinjaScriptProperty]
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		
		[Display(Name="Start Time", Order=0, GroupName="Time Management")]
		public DateTime Start
		{ get; set; }

		[NinjaScriptProperty]
		[PropertyEditor("NinjaTrader.Gui.Tools.TimeEditorKey")]
		
		[Display(Name="End Time", Order=1, GroupName="Time Management")]
		public DateTime End
		{ get; set; }
		
		#region Trade Management

		#region Trade Size
		/// <summary>
		/// Contracts per market entry. The exits use the filled quantity of that entry.
		/// </summary>
		[Range(1, int.MaxValue)]
		[NinjaScriptProperty]       
        [Display(Name="Trade Size", Description = "Trade Size", Order=0, GroupName="Trade Management")]    
		public int TradeSize
		{ get; set; }
		#endregion
		
		#region Daily Loss Limit
		/// <summary>
		/// Positive currency amount; entries stop for the session once dailyPnL is at or below its
		/// negative. With 0, the test 0 &gt; -0 fails at every session start, so no entries are
		/// ever sent.
		/// </summary>
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Daily SL Limit", Description = "Stop Strategy When Daily SL Reached", Order = 1, GroupName ="Trade Management")]
		public double DailyLossLimit{get;set;}
		#endregion

  #region Daily Profit Limit
		/// <summary>
		/// Entries stop once dailyPnL reaches this amount. With 0, the test 0 &lt; 0 fails, so no
		/// entries are ever sent.
		/// </summary>
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Daily TP Limit", Description = "Stop Strategy When Daily TP Reached", Order = 2, GroupName = "Trade Management")]
		public double DailyProfitLimit{get;set;}
		#endregion
		
		#region Stoploss & Profit Target Param
		
		/// <summary>
		/// Ticks from the average fill to the stop. The Range minimum of 1 keeps the StopLoss &gt;
		/// 0 check in OnOrderUpdate true.
		/// </summary>
		[Range(1, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Stop Loss", Description = "StopLoss, Ticks",  Order=3, GroupName="Trade Management")]
		public int	StopLoss
		{ get; set; }
		
		/// <summary>
		/// Ticks from the average fill to the target. The Range minimum of 1 keeps the ProfitTarget
		/// &gt; 0 check true.
		/// </summary>
		[Range(1, int.MaxValue)]   
		[NinjaScriptProperty]
        [Display(Name = "Profit Target", Description = "Profit Target, Ticks", Order=4, GroupName="Trade Management")]
		public int ProfitTarget
		{ get; set; }
		
		#endregion
		
		#region System Prints Debug

		/// <summary>
		/// SystemPrint and DailyPnlPrints must both be true for the profit prints in
		/// OnPositionUpdate.
		/// </summary>
		[NinjaScriptProperty]
		
		[Display(Name="SystemPrint", Description = "Used only for debugging", Order=5, GroupName="Trade Management")]
		public bool SystemPrint
		{ get; set; }
		
		[NinjaScriptProperty]
		[Display(Name="DailyPnlPrints", Description = "Used only for debugging", Order=6, GroupName="Trade Management")]
		public bool DailyPnlPrints
		{ get; set; }
		#endregion
		#endregion

		#region CCI Params
		#region CCILongLevel

		/// <summary>
		/// Compared strictly: CCI must exceed this level for a long 34BCCI.
		/// </summary>
		[Range(-100, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "CCILongLevel", Description = "CCI Level, Long if price is above this level. Default Above 1", Order = 1, GroupName = "34B CCI")]
		public int CCILongLevel{get;set;}
		#endregion

		#region  CCIShortLevel
		/// <summary>
		/// A short 34BCCI needs CCI strictly below this level.
		/// </summary>
		[Range(-100, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "CCIShortLevel", Description = "CCI Level, Short if price is below this level. Default Above 0", Order = 2, GroupName = "34B CCI")]
		public int CCIShortLevel{get;set;}

		#endregion

		#region  CCIPeriodUsed
		/// <summary>
		/// Period of the CCI that 34BCCI tests.
		/// </summary>
		[Range(1, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "CCIPeriod", Description = "CCI Period", Order = 3, GroupName = "34B CCI")]
		public int CCIPeriodUsed{get;set;}

		#endregion

		#region 34BCCI
		/// <summary>
		/// 34BCCI counterpart of ABEMA34B, in ticks; fractional values are allowed.
		/// </summary>
		[Range(0, double.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Close Above/Below Ema", Description = "How far close of signal bar is Above/Below Ema in Ticks", Order = 0, GroupName = "34B CCI")]
		public double ABEMA34BCCI
		{ get; set; }
		#endregion
		#endregion

		#region CandyCane
		#region WickSize
		/// <summary>
		/// Minimum distance, in ticks, from the signal bar's open to its low (long) or high (short)
		/// for CandyCane.
		/// </summary>
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Wick Size", Description = "wick size on signal bar for candy cane setup", Order = 1, GroupName = "Candy Cane Params")]
		public double WickSize
		{ get; set; }
		#endregion

		#region MarginClose
		/// <summary>
		/// Ticks by which the CandyCane close must clear the session low (long) or high (short) of
		/// one bar ago.
		/// </summary>
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Margin Close", Description = "Number of Ticks close above below Current High/Low for Candy Cane", Order = 1, GroupName = "Candy Cane Params")]
		public double MarginClose
		{ get; set; }
		#endregion

		#region MarginLH
		/// <summary>
		/// Ticks by which the CandyCane bar's low must undercut the previous low, or its high
		/// exceed the previous high; the comparison is strict.
		/// </summary>
		[Range(0, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name = "Margin LH", Description = "Number of Ticks low of signal bar is lower then previous bar low, 2 for 20/10", Order = 1, GroupName = "Candy Cane Params")]
		public double MarginLH
		{ get; set; }
		#endregion
		#endregion

		#endregion
	}
}
