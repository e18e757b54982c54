/*
 * Turns playback events from the embedded home page into user feedback: on-screen messages docked
 * near the bottom of the view, or calls to error and dialog delegates that the owner assigns. The
 * constructor subscribes UpdatePlayStatus and NotifyCondition to the home page's events, so both
 * run whenever the home page raises them. ShowOSDMsg is the shared path for every on-screen
 * message and is also public. CollapsedMsgDialog fades out and hides the notice dialog, and
 * GetFiveWayFocusElementsList gives the owner the home page's focusable parts for directional
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.SpecialPlugin
{
    /// <summary>
    /// SpecialPluginView.xaml の相互作用ロジック
    /// </summary>
    public partial class SpecialPluginView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Display callbacks set by the owner; each stays null until assigned, and UpdatePlayStatus
        /// then skips the matching status without showing anything.
        /// </summary>
        internal DelegateForShowErrorInfo ShowErrorInfo;
        internal DelegateForShowErrorInfo ShowTimeoutErrorInfo;
        internal DelegateForShowErrorInfo ShowServerAccessErrorInfo;
        internal DelegateForShowDialog ShowDialog;

        private PresentationLog _log = new PresentationLog(LoggerConfig.SpecialPlugin);

        public HomeMainControl HomeMainControl { get; set; }

        public SpecialPluginView()
        {
            this.InitializeComponent();
            // The home page is created by InitializeComponent, so it must run before this
            // assignment and the event subscriptions below.
            this.HomeMainControl = this.homepage;
            homepage.UpdatePlayStatus += new DelegateForUpdatePlayStatus(UpdatePlayStatus);
            homepage.NotifyCondition += new DelegateForNotifyCondition(NotifyCondition);
        }

        /// <summary>
        /// Each status leads to exactly one output: an OSD message, an owner delegate, or a dialog.
        /// Any status not listed hits the default branch and nothing is shown.
        /// </summary>
        private void UpdatePlayStatus(PlaybackStatus status)
        {
            switch (status)
            {
                case PlaybackStatus.DownloadCopyOneGeneration:
                    // The resource string is used as a format string with the newline as its
                    // argument. If the lookup returns no string, the `as` cast yields null and
                    // string.Format throws ArgumentNullException.
                    ShowOSDMsg(string.Format(GetString.GetResourceFromResourceDictionary("E_DLG_03_04") as string, System.Environment.NewLine), dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.DownloadRecordingCompleted:
                    ShowOSDMsg(string.Format(GetString.GetResourceFromResourceDictionary("E_DLG_03_05") as string, System.Environment.NewLine), dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.DxvaInvalid:
                    ShowOSDMsg("DXVA が使用できない", dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.ErrorEtcInfo:
                    if (ShowErrorInfo != null)
                    {
                        ShowErrorInfo.Invoke();
                    }
                    break;
                case PlaybackStatus.ErrorRecTimeOut:
                    if (ShowTimeoutErrorInfo != null)
                    {
                        ShowTimeoutErrorInfo.Invoke();
                    }
                    break;
                case PlaybackStatus.FvrSeriousDamageMsg:
                    if (ShowDialog != null)
                    {
                        // ShowDialog is called directly, not through Invoke as the other delegates
                        // are. Both forms behave the same once the null check has passed.
                        ShowDialog(string.Format(GetString.GetResourceFromResourceDictionary("W_M_TV_124") as string, Environment.NewLine));
                    }
                    break;
                case PlaybackStatus.LaDtcpAuthenticationFaile:
                    ShowOSDMsg("DTCP-IP認証エラー", dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.LaServerCommunicationStartFaile:
                    ShowOSDMsg("通信開始エラー", dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.LaStreamingPlaybackFaile:
                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string, dock: HorizontalAlignment.Right);
                    break;
                case PlaybackStatus.LaWirelessLanCountErrorFaile:
                    if (ShowServerAccessErrorInfo != null)
                    {
                        ShowServerAccessErrorInfo.Invoke();
                    }
                    break;
                case PlaybackStatus.LaWirelessLanPlayingErrorFaile:
                    if (ShowDialog != null)
                    {
                        ShowDialog("再生に失敗しました。ワイヤレスで再生するためには、ネットワークを暗号化してください。詳しくは、お使いのネットワーク機器の取扱説明書をご覧ください。");
                    }
                    break;
                case PlaybackStatus.LaWirelessLane4PlayingErrorFaile:
                    if (ShowDialog != null)
                    {
                        ShowDialog("お使いのネットワーク環境では再生できません。複数のネットワーク機器を経由し接続されています。経由できる機器の台数は 3 台までです。");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only MessageSquareWaveform produces a message; every other condition is ignored.
        /// </summary>
        private void NotifyCondition(PlaybackCondition condition)
        {
            switch (condition)
            {
                case PlaybackCondition.MessageSquareWaveform:
                    ShowOSDMsg(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_999") as string, dock: HorizontalAlignment.Right);
                    break;
            }
        }

        public void CollapsedMsgDialog()
        {
            // The dialog's opacity goes from 1 to 0 over two seconds, and only then is the dialog
            // collapsed, so it stays visible while it fades.
            var opacityAnimation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(2));
            EventHandler hander = null;
            hander =
                (s, e) =>
                {
                    // The handler unsubscribes itself, so each animation collapses the dialog
                    // once. With WPF's default hold-at-end behaviour, opacity stays at 0
                    // afterwards, so showing the dialog again needs its opacity animation cleared
                    // or replaced.
                    opacityAnimation.Completed -= hander;
                    this.UIRecnoticeDialog.Visibility = Visibility.Collapsed;
                };
            opacityAnimation.Completed += hander;
            this.UIRecnoticeDialog.BeginAnimation(UserControl.OpacityProperty, opacityAnimation);
        }

        public void ShowOSDMsg(string msg, bool autoClose = true, HorizontalAlignment dock = HorizontalAlignment.Right)
        {
            // A null or empty message returns at once, so any message already on screen is left
            // unchanged.
            if (!string.IsNullOrEmpty(msg))
            {
                var bottom = 20d;
                // Only Left docks the message 20 px from the left edge. Right, Center and Stretch
                // all fall through to the right side with a 20 px right margin. The bottom margin
                // is 20 in every case.
                switch (dock)
                {
                    case HorizontalAlignment.Left:
                        this.OSDMessageInfo.HorizontalAlignment = HorizontalAlignment.Left;
                        this.OSDMessageInfo.Margin = new Thickness(20d, 0, 0, bottom);
                        break;
                    default:
                        this.OSDMessageInfo.HorizontalAlignment = HorizontalAlignment.Right;
                        this.OSDMessageInfo.Margin = new Thickness(0, 0, 20d, bottom);
                        break;
                }
                OSDMessageInfo.SetProperty(0, 14, 16);
                this.OSDMessageInfo.Show(msg, false, true);
            }
        }

        /// <summary>
        /// A new list is built on each call. The three broadcast buttons share the leading values
        /// (0, 0), while each content area gets its own pair, 1 to 3, in the order listed.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            return new List<ObrinixFocusElement>() 
            {   
                //放送ボタン
                new ObrinixFocusElement(0, 0, this.homepage.BroadCastTD),
                new ObrinixFocusElement(0, 0, this.homepage.BroadCastBS),
                new ObrinixFocusElement(0, 0, this.homepage.BroadCastCS),
                //現在番組
                new ObrinixFocusElement(1, 1, this.homepage.homeCurrentEPGContent),
                //みるビング
                new ObrinixFocusElement(2, 2, this.homepage.homeVideoContent),
                //注目番組
                new ObrinixFocusElement(3, 3, this.homepage.homeAttationEPGContent),
            };
        }
    }
}
