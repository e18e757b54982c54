/*
 * Settings sheet that fetches CS notice lists and their message texts for two fixed network ids
 * and shows them in a CsBroadcastUC bound to this object. Load clears the list and starts a chain
 * of asynchronous view-model requests: list-get-start for CS1 then CS2, list-get for CS1 then CS2,
 * message-get-start for CS1 then CS2, and then one message-get per collected board. Each step
 * subscribes a one-shot handler to the matching _settingViewModel event and sends its request. On
 * success the handler advances _currentNetId and calls the next step. An exception or nonzero
 * error code closes the modal progress window and shows a message box. The progress window's
 * cancel button sends a stop request for whichever start phase is flagged as active, and
 * _currentNetId and the two in-progress flags are shared by every step, so the steps must run
 * strictly one after another.
 */
using System;
using System.Windows.Controls;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;

namespace Obrinix.Presentation.DeviceSettingPlugin.MessageSheet
{
    /// <summary>
    ///メッセージ情報(CS広報)情報設定クラス
    /// </summary>
    public class CsBoardSheet : SettingSheetBase
    {
        /// <summary>
        /// The integer values of these members are what Convert.ToInt32 passes to every start, list
        /// and stop request, and each phase of the chain handles CS1 before CS2.
        /// </summary>
        private enum CSBoardNetWorkId
        {
            CS1 = 6,
            CS2 = 7
        }

        /// <summary>
        /// Pairs one board entry from a list response with its message text. The text starts empty
        /// and BoardMsgGet fills it in later; this class raises no change notification of its own.
        /// </summary>
        public class BoardEx
        {
            public Obrinix.Common.Setting.WebApi.BoardListGetResponse.Board BoardBody { get; set; }
            public string BoardMessage { get; set; }

            public BoardEx(Obrinix.Common.Setting.WebApi.BoardListGetResponse.Board board,string boardmsg)
            {
                BoardBody = board;
                BoardMessage = boardmsg;
            }
        }

        #region フィールド
        /// <summary>
        /// メイン画面
        /// </summary>
        private System.Windows.Controls.UserControl _control;

        /// <summary>
        /// プログレスウィンド
        /// </summary>
        private ProgressWindow _progressWnd;

        /// <summary>
        /// 広報メッセージ情報を取得中フラグ
        /// </summary>
        private bool _isboardMessageGet;

        /// <summary>
        /// 広報情報を取得中フラグ
        /// </summary>
        private bool _isboardListGet;

        /// <summary>
        /// CS識別番号
        /// </summary>
        private CSBoardNetWorkId _currentNetId = CSBoardNetWorkId.CS1;

        /// <summary>
        /// 広報情報リスト
        /// </summary>
        private ObservableCollection<BoardEx> _boardexCollection = new ObservableCollection<BoardEx>();

        /// <summary>
        /// 広報情報メッセージ表示用
        /// </summary>
        private string _boardMsg = string.Empty;

        /// <summary>
        /// 広報情報選択項目
        /// </summary>
        private BoardEx _boardselectedItem;

        /// <summary>
        /// プログレスウィンドウキャンセルハンドラー
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<bool>> _progressWndCancelHandler = null;
        #endregion フィールド

        #region プロパティ
        /// <summary>
        /// 初期値設定画面ID
        /// </summary>
        public override int Id
        {
            // The sheet's id is the integer value of the SheetCategoryId member.
            get { return (int)SheetCategoryId.Message_CsBodard; }
        }

        /// <summary>
        /// 初期値設定項目名称
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
        public override string Name
        {
            // The display name is read from the resource dictionary on every get, so it follows
            // the currently loaded resources.
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_18"); }
        }

