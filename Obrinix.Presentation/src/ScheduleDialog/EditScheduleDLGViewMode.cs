using System;
using System.Collections.Generic;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// RepeatScheduleを提供するViewMode
    /// </summary>
    public class EditScheduleDLGViewMode
    {
        /// <summary>
        /// RepeatScheduleDLGメンバ変数
        /// </summary>
        private EditScheduleDLG _RepeatScheduleDlg = null;

        /// <summary>
        /// ログ設定
        /// </summary>
        PresentationLog _log = new PresentationLog(Obrinix.Common.Utility.LoggerConfig.ScheduleDLG);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dlg">予約の結果を受け取るダイアログ</param>
        /// <param name="reserveitem"></param>
        /// <param name="reservetype"></param>
        public EditScheduleDLGViewMode(EditScheduleDLG dlg, ReservedEpgItem reserveitem, RESERVETYPE reservetype)
        {
            _RepeatScheduleDlg = dlg;
        }

        /// <summary>
        /// Schedule作成
        /// </summary>
        /// <param name="request"></param>
        /// <param name="ds"></param>
        public void CreateSchedule(List<ReservedInfoCreateRequest> request, DeviceService ds)
        {
            // Only the first request in the list is sent; an empty list throws before any event
            // handler is attached.
            _log.Info("EPGDeviceManager ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager start", this);
            // スケジュールを編集するクラスを生成
            var editor = new ScheduleEditor();
            
            // 録画予約操作完了イベントの登録
            EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> eventHandler = null;
            // The handler removes itself before forwarding, so a reused editor cannot report one
            // completion twice to this view model.
            eventHandler = (s, e) =>
            {
                editor.CreateScheduleComepleteEvent -= eventHandler;
                CreateScheduleComplete(s, e);
            };
            editor.CreateScheduleComepleteEvent += eventHandler;
            editor.CreateSchedule(ds, request[0]);
        }

        /// <summary>
        /// スケジュール登録完了
        /// </summary>
        /// <param name="b"></param>
        /// <param name="e"></param>
        public void CreateScheduleComplete(object b, Common.AsyncEventWithDataArgs<ReservedInfoCreateResponse> e)
        {
            // An empty or null message from the parser counts as success; any text means the
            // request failed.
            string message = ObrinixErrorParser.GetErrorWords(null, e, ERRORSOURCE.Create);
            if (string.IsNullOrEmpty(message))
            {
                _RepeatScheduleDlg.OrderScheduleComplete(true);
                return;
            }
            // The Yes/No choice is ignored; the dialog is told of failure whatever the user picks.
            // A transport error comes without data, so only the message is shown.
            MessageBox.Show(e.Data == null ? message : string.Format("{0}:{1}", e.Data.errorcode, message), "Warning", MessageBoxButton.YesNo);
            
            _RepeatScheduleDlg.OrderScheduleComplete(false);
        }
    }
}
