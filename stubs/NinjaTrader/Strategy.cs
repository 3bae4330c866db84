// Stand-in for NinjaTrader 8, the host program that loads the strategy: the Strategy base class,
// with the host's part of playing bars through it, filling its orders as a backtest does and
// keeping its position and trades, and a stand-in for the vendor licence server, which refuses.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.NinjaScript.Indicators;

namespace NinjaTrader.NinjaScript.Strategies
{
	public class Strategy : DispatcherObject
	{
		private readonly Dictionary<Tuple<Type, object, int>, Indicator> indicators = new Dictionary<Tuple<Type, object, int>, Indicator>();
		private readonly List<Indicator> chartIndicators = new List<Indicator>();
		private readonly List<Order> workingOrders = new List<Order>();
		private readonly Position position = new Position();
		private readonly SystemPerformance systemPerformance = new SystemPerformance();
		private string licenceRefusal;
		private double? fillPrice;
		private Bars source;
		private DateTime realtimeFrom;

		public string Description { get; set; }
		public string Name { get; set; }
		public Calculate Calculate { get; set; }
		public int EntriesPerDirection { get; set; }
		public EntryHandling EntryHandling { get; set; }
		public bool IsExitOnSessionCloseStrategy { get; set; }
		public int ExitOnSessionCloseSeconds { get; set; }
		public bool IsFillLimitOnTouch { get; set; }
		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }
		public OrderFillResolution OrderFillResolution { get; set; }
		public double Slippage { get; set; }
		public StartBehavior StartBehavior { get; set; }
		public TimeInForce TimeInForce { get; set; }
		public bool TraceOrders { get; set; }
		public RealtimeErrorHandling RealtimeErrorHandling { get; set; }
		public StopTargetHandling StopTargetHandling { get; set; }
		public int BarsRequiredToTrade { get; set; }
		public bool IsInstantiatedOnEachOptimizationIteration { get; set; }
		public bool IsUnmanaged { get; set; }

		public State State { get; private set; }
		public Bars Bars { get; private set; }
		public Instrument Instrument { get; private set; }
		public ChartControl ChartControl { get; private set; }

		public Position Position
		{
			get { return position; }
		}

		public SystemPerformance SystemPerformance
		{
			get { return systemPerformance; }
		}

		public double TickSize
		{
			get { return Instrument.MasterInstrument.TickSize; }
		}

		public int CurrentBar
		{
			get { return Bars.Count - 1; }
		}

		public Series<double> Open { get { return Bars.Open; } }
		public Series<double> High { get { return Bars.High; } }
		public Series<double> Low { get { return Bars.Low; } }
		public Series<double> Close { get { return Bars.Close; } }
		public Series<DateTime> Time { get { return Bars.Time; } }

		protected virtual void OnStateChange()
		{
		}

		protected virtual void OnBarUpdate()
		{
		}

		protected virtual void OnPositionUpdate(Position position, double averagePrice, int quantity, MarketPosition marketPosition)
		{
		}

