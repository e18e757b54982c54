/*
 * Builds a failure dialog on the shared animated dialog base, titled with the application name
 * from the resource dictionary, with the OK button focused and the window kept above others.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    ///     HDDMoveFailedDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HDDMoveFailedDialog : ObrinixAnimationDialogBase
    {
        public HDDMoveFailedDialog() : base(ActionType.HIDE)
        {
            InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OKBtn.Focus();
            this.Topmost = true;
        }
    }
}
