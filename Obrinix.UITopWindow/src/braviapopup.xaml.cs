/*
 * Control whose InfoPopup closes itself 3000 ms after each opening, using a DispatcherTimer that
 * starts on Opened and stops on its first tick.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
namespace Obrinix.UITopWindow
{
	public partial class BraviaPopup : UserControl
	{		
		private DispatcherTimer _innerTimer;
		public BraviaPopup()
		{
			InitializeComponent();

			_innerTimer = new DispatcherTimer();
			_innerTimer.Interval = TimeSpan.FromMilliseconds(3000);
			_innerTimer.Tick += new EventHandler(InnerTimer_Tick);
		}

		private void InnerTimer_Tick(object sender, EventArgs e)
		{
			InfoPopup.IsOpen = false;
			// Stopping makes the timer fire once per opening; the next Opened starts it again.
			_innerTimer.Stop();
		}

		private void InfoPopup_Opened(object sender, EventArgs e)
		{
			_innerTimer.Start();
		}
	}
}
