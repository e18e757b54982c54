/*
 * Fetches the chapter list of a recording from a device and reports it through
 * GetChapterCompleted, choosing one of three paths by device type. For NVR devices it chains two
 * pass-through requests, first the thumbnail map and then the chapter data. It decodes both with
 * the injected or newly created decoders, then converts each chapter's byte position into a time
 * by interpolating across the thumbnail map. Chapter-capable devices send a single chapter request
 * whose result is passed on unchanged, and all other devices get an empty chapter list. Saving and
 * deleting chapters are not supported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using System.Windows.Threading;

namespace Obrinix.Data.DeviceManagement
{
    internal class NvrChapterAgent : EventRaiserBase, IChapterAgent
    {
        private IDevice device;
        private INvrChapterDecoder chpDecoder;
        private IThumbnailMapDecoder thumbnialmapDecoder;

        /// <summary>
        /// Null decoder arguments are replaced by new instances, but only for NVR devices; for any
        /// other device type both fields stay null, which works because only the NVR path calls the
        /// decoders.
        /// </summary>
        public NvrChapterAgent(IDevice device, IThumbnailMapDecoder thumbnialmapDecoder = null, INvrChapterDecoder chpDecoder = null)
        {
            this.device = device;

            // パフォーマンス向上のためにデコード処理をクラス外部からのインジェクションにする。(NVRLiveおよびBDR再生共有)
            // NvrChapterAgent・ThumbnailMapDecoderのコンストラクタでnull設定で内部新規生成にする。(NVRLive後方互換性のため)
            if (this.device.Properties.DeviceType == DeviceType.NVR)
            {
                this.chpDecoder = (chpDecoder != null) ? chpDecoder : new NvrChapterDecoder();
                this.thumbnialmapDecoder = (thumbnialmapDecoder != null) ? thumbnialmapDecoder : new ThumbnailMapDecoder();
            }
        }
        #region IChapterAgent メンバー

        public event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;
        public event EventHandler<AsyncEventWithNoDataArgs> SaveChapterCompleted;

        /// <summary>
        /// Exactly one path runs per call, checked in this order: NVR device type, then chapter
        /// support, then the empty fallback, so an NVR device never takes the chapter-support path
        /// even if it reports support.
        /// </summary>
        public void GetChapterAsync(Record record)
        {
            if (this.device.Properties.DeviceType == DeviceType.NVR)
            {
                getChapterAsyncForNvr(record);
                return;
            }

            // カテゴリ再生用にBDRでも使用可能にする
            if (this.device.Properties.IsChapterSupport)
            {
                getChapterAsyncForBdr(record);
                return;
            }
            
            // "記録対象無し"録画オブジェクト
            // システムイベントクリップ等はこちら
            getChapterAsyncForNonSupport(record);
        }

        /// <summary>
        /// The two requests run one after another: the chapter request is only sent from inside the
        /// thumbnail map's completion handler, because the decoded map is needed to time the
        /// chapters. Each stage has its own catch, and each failure raises GetChapterCompleted with
        /// a Chapter whose collection is null, plus the exception.
        /// </summary>
        private void getChapterAsyncForNvr(Record record)
        {
            try
            {
                var pg = this.device.CreatePassThroughAgent();
                pg.Completed += (o1, e1) =>
                {
                    try
                    {
                        if (e1.Error != null)
                        {
                            // For debug
                            LogUtil.WriteInfo(string.Format("[137818] fail ThumbnailMapGetRequest! {0}", e1.Error));
                            this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), e1.Error));
                        }
                        else
                        {
                            var tmapres = e1.Data as ThumbnailMapGetResponse;

                            // The decoded map is captured by the second handler; if its Collection
                            // is null or empty while chapters exist, the ToList call or the
                            // tmap[0] access below throws, and the inner catch reports it.
                            var thumbnailmap = thumbnialmapDecoder.Decode(tmapres.Data, record);
                            
                            // 再生時間、開始終了時刻の取得
                            var pg2 = device.CreatePassThroughAgent();
                            pg2.Completed += (o2, e2) =>
                            {
                                try
                                {
                                    if (e2.Error != null)
                                    {
                                        // For debug
                                        LogUtil.WriteInfo(string.Format("[137818] fail RecordContentChpDataRequest! {0}", e2.Error));
                                        this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), e2.Error));
                                        return;
                                    }

                                    var response = e2.Data as RecordContentChpDataResponse;

                                    var nvrChapterList = chpDecoder.Decode(response.Data, record);
                                    // A null decode result is reported as an InvalidCastException,
                                    // while an empty list counts as success: it is raised as is,
                                    // with no error and without the two padding items.
                                    if (nvrChapterList == null)
                                    {
                                        this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null),
                                            new InvalidCastException("Fail decode of chapter.")));
                                        return;
                                    }

                                    if (nvrChapterList.Collection == null || nvrChapterList.Collection.Count == 0)
                                    {
                                        // For debug
                                        LogUtil.WriteInfo(string.Format("[137818] The decoded result, no chapters. (id={0}, title={1})", record.id, record.title));
                                        this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(nvrChapterList));
                                        return;
                                    }

                                    var tmap = thumbnailmap.Collection.ToList();
                                    LogUtil.WriteInfo(string.Format("[137818][{0}][thumbnail_pts] thumbnail_pts.Count = {1} Position[0]({2}) 〜 [{3}]({4}) : {5}",
                                                                    record.id,
                                                                    tmap.Count,
                                                                    tmap[ 0].Position, tmap.Count-1, tmap[tmap.Count-1].Position,
                                                                    record.title));

                                    var chapt = nvrChapterList.Collection.ToList();
                                    LogUtil.WriteInfo(string.Format("[137818][{0}][chapter_pts] chapter_pts.Count = {1} Position[0]({2}) 〜 [{3}]({4}) : {5}",
                                        record.id,
                                        chapt.Count,
                                        chapt[0].Position, chapt.Count - 1, chapt[chapt.Count - 1].Position,
                                        record.title));

                                    // This only logs when the chapter range and the thumbnail
                                    // range do not overlap at all; processing continues, and
                                    // chapters outside the map keep their existing TimePosition
                                    // because no interval matches them.
                                    if (tmap[tmap.Count - 1].Position < chapt[0].Position ||
                                        chapt[chapt.Count - 1].Position < tmap[0].Position)
                                    {
                                        LogUtil.WriteInfo(string.Format("[137818][GetChapterAsync] Thumbnail map is incorrect. (id={0}, title={1})", record.id, record.title));
                                    }
                                    
                                    for (int i = 0; i < chapt.Count; i++)
                                    {
                                        // A chapter at the same position as the one before it is
                                        // skipped, so it takes the previous TimePosition instead of
                                        // being converted again.
                                        if (0 < i && chapt[i].Position == chapt[i - 1].Position) { chapt[i].TimePosition = chapt[i - 1].TimePosition; continue; }

                                        var chap_pos = chapt[i].Position;

                                        // Linear search for the map interval from tmap[j] up to,
                                        // but not including, tmap[j+1] that contains the chapter;
                                        // a position before the first entry, or equal to or beyond
                                        // the last entry, matches none.
                                        for (int j = 0; j < tmap.Count - 1; j++)
                                        {
                                            if (tmap[j].Position <= chap_pos && chap_pos < tmap[j + 1].Position)
                                            {
                                                ulong numer = chap_pos - tmap[j].Position;
                                                ulong denom = (ulong)tmap[j + 1].Position - (ulong)tmap[j].Position;
                                                // The interval index plus the fraction inside it
                                                // counts map intervals, and each interval is worth
                                                // 15000 TimePosition units. Example: map positions
                                                // 0, 1000 and 2000 with a chapter at 1500 give j =
                                                // 1, numer = 500, denom = 1000, ratio = 1.5 and a
                                                // TimePosition of 22500.
                                                double ratio = (double)numer / denom + j;
                                                ulong calcTime = (ulong)(ratio * 15000);
                                                chapt[i].TimePosition = (uint)calcTime;
                                                break;
                                            }
                                        }
                                    }

                                    // チャプター数が1の場合はBackstepやBackwardが全シーン巻き戻しになったり、スライドバーでドラッグするとApp.ScrollChapterで存在しないチャプターにCurrentChapterが設定されるのでダミーで2個に増やす
                                    {
                                        // The padding is added after the time conversion, so the
                                        // dummy entries are never interpolated; three decoded
                                        // chapters come out as five items, running from 0 to the
                                        // full duration.
                                        chapt.Insert(0, new Chapter.Item() { TimePosition = 0 });
                                        chapt.Add(new Chapter.Item() { TimePosition = Convert.ToUInt32(record.duration * 1000) });       // 全シーンの時間
                                    }

                                    this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(
                                                    new Chapter(record, new ReadOnlyCollection<Chapter.Item>(chapt))
                                        ));
                                }
                                catch (Exception ex)
                                {
                                    // For debug
                                    LogUtil.WriteInfo(string.Format("[137818] GetChapterAsync (RecordContentChpDataRequest Completed) Exception! {0}", ex));
                                    this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), ex));
                                }
                            };

                            // The chapter data is requested as the Meta type of the Main content,
                            // the same request the chapter-support path sends, and the record
                            // travels as the request state.
                            pg2.ProcessAsync(new RecordContentChpDataRequest(record.id, (int)RecordContentToGetChapterType.Meta, (int)RecordingContentType.Main), record);       // Completedあと実行へ
                        }
                    }
                    catch (Exception ex)
                    {
                        // For debug
                        LogUtil.WriteInfo(string.Format("[137818] GetChapterAsync (ThumbnailMapGetRequest Completed) Exception! {0}", ex));
                        this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), ex));
                    }
                };

                // This starts the chain; anything thrown while creating the agent or sending this
                // first request is caught below and reported the same way as a failed response.
                pg.ProcessAsync(new ThumbnailMapGetRequest(record.id), record);
            }
            catch (Exception ex)
            {
                // For debug
                LogUtil.WriteInfo(string.Format("[137818] GetChapterAsync Exception! {0}", ex));
                this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), ex));
            }
        }
        /// <summary>
        /// Chapter-capable devices return a ready Chapter in the response, so no decoding or time
        /// conversion happens here; the data is cast and forwarded along with any error. The
        /// MethodInOut scopes log entry and exit, with fallbacks for a missing device name or
        /// record title.
        /// </summary>
        private void getChapterAsyncForBdr(Record record)
        {
            using (var mio = new MethodInOut("[{0}][NvrChapterAgent] getChapterAsyncForBdr({1})",
                                this.device != null && this.device.Properties != null ? this.device.Properties.Name : "unknown",
                                record != null ? record.title : "null"))
            {
            
                try
                {
                    var pg = this.device.CreatePassThroughAgent();
                    pg.Completed += (o, e) =>
                    {
                        using (var minout = new MethodInOut("[{0}][NvrChapterAgent] getChapterAsyncForBdr({1}) - Completed",
                                            this.device != null && this.device.Properties != null ? this.device.Properties.Name : "unknown",
                                            record != null ? record.title : "null"))
                        {

                        // Data and Error are forwarded unchanged; if Data is null, subscribers
                        // receive a null Chapter instead of the Chapter(record, null) that the NVR
                        // path sends.
                        this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>((Chapter)e.Data, e.Error));

                        minout.Result(string.Format("chapter num={0}, error={1}", 
                                            e.Data != null && ((Chapter)e.Data).Collection != null ? ((Chapter)e.Data).Collection.Count.ToString(): "null",
                                            e.Error != null ? e.Error.ToString() : "null"));
                        }
                    };

                    pg.ProcessAsync(new RecordContentChpDataRequest(record.id, (int)RecordContentToGetChapterType.Meta, (int)RecordingContentType.Main), record);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfo(string.Format("[{0}][NvrChapterAgent] getChapterAsyncForBdr({1}) Exception! {2}",
                                            this.device != null && this.device.Properties != null ? this.device.Properties.Name : "unknown",
                                            record != null ? record.title : "null",
                                            ex.ToString()));

                    this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), ex));
                }
                mio.Result("");
                }
        }
        /// <summary>
        /// Used for records without chapter support: the result is a success with an empty,
        /// non-null item list, unlike the null collection sent on failures. The event is raised
        /// through the UI context at Background dispatcher priority instead of directly in the
        /// caller.
        /// </summary>
        private void getChapterAsyncForNonSupport(Record record)
        {
            // For sync the execution of function caller (chapterpos,thumnail)
            TaskExtension.ExecuteOnUIContext(Task.Factory, new Action(()=>{
            Chapter chap = new Chapter(record, new ReadOnlyCollection<Chapter.Item>(new List<Chapter.Item>()));
            this.FireEvent(this.GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(chap));
            return;
            }), DispatcherPriority.Background);
        }
        /// <summary>
        /// Chapters can only be read through this agent; saving and deleting throw
        /// NotSupportedException for every device type.
        /// </summary>
        public void SaveChapterAsync(string moveObjId, Chapter chp)
        {
            throw new NotSupportedException();
        }

        public void DeleteChapterAsync(Record record)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
