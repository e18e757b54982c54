using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Pixela.DMx;
using Pixela.DMx.Contents;
using static Obrinix.Data.Agent.PxWebTitle;

namespace Obrinix.Data.Agent
{
    internal class PxUtility
    {
        private static ILogger logger = LoggerManager.Create(LoggerConfig.Definition);

        /// <summary>
        /// Returns the record's existing PlayObject when present. Otherwise it attaches a new one
        /// through PxVideoPlayerManager at nvrIpAddr on the fixed port "58890". It returns null for
        /// a null record, an empty address, a failed attach, or any exception, which is logged and
        /// not rethrown.
        /// </summary>
        public static IPlayItem CreateCdsObject(string nvrIpAddr, Obrinix.Common.Record record)
        {
            IPlayItem plItem = null;

            // convert from OBRINIX to PixelaDMx interface
            if (null == record)
            {
                logger.Info("[CreateCdsObject] record is null.");
                return plItem;
            }

            // Reuse is checked before the address, so a record that already has a PlayObject is
            // returned even when nvrIpAddr is null or empty.
            if (null != record.PlayObject)
            {
                logger.Info("[CreateCdsObject] already exists.");
                plItem = record.PlayObject;
                return plItem;
            }

            if (string.IsNullOrEmpty(nvrIpAddr))
            {
                logger.Info("[CreateCdsObject] IPAddress is null or empty.");
                return plItem;
            }

            try
            {
                plItem = PxVideoPlayerManager.Instance.AttachPlayObject(nvrIpAddr, "58890", record);
                if (null != plItem)
                {
                    logger.Info("[CreateCdsObject] Success");
                }
                else
                {
                    logger.Info("[CreateCdsObject] fail AttachPlayObject()");
                }
            }
            catch(Exception exp)
            {
                logger.Info(string.Format("[CreateCdsObject] Exception {0}", exp));
            }
           
            return plItem;
        }

