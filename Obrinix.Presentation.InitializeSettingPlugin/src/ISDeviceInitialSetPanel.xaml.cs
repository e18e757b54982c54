/*
 * Code-behind for the first panel of device initial setup, which has Start and Cancel buttons. On
 * Loaded it focuses the Start button and hands both buttons to a focus manager, and key presses on
 * the control are forwarded through a delegate to that manager's key handler.
 */
#region

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Obrinix.Presentation.ComDef;

#endregion

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public partial class ISDeviceInitialSetPanel : UserControl, IInitialSettingPanel
    {
        /// <summary>
        /// Invoked with the key arguments by reference, so the focus manager's handler may replace
        /// them.
        /// </summary>
        private KeyDownEventHandler<System.Windows.Input.KeyEventArgs> KeyDownEvent;
        ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager();
        #region Member Variables

        private PanelID _backPanelID;
        private IInitialSettingManager _isManager;

        #endregion

        #region Constructors

        public ISDeviceInitialSetPanel()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// change the focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //set the focus to StartSetBtn 
            StartSetBtn.Focus();
            //set focus rule
            List<ObrinixSettingFocusElement> list = new List<ObrinixSettingFocusElement>();
            // Both buttons go into one rule list in this order; a button added to keyboard
            // navigation here needs its own element.
            list.Add(new ObrinixSettingFocusElement(1, 0, StartSetBtn));
            list.Add(new ObrinixSettingFocusElement(1, 1, CancelBtn));
            _focusManager.CreateRule(list, null);
            //创建事件处理函数
            KeyDownEvent -= _focusManager.KeyDownHandler;
            KeyDownEvent += _focusManager.KeyDownHandler;
        }
        #endregion

        #region ISettingPanel Members

        public PanelID BackPanelID
        {
            get { return _backPanelID; }
            set { _backPanelID = value; }
        }

        public IInitialSettingManager ISManager
        {
            get { return _isManager; }
            set { _isManager = value; }
        }

        #endregion

        #region Handlers

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            //call the event function
            if (null != KeyDownEvent)
            {
                this.KeyDownEvent(sender, ref e);
            }
        }

        #endregion
    }
}
