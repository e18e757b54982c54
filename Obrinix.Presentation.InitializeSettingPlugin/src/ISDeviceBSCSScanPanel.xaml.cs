/*
 * A WPF panel for one step of the initial-setting flow. When it loads, it picks one of two button
 * layouts based on whether NextSP is visible. It focuses that layout's first button and gives the
 * layout to the focus manager. Key presses go through a private event to that manager. The Back
 * command is handed to the view model, and the caller sets BackPanelID and ISManager through the
 * IInitialSettingPanel interface.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using System.Collections.Generic;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// isDeviceBCSScanPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ISDeviceBSCSScanPanel : UserControl, IInitialSettingPanel
    {
        private PanelID _backPanelID;
        private IInitialSettingManager _isManager;
        private event KeyDownEventHandler<KeyEventArgs> KeyDownEvent; //!< キー押下イベント
        private ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager(); //!< キーフォーカスマネージャー
        public ISDeviceBSCSScanPanel()
        {
            InitializeComponent();
            // In WPF button content, the underscore makes B the access key for this button.
            BackBtn.Content = (string)GetString.GetResourceFromResourceDictionary("M_COMMON_010") + "(_B)";
            Loaded += MainWindow_Loaded;
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // キーフォーカス関連 ********************************************************
            List<ObrinixSettingFocusElement> elements = new List<ObrinixSettingFocusElement>();

            // The visibility of NextSP decides the layout: four buttons in group 1 or two buttons
            // in group 2, each numbered from 0 in focus order.
            if (NextSP.Visibility == Visibility.Visible)
            {
                ContinueButton.Focus();
                elements.Add(new ObrinixSettingFocusElement(1, 0, ContinueButton));
                elements.Add(new ObrinixSettingFocusElement(1, 1, CancelButton));
                elements.Add(new ObrinixSettingFocusElement(1, 2, BackBtn));
                elements.Add(new ObrinixSettingFocusElement(1, 3, SkipButton));
            }
            else
            {
                Continue2Button.Focus();
                elements.Add(new ObrinixSettingFocusElement(2, 0, Continue2Button));
                elements.Add(new ObrinixSettingFocusElement(2, 1, Finish2Button));
            }

            _focusManager.CreateRule(elements);
            // Loaded can fire more than once, so the handler is removed before it is added; this
            // keeps it from being subscribed twice.
            KeyDownEvent -= _focusManager.KeyDownHandler;
            KeyDownEvent += _focusManager.KeyDownHandler;
            // ***************************************************************************
        }
        private void BackButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Back is always enabled.
            e.CanExecute = true;
        }

        private void BackButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // DataContext must be an ISDeviceBSCSScanViewModel, or viewModel is null and the next
            // line throws.
            var viewModel = DataContext as ISDeviceBSCSScanViewModel;
            viewModel.IS_BSCSScan_BackCommand.Execute(sender, null);
        }

        #region IInitialSettingPanel メンバ
        /// <summary>
        /// パネルID(戻り先)
        /// </summary>
        public PanelID BackPanelID
        {
            get
            {
                return _backPanelID;
            }
            set
            {
                _backPanelID = value;
            }
        }

        /// <summary>
        /// イニシャル設定の管理クラス
        /// </summary>
        public IInitialSettingManager ISManager
        {
            get
            {
                return _isManager;
            }
            set
            {
                _isManager = value;
            }
        }
        #endregion

        #region キーフォーカス関連 **********************************************************
        /// <summary>
        /// キー押下イベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Before the first Loaded there is no subscriber, so key presses are ignored.
            if (KeyDownEvent != null)
            {
                // The args are passed by ref, so the handler works on this same variable.
                KeyDownEvent(sender, ref e);
            }
        }
        #endregion // キーフォーカス関連 ************************************************
    }
}