		protected virtual void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled,
			double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string nativeError)
		{
		}

		public void VendorLicense(string vendor, string product, string url, string email)
		{
			if (!LicenceServer.IsLicensed(vendor, product))
			{
				licenceRefusal = string.Format("licence refused: {0} from {1} ({2}, {3})", product, vendor, url, email);
			}
		}

		public void Print(string message)
		{
			Console.WriteLine(message);
		}

		// Calls with the same arguments return the same indicator.
		public EMA EMA(int period)
		{
			return Cached(Close, period, () => new EMA(Close, period));
		}

		public CCI CCI(Series<double> input, int period)
		{
			return Cached(input, period, () => new CCI(input, period));
		}

		public CurrentDayOHL CurrentDayOHL()
		{
			return Cached(Bars, 0, () => new CurrentDayOHL(Bars));
		}

		public void AddChartIndicator(Indicator indicator)
		{
			chartIndicators.Add(indicator);
		}

		// The fill price while a fill is reported, else the last close.
		public double GetCurrentAsk()
		{
			// In realtime too this is the fill price or the close, not a live quote as in
			// NinjaTrader.
			return fillPrice ?? Close[0];
		}

		public double GetCurrentBid()
		{
			return fillPrice ?? Close[0];
		}

		public Order SubmitOrderUnmanaged(int barsInProgressIndex, OrderAction orderAction, OrderType orderType, int quantity,
			double limitPrice, double stopPrice, string oco, string signalName)
		{
			Order order = new Order { Name = signalName, OrderAction = orderAction, OrderType = orderType, Quantity = quantity,
				LimitPrice = limitPrice, StopPrice = stopPrice, Oco = oco, OrderState = OrderState.Working };
			workingOrders.Add(order);
			return order;
		}

		public void CancelOrder(Order order)
		{
			if (order == null || order.OrderState != OrderState.Working)
			{
				return;
			}
			order.OrderState = OrderState.Cancelled;
			workingOrders.Remove(order);
			OnOrderUpdate(order, order.LimitPrice, order.StopPrice, order.Quantity, order.Filled, order.AverageFillPrice,
				OrderState.Cancelled, Time[0], ErrorCode.NoError, "");
		}

		// The host's part. Nothing moves the strategy's state while its licence is refused.
		internal void SetState(State state)
		{
			if (licenceRefusal != null)
			{
				throw new UnauthorizedAccessException(licenceRefusal);
			}
			State = state;
			OnStateChange();
		}

		// Sets a [NinjaScriptProperty] from "Name=Value", as the strategy dialog does.
		internal void ApplySetting(string setting)
		{
			string[] parts = setting.Split(new[] { '=' }, 2);
			PropertyInfo property = GetType().GetProperty(parts[0]);
			if (parts.Length < 2 || property == null || !property.IsDefined(typeof(NinjaScriptPropertyAttribute), true))
			{
				throw new ArgumentException("unknown setting: " + setting);
			}
			object value;
			try
			{
				value = property.PropertyType == typeof(DateTime)
					? DateTime.ParseExact(parts[1], "HH:mm", CultureInfo.InvariantCulture)
					: Convert.ChangeType(parts[1], property.PropertyType, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				throw new FormatException("not a " + property.PropertyType.Name + ": " + setting);
			}
			RangeAttribute range = property.GetCustomAttribute<RangeAttribute>();
			if (range != null && (Convert.ToDouble(value) < Convert.ToDouble(range.Minimum) || Convert.ToDouble(value) > Convert.ToDouble(range.Maximum)))
			{
				throw new ArgumentException(setting + " is outside " + range.Minimum + " to " + range.Maximum);
			}
			property.SetValue(this, value);
		}

		// Configure, DataLoaded and Historical, then the bars before realtimeFrom.
		internal void PlayHistory(Bars history, Instrument instrument, DateTime realtimeFrom, ChartControl chartControl)
		{
			source = history;
			this.realtimeFrom = realtimeFrom;
			Bars = new Bars();
			Instrument = instrument;
			ChartControl = chartControl;
			SetState(State.Configure);
			SetState(State.DataLoaded);
			SetState(State.Historical);
			while (Bars.Count < source.Count && source.Time.Values[Bars.Count] < realtimeFrom)
			{
				PlayBar();
			}
		}

		// The next bar in State.Realtime; false when no bar is left.
		internal bool PlayRealtimeBar()
		{
			if (Bars.Count == source.Count)
			{
				return false;
			}
			if (State != State.Realtime)
			{
				SetState(State.Realtime);
			}
			PlayBar();
			return true;
		}

		internal void Terminate()
		{
			SetState(State.Terminated);
		}

		// At the bar's close: the fills at its prices, then OnBarUpdate.
		private void PlayBar()
		{
			int bar = Bars.Count;
			Bars.Add(source.Time.Values[bar], source.Open.Values[bar], source.High.Values[bar], source.Low.Values[bar], source.Close.Values[bar]);
			foreach (Indicator indicator in indicators.Values)
			{
				indicator.Update(bar + 1);
			}
			double price;
			for (Order order = NextFill(out price); order != null; order = NextFill(out price))
			{
				Fill(order, price);
			}
			OnBarUpdate();
		}

		// Market orders first, then stops before limits, so that of a target and a stop of one OCO
		// that could both fill on this bar, the stop fills.
		private Order NextFill(out double price)
		{
			foreach (OrderType type in new[] { OrderType.Market, OrderType.StopMarket, OrderType.Limit })
			{
				foreach (Order order in workingOrders)
				{
					if (order.OrderType == type && Fills(order, out price))
					{
						return order;
					}
				}
			}
			price = 0;
			return null;
		}

		// At the order's price, or at the Open where the bar opens beyond it.
		private bool Fills(Order order, out double price)
		{
			if (order.OrderType == OrderType.Market)
			{
				price = Open[0];
				return true;
			}
			if (order.OrderType == OrderType.Limit)
			{
				price = order.IsLong ? Math.Min(Open[0], order.LimitPrice) : Math.Max(Open[0], order.LimitPrice);
				// A limit fills on touch whatever IsFillLimitOnTouch says. NinjaTrader, with it
				// false, needs the price to trade through the limit.
				return order.IsLong ? Low[0] <= order.LimitPrice : High[0] >= order.LimitPrice;
			}
			// Slippage is never applied, unlike NinjaTrader's backtest fills of market and stop
			// orders.
			price = order.IsLong ? Math.Max(Open[0], order.StopPrice) : Math.Min(Open[0], order.StopPrice);
			return order.IsLong ? High[0] >= order.StopPrice : Low[0] <= order.StopPrice;
		}

		private void Fill(Order order, double price)
		{
			order.OrderState = OrderState.Filled;
			order.Filled = order.Quantity;
			order.AverageFillPrice = price;
			workingOrders.Remove(order);
			fillPrice = price;
			OnOrderUpdate(order, order.LimitPrice, order.StopPrice, order.Quantity, order.Filled, price,
				OrderState.Filled, Time[0], ErrorCode.NoError, "");
			fillPrice = null;
			UpdatePosition(order, price);
			OnPositionUpdate(position, position.AveragePrice, position.Quantity, position.MarketPosition);
			if (!string.IsNullOrEmpty(order.Oco))
			{
				foreach (Order other in workingOrders.Where(other => other.Oco == order.Oco).ToList())
				{
					CancelOrder(other);
				}
			}
		}

		// A fill that closes or reduces the position records a trade; one that opens or reverses it
		// sets the entry. The strategy never adds to an open position.
		private void UpdatePosition(Order order, double price)
		{
			int before = position.MarketPosition == MarketPosition.Short ? -position.Quantity : position.Quantity;
			int after = before + (order.IsLong ? order.Quantity : -order.Quantity);
			if (before != 0 && Math.Sign(after - before) != Math.Sign(before))
			{
				int closed = Math.Min(Math.Abs(before), order.Quantity);
				Trade trade = new Trade { EntryName = position.EntryName, MarketPosition = position.MarketPosition,
					EntryTime = position.EntryTime, EntryPrice = position.AveragePrice, ExitTime = Time[0], ExitPrice = price,
					Quantity = closed, ProfitCurrency = (price - position.AveragePrice) * Math.Sign(before) * closed * Instrument.MasterInstrument.PointValue };
				systemPerformance.AllTrades.Add(trade);
				if (State == State.Realtime)
				{
					systemPerformance.RealTimeTrades.Add(trade);
				}
			}
			if (after == 0)
			{
				position.AveragePrice = 0;
			}
			else if (Math.Sign(after) != Math.Sign(before))
			{
				position.AveragePrice = price;
				position.EntryName = order.Name;
				position.EntryTime = Time[0];
			}
			position.Quantity = Math.Abs(after);
			position.MarketPosition = after > 0 ? MarketPosition.Long : after < 0 ? MarketPosition.Short : MarketPosition.Flat;
		}

		private T Cached<T>(object input, int period, Func<T> create) where T : Indicator
		{
			Tuple<Type, object, int> key = Tuple.Create(typeof(T), input, period);
			Indicator indicator;
			if (!indicators.TryGetValue(key, out indicator))
			{
				indicator = create();
				indicator.Update(Bars.Count);
				indicators.Add(key, indicator);
			}
			return (T)indicator;
		}
	}

	// Stand-in for the vendor licence server. It can't be had here, so it refuses every product.
	internal static class LicenceServer
	{
		internal static bool IsLicensed(string vendor, string product)
		{
			return false;
		}
	}
}