        /// <summary>
        /// These tokens are matched with Contains against Res.Value, so they match anywhere in the
        /// URI string, not only as query parameters.
        /// </summary>
        private static string qualityDR = "quality=dr";
        private static string qualityX3 = "quality=x3";
        private static string qualityMobile = "quality=mobile";
        private static string copyMove = "&cp";
        private static Predicate<Res> isLocal = res => !res.Value.Contains("http://");   // ストレージクリップ再生のresの取得
        private static Predicate<Res> findDRFile = (res) =>	   // ネットワーク再生用
                res.Value.Contains(qualityDR) && !res.Value.Contains(copyMove);
        private static Predicate<Res> findX3File = (res) =>	  // ネットワーク再生用
                res.Value.Contains(qualityX3) && !res.Value.Contains(copyMove);
        private static Predicate<Res> findMobileFileExceptCopyMove = (res) =>	// speed up用。"&cp"と"quality=mobile"両方入っているresはPDL以外の再生できない（スルー）
                res.Value.Contains(qualityMobile) && !res.Value.Contains(copyMove);
        /// <summary>
        /// Used by the playback selectors; the predicate at the next field has the same test and is
        /// used only by GetResForMove.
        /// </summary>
        private static Predicate<Res> notContainMobileAndCopyMove = (rec) =>	    // ネットワーク再生用
                !rec.Value.Contains(qualityMobile) && !rec.Value.Contains(copyMove);
        private static Predicate<Res> notContainMobileAndcopyMove = (rec) =>	    // ムーブ用
                !rec.Value.Contains(qualityMobile) && !rec.Value.Contains(copyMove);
        /// <summary>
        /// Mobile and copy-move together; GetResForMove tries this first for Mobile quality.
        /// </summary>
        private static Predicate<Res> findMobileFileOfCopyMove = (res) =>	// ムーブ用（ムーブの場合は、quality位置を逆転させている）
                res.Value.Contains(qualityMobile) && res.Value.Contains(copyMove);
        /// <summary>
        /// Copy-move without mobile; GetResForMove tries this first for Permanently quality.
        /// </summary>
        private static Predicate<Res> findNotMobileFileOfCopyMove = (res) =>	// ムーブ用（mobile以外で"&cp"を含むres）
                !res.Value.Contains(qualityMobile) && res.Value.Contains(copyMove);
        // 再生リソース取得
        public static Res GetResForPlayEx(PlayableInformation item, ContentQuality quality, QualityMode encodeType)
        {
            // Chooses a playback Res. A local item gives its first Res. A network item is matched
            // by quality and encodeType. Anything still unmatched falls back to GetResForBdrPlay.
            // The result is null only when no play object exists or can be attached.
            using (var lgr = new MethodInOut("GetResForPlayEx({0}, {1}, {2})"
                                                     , item.DeviceId
                                                     , quality
                                                     , encodeType))
            {
                // A channel read from the cache has its stream (resVal) but no play object.
                IPlayItem plItem = item.PlayObject ?? ((item is Channel) ? PxVideoPlayerManager.Instance.AttachChannelPlayObject(null, (Channel)item) : null);
                Res retRes = null;
                if (null != plItem)
                {
                    ReadOnlyCollection<Res> reses = null;
                    // Only these two exact runtime types supply the Res list; the type is compared
                    // exactly, not with is.
                    if(plItem.PlayItem.GetType() == typeof(CdsContainer))
                    {
                        reses = ((CdsContainer)plItem.PlayItem).Res;
                        lgr.Info("Res is CdsContainer");
                    }
                    else if (plItem.PlayItem.GetType() == typeof(ResHolder))
                    {
                        reses = ((ResHolder)plItem.PlayItem).Res;
                        lgr.Info("Res is PxWebTitle.ResHolder");
                    }

                    for (int i = 0; i < reses.Count; i++)
                    {
                        lgr.Info("reses[{0}].Value={1}", i, reses[i].Value);
                    }

                    // storage local再生の場合
                    var localContent = reses.FindMatched(isLocal);
                    // When any Res is local, the first Res in the list is returned, not
                    // necessarily the matched local one.
                    if (localContent != null)
                    {
                        lgr.Info("localContent");
                        // カメラ本体の場合は、QualityModeは0(H.264)のみ
                        retRes = reses[0];
                    }
                    else
                    {
                        // ネットワーク再生の場合
                        if (quality == ContentQuality.Permanently && encodeType == QualityMode.Resolution480)
                        {
                            // DRは録画のみが対象   
                            // DRだけど、dpmlで拡張した機能はPDL以外は再生できないようにしている。EXD側は使わないように
                            if (item is Record)
                            {
                                // uri内に"quality=mobile"と&cp"が入っているresはPDLしか再生できないので、ここでは排除する。                          
                                retRes = reses.FindMatched(notContainMobileAndCopyMove);
                            }
                            else
                            {
                                // スナップショットの場合は、DRのresをそのまま再生
                                retRes = reses.FindMatched(findDRFile);
                            }
                        }
                        else if (quality == ContentQuality.Permanently && encodeType == QualityMode.Resolution5MP)
                        {
                            // 封入カメラの場合は、quality=x3
                            retRes = reses.FindMatched(findX3File);
                            // No x3 resource, so a mobile resource without copy-move is tried
                            // next.
                            if (null == retRes)
                            {
                                // 非封入カメラをNVR経由で再生の場合(MOBILE)
                                retRes = reses.FindMatched(findMobileFileExceptCopyMove);
                            }
                        }
                        else if (quality == ContentQuality.Mobile)
                        {
                            // 非封入カメラをNVR経由で再生の場合(MOBILE)
                            retRes = reses.FindMatched(findMobileFileExceptCopyMove);
                        }
                        // Also reached by any quality and encodeType pair not matched above. For
                        // example, Permanently with a QualityMode other than Resolution480 or
                        // Resolution5MP skips every filter and lands here.
                        if (retRes == null)
                        {
                            // 再生情報取られて削除の場合は本体再生リソースに再設定
                            retRes = GetResForBdrPlay(reses);
                        }
                    }
                }

                logger.Info(string.Format("[142336][GetResForPlayEx] Res.IsCreatedRes={0}", (retRes == null)?"(null)":retRes.IsCreatedRes.ToString()));
                lgr.Result("");

                return retRes;
            }
        }
        // DMC向けには、IPを&cpは除く
        public static Res GetResForDmcPlay(PlayableInformation item, ContentQuality quality, QualityMode encodeType)
        {
            // Unlike GetResForPlayEx, no channel play object is attached here, so an item without
            // a PlayObject always yields null.
            IPlayItem plItem = item.PlayObject;
            Res retRes = null;
            if (null != plItem)
            {
                ReadOnlyCollection<Res> reses = null;
                if (plItem.PlayItem.GetType() == typeof(CdsContainer))
                {
                    reses = ((CdsContainer)plItem.PlayItem).Res;
                    logger.Info("[142336][GetResForPlayEx] Res is CdsContainer");
                }
                else if (plItem.PlayItem.GetType() == typeof(ResHolder))
                {
                    reses = ((ResHolder)plItem.PlayItem).Res;
                    logger.Info("[142336][GetResForPlayEx] Res is PxWebTitle.ResHolder");
                }
                // storage local再生の場合
                var localContent = reses.FindMatched(isLocal);
                if (localContent != null)
                {
                    // カメラ本体の場合は、QualityModeは0(H.264)のみ
                    retRes = reses[0];
                }
                else
                {
                    // ネットワーク再生の場合
                    // コピームーブが入っていないリソースを検索。コピームーブの場合はimport用のリソースが含まれている可能性がある
                    // DMP Move機能の場合でもmiportがつけれていない場合は、本機のnvrから直接カメラ再生
                    if (item is Record)
                    { 
                        retRes = reses.FindMatched(notContainMobileAndCopyMove);
                    }

                    if (retRes == null)
                    {
                        // 再生情報取られて削除の場合は本体再生リソースに再設定
                        retRes = GetResForBdrPlay(reses);
                        logger.Warning(MethodBase.GetCurrentMethod().Name + ": An unexpected route.");
                    }
                }
            }

            logger.Info(string.Format("[142336][GetResForDmcPlay] Res.IsCreatedRes={0}", (retRes == null) ? "(null)" : retRes.IsCreatedRes.ToString()));
            return retRes;
        }
        // 再生リソース取得
        public static Res GetResForBdrPlay(ReadOnlyCollection<Res> reses)
        {
            using (var lgr = new MethodInOut("[221348] GetResForBdrPlay()"))
            {
                // 通常再生リソース
                Res retRes = null;
                // A Res in any of the three preferred formats wins at once and stops the loop. An
                // AvcTsSd30iAc3Iso Res is only kept as a candidate: a later one of the same format
                // replaces it, and a later preferred Res replaces it too. For example, formats
                // [AvcTsSd30iAc3Iso, AvcTsHdI] return index 1.
                for (int i = 0; i < reses.Count; i++)
                {
                    // 通常再生リソースをみつける
                    if(reses[i].DlnaMediaFormat == DlnaMediaFormat.AvcTsHdI 
                        || reses[i].DlnaMediaFormat == DlnaMediaFormat.AvcTsMpHdAc3Iso
                        || reses[i].DlnaMediaFormat == DlnaMediaFormat.AvcMp4BlCif15Aac)
                    {
                        retRes = reses[i];
                        break;
                    }
                    else if(reses[i].DlnaMediaFormat == DlnaMediaFormat.AvcTsSd30iAc3Iso)   
                    {
                        // 上記より少しスペックの落ちるリソースを候補にする
                        retRes = reses[i];
                    }
                }

                // With neither kind of format present, the first Res is returned.
                if (retRes == null)
                {
                    // mobileやDRではない、通常再生リソースもみつからない場合は、返却機能の元になっているリソースを再生するしかない
                    retRes = reses[0];
                }

                lgr.Result(string.Format("DlnaMediaFormat={0}, Value={1}", retRes.DlnaMediaFormat, retRes.Value));
                return retRes;
            }
        }

