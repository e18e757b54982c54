namespace Obrinix.Presentation.InitializeSettingPlugin
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Obrinix.Presentation.ComDef;

    // ドキュメント                                                                          <３３２:ドキュメントチューニング>
    // IS共通セットアップ画面<改良：ドキュメントチューニング> [3F-45]
    public partial class ISDeviceChannelScanPanel : UserControl
    {
        //[*----------------*
        // *  インスタンス  *
        //*----------------*]

        public ISDeviceChannelScanPanel()
        {
            this.InitializeComponent();
            // The "(_B)" suffix makes B the access key, because WPF treats the underscore as a
            // mnemonic.
            this.Back2Button.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_010") + "(_B)";   // ボタン文字列
            this.BackBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_010") + "(_B)";   // ボタン文字列
            this.NextButton.Content = GetString.GetResourceFromResourceDictionary("G_COMMON_011") + "(_N)";   // ボタン文字列
            this.Loaded += new RoutedEventHandler(this.MainWindow_Loaded);
        }

        //[*------------*
        // *  イベント  *
        //*------------*]
        private event KeyDownEventHandler<System.Windows.Input.KeyEventArgs> KeyDownEvent;

        //[*------------*
        // *  メンバ変数  *
        //*------------*]
        /// <summary>
        /// ソフトウェアキー制御
        /// </summary>
        private ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager();

        //[*----------*
        // *  メソッド  *
        //*----------*]

        //
        // 「MainWindow.Loaded」ハンドラ
        //
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ソフトウェアキー制御
            List<ObrinixSettingFocusElement> tmpList = new List<ObrinixSettingFocusElement>();
            // Visibility of NextSP picks the focus layout: Visible gives the first layout (list
            // plus Back, Next and Cancel), anything else gives the Finish2SP layout. FinishButton
            // is in neither rule set.
            if (this.NextSP.Visibility == Visibility.Visible)
            {
                this.NextButton.Focus();

                // ページ１
                tmpList.Add(new ObrinixSettingFocusElement(2, 0, ChannelListView));
                tmpList.Add(new ObrinixSettingFocusElement(1, 1, NextButton));
                tmpList.Add(new ObrinixSettingFocusElement(1, 2, CancelButton));
                tmpList.Add(new ObrinixSettingFocusElement(1, 3, BackBtn));
            }
            else
            {
                this.Finish2SP.Focus();

                // ページ２
                tmpList.Add(new ObrinixSettingFocusElement(3, 0, Finish2Button));
                tmpList.Add(new ObrinixSettingFocusElement(3, 1, Back2Button));
            }
            // Rules have to be built before the handler is attached, so a key press never reaches
            // the manager while it has no rules. Loaded can fire again if the control is reloaded,
            // so any earlier subscription is removed first to keep a single one.
            this._focusManager.CreateRule(tmpList, null);
            this.KeyDownEvent -= this._focusManager.KeyDownHandler;
            this.KeyDownEvent += this._focusManager.KeyDownHandler;
        }

        //
        // 「次へ」「完了」ボタン押下 [3F-45]
        //
        private void NextButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, so the buttons never grey out while the view model is busy.
            e.CanExecute = true;
        }
        /// <summary>
        /// Next and Finish2 share NextCommand, so this runs for either of them. If DataContext is
        /// not an ISDeviceChannelScanViewModel, the cast gives null and this throws.
        /// </summary>
        private void NextButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as ISDeviceChannelScanViewModel).IS_ChannelScan_NextCommand.Execute(sender, null);
        }
        //
        // 「戻る」「終了」ボタン押下 [3F-45]
        //
        private void BackButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Back and Back2 share BackCommand; the same DataContext rule applies here.
        /// </summary>
        private void BackButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as ISDeviceChannelScanViewModel).IS_ChannelScan_BackCommand.Execute(sender, null);
        }

        //「UserControl.KeyDown」ハンドラ [3F-45]
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.KeyDownEvent != null)
            {
                // Passes e by ref so the focus manager can change the arguments, for example by
                // setting Handled.
                this.KeyDownEvent(sender, ref e);
            }
        }
    }
}
