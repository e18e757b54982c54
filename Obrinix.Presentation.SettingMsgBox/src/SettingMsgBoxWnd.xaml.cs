/*
 * Modal message window that shows a bound message, one or two buttons, an optional icon and link
 * rows, and records which button closed it. The constructor lays out the buttons from the
 * SettingMsgBoxBtn value and the icon from the SettingMsgBoxImg value, binds Message through
 * DataContext, and routes every hyperlink to Process.Start. The result lives in _msgboxres: it
 * starts as SettingMsgBoxRes_No and a click handler sets it just before Close. Callers therefore
 * read MsgBoxReslut after ShowDialog returns. Loaded sets the initial focus and, when two buttons
 * are shown, registers them with the focus manager. Closed or Unloaded then reports one telemetry
 * page view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Animation;

using Obrinix.Presentation.ComDef;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.SettingMsgBoxDialog
{
    /// <summary>
    /// MsgBoxWnd.xaml の相互作用ロジック
    /// </summary>
    public partial class  SettingMsgBoxWnd : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// DepenncyPropertyの非輸送エリア
        /// </summary>
        private string _message = string.Empty;

        /// <summary>
        /// ボタン押下エリアで使用する変数
        /// </summary>
        private SettingMsgBoxResult _msgboxres = SettingMsgBoxResult.SettingMsgBoxRes_No;

        /// <summary>
        /// Subscribed only in Loaded when both buttons are visible. Window_KeyDown forwards key
        /// presses to it, passing the arguments by ref, and skips the call while it has no
        /// subscriber.
        /// </summary>
        private event ComDef.KeyDownEventHandler<KeyEventArgs> KeyDownEvent;
        /// <summary>
        /// Set only for the YesNo layout. The shortcut CanExecute handlers enable their commands
        /// only when it is true.
        /// </summary>
        private bool CanShortCut = false;

        ///「memo:MsgBox」
        private SettingMsgBoxBtn settingMsgBoxBtn;

        /// <summary>NewMessageBox立ち上がり時間測定StopWatch</summary>
        private Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>NewMessageBox表示時間測定StopWatch</summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();

        /// <summary>
        /// Focus管理用クラス
        /// </summary>
        private ObrinixSettingFocusManager _focusManager = new ObrinixSettingFocusManager();

        /// <summary>
        /// 「step:1」設定メッセージボックス
        /// </summary>
        /// <param name="content">設定内容</param>
        /// <param name="cation">タイトル</param>
        /// <param name="btn">ボタンの種類</param>
        /// <param name="img">アイコンの種類</param>
        public SettingMsgBoxWnd(string content, string cation, SettingMsgBoxBtn btn, SettingMsgBoxImg img)
        {
            // Started before InitializeComponent and stopped in Loaded, so the startup time covers
            // XAML loading and all setup up to the Loaded event.
            _stopwatchStartup.Start();

            // Closed and Unloaded both call TelemetryTrackPageView, which reports only once
            // because it checks whether the stay stopwatch is still running.
            Loaded += SettingMsgBoxWnd_Loaded;
            Closed += SettingMsgBoxWnd_Closed;
            Unloaded += SettingMsgBoxWnd_Unloaded;

            ///「step:1-1」Necessary Can't Be Omitted.
            InitializeComponent();

            ///「step:1-2」MsgBox種類を設定。
            settingMsgBoxBtn = btn;

            //「step:1-3」Contentの設定。
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            // Default text for hyperlink1; SettingMsgBoxWithLink may overwrite it with its
            // linkText.
            hyperlink1Text.Text = GetString.GetResourceFromResourceDictionary("D_SET_APP_Sell_10");

            ///「step:1-4」OKとキャンセルボタンの設定。
            CancelBtn.IsDefault = true;	//「memo:MsgBox」
            // Only YesNo and OkCancel (and aliases with the same value) get two buttons. CancelBtn
            // was made the default button above, so Enter picks the right-hand choice in every
            // layout.
            switch (btn)
            {
                case SettingMsgBoxBtn.SettingMsgBoxBtn_YesNo:
                    // The underscore before Y and N marks them as access keys in the button text.
                    // CanShortCut also enables the Y/N shortcut commands, for this layout only.
                    OkBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_1") + "(_Y)";
                    CancelBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_2") + "(_N)";
                    CanShortCut = true;
                    break;
                case SettingMsgBoxBtn.SettingMsgBoxBtn_OkCancel:
                    // OK (left) and Cancel; OK gives Ok, Cancel gives No as the close button does.
                    OkBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_013");
                    CancelBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_012");
                    break;
                default:
                    // Hidden keeps the button's space, unlike Collapsed, so the single close
                    // button stays in the same right-hand spot. Every value other than YesNo and
                    // OkCancel shows only this one button.
                    OkBtn.Visibility = Visibility.Hidden;                                                                                      //「memo:MsgBox」
                    // The single button uses the same label resource as OkCancel's left button.
                    CancelBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_013");  //「memo:MsgBox」
                    break;                                                                                                                     //「memo:MsgBox」
            }

            ///「step:1-5」エラーアイコン、警告アイコン、インフォメーションアイコンの設定。
            switch(img)
            {
                // Only the three _NEW values show an image. The default branch collapses all
                // three, so values such as SettingMsgBoxImg_Error show no icon.
                case SettingMsgBoxImg.SettingMsgBoxImg_Error_NEW:
                    ErrorImage.Visibility = Visibility.Visible;
                    break;
                case SettingMsgBoxImg.SettingMsgBoxImg_Warning_NEW:
                    WarnImage.Visibility = Visibility.Visible;
                    break;
                case SettingMsgBoxImg.SettingMsgBoxImg_Info_NEW:
                    InfoImage.Visibility = Visibility.Visible;
                    break;
                default:
                    //「memo:MsgBox」エラーアイコンのデフォルトが所望のアイコンではない
                    ErrorImage.Visibility = Visibility.Collapsed;
                    WarnImage.Visibility = Visibility.Collapsed;
                    InfoImage.Visibility = Visibility.Collapsed;
                    break;
            }

            // The setter raises PropertyChanged for Message. DataContext is set to this window a
            // few lines later, and the binding reads the current value when it attaches.
            Message = content;
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            //「memo:MsgBox」
            OkBtn.Click += new RoutedEventHandler(OkBtn_Click);
            CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);

            // Bindings in the XAML resolve against this window's own properties, such as Message.
            this.DataContext = this;
            // hyperlink1 and hyperlink4 get the same address. SettingMsgBoxWithLink may later
            // replace hyperlink1's target.
            hyperlink1.NavigateUri = 
                new Uri("http://www.vendor.example/store/products/app-dl/");
            // Built from the application's execution path. The Uri constructor needs an absolute
            // path and throws UriFormatException otherwise, which would abort construction of the
            // window.
            hyperlink2.NavigateUri =
                new Uri(OBRINIXTool.GetObrinixExecutePath() + @"\Help\contents\qa201_init.html");
            hyperlink4.NavigateUri =
                new Uri("http://www.vendor.example/store/products/app-dl/");
            // All four links share one handler. hyperlink3 gets no target here; only
            // SettingMsgBoxWithLink sets one.
            hyperlink1.RequestNavigate += hyperlink_RequestNavigate;
            hyperlink2.RequestNavigate += hyperlink_RequestNavigate;
            hyperlink3.RequestNavigate += hyperlink_RequestNavigate;
            hyperlink4.RequestNavigate += hyperlink_RequestNavigate;
        }

        /// <summary>
        /// 「step」計測項目の最終化対処(SettingMsgBoxWnd:NewMessageBox)
        /// </summary>
        private void TelemetryTrackPageView()
        {
            // The running check makes the report happen once. Whichever of Closed or Unloaded
            // comes first stops the stopwatch and reports; the second finds it stopped. If the
            // window closes before Loaded has started the stopwatch, nothing is reported.
            if (this._stopwatchStayPage.IsRunning)
            {
                this._stopwatchStayPage.Stop();

                ITelemetry telemetry = Telemetry.CreateTelemetry();
                // Reports the runtime type name as the page name and the startup duration as the
                // page-view time. The stay time goes in seconds as the PageDuration value.
                telemetry.TrackPageView(GetType().Name, this._stopwatchStartup.Elapsed, "PageDuration",
                                        this._stopwatchStayPage.Elapsed.TotalSeconds,
                                        null, null, null, null, null, null);
            }
        }

        /// <summary>
        /// 「step」閾値対処の計測項目削除(SettingMsgBoxWnd:NewMessageBox)
        /// </summary>
        private void SettingMsgBoxWnd_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        /// <summary>
        /// 「step」閾値対処の計測項目削除(SettingMsgBoxWnd:NewMessageBox)
        /// </summary>
        private void SettingMsgBoxWnd_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        /// <summary>
        /// 「step」NewMessageBoxのLoaded時のみのイベントでフォーカスを有効にする(SettingMsgBoxWnd:NewMessageBox)
        /// </summary>
        private void SettingMsgBoxWnd_Loaded(object sender, RoutedEventArgs e)
        {
            ///「step:1」初期カーソル:CancelBtn
            CancelBtn.Focus(); ///「memo:MsgBox」初期フォーカスはキャンセルボタン

            ///「step:2」Focusルールの作成
            if (OkBtn.Visibility == Visibility.Visible)
            {
                // Built only when both buttons (Yes/No, OK/Cancel) are shown. With a single
                // button there is nothing to move focus between.
                List<ObrinixSettingFocusElement> list = new List<ObrinixSettingFocusElement>();
                // Both buttons are registered with the focus manager, whose KeyDownHandler then
                // receives the window's key presses through KeyDownEvent.
                list.Add(new ObrinixSettingFocusElement(1, 0, OkBtn));
                list.Add(new ObrinixSettingFocusElement(1, 1, CancelBtn));
                _focusManager.CreateRule(list);

                KeyDownEvent += _focusManager.KeyDownHandler;
            }

            // Startup time ends here and stay time begins, so PageDuration runs from Loaded until
            // Closed or Unloaded.
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        /// <summary>
        /// （参考）GoToSiteDialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The absolute URI string is started through Process.Start. Any exception, such as
                // from a missing Uri or a target that cannot be started, is caught and dropped, so
                // the dialog stays open without a message.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// OKボタン押下処理、窓を閉じる処理はここで。必要に応じてOverride
        /// </summary>
        /// <param name="sender">ボタンのハンドル</param>
        /// <param name="e">添付プロパティ</param>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // OkBtn is visible only in the YesNo and OkCancel layouts. OkCancel therefore gives
            // Ok, and the YesNo button or Y shortcut gives Yes. The result must be set before
            // Close, because the caller reads it once ShowDialog returns.
            _msgboxres = (settingMsgBoxBtn == SettingMsgBoxBtn.SettingMsgBoxBtn_OkCancel) ? SettingMsgBoxResult.SettingMsgBoxRes_Ok : SettingMsgBoxResult.SettingMsgBoxRes_Yes;   //「memo:MsgBox」
            Close();
        }

        /// <summary>
        /// キャンセルボタン押下処理、窓を閉じる処理はここで。必要に応じてOverride
        /// </summary>
        /// <param name="sender">ボタンのハンドル</param>
        /// <param name="e">添付プロパティ</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            //「memo:MsgBox」
            switch (settingMsgBoxBtn)
            {
                // Only value 0 (SettingMsgBoxBtn_Ok and its aliases) makes this button return Ok.
                // Every other layout returns No: YesNo's No, OkCancel's Cancel, and the single
                // button for Cancel, Yes, No or None. For example, btn Yes shows one button that
                // returns No.
                case SettingMsgBoxBtn.SettingMsgBoxBtn_Ok://「memo:MsgBox1」
                    _msgboxres = SettingMsgBoxResult.SettingMsgBoxRes_Ok;    //「memo:MsgBox」
                    break;                                                                   //「memo:MsgBox」
                default:                                                                      //「memo:MsgBox2」
                    _msgboxres = SettingMsgBoxResult.SettingMsgBoxRes_No;
                    break;
            }
            Close();                                                                //「memo:MsgBox1」「memo:MsgBox2」
        }

        #region Y/N Shortcut
        private void OKButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is otherwise left false, so the command stays disabled in every layout
            // except YesNo.
            if (CanShortCut == true)
            {
                e.CanExecute = true;
            }
        }

        private void OKButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs the click handler, so the shortcut gives the same result as the button: Yes,
            // since only YesNo enables it.
            OkBtn_Click(sender, e);
        }

        private void CancelButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanShortCut == true)
            {
                e.CanExecute = true;
            }
        }

        private void CancelButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same as clicking the right-hand button; in the YesNo layout this gives No.
            CancelBtn_Click(sender, e);
        }
        #endregion Y/N Shortcut

        /// <summary>
        /// DependencyProperty領域
        /// </summary>
        public int AddWith
        {
            set
            {
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            // Only the constructor sets Message, and each set notifies bindings through
            // OnPropertyChanged.
            private set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Returns _msgboxres, which stays SettingMsgBoxRes_No until a button handler changes it.
        /// </summary>
        public SettingMsgBoxResult MsgBoxReslut
        {
            get
            {
                return _msgboxres;
            }
        }

        /// <summary>Dataバインディング用PropertyChangedイベント</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Dataバインディング用OnPropertyChangedイベント</summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscriber, such as before any binding attaches, the event is null and the
            // change is not announced.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Single-button windows never subscribe, so their key presses are not forwarded.
            if (KeyDownEvent != null)
            {
                KeyDownEvent(sender, ref e);
            }
        }
    }
}