        /// <summary>
        /// ルート属性
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "今回は処理なし")]
        public override bool IsRoot { get { return false; } }

        /// <summary>
        /// メイン表示用UC
        /// </summary>
        public override UserControl Control
        {
            get
            {
                // The control is created once, on first access. Its DataContext is this sheet, so
                // the XAML binds to BoardExCollection, BoardSelectedItem and BoardMsg here.
                if (_control == null)
                {
                    _control = new CsBroadcastUC();
                    _control.DataContext = this;
                }

                return _control;
            }
        }

        /// <summary>
        /// チェックボックス押下時のコマンド
        /// </summary>
        public RoutedCommand CheckBoxCmd { get; set; }

        /// <summary>
        /// チェックボックスコマンドバインド
        /// </summary>
        private CommandBinding CheckBoxCmdBinding { get; set; }
        #endregion プロパティ

        #region 保存、復元用メソッド
        /// <summary>
        /// 保存
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "今回は処理なし")]
        public override void Save(bool isSave = true)
        {
        }

        /// <summary>
        /// 復元
        /// </summary>
        /// <param name="isReload">再読込フラグ</param>
        public override void Load(bool isReload = false)
        {
            // A repeat Load without isReload keeps the list already fetched, sends no request and
            // shows no progress window.
            if (_isLoaded && !isReload)
            {
                return;
            }

            // The collection is cleared in place rather than replaced, so bindings that hold this
            // instance see the reset. The network id is reset because the chain always starts from
            // CS1, while a cancelled or failed run can leave it at CS2.
            _boardexCollection.Clear();
            _currentNetId = CSBoardNetWorkId.CS1;

            // This call only sends the first request; every later step is started from inside an
            // event handler.
            BoardListGetSatrt();

            // The flag is set before the progress window opens because ShowDialog in
            // ShowProgressWnd returns only after the window has been closed.
            _isLoaded = true;

            // The window is modal. It stays open until the chain ends, an error closes it, or a
            // cancel leads to CloseProgressWnd.
            ShowProgressWnd();
        }
        #endregion 保存、復元用メソッド

        #region BoardList系

        /// <summary>
        /// 広報種別一覧取得開始
        /// </summary>
        private void BoardListGetSatrt()
        {
            // The handler variable is declared null first so the lambda can refer to itself and
            // unsubscribe after exactly one response.
            EventHandler<AsyncEventWithDataArgs<object>> boardlistgetstartHandler = null;
            boardlistgetstartHandler = (s, e) =>
            {
                // The flag is cleared on any response, so a cancel from this point sends no list
                // stop for the request that just answered.
                _isboardListGet = false;
                _settingViewModel.CSBoardListGetStartUpdate -= boardlistgetstartHandler;

                // If Data is null or of another type, the handler ends here.
                BoardListGetStartResponse res = e.Data as BoardListGetStartResponse;
                if (res == null)
                {
                    return;
                }

                // The code is passed through TestErrorCode before any check, and every check below
                // uses the returned value.
                res.errorcode = TestErrorCode(res.errorcode);

                // An exception or any nonzero code ends the chain. BoardListGetStartError shows
                // the generic exception text whenever e.Error is set, even when the code is zero.
                if (e.Error != null || res.errorcode != 0)
                {
                    _log.Info("BoardListGetStartResponse" + _currentNetId.ToString() + " error=" + res.errorcode, this);
                    CloseProgressWnd();
                    BoardListGetStartError(res.errorcode, e.Error);

                    return;
                }
                _log.Info("BoardListGetStartResponse success " + _currentNetId.ToString(), this);

                // Success for CS1 sends the same start request for CS2. Success for CS2 resets to
                // CS1 and enters the list-get phase. For example: start(6) succeeds, then start(7)
                // succeeds, then BoardListGet runs for 6.
                switch (_currentNetId)
                {
                    case CSBoardNetWorkId.CS1:
                        _currentNetId = CSBoardNetWorkId.CS2;
                        BoardListGetSatrt();
                        break;

                    case CSBoardNetWorkId.CS2:
                        _currentNetId = CSBoardNetWorkId.CS1;
                        _isboardListGet = false;
                        BoardListGet();
                        break;
                }
            };

            // The handler is subscribed before the request is sent, so a response raised during
            // the call still reaches it.
            _settingViewModel.CSBoardListGetStartUpdate += boardlistgetstartHandler;
            _settingViewModel.CSBoardListGetStart(Convert.ToInt32(_currentNetId));
            // The flag is set after sending, and the cancel handler reads it. When the CS1 handler
            // calls this method again for CS2, the nested call sets the flag true again.
            _isboardListGet = true;
        }

        
        private void TestDataForCsBoard(ref BoardListGetResponse res)
        {
        }

        /// <summary>
        /// 広報種別一覧情報取得
        /// </summary>
        private void BoardListGet()
        {
            // This is the same one-shot pattern, but this phase sets no in-progress flag, so a
            // cancel during it only closes the window.
            EventHandler<AsyncEventWithDataArgs<object>> boardlistgetHandler = null;
            boardlistgetHandler = (s, e) =>
            {
                // The handler unsubscribes first, so the recursive call for CS2 below attaches a
                // fresh handler without being answered twice.
                _settingViewModel.CSBoardListGetUpdate -= boardlistgetHandler;

                BoardListGetResponse res = e.Data as BoardListGetResponse;
                if (res == null)
                {
                    return;
                }

                // There is no TestErrorCode pass in this phase. An exception or a nonzero code
                // closes the window and shows BoardListGetError.
                if (e.Error != null || res.errorcode != 0)
                {
                    CloseProgressWnd();
                    BoardListGetError(res.errorcode, e.Error);

                    return;
                }

                TestDataForCsBoard(ref res);

                // The chain ends here only when neither network has any notice, so no notice text
                // is fetched.
                if ((res.board == null || res.board.Count() == 0) && _currentNetId == CSBoardNetWorkId.CS2 && _boardexCollection.Count == 0)
                {
                    _log.Info("BoardListGetResponse null or empty", this);
                    CloseProgressWnd();
                    return;
                }

                // 広報情報をリストに更新
                for (int i = 0; res.board != null && i < res.board.Count(); i++)
                {
                    // Each board is appended with empty text. CS1 boards therefore come before CS2
                    // boards, and this order later sets the order in which message texts are
                    // requested.
                    _boardexCollection.Add(new BoardEx(res.board[i], string.Empty));
                    string strlog = "BoardListGetResponse.Board:informationId=" + res.board[i].informationId + 
                        " networkId=" + res.board[i].networkId + " title=" + res.board[i].title;
                    _log.Info(strlog, this);
                }

                // After CS1 the list request repeats for CS2, and after CS2 the message-get-start
                // phase begins from CS1. A null or empty board array for CS1 adds nothing but
                // still moves on to CS2.
                switch (_currentNetId)
                {
                    case CSBoardNetWorkId.CS1:
                        _currentNetId = CSBoardNetWorkId.CS2;
                        BoardListGet();
                        break;
                
                    case CSBoardNetWorkId.CS2:
                        _currentNetId = CSBoardNetWorkId.CS1;
                        BoardMsgGetStart();
                        break;
                }
            };

            _settingViewModel.CSBoardListGetUpdate += boardlistgetHandler;
            // The request carries only the current network id; the boards come back in the
            // response handled above.
            _settingViewModel.CSBoardListGet(Convert.ToInt32(_currentNetId));
        }
        #endregion BoardList系

        #region Board系

        /// <summary>
        /// 広報情報取得開始
        /// </summary>
        private void BoardMsgGetStart()
        {
            // This is a one-shot handler for the message-get-start phase, built the same way as
            // the list phases.
            EventHandler<AsyncEventWithDataArgs<object>> boardmsggetstartHandler = null;
            boardmsggetstartHandler = (s, e) =>
            {
                // The flag is cleared on any response, so a cancel from here on sends no message
                // stop for this request.
                _isboardMessageGet = false;
                _settingViewModel.CSBoardMessageGetStartUpdate -= boardmsggetstartHandler;

                BoardMessageGetStartResponse res = e.Data as BoardMessageGetStartResponse;
                if (res == null)
                {
                    return;
                }

                // An exception or a nonzero code stops before any message text is fetched. Boards
                // already in the collection stay listed with empty text.
                if (e.Error != null || res.errorcode != 0)
                {
                    _log.Info("BoardMessageGetStartResponse error errorcode=" + res.errorcode, this);
                    CloseProgressWnd();
                    BoardMsgGetStartError(res.errorcode, e.Error);
                    _isboardMessageGet = false;
                    return;
                }

                // Success for CS2 copies the collection's boards into a new list. BoardMsgGet
                // consumes that list one entry per response and leaves the collection's membership
                // unchanged.
                switch (_currentNetId)
                {
                    case CSBoardNetWorkId.CS1:
                        _currentNetId = CSBoardNetWorkId.CS2;
                        BoardMsgGetStart();
                        break;

                    case CSBoardNetWorkId.CS2:
                        _currentNetId = CSBoardNetWorkId.CS1;
                        List<BoardListGetResponse.Board> boardlist = new List<BoardListGetResponse.Board>();

                        foreach (BoardEx board in _boardexCollection)
                        {
                            boardlist.Add(board.BoardBody);
                        } 
                        BoardMsgGet(boardlist);
                        break;
                }
                
            };

            // The handler is subscribed before the request is sent, as in the other phases.
            _settingViewModel.CSBoardMessageGetStartUpdate += boardmsggetstartHandler;
            _settingViewModel.CSBoardMessageGetStart(Convert.ToInt32(_currentNetId));
            // The flag is set after sending, and the cancel handler reads it to decide whether to
            // send BoardMessageGetStop.
            _isboardMessageGet = true;
        }

        /// <summary>
        /// 広報情報取得
        /// </summary>
        private void BoardMsgGet(List<BoardListGetResponse.Board> boardlist)
        {
            // boardリストが空ならば、プログレスバーを閉じて終了
            if (boardlist.Count == 0)
            {
                // An empty list is the normal end of the chain: it is reached directly when no
                // boards exist, or after the last message has arrived.
                CloseProgressWnd();
                return;
            }

            // 今回取得するbordを選択
            BoardListGetResponse.Board getboard = boardlist.ElementAt(0);
            // The first remaining board is always the one requested. For example, with boards A, B
            // and C: request A; on reply remove A and request B; then C; then the empty list
            // closes the window.
            EventHandler<AsyncEventWithDataArgs<object>> boardmsggetHandler = null;
            
            boardmsggetHandler = (s, e) =>
            {
                // The handler unsubscribes itself before recursing, so each board gets its own
                // handler and only one request is outstanding at a time.
                _settingViewModel.CSBoardMessageGetUpdate -= boardmsggetHandler;

                // リストから外す
                boardlist.Remove(getboard);

                // The board has already been removed from the list at this point, whatever the
                // response contains.
                BoardMessageGetResponse res = e.Data as BoardMessageGetResponse;
                if (res == null)
                {
                    return;
                }

                // An error stops the remaining requests. Texts already filled in stay in the
                // collection.
                if (e.Error != null || res.errorcode != 0)
                {
                    CloseProgressWnd();
                    BoardMsgGetError(res.errorcode, e.Error);
                    return;
                }

                // 受け取ったbodrから広報情報のリストに更新
                foreach (BoardEx board in _boardexCollection)
                {
                    // Only the first entry matching both networkId and informationId gets the
                    // text. A response that matches no entry changes nothing but still advances to
                    // the next board.
                    if ((board.BoardBody.networkId == res.board.networkId ) && (board.BoardBody.informationId == res.board.informationId))
                    {
                        board.BoardMessage = res.board.text;
                        string strlog = "BoardMessageGetResponse.Board:informationId=" + res.board.informationId + 
                            " networkId=" + res.board.networkId + " title=" + res.board.text;
                        _log.Info(strlog, this);
                        break;
                    }
                }
                // データ更新を通知
                OnPropertyChanged("BoardExCollection");

                // Recursing after the removal shrinks the list by one per response, until the
                // empty-list check closes the window.
                BoardMsgGet(boardlist);

            };

            _settingViewModel.CSBoardMessageGetUpdate += boardmsggetHandler;
            // The request is keyed by the board's own networkId and informationId, not by
            // _currentNetId.
            _settingViewModel.CSBoardMessageGet(getboard.networkId, getboard.informationId);
        }
        #endregion Board系

        #region 広報種別一覧取得開始系

        /// <summary>
        /// 広報種別一覧取得停止
        /// </summary>
        private void BoardListGetStop()
        {
            // This is a one-shot handler for the reply to a list stop request sent by the cancel
            // handler.
            EventHandler<AsyncEventWithDataArgs<object>> boardlistgetstopHandler = null;
            boardlistgetstopHandler = (s, e) =>
            {
                _settingViewModel.CSBoardListGetStopUpdate -= boardlistgetstopHandler;

                BoardListGetStopResponse res = e.Data as BoardListGetStopResponse;
                if (res == null)
                {
                    return;
                }

                // A failed stop is only logged and is not shown to the user.
                if (e.Error != null || res.errorcode != 0)
                {
                    
                    _log.Info("BoardListGetStopResponse error", this);
                    
                }

                // The window is closed whether or not the stop succeeded, and this ends the modal
                // ShowDialog in ShowProgressWnd.
                CloseProgressWnd();

            };

            _settingViewModel.CSBoardListGetStopUpdate += boardlistgetstopHandler;
            // The stop goes to _currentNetId, which at that moment is the network whose start
            // request is still pending.
            _settingViewModel.CSBoardListGetStop(Convert.ToInt32(_currentNetId));
        }

        /// <summary>
        /// 広報情報取得停止
        /// </summary>
        private void BoardMessageGetStop()
        {
            // This is a one-shot handler for the reply to a message stop request, mirroring
            // BoardListGetStop.
            EventHandler<AsyncEventWithDataArgs<object>> boardmsggetstopHandler = null;
            boardmsggetstopHandler = (s, e) =>
            {
                _settingViewModel.CSBoardMessageGetStopUpdate -= boardmsggetstopHandler;

                BoardMessageGetStopResponse res = e.Data as BoardMessageGetStopResponse;
                if (res == null)
                {
                    return;
                }

                if (e.Error != null || res.errorcode != 0)
                {
                    
                    // As with the list stop, a failure is only logged.
                    _log.Info("BoardMessageGetStopResponse error", this);
                }

                // The window closes whatever the stop result was.
                CloseProgressWnd();

            };

            _settingViewModel.CSBoardMessageGetStopUpdate += boardmsggetstopHandler;
            // The stop is sent for the network whose message-get-start request is pending.
            _settingViewModel.CSBoardMessageGetStop(Convert.ToInt32(_currentNetId));
        }
        #endregion 広報種別一覧取得開始系

        #region エラー表示
        /// <summary>
        /// 情報表示：広報種別一覧取得開始系エラー
        /// </summary>
        /// <param name="errorcode">エラーコード</param>
        /// <param name="e">例外情報</param>
        private void BoardListGetStartError(int errorcode, Exception e)
        {
            // An exception takes precedence over the code and shows the generic E_SET_INIT_02_02
            // text. Otherwise the code selects a resource, and only the decoder case, the general
            // case and unknown codes get the WARNING icon.
            string str_message = string.Empty;
            var ico_type = SettingMsgBoxImg.NONE;
            if (e != null)
            {
                // Each of these resources is formatted with a line break as its argument.
                str_message = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case (int)BoardListGetStartErr.CmndErrorCommandAlreadyExecuted:
                        // The EAS_ERR_100 and EAS_ERR_008 texts receive the numeric error code
                        // rather than a line break.
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                        break;
                    case (int)BoardListGetStartErr.CmndErrorCannotDetectDataDecoder:
                        str_message = GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                    case (int)BoardListGetStartErr.TargetErrorWLANCommError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case (int)BoardListGetStartErr.TargetErrorNWConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)BoardListGetStartErr.TargetErrorOBRINIXConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)BoardListGetStartErr.TargetErrorOBRINIXNotConnect:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)BoardListGetStartErr.TargetErrorARTSDec:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    case (int)BoardListGetStartErr.GeneralError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                    default:
                        // Unknown codes get the same text and icon as GeneralError.
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                }
            }
            // The box is owned by _ownerWnd, because every caller has already closed the progress
            // window.
            SettingMsgBox.Show(str_message, string.Empty, SettingMsgBoxBtn.OK, ico_type, _ownerWnd, 0, false, false);
        }

        /// <summary>
        /// 「情報表示：広報種別一覧取得エラー
        /// </summary>
        /// <param name="errorcode">エラーコード</param>
        /// <param name="e">例外情報</param>
        private void BoardListGetError(int errorcode, Exception e)
        {
            // This uses the same mapping as BoardListGetStartError, without the
            // command-already-executed, decoder and general cases. Those codes fall to the default
            // warning text.
            string str_message = string.Empty;
            var ico_type = SettingMsgBoxImg.NONE;
            if (e != null)
            {
                str_message = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case (int)BoardListGetErr.TargetErrorWLANCommError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case (int)BoardListGetErr.TargetErrorNWConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)BoardListGetErr.TargetErrorOBRINIXConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)BoardListGetErr.TargetErrorOBRINIXNotConnect:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)BoardListGetErr.TargetErrorARTSDec:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    default:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                }
            }
            SettingMsgBox.Show(str_message, string.Empty, SettingMsgBoxBtn.OK, ico_type, _ownerWnd, 0, false, false);
        }

        /// <summary>
        /// 「情報表示：広報情報取得開始要求」通信エラー
        /// </summary>
        /// <param name="errorcode">エラーコード</param>
        /// <param name="e">例外情報</param>
        private void BoardMsgGetStartError(int errorcode, Exception e)
        {
            // This uses the same mapping as BoardListGetStartError, applied to the
            // BoardMsgGetStartErr codes.
            string str_message = string.Empty;
            var ico_type = SettingMsgBoxImg.NONE;
            if (e != null)
            {
                str_message = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case (int)BoardMsgGetStartErr.CmndErrorCommandAlreadyExecuted:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_100"), errorcode.ToString());
                        break;
                    case (int)BoardMsgGetStartErr.CmndErrorCannotDetectDataDecoder:
                        str_message = GetString.GetResourceFromResourceDictionary("EAS_ERR_024");
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                    case (int)BoardMsgGetStartErr.TargetErrorWLANCommError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case (int)BoardMsgGetStartErr.TargetErrorNWConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)BoardMsgGetStartErr.TargetErrorOBRINIXConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)BoardMsgGetStartErr.TargetErrorOBRINIXNotConnect:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)BoardMsgGetStartErr.TargetErrorARTSDec:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    case (int)BoardMsgGetStartErr.GeneralError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                    default:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                }
            }
            SettingMsgBox.Show(str_message, string.Empty, SettingMsgBoxBtn.OK, ico_type, _ownerWnd, 0, false, false);
        }

        /// <summary>
        /// 「情報表示：広報情報取得」エラー
        /// </summary>
        /// <param name="errorcode">エラーコード</param>
        /// <param name="e">例外情報</param>
        private void BoardMsgGetError(int errorcode, Exception e)
        {
            // This uses the same mapping as BoardListGetError, applied to the BoardMsgGetErr
            // codes.
            string str_message = string.Empty;
            var ico_type = SettingMsgBoxImg.NONE;
            if (e != null)
            {
                str_message = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case (int)BoardMsgGetErr.TargetErrorWLANCommError:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case (int)BoardMsgGetErr.TargetErrorNWConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case (int)BoardMsgGetErr.TargetErrorOBRINIXConnectFaile:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case (int)BoardMsgGetErr.TargetErrorOBRINIXNotConnect:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case (int)BoardMsgGetErr.TargetErrorARTSDec:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    default:
                        str_message = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        ico_type = SettingMsgBoxImg.WARNING;
                        break;
                }
            }
            SettingMsgBox.Show(str_message, string.Empty, SettingMsgBoxBtn.OK, ico_type, _ownerWnd, 0, false, false);
        }
        #endregion エラー表示

        #region プログレスバー
        /// <summary>
        /// プログレスバー表示
        /// </summary>
        private void ShowProgressWnd()
        {
            // A new window is created on every call and replaces whatever _progressWnd held.
            _progressWnd = new ProgressWindow(true, GetString.GetResourceFromResourceDictionary("D_SET_DEV_12_06"), true, true);
            if (_ownerWnd != null)
            {
                _progressWnd.Owner = _ownerWnd;
            }

            // The handler is kept in a field so that CloseProgressWnd can detach exactly this
            // delegate.
            _progressWndCancelHandler = (s, e) =>
            {
                //キャンセルボタン押下でプログレスバーを閉じる
                if (_progressWnd != null)
                {
                    // The cancel state is set false on cancel, and CloseProgressWnd sets it true
                    // again before closing.
                    _progressWnd.CurrentCancelState = false;
                }
                //別スレッド発行のプログレスバーを終了させるのに必要
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((System.Action)(() =>
                {
                    // The deferred work sends the stop for whichever start phase is in flight, and
                    // that stop's handler then closes the window. If neither flag is set (during
                    // the list-get or message-get phase), there is nothing to stop and the window
                    // closes directly.
                    if (_isboardMessageGet)
                    {
                        BoardMessageGetStop();
                    }

                    if (_isboardListGet)
                    {
                        BoardListGetStop();
                    }

                    if (!_isboardListGet && !_isboardMessageGet)
                    {
                        CloseProgressWnd();
                    }
                }));
            };

            _progressWnd.Cancel += _progressWndCancelHandler;
            // The call blocks until the window closes, which is why Load calls this method last.
            _progressWnd.ShowDialog();
        }

        /// <summary>
        /// プログレスバー終了
        /// </summary>
        private void CloseProgressWnd()
        {
            // The null guard makes repeat calls harmless. Every error path, both stop handlers and
            // the chain's end call this method.
            if (_progressWnd != null)
            {
                // Any loaded window owned by the progress window is closed before the progress
                // window itself.
                foreach (Window wnd in _progressWnd.OwnedWindows)
                {
                    if (wnd.IsLoaded)
                    {
                        wnd.Close();
                    }
                }
                _progressWnd.CurrentCancelState = true;
                // The handler is detached so that a cancel raised later cannot reach this sheet.
                _progressWnd.Cancel -= _progressWndCancelHandler;

                _progressWnd.Close();
                // The field is cleared so that the cancel handler and later calls find no window.
                _progressWnd = null;
            }
        }
        #endregion プログレスバー

        #region コマンド用メソッド
        /// <summary>
        /// チェックボックスの選択/非選択
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void CheckBoxCmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The method acts only when _control is a MailUC; otherwise the command does nothing.
            MailUC control = _control as MailUC;
            if (control != null)
            {
                CheckBox cb = e.OriginalSource as CheckBox;
                if (cb != null)
                {
                    // The checkbox state decides between selecting all of MailListView and
                    // selecting none of it.
                    if (cb.IsChecked.Value)
                    {
                        // すべて選択
                        control.MailListView.SelectAll();
                    }
                    else
                    {
                        // すべて選択解除
                        control.MailListView.UnselectAll();
                    }
                }
            }
        }

        /// <summary>
        /// 使用可能確認
        /// </summary>
        /// <param name="sender">イベント送信元オブジェクト</param>
        /// <param name="e">イベント内容</param>
        private void CheckBoxCmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // いつでも使用可能
            e.CanExecute = true;
        }
        #endregion コマンド用メソッド

        /// <summary>
        /// 広報情報リストプロパティ
        /// </summary>
        public ObservableCollection<BoardEx> BoardExCollection
        {
            get
            {
                return _boardexCollection;
            }
            set
            {
                // Replacing the collection raises the change so bindings move to the new instance,
                // whereas Load clears the existing instance in place.
                _boardexCollection = value;
                OnPropertyChanged("BoardExCollection");
            }
        }

        /// <summary>
        /// 広報情報選択項目プロパティ
        /// </summary>
        public BoardEx BoardSelectedItem
        {
            get
            {
                return _boardselectedItem;
            }
            set
            {
                // The text is copied only at selection time. A message that arrives later for the
                // item already selected reaches BoardMsg only when the selection is set again.
                _boardselectedItem = value;
                OnPropertyChanged("BoardSelectedItem");

                // 選択されたら広報情報をboardmessageを更新
                if (_boardselectedItem != null)
                {
                    // A null selection leaves the previous BoardMsg displayed.
                    BoardMsg = _boardselectedItem.BoardMessage;
                }
            }
        }

        /// <summary>
        /// 広報情報メッセージ表示エリアプロパティ
        /// </summary>
        public string BoardMsg
        {
            get
            {
                return _boardMsg;
            }
            set
            {
                // Every set raises the change, even when the value is unchanged.
                _boardMsg = value;
                OnPropertyChanged("BoardMsg");
            }
        }
    }
}
