/*
 * Settings sheet that shows the device software version and drives the device update flow. Load
 * asks the view model for the version and formats the six-digit reply for display. The update
 * button runs a check through the view model; if an update exists and the user agrees, ShowWeb is
 * called. UpdateVersionInfoGet fetches firmware and message URLs over HTTP, UpdateMsgInfoGet then
 * shows the returned license text, and a Yes leads to UpdateDevice. UpdateDevice requests the
 * download, opens a modal progress window and polls progress every 100 ms. Every asynchronous
 * request uses a handler that removes itself on its first completion, and flags stop a second
 * check or poll from starting while one is outstanding.
 */
using System;
using System.Windows.Controls;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Setting;
using System.Windows.Threading;
using System.Windows;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.DeviceSettingPlugin.GeneralSheet
{
    /// <summary>
    /// アップデート設定シート
    /// </summary>
    public class UpdateSheet : SettingSheetBase
    {
        /// <summary>ソフトウェアバージョン</summary>
        private string _softwareversion = string.Empty;
        // The update server's host (and port) is the registry value UpdateServiceHost under the
        // application's key, as for the program's own update; it defaults to this machine.
        private static readonly string _updateversionbaseurl = "http://" + Obrinix.Common.Utility.RegistryUtility.ReadValueString("UpdateServiceHost", "127.0.0.1:64250") + "/peripheral/device";
        /// <summary>
        /// Appended to the base URL to form the update-info request, giving base +
        /// "/updateInfo.js".
        /// </summary>
        private const string _updateversionparm = "/updateInfo.js";
        /// <summary>
        /// Empty until an update-info response sets it from firmUrl. UpdateDevice then passes it to
        /// UpdateFileDownload.
        /// </summary>
        private string _updatedlmurl = string.Empty;
        private const string _updatemessageparm = "/updateMessage.txt";
        /// <summary>
        /// Set from messageUrl in the same response and used as the URL of the license-text
        /// request.
        /// </summary>
        private string _updatemsgurl = string.Empty;

        private UserControl _control;
        private bool _isUpdateChecking;         // 多重起動防止
        private DispatcherTimer _updatetimer;   // アップデート進捗取得用タイマー
        private bool _isUpdateprogressgetting;  // 多重起動防止
        /// <summary>
        /// Non-null only while an update's progress dialog is open. ShowUpdateProgressWnd sets it
        /// and CloseProgressWnd clears it.
        /// </summary>
        private ProgressWindow _progresswnd;

        #region Property
        /// <summary>
        /// シートIDを取得する
        /// </summary>
        public override int Id
        {
            get { return (int)SheetCategoryId.General_Update; }
        }

        /// <summary>
        /// シート表示名を取得する
        /// </summary>
        public override string Name { get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_04"); } }

        /// <summary>
        /// シートがルート要素であるかを取得する
        /// </summary>
        /// <remarks>
        /// ルート要素の場合、子シートがあると表示される
        /// </remarks>
        public override bool IsRoot { get { return false; } }
        #endregion

        #region Method

        /// <summary>
        /// UserComtrolを取得する
        /// </summary>
        /// <remarks>
        /// アプリケーションからこのシートを表示するときに ContentControl.Contentプロパティにセットされる。
        /// </remarks>
        public override System.Windows.Controls.UserControl Control
        {
            get
            {
                // The control is created on first access and then reused. The command binding is
                // made here so it is attached to that same instance. Setting DataContext to this
                // lets the XAML bind to SoftwareVersion and UpdateDeviceBtnCmd.
                if (_control == null)
                {
                    var control = new UpdateUC();

                    // デバイスのアップデートボタンの設定
                    UpdateDeviceBtnCmd = new RoutedCommand();
                    UpdateDeviceBtnCmdBinding = new CommandBinding(UpdateDeviceBtnCmd, UpdateDeviceBtnExecute, UpdateDeviceBtnCanExecute);
                    control.CommandBindings.Add(UpdateDeviceBtnCmdBinding);

                    _control = control;
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        /// <summary>
        /// 設定値を保存する
        /// </summary>
        /// <remarks>
        /// このメソッドはxmlからの値読込には使われなくなったので引数は使わなくなった。
        /// 同インターフェイスに実装しているので、このメソッドが残っている。
        /// </remarks>
        /// <param name="isSave">呼び出し元判断</param>
        public override void Save(bool isSave = true)
        {
        }

        /// <summary>
        /// 設定値を取得する
        /// </summary>
        public override void Load(bool isReload = false)
        {
            // ロード済み時はスキップ
            if (_isLoaded && !isReload)
            {
                // A second non-reload call leaves the displayed version and does not query again.
                return;
            }

            // ソフトウェアバージョンの取得
            EventHandler<AsyncEventWithDataArgs<object>> versiongetHandler = null;
            // The handler variable is declared as null first so the lambda can refer to itself and
            // unsubscribe on its first call. Without this, a later reload would add another
            // handler, and old handlers would run again.
            versiongetHandler = (s, e) =>
            {
                _settingViewModel.SoftWareVersionGetUpdate -= versiongetHandler;
                var response = e.Data as SoftwareVersionGetResponse;
                // If the response is not a SoftwareVersionGetResponse, nothing changes and nothing
                // is logged.
                if (response == null)
                {
                    return;
                }

                if (e.Error != null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "SoftwareVersionGetResponse");
                    // On a failed reload the previously shown version stays; only the first load
                    // clears it.
                    if (isReload == false)
                    {
                        // 初回起動中はクリア
                        SoftwareVersion = string.Empty;
                    }
                    return;
                }

                _log.Info("SoftwareVersionGetResponse: softwareVersion=" + response.softwareVersion, this);
                SoftwareVersion = this.SplitSoftwareVersion(response.softwareVersion);
            };
            _settingViewModel.SoftWareVersionGetUpdate += versiongetHandler;
            // The handler is subscribed before the request is sent so that a quick completion is
            // not missed.
            _settingViewModel.SoftWareVersionGet();

            // Set as soon as the request is sent, not on success, so a failed first load is not
            // retried by later non-reload calls.
            this._isLoaded = true;

        }

        /// <summary>
        /// ソフトウェアバージョンを表示用に編集します。
        /// </summary>
        /// <param name="version">例：010107</param>
        /// <returns>例：1.1.7</returns>
        private string SplitSoftwareVersion(string version)
        {
            // Each pair of digits is parsed as a number to drop leading zeros. For example,
            // "010107" gives 1, 1 and 7, so the result is "1.1.7". A one-character string is
            // returned unchanged. An odd trailing character or anything past six characters is
            // ignored, so "01010" gives "1.1". Non-digit pairs make Convert.ToInt32 throw.
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }

            string result = version;
            if (version.Length >= 2)
            {
                //0始まりを除去
                result = Convert.ToInt32(version.Substring(0, 2)).ToString();
            }
            if (version.Length >= 4)
            {
                result = result + "." + Convert.ToInt32(version.Substring(2, 2)).ToString();
            }
            if (version.Length >= 6)
            {
                result = result + "." + Convert.ToInt32(version.Substring(4, 2)).ToString();
            }
            return result;
        }

        #endregion


        public string SoftwareVersion
        {
            get { return this._softwareversion; }
            set
            {
                this._softwareversion = value;
                // Raises change notification so the bound UI refreshes the displayed version.
                OnPropertyChanged("SoftwareVersion");
            }
        }

        public RoutedCommand UpdateDeviceBtnCmd { get; set; }
        private CommandBinding UpdateDeviceBtnCmdBinding { get; set; }

        private void UpdateDeviceBtnExecute(object sender, ExecutedRoutedEventArgs e)
        {
            UpdateDeviceStart();
        }
        private void UpdateDeviceBtnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The button is always enabled; overlapping checks are instead refused inside
            // UpdateDeviceCheck.
            e.CanExecute = true;
        }

        /// <summary>
        /// NasNeアップデートチェック処理 (WebAPIコール)
        /// </summary>
        private void UpdateDeviceCheck()
        {
            // インスタンスを保持
            if (_settingViewModel == null)
            {
                return;
            }

            // 多重起動は防止
            if (_isUpdateChecking)
            {
                // A check is still waiting for its response, so a repeated click is ignored.
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> updatedevicecheckhandler = null;
            updatedevicecheckhandler = (s, e) =>
            {
                // The wait cursor and busy flag are reset before any early return, so even a null
                // response leaves the button usable again.
                this.CurrentWndCursor = null;
                _isUpdateChecking = false;
                _settingViewModel.UpdateDeviceCheckUpdate -= updatedevicecheckhandler;
                var response = e.Data as UpdateCheckResponse;
                if (response == null)
                {
                    return;
                }

                // A transport exception or any nonzero error code both go to the check-error
                // message box.
                if (e.Error != null || response.errorcode != 0)
                {
                    UpdateDeviceCheckError(response.errorcode, e.Error);
                }
                else
                {
                    _log.Info("UpdateDeviceCheck exitsFlag=" + response.existFlag.ToString() + " newVersion=" + response.newVersion, this);

                    // Only existFlag 1 offers the yes/no prompt, and a Yes calls ShowWeb. Any
                    // other value shows the plain information message.
                    if (response.existFlag == 1)
                    {
                        //利用規約を表示する場合は、ダイアログが出た後にタイムアウトする
                        SettingMsgBoxResult msgboxret = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_02"), "\r\n"), "", SettingMsgBoxBtn.YesNo, SettingMsgBoxImg.Info, this._ownerWnd);
                        if (msgboxret == SettingMsgBoxResult.Yes)
                        {
                            _settingViewModel.ShowWeb();
                        }
                    }
                    else
                    {
                        SettingMsgBox.Show(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_01"), "", SettingMsgBoxBtn.Ok, SettingMsgBoxImg.Info, this._ownerWnd);
                    }
                }
            };
            _settingViewModel.UpdateDeviceCheckUpdate += updatedevicecheckhandler;

            _settingViewModel.UpdateDeviceCheck();
            _isUpdateChecking = true;
            this.CurrentWndCursor = Cursors.Wait;
        }

        /// <summary>
        /// NasNeアップデートチェックエラー表示
        /// </summary>
        /// <param name="errorcode"></param>
        private void UpdateDeviceCheckError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Error;
            // An exception takes precedence over the error code. Codes 301–304 and 309 share one
            // message, 316 has its own, and every other code falls to a third message.
            if (e != null)
            {
                msg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 301:    // 利用不可
                    case 302:
                    case 303:
                    case 304:
                    case 309:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_20"), "\r\n");
                        break;
                    case 316:    // 大規模障害発生中
                        msg = GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_21");
                        break;

                    default:
                        //EASES送信画面表示
                        msg = GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_22");
                        break;
                }
            }
            SettingMsgBox.Show(msg, "", SettingMsgBoxBtn.Ok, img, this._ownerWnd);
        }

        /// <summary>
        /// アップデート確認処理
        /// </summary>
        private void UpdateVersionInfoGet()
        {
            // A fresh wrapper is made per request, and its handler detaches itself on completion.
            var web = new WebReqWrapper();
            EventHandler<AsyncEventWithDataArgs<object>> reqcompletehandler = null;
            reqcompletehandler = (s, e) =>
            {
                web.Completed -= reqcompletehandler;
                var res = e.Data as UpdateInfoResponse;
                if (res == null)
                {
                    return;
                }
                if (e.Error != null)
                {
                    // Error code 0 is passed because the exception branch in
                    // UpdateDeviceCheckError ignores the code.
                    UpdateDeviceCheckError(0, e.Error);
                    return;
                }
                // Both URLs are stored before chaining, because UpdateMsgInfoGet reads
                // _updatemsgurl and UpdateDevice later reads _updatedlmurl.
                _updatedlmurl = res.firmUrl;
                _updatemsgurl = res.messageUrl;
                this.UpdateMsgInfoGet();
            };
            web.Completed += reqcompletehandler;

            web.DoProcessAsync(_updateversionbaseurl + _updateversionparm, typeof(UpdateInfoResponse));
        }

        /// <summary>
        /// アップデート確認処理
        /// </summary>
        private void UpdateMsgInfoGet()
        {
            var web = new WebReqWrapper();
            EventHandler<AsyncEventWithDataArgs<object>> reqcompletehandler = null;
            reqcompletehandler = (s, e) =>
            {
                web.Completed -= reqcompletehandler;
                var res = e.Data as UpdateMessageResponse;
                if (res == null)
                {
                    return;
                }
                if (e.Error != null)
                {
                    UpdateDeviceCheckError(0, e.Error);
                    return;
                }
                // The license text is shown as a yes/no box. Only Yes starts the download; No ends
                // the flow without any further message.
                if (SettingMsgBoxResult.Yes == SettingMsgBox.Show(res.eula, "", SettingMsgBoxBtn.YesNo, SettingMsgBoxImg.InfoNone, this._ownerWnd))
                {
                    this.UpdateDevice();
                }
            };
            web.Completed += reqcompletehandler;

            web.DoProcessAsync(this._updatemsgurl, typeof(UpdateMessageResponse));

        }

        /// <summary>
        /// NasNeアップデート開始処理
        /// </summary>
        private void UpdateDeviceStart()
        {
            UpdateDeviceCheck();
        }

        /// <summary>
        /// NasNeアップデート処理
        /// </summary>
        private void UpdateDevice()
        {
            EventHandler<AsyncEventWithDataArgs<object>> updatedownloadhandler = null;
            updatedownloadhandler = (s, e) =>
            {
                // The handler removes itself before inspecting the response, so a repeated update
                // does not stack handlers.
                _settingViewModel.UpdateFileDownloadUpdate -= updatedownloadhandler;
                var response = e.Data as UpdateFileDownloadResponse;
                if (response == null)
                {
                    return;
                }

                // The progress dialog is closed before the error box appears.
                if (e.Error != null || response.errorcode != 0)
                {
                    CloseProgressWnd();
                    UpdateDeviceError(response.errorcode, e.Error);
                }
                else
                {
                    // A successful download request only means the job started, so completion is
                    // tracked by polling.
                    UpdateDeviceProgressGet();
                }
            };
            _settingViewModel.UpdateFileDownloadUpdate += updatedownloadhandler;

            // NasNe更新処理を実行する要求をだす
            _settingViewModel.UpdateFileDownload(_updatedlmurl, 0);

            // プログレスウィンドウを開く
            ShowUpdateProgressWnd();
        }

        /// <summary>
        /// NasNeアップデートエラー表示
        /// </summary>
        /// <param name="errorcode"></param>
        private void UpdateDeviceError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Error;
            // An exception takes precedence over the code. Codes 300–309 each map to their own
            // message.
            if (e != null)
            {
                msg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 300:    // ネットワーク障害
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;
                    case 301:    // ダウンロードしたパッケージの容量が異常
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case 302:    // 現在のNasNeの容量不足でダウンロードに失敗
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case 303:    // 失敗
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case 304:    // すでにダウンロードが進行中
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    // ※ アップデート確認（/ UpdateCheck）で失敗しているので、以下の内容は返ってこないはずなのですが…
                    case 305:    // 利用不可（「HTTPのレスポンスにてDR430の入手経路が「本体の内部ストレージにナスーニダウンロードしたバージョン」」の場合）
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_030");
                        break;
                    case 306:    // 利用不可（「HTTPのレスポンスにてDR430のVersionが":newVersion"の同じであるとき」の場合）
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case 307:    // 利用不可（「HTTPのレスポンスにてDR430のgponがnoGponであるとき」の場合）
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;
                    case 308:    // 利用不可（「HTTPのレスポンスにてDR430のgponがerrorのとき」の場合）
                        msg = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;
                    case 309:    // NasNeに強制的に最新へアップデートするよう促す変数がサーバに設定してあったとき
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    case 998:    // 裏詰まり障害
                    case 999:    // 大規模障害
                        // Codes 998 and 999 substitute the numeric code into the text and use the
                        // Information icon instead of Error.
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Information;
                        break;
                    default:
                        break;
                }
            }
            SettingMsgBox.Show(msg, "", SettingMsgBoxBtn.Ok, img, this._ownerWnd);
        }

        /// <summary>
        /// NasNeアップデート進捗取得エラー表示
        /// </summary>
        /// <param name="errorcode"></param>
        private void UpdateDeviceProgressGetError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Error;
            if (e != null)
            {
                msg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                // Progress failures use the status reason codes. Codes 3, 6 and 7 share one
                // message. Codes 0–2, 4, 5, 8 and 9 show the code number with the Information
                // icon.
                switch (errorcode)
                {
                    case 3:    // 大規模障害
                        msg = GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_22");
                        break;
                    case 5:    // 裏詰まり障害
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Information;
                        break;
                    case 6:    // ネットワーク障害
                        msg = GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_22");
                        break;
                    case 7:    // アップデート機能に障害時
                        msg = GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_22");
                        break;
                    case 0:    // 不明な理由
                    case 1:    // 正常にダウンロードできなかったときに、失敗原因の状態移行の反映完了後
                    case 2:    // 正常にダウンロードできなかったときに、失敗原因の状態移行の反映処理中
                    case 4:    // 有効なチェックサムではない時
                    case 8:    // 内部ストレージが満杯
                    case 9:    // USBストレージが満杯
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Information;
                        break;
                    default:
                        break;
                }
            }
            SettingMsgBox.Show(msg, "", SettingMsgBoxBtn.Ok, img, this._ownerWnd);
        }

        /// <summary>
        /// NasNeアップデート進捗取得処理
        /// </summary>
        private void UpdateDeviceProgressGet()
        {
            // The timer is created once and reused. A later update only calls Start again, so no
            // second Tick handler is added.
            if (this._updatetimer == null)
            {
                this._updatetimer = new DispatcherTimer();
                this._updatetimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                this._updatetimer.Tick += new EventHandler(Updatetimer_Tick);
            }
            this._updatetimer.Start();
        }

        /// <summary>
        /// アップデート機能バージョン取得処理用タイマーイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Updatetimer_Tick(object sender, EventArgs e)
        {
            // Skips ticks while a status request is outstanding, so at most one poll is in flight
            // even though ticks come every 100 ms.
            if (_isUpdateprogressgetting)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> updateprogresshandler = null;
            updateprogresshandler = (s, ee) =>
            {
                // The flag is cleared before the null check, so a bad response does not stop later
                // ticks from polling.
                _isUpdateprogressgetting = false;
                _settingViewModel.UpdateProgressGetUpdate -= updateprogresshandler;
                var response = ee.Data as UpdateProgressGetResponse;

                if (response == null)
                {
                    _log.Err("UpdateProgressGetResponse.Data as UpdateProgressGetResponse fail!", this);
                    return;
                }

                // On an exception, polling stops and the exception message is shown; the
                // response's error code is not used in that branch.
                if (ee.Error != null)
                {
                    this._updatetimer.Stop();
                    CloseProgressWnd();
                    UpdateDeviceProgressGetError(response.errorcode, ee.Error);
                    return;
                }

                // Status 0 shows the final percentage, closes the dialog and then the settings
                // window. Status 1 stops polling and reports response.reason. Status 2 only
                // updates the bar. Any other status is ignored, and polling continues.
                switch (response.status)
                {
                    case 0: //正常常終了
                        this._updatetimer.Stop();
                        UpdateProgressWnd(response.completePercent);
                        CloseProgressWnd();
                        CloseDeviceSettingWnd();
                        break;
                    case 1: //異常終了
                        this._updatetimer.Stop();
                        CloseProgressWnd();
                        UpdateDeviceProgressGetError(response.reason, null);
                        break;
                    case 2: //進行中
                        UpdateProgressWnd(response.completePercent);
                        break;
                    default:
                        break;
                }
            };
            _settingViewModel.UpdateProgressGetUpdate += updateprogresshandler;

            // 動作ステータスの取得処理
            _settingViewModel.UpdateFileDownloadProcessGet();
            // The busy flag is set after the request is sent, and the response handler clears it.
            _isUpdateprogressgetting = true;

        }

        /// <summary>
        /// アップデートプログレスウィンドウ表示
        /// </summary>
        private void ShowUpdateProgressWnd()
        {
            _progresswnd = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_DEV_03_06"), false, true);

            // The progress window gets the window that contains the sheet's control as its owner,
            // but only if the control has been created.
            if (_control != null)
            {
                _progresswnd.Owner = System.Windows.Window.GetWindow(_control);
            }
            // Blocks until CloseProgressWnd or the user closes the dialog.
            _progresswnd.ShowDialog();
        }

        /// <summary>
        /// アップデートプログレスウィンドウ更新処理
        /// </summary>
        private void UpdateProgressWnd(int progress)
        {
            if (_progresswnd != null)
            {
                _progresswnd.UpdateProgress(progress);
            }
        }

        /// <summary>
        /// アップデートプログレスウィンドウクローズ処理
        /// </summary>
        private void CloseProgressWnd()
        {
            if (_progresswnd != null)
            {
                _progresswnd.Close();
                // Cleared so that later progress updates and closes do nothing, and the next
                // update creates a new window.
                _progresswnd = null;
            }
        }

        /// <summary>
        /// 外部から機種設定ウィンドウ終了処理
        /// </summary>
        private void CloseDeviceSettingWnd()
        {
            if (_control == null)
            {
                // If the sheet's control was never created, no message is shown and nothing is
                // closed.
                return;
            }
            // The completion message is shown first; the owning settings window is closed only
            // after the user dismisses it.
            SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_04_03"), "\r\n"), "", SettingMsgBoxBtn.Ok, SettingMsgBoxImg.Info, this._ownerWnd);

            if (_ownerWnd != null)
            {
                _ownerWnd.Close();
            }
        }

    }
}
