// Stand-in for NinjaTrader 8, the host program that loads the strategy: a chart window whose
// MainMenu shows as its toolbar and whose content is the ChartControl. It draws no chart.
using System.Windows;
using System.Windows.Controls;

namespace NinjaTrader.Gui.Chart
{
	public class Chart : Window
	{
		private readonly ToolBar toolBar = new ToolBar();
		private readonly ChartControl chartControl = new ChartControl();

		public Chart()
		{
			DockPanel panel = new DockPanel();
			DockPanel.SetDock(toolBar, Dock.Top);
			panel.Children.Add(toolBar);
			panel.Children.Add(chartControl);
			Content = panel;
		}

		public ItemCollection MainMenu
		{
			get { return toolBar.Items; }
		}

		internal ChartControl ChartControl
		{
			get { return chartControl; }
		}
	}

	public class ChartControl : FrameworkElement
	{
	}
}
