using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.UISharedControl
{
	/// <summary>
	/// Api_
	/// </summary>
	public partial class SubMiddleTimeST : UserControl
	{
		/// <summary>
		/// RXgN^
		/// </summary>
		public SubMiddleTimeST()
		{
			// The control has no behaviour beyond its markup.
			this.InitializeComponent();
		}
	} // End of class.
} // End of namespace.
