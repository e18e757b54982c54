/*
 * Builds a finish dialog titled with the application name, with OK focused and the window kept on
 * top.
 */
using System.Diagnostics.CodeAnalysis;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    ///     HDDMoveFinish.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HDDMoveFinish : ObrinixAnimationDialogBase
    {
        public HDDMoveFinish() : base(ActionType.HIDE)
        {
            InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OKBtn.Focus();
            this.Topmost = true;
        }

        public override void CloseDialog()
        {
            // Resets the close type to HIDE before the base close runs, whatever value it held
            // before.
            _enumCloseType = ActionType.HIDE;

            base.CloseDialog();
        }
    }
}
