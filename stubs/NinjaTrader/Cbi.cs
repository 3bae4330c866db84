// Stand-in for NinjaTrader 8, the host program that loads the strategy: the order, position,
// instrument and trade types of NinjaTrader.Cbi that the strategy uses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NinjaTrader.Cbi
{
	public enum OrderAction { Buy, Sell, SellShort, BuyToCover }

	public enum OrderType { Market, Limit, StopMarket }

	/// <summary>
	/// Only three of NinjaTrader's order states exist here, so Submitted, Accepted or Rejected
	/// never reach the strategy.
	/// </summary>
	public enum OrderState { Working, Filled, Cancelled }

	public enum ErrorCode { NoError }

	public enum MarketPosition { Flat, Long, Short }

	public enum TimeInForce { Gtc }

	public class Order
	{
		public string Name { get; internal set; }
		public OrderAction OrderAction { get; internal set; }
		public OrderType OrderType { get; internal set; }
		public int Quantity { get; internal set; }
		public double LimitPrice { get; internal set; }
		public double StopPrice { get; internal set; }
		public string Oco { get; internal set; }
		public OrderState OrderState { get; internal set; }
		public int Filled { get; internal set; }
		public double AverageFillPrice { get; internal set; }

		public bool IsLong
		{
			get { return OrderAction == OrderAction.Buy || OrderAction == OrderAction.BuyToCover; }
		}

		public bool IsShort
		{
			get { return OrderAction == OrderAction.Sell || OrderAction == OrderAction.SellShort; }
		}
	}

	public class Position
	{
		public MarketPosition MarketPosition { get; internal set; }
		public int Quantity { get; internal set; }
		public double AveragePrice { get; internal set; }
		internal string EntryName { get; set; }
		internal DateTime EntryTime { get; set; }
	}

	public class Instrument
	{
		public Instrument(double tickSize, double pointValue)
		{
			MasterInstrument = new MasterInstrument { TickSize = tickSize, PointValue = pointValue };
		}

		public MasterInstrument MasterInstrument { get; private set; }
	}

	public class MasterInstrument
	{
		public double TickSize { get; internal set; }
		public double PointValue { get; internal set; }

		public double RoundToTickSize(double price)
		{
			return Math.Round(price / TickSize) * TickSize;
		}
	}

	public class Trade
	{
		public string EntryName { get; internal set; }
		public MarketPosition MarketPosition { get; internal set; }
		public DateTime EntryTime { get; internal set; }
		public double EntryPrice { get; internal set; }
		public DateTime ExitTime { get; internal set; }
		public double ExitPrice { get; internal set; }
		public int Quantity { get; internal set; }
		public double ProfitCurrency { get; internal set; }
	}

	public class TradeCollection : List<Trade>
	{
		public TradesPerformance TradesPerformance
		{
			get { return new TradesPerformance { Currency = new TradesPerformanceValues { CumProfit = this.Sum(trade => trade.ProfitCurrency) } }; }
		}
	}

	public class TradesPerformance
	{
		public TradesPerformanceValues Currency { get; internal set; }
	}

	public class TradesPerformanceValues
	{
		public double CumProfit { get; internal set; }
	}

	public class SystemPerformance
	{
		private readonly TradeCollection allTrades = new TradeCollection();
		private readonly TradeCollection realTimeTrades = new TradeCollection();

		public TradeCollection AllTrades { get { return allTrades; } }
		public TradeCollection RealTimeTrades { get { return realTimeTrades; } }
	}
}
