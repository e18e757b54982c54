using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
	/// <summary>
	/// 品質組み込みのSettingPalnel
	/// </summary>
	public partial class ASTalleLixSettingPanel : UserControl
	{

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ASTalleLixSettingPanel()
		{
			// Markup only; all data and event wiring is done by AppSettingTalleLixSheet.
			this.InitializeComponent();
		}
	}
}
