/*
 * User control that, when its return button is clicked, hides itself and then raises
 * BraviaReturnEvent for any subscriber.
 */
#region initial include
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
#endregion

namespace Obrinix.UITopWindow
{
	public partial class BraviaPlayingPage : UserControl
	{
		public event Action BraviaReturnEvent;

		public BraviaPlayingPage()
		{
			InitializeComponent();
		}

		private void BraviaReturnButton_Click(object sender, RoutedEventArgs e)
		{
			// Hidden keeps the control's layout space, unlike Collapsed.
			Visibility = System.Windows.Visibility.Hidden;
			if (BraviaReturnEvent != null)
				BraviaReturnEvent();			
		}		
	}
}