        // 移動再生リソース取得
        public static Res GetResForMove(ReadOnlyCollection<Res> reses
                                        , ContentQuality quality)
        {
            logger.Info(MethodInfo.GetCurrentMethod().Name + ":[IN]");
            Res retRes = null;
            // Permanently tries a copy-move Res without mobile, then a Res with neither token.
            // Mobile and every other value try a mobile copy-move Res, then a mobile Res without
            // copy-move.
            switch (quality)
            {
                case ContentQuality.Permanently:
                    // 録画でエクスポートするときは、PdlかつAACかつrange付きの関数でエクスポートするため　現状の移動先例を加味しない。(UW5.0では加味してもよいかもしれない)
                    retRes = reses.FindMatched(findNotMobileFileOfCopyMove);   // まずPDL高画質のresを取得
                    if(retRes == null)
                    {
                        // 移動先が古い機種の場合"quality=mobile"が無くてもrestはあるため、"quality=mobile"を取得しない処理とする
                        retRes = reses.FindMatched(notContainMobileAndcopyMove); // ムーブではないresを取得
                    }
                    break;

                case ContentQuality.Mobile:
                default:
                    retRes = reses.FindMatched(findMobileFileOfCopyMove);   // まずPDLかつ"&cp"を表すresを取得
                    if (retRes == null)
                    {
                        // 上記でみつからなければ PDLで"&cp"がないresを取得
                        retRes = reses.FindMatched(findMobileFileExceptCopyMove); // ムーブではないresを取得
                    }
                    break;
            }

            // Unlike the playback selectors, no match throws InvalidOperationException instead of
            // returning null.
            if (retRes == null)
            {
                logger.Info(MethodInfo.GetCurrentMethod().Name + ":[OUT] ret is null.");
                // UWでは、返却機能で再生できないents種（AIのEXDなど）があることを理由にエクスポートをDtcp-Ipする
                throw new InvalidOperationException();
            }

            logger.Info(MethodInfo.GetCurrentMethod().Name + ":[OUT]");
            return retRes;
        }

