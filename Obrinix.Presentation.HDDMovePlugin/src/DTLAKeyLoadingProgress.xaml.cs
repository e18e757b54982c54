/*
 * Progress dialog built on the shared animated dialog base and constructed with the ESCAPEEXIT
 * action type; it takes its title from the APP_NAME resource.
 */
using System.Windows.Controls;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.Windows;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public partial class DTLAKeyLoadingProgress : ObrinixAnimationDialogBase
    {
        public DTLAKeyLoadingProgress() :
            base(ActionType.ESCAPEEXIT)
        {
            this.InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            // Focus goes to the cancel button, so keyboard input reaches it first.
            cancelBtn.Focus();
        }

        public override void CloseDialog()
        {
            // Keeps ESCAPEEXIT as the close type, whereas the other dialogs switch to IGNOREEXIT
            // before closing.
            _enumCloseType = ActionType.ESCAPEEXIT;
            base.CloseDialog();
        }

    }
}