        // 移動再生リソース取得
        public static Res GetResForBdrMove(ReadOnlyCollection<Res> reses
                                            , DeviceType deviceType
                                            , int bdrGeneration
                                            , ContentQuality quality = ContentQuality.Permanently)
        {
            using (var lgr = new MethodInOut("[221348] GetResForBdrMove({0}, {1}, {2})"
                                                    , deviceType
                                                    , bdrGeneration
                                                    , quality))
            {
                Res retRes = null;
                // Only DTCP-movable resources are considered; with none, the method returns null.
                var movableReses = reses.FindMatchedAll(r => r.IsDtcpMovable);
                if (movableReses != null && 0 < movableReses.Count)
                {
                    // A Bdr device of generation 120 or above chooses by media format. Every other
                    // device or generation takes the movable Res with the largest cleartext size.
                    if (deviceType == DeviceType.Bdr
                        && 120 <= bdrGeneration) // DR SUPPORT
                    {
                        // If no movable Res has the AvcMp4BlCif15Aac format, the result stays null
                        // even though movable resources exist; the non-mobile branch below works
                        // the same way.
                        if (quality == ContentQuality.Mobile)
                        {
                            var mobileRes = movableReses.FindMatched(r => r.DlnaMediaFormat == DlnaMediaFormat.AvcMp4BlCif15Aac);   // mobileリソース
                            if (null != mobileRes)
                            {
                                retRes = mobileRes;
                            }
                        }
                        else
                        {
                            var quarityRes = movableReses.FindMatched(r => r.DlnaMediaFormat != DlnaMediaFormat.AvcMp4BlCif15Aac);    // mobile以外のprimaryリソース
                            if (null != quarityRes)
                            {
                                retRes = quarityRes;
                            }
                        }
                    }
                    else
                    {
                        // サイズが最大のリソースを選択する。
                        ulong tmpSize = 0;
                        // Starts at 0, so when every CleartextSize is null or 0 the first movable
                        // Res is chosen. Strict less-than keeps the first of equal sizes: sizes
                        // [null, 100, 300, 300] pick index 2.
                        int tmpIndex = 0;
                        for (int iExportRes = 0; iExportRes < movableReses.Count; iExportRes++)
                        {
                            if (null != movableReses[iExportRes].CleartextSize)
                            {
                                if (tmpSize < movableReses[iExportRes].CleartextSize)
                                {
                                    tmpSize = movableReses[iExportRes].CleartextSize.Value;
                                    tmpIndex = iExportRes;
                                }
                            }
                        }
                        retRes = movableReses[tmpIndex];
                    }
                }

                lgr.Result((null == retRes) ? "movable res is none" : retRes.Value);
                return retRes;
            }
        }

        public static ProxyInfo GetProxy(Proxy proxy)
        {
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            // A null proxy, or one with all four fields empty, means no proxy and returns null.
            if (null == proxy
             || (string.IsNullOrEmpty(proxy.Address)
              && string.IsNullOrEmpty(proxy.Port)
              && string.IsNullOrEmpty(proxy.Name)
              && string.IsNullOrEmpty(proxy.Password)))
            {
                logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ": proxy does not be set.[OUT]");
                return null;
            }

            var proxyInfo = new ProxyInfo();
            proxyInfo.Address = SetString(proxy.Address);
            // An empty port becomes 0. A non-numeric port makes Int32.Parse throw FormatException,
            // which is not caught here.
            proxyInfo.Port = !string.IsNullOrEmpty(proxy.Port) ? Int32.Parse(proxy.Port) : 0;
            proxyInfo.UserName = SetString(proxy.Name);
            proxyInfo.Password = SetString(proxy.Password);

            logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ": proxy is set.[OUT]");
            return proxyInfo;
        }

        /// <summary>
        /// Turns an empty string into null, so ProxyInfo never holds an empty string for an unset
        /// field.
        /// </summary>
        private static string SetString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return value;
        }

        /// <summary>
        ///　第1引数 valは、第2引数 valに比べて、大きい場合は0より大きい値、等しい場合は0、小さい場合は0より小さい値を返却する。
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public static int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2)
        {
            // Each item is reduced to its best quality weight, and Int32.CompareTo compares the
            // two weights. Items whose best formats weigh the same compare as 0, even if their
            // other resources differ.
            var wt1 = GetWeightOfHigherQualityOfCanPlayRes(item1);
            var wt2 = GetWeightOfHigherQualityOfCanPlayRes(item2);
            return wt1.CompareTo(wt2);
        }
        private static int GetWeightOfHigherQualityOfCanPlayRes(IPlayItem playItem)
        {
            // The weight is the highest format weight among Res that require DTCP, allow seeking
            // at arbitrary intervals, and have a positive duration. A null item, a non-CdsObject
            // item, or no qualifying Res gives 0.
            var wt = 0;
            if (null != playItem
                && null != playItem.PlayItem
                && playItem.PlayItem is CdsObject)
            {
                var cdsObj = playItem.PlayItem as CdsObject;
                if (null != cdsObj
                    && null != cdsObj.Res)
                {
                    // for searching higher quality
                    foreach (var res in cdsObj.Res)
                    {
                        if (res.IsDtcpRequired
                            && res.TimeBasedSeekAvailability == SeekAvailability.AtArbitraryInterval
                            && res.Duration != null)
                        {
                            if (0 < res.Duration.Value.TotalMilliseconds)
                            {
                                var tmpWt = toQualityWeight(res.DlnaMediaFormat);
                                if (wt < tmpWt)
                                {
                                    wt = tmpWt;
                                }
                            }
                        }
                    }
                }
            }
            return wt;
        }

        /// <summary>
        ///　第1引数 valは、第2引数 valに比べて、大きい場合は0より大きい値、等しい場合は0、小さい場合は0より小さい値を返却する。
        /// </summary>
        /// <param name="item1"></param>
        /// <param name="item2"></param>
        /// <returns></returns>
        public static int CompareQuailtyOfCanLiveRes(CdsObject item1, CdsObject item2)
        {
            var wt1 = GetWeightOfHigherQualityOfCanLiveRes(item1);
            var wt2 = GetWeightOfHigherQualityOfCanLiveRes(item2);
            return wt1.CompareTo(wt2);
        }
        private static int GetWeightOfHigherQualityOfCanLiveRes(CdsObject cdsObj)
        {
            // Live comparison needs only IsDtcpRequired; seek support and duration are not checked
            // here.
            var wt = 0;
            if (null != cdsObj && null != cdsObj.Res)
            {
                // for searching higher quality
                foreach (var res in cdsObj.Res)
                {
                    if (res.IsDtcpRequired)
                    {
                        var tmpWt = toQualityWeight(res.DlnaMediaFormat);
                        if (wt < tmpWt)
                        {
                            wt = tmpWt;
                        }
                    }
                }
            }
            return wt;
        }
        private static int toQualityWeight(DlnaMediaFormat fmt)
        {
            // The weights order AvcTsHdI 50, AvcTsMpHdAc3Iso 40, AvcTsSd30iAc3Iso 30 and
            // AvcMp4BlCif15Aac 20. Any other format weighs 0, which ties with having no qualifying
            // Res at all.
            var wt = 0;
            switch (fmt)
            {
                case DlnaMediaFormat.AvcTsHdI:
                    wt = 50;
                    break;
                case DlnaMediaFormat.AvcTsMpHdAc3Iso:
                    wt = 40;
                    break;
                case DlnaMediaFormat.AvcTsSd30iAc3Iso:
                    wt = 30;
                    break;
                case DlnaMediaFormat.AvcMp4BlCif15Aac:
                    wt = 20;
                    break;
                case DlnaMediaFormat.Undefined:
                default:
                    wt = 0;
                    break;
            }
            return wt;
        }
    }
}
