/*
 * Adapts a player SDK output-control object to the IOutputController interface, covering volume
 * and mute, wide mode, overscan, audio, video, subtitle and text-super component choice, dual-mono
 * mode, DXVA decode mode and repainting. Getters call the SDK on the caller's thread and turn its
 * values into the interface's types; most of them catch InvalidOperationException and fall back to
 * an empty list or a default. Setters queue their SDK call through Task.Factory.ExecuteStartNew,
 * set the worker thread's culture, then log and swallow the SDK's exceptions, so a setter returns
 * before its change is applied and a getter called right after may still read the old value.
 * Volume and mute changes pass through SetAudioSetting, which queues a second task.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Pixela.DMx;
using Pixela.DMx.Type;
using Obrinix.Common;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using DualMono = Obrinix.Common.Player.DualMono;

namespace Obrinix.Data.Agent
{
    internal sealed class PxVideoPlayerOutputController : IOutputController
    {
        /// <summary>
        /// Shared by every instance; every error and trace message of the class goes through it.
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.MmpDataAgentLogger);

        /// <summary>
        /// Assigned only in the constructor and used by every member. No null check is made, so a
        /// null here fails at the first getter or inside a queued task.
        /// </summary>
        private IOutputControl outputControl;

        /// <summary>
        /// Takes the SDK object that all the members below read from and write to.
        /// </summary>
        public PxVideoPlayerOutputController(IOutputControl outputControl)
        {
            this.outputControl = outputControl;
        }

        #region IOutputController

        /// <summary>
        /// ボリューム調整可能か否か
        /// </summary>
        public bool IsControllableVolume
        {
            // Always true; this controller never reports the volume as fixed.
            get { return true; }
        }

        /// <summary>
        /// 音量
        /// 0～10000
        /// </summary>
        public int Volume
        {
            get
            {
                int vol = 0;
                try
                {
                    // The SDK holds the logarithmic value TranslateVol made; it is turned back into
                    // the 0 to 10000 volume (0 stays 0). If the SDK throws
                    // InvalidOperationException, the result is 0.
                    vol = outputControl.GetAudioOutputParameter().Volume;
                    // Worked example: the SDK holding 5000 gives 10000^0.5 = 100, and 10000 gives
                    // 10000. A set volume of 1 is stored as 0 by TranslateVol, so it reads back
                    // here as 0.
                    vol = (vol == 0) ? 0 : (int)Math.Round(Math.Pow(10000, vol / 10000.0));
                }
                catch (InvalidOperationException e)
                {
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Error = " + e.Message);
                }
                return vol;
            }

            set
            {
                // Runs on a queued task, and SetAudioSetting queues one more. The caller gets no
                // result and no exception; any failure is swallowed by the empty catch below or
                // logged in SetAudioSetting.
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            AudioOutputParameter param = new AudioOutputParameter();
                            // Stores the logarithmic form that the getter inverts. Example: 100
                            // becomes 5000 and 10000 stays 10000.
                            param.Volume = TranslateVol(value);
                            // Setting a volume always unmutes, because IsMute is forced to false
                            // in the same parameter block.
                            param.IsMute = false;
                            SetAudioSetting(param);
                        }
                        catch (Exception)
                        {
                        }
                    }
                );
            }
        }

        /// <summary>
        /// ミュートするか否か
        /// true  : ミュート
        /// false : 解除
        /// </summary>
        public bool IsMute
        {
            get
            {
                bool isMute = false;
                try
                {
                    isMute = outputControl.GetAudioOutputParameter().IsMute;
                }
                catch (InvalidOperationException e)
                {
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":Error = " + e.Message);
                }
                return isMute;
            }

            set
            {
                // Queued like the Volume setter. Any exception, including one from reading the
                // current volume, ends in the empty catch, and then nothing is sent.
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            AudioOutputParameter param = new AudioOutputParameter();
                            param.IsMute = value;
                            // The SDK's stored volume is already in its logarithmic form, so it is
                            // passed back unchanged without TranslateVol. This keeps the volume as
                            // it is while only the mute flag changes.
                            param.Volume = outputControl.GetAudioOutputParameter().Volume;
                            SetAudioSetting(param);
                        }
                        catch (Exception)
                        {
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 表示モード
        /// </summary>
        public VideoViewMode VideoWideMode
        {
            get
            {
                // No try here, unlike Volume and IsMute: an SDK exception reaches the caller. An
                // SDK mode other than WideZoom or Fit reads as Normal.
                return TranslateToViewMode(outputControl.GetVideoWideMode());
            }

            set
            {
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            // The inner catch logs InvalidOperationException at error level; the
                            // outer one silently drops every other exception, so the task never
                            // faults from here.
                            try
                            {
                                outputControl.SetVideoWideMode(TranslateToPxViewMode(value));
                            }
                            catch (InvalidOperationException e)
                            {
                                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                );
            }
        }
        
        /// <summary>
        /// その他設定（オーバーサンプリング設定）
        /// </summary>
        public int OverScan
        {
            get
            {
                // No try: an SDK exception reaches the caller. The value is passed through as the
                // SDK gives it.
                return outputControl.GetOverScan();
            }

            set
            {
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        // The requested value is logged before the SDK call, so the log shows the
                        // request even when the call fails.
                        logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + value);
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            // The value goes to the SDK unchecked; only InvalidOperationException
                            // is caught, and other exceptions are left to ExecuteStartNew.
                            outputControl.SetOverScan(value);
                        }
                        catch (InvalidOperationException e)
                        {
                            logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 音声コンポーネント一覧取得
        /// </summary>
        /// <returns>音声コンポーネント情報</returns>
        public IList<AudioComponentInfo> GetAudioComponents()
        {
            AudioComponent[] list = null;
            try
            {
                // If the SDK throws, list stays null and the method returns an empty list instead
                // of failing.
                list = outputControl.GetAudioComponentList();
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
            }
            IList<AudioComponentInfo> audioComponents = new List<AudioComponentInfo>();
            if (list != null)
            {
                // Each SDK component is copied field by field (tag, type, multilingual flag, main
                // flag) into a new AudioComponentInfo. The tag and type are logged for each one.
                list.ExecuteForEach(t =>
                {
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "  ComponentTag:" + t.ComponentTag);
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "  ComponentType:" + t.ComponentType);
                    AudioComponentInfo info = new AudioComponentInfo();
                    info.ComponentTag = t.ComponentTag;
                    info.ComponentType = t.ComponentType;
                    info.IsESMultilingual = t.IsESMultilingual;
                    info.IsMainComponent = t.IsMainComponent;
                    audioComponents.Add(info);
                });
            }
            // Logs how many components are returned; 0 can mean that the SDK has none or that the
            // SDK call failed.
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + audioComponents.Count);
            return audioComponents;
        }

        /// <summary>
        /// 音声コンポーネント設定
        /// </summary>
        /// <param name="audioComponentInfo">再生される音声コンポーネントタグ番号</param>
        public void SetAudioComponent(AudioComponentInfo audioComponentInfo)
        {
            // A null argument is silently ignored: no task is queued and nothing is logged.
            if (audioComponentInfo != null)
            {
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + audioComponentInfo.ComponentTag);
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            // Only the component tag reaches the SDK; the other fields of
                            // audioComponentInfo are not used. A tag the SDK rejects as out of
                            // range is logged, not thrown.
                            outputControl.SetAudioComponent(audioComponentInfo.ComponentTag);
                        }
                        catch (ArgumentOutOfRangeException e)
                        {
                            logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                        }
                        catch (InvalidOperationException e)
                        {
                            logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 映像コンポーネント一覧取得
        /// </summary>
        /// <returns>映像コンポーネント情報</returns>
        public IList<VideoComponentInfo> GetVideoComponents()
        {
            VideoComponent[] list = null;
            try
            {
                // On InvalidOperationException list stays null and an empty list is returned.
                list = outputControl.GetVideoComponentList();
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
            }
            IList<VideoComponentInfo> videoComponents = new List<VideoComponentInfo>();
            if (list != null)
            {
                list.ExecuteForEach(t =>
                {
                    // Only ComponentTag is copied; VideoComponentInfo gets no other data from the
                    // SDK here.
                    VideoComponentInfo info = new VideoComponentInfo();
                    info.ComponentTag = t.ComponentTag;
                    videoComponents.Add(info);
                });
            }
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + videoComponents.Count);
            return videoComponents;
        }

        /// <summary>
        /// 映像コンポーネント設定
        /// </summary>
        /// <param name="videoComponentInfo">再生される映像コンポーネントタグ番号</param>
        public void SetVideoComponent(VideoComponentInfo videoComponentInfo)
        {
            // Unlike SetAudioComponent, there is no null check. videoComponentInfo is first read
            // inside the queued task, so a null argument fails there, not on the caller's thread.
            Task.Factory.ExecuteStartNew
            (
                () =>
                {
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + videoComponentInfo.ComponentTag);
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    try
                    {
                        outputControl.SetVideoComponent(videoComponentInfo.ComponentTag);
                    }
                    catch (InvalidOperationException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                    }
                }
            );
        }

        /// <summary>
        /// 字幕コンポーネント一覧取得
        /// </summary>
        /// <returns>字幕コンポーネント情報</returns>
        public IList<LanguageInfo> GetSubtitleComponents()
        {
            IList<LanguageInfo> list = null;
            try
            {
                // CreateLanguageList turns a null SDK array into an empty list, so list is never
                // null after this try/catch.
                list = CreateLanguageList(outputControl.GetSelectableSubtitleList());
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                list = new List<LanguageInfo>();
            }
            // Logs the count at error level even on success, so these entries show up in
            // error-level logs whatever the outcome.
            logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + list.Count);
            return list;
        }

        /// <summary>
        /// 字幕コンポーネント設定
        /// </summary>
        /// <param name="subtitleComponentInfo">再生される字幕コンポーネントタグ番号</param>
        public void SetSubtitleComponent(bool isEnable, LanguageInfo subtitleComponentInfo)
        {
            using (MethodInOut mio = new MethodInOut("[PxVideoPlayerOutputController] SetSubtitleComponent({0}, {1})", isEnable, subtitleComponentInfo == null ? "<null>" : string.Format("Tag={0}, Code={1}", subtitleComponentInfo.Tag, subtitleComponentInfo.Code)))
            {
                // The setting is written on the caller's thread before the SDK call is queued, so
                // it reflects the request even if the SDK call later fails. Example: enabled with
                // the Primary tag gives 2, enabled with any other tag gives 1, and disabled gives
                // 0. With isEnable true and a null argument, reading Tag throws here.
                PxPlayerSettings.SubtitleTag.CurrentVal = isEnable ? (subtitleComponentInfo.Tag == LanguageTag.Primary ? 2 : 1) : 0;
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        using (MethodInOut taskMio = new MethodInOut("[PxVideoPlayerOutputController] SetSubtitleComponent - task"))
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            CaptionParameter param = new CaptionParameter();
                            param.EnableCaption = isEnable;
                            // The tag is read here even when isEnable is false. A null argument
                            // with isEnable false therefore passes the line above but fails inside
                            // the task.
                            param.LanguageTag = (int)subtitleComponentInfo.Tag;
                            try
                            {
                                // The MethodInOut scopes log entry and exit around the SDK call.
                                // sdkMio.Result is reached only when SetSubtitle returns normally.
                                using (MethodInOut sdkMio = new MethodInOut("[sdk] outputControl.SetSubtitle() [EnableCaption={0}, LanguageTag={1}]", param.EnableCaption, param.LanguageTag))
                                {
                                    outputControl.SetSubtitle(param);
                                    sdkMio.Result("");
                                }
                            }
                            catch (InvalidOperationException e)
                            {
                                // An InvalidOperationException is recorded on the task scope.
                                // Execution then goes on to the Result call below, so the scope
                                // gets both an error and a result.
                                taskMio.Error(e, null);
                            }
                            taskMio.Result("");
                        }
                    }
                );
                // Reached as soon as the task is queued, so the logged result says nothing about
                // whether the SDK call succeeded.
                mio.Result("");
            }
        }

        /// <summary>
        /// 文字スーパーコンポーネント一覧取得
        /// </summary>
        /// <returns>文字スーパーコンポーネント情報</returns>
        public IList<LanguageInfo> GetTextSuperComponents()
        {
            IList<LanguageInfo> list = null;
            try
            {
                // Same shape as GetSubtitleComponents: a failed or null SDK list gives an empty
                // list, never null.
                list = CreateLanguageList(outputControl.GetSelectableTextSuperList());
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                list = new List<LanguageInfo>();
            }
            // As for subtitles, the count is logged at error level on every call.
            logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + list.Count);
            return list;
        }

        /// <summary>
        /// 文字スーパーコンポーネント設定
        /// </summary>
        /// <param name="textSuperComponentInfo">再生される文字スーパーコンポーネントタグ番号</param>
        public void SetTextSuperComponent(bool isEnable, LanguageInfo textSuperComponentInfo)
        {
            using (MethodInOut mio = new MethodInOut("[PxVideoPlayerOutputController] SetTextSuperComponent({0}, {1})", isEnable, textSuperComponentInfo == null ? "<null>" : string.Format("Tag={0}, Code={1}", textSuperComponentInfo.Tag, textSuperComponentInfo.Code)))
            {
                // Same mapping as for subtitles, written to the text-super setting: 0 when
                // disabled, 2 for the Primary tag, and 1 for any other tag. It is written before
                // the SDK call and does not depend on its outcome.
                PxPlayerSettings.TextSuperTag.CurrentVal = isEnable ? (textSuperComponentInfo.Tag == LanguageTag.Primary ? 2 : 1) : 0;
                Task.Factory.ExecuteStartNew
                (
                    () =>
                    {
                        using (MethodInOut taskMio = new MethodInOut("[PxVideoPlayerOutputController] SetTextSuperComponent - task"))
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            CaptionParameter param = new CaptionParameter();
                            param.EnableCaption = isEnable;
                            // Read inside the task whatever isEnable is, so a null
                            // textSuperComponentInfo fails here when isEnable is false.
                            param.LanguageTag = (int)textSuperComponentInfo.Tag;
                            try
                            {
                                using (MethodInOut sdkMio = new MethodInOut("[sdk] outputControl.SetTextSuper() [EnableCaption={0}, LanguageTag={1}]", param.EnableCaption, param.LanguageTag))
                                {
                                    outputControl.SetTextSuper(param);
                                    sdkMio.Result("");
                                }
                            }
                            catch (InvalidOperationException e)
                            {
                                // The error is recorded on the task scope, and execution falls
                                // through to taskMio.Result as in SetSubtitleComponent.
                                taskMio.Error(e, null);
                            }
                            taskMio.Result("");
                        }
                    }
                );
                mio.Result("");
            }
        }

        /// <summary>
        /// デュアルモノラル音時の再生モードを設定する
        /// </summary>
        /// <param name="dualmono">設定モード</param>
        public void SetDualMono(DualMono dualmono)
        {
            Task.Factory.ExecuteStartNew
            (
                () =>
                {
                    // The enum name is joined straight to "is specified." with no space between
                    // them.
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + dualmono.ToString() + "is specified.");
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    try
                    {
                        // MONO1 maps to Higher, MONO2 to Lower and MONO1_MONO2 to HigherLower. Any
                        // other value makes no SDK call at all.
                        switch (dualmono)
                        {
                            case DualMono.MONO1: outputControl.SetDualMono(Pixela.DMx.Type.DualMono.Higher); break;
                            case DualMono.MONO2: outputControl.SetDualMono(Pixela.DMx.Type.DualMono.Lower); break;
                            case DualMono.MONO1_MONO2: outputControl.SetDualMono(Pixela.DMx.Type.DualMono.HigherLower); break;
                        }
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                    }
                    catch (InvalidOperationException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
                    }
                }
            );
        }

        /// <summary>
        /// デュアルモノラル音時の再生モードを取得
        /// </summary>
        /// <returns>設定モード</returns>
        public DualMono GetDualMono()
        {
            Pixela.DMx.Type.DualMono pxDualMono;
            try
            {
                pxDualMono = outputControl.GetDualMono();
                // An SDK value of Higher reads back as MONO1, Lower as MONO2 and HigherLower as
                // MONO1_MONO2, as SetDualMono maps them. Every other value reads back as MONO2.
                switch (pxDualMono)
                {
                    case Pixela.DMx.Type.DualMono.Higher: return DualMono.MONO1;
                    case Pixela.DMx.Type.DualMono.Lower: return DualMono.MONO2;
                    case Pixela.DMx.Type.DualMono.HigherLower: return DualMono.MONO1_MONO2;
                    default: return DualMono.MONO2;
                }
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + e.Message);
            }
            // Reached only when the SDK throws. The fallback is then MONO1, while an SDK value
            // outside the mapping yields MONO2 inside the switch.
            return DualMono.MONO1;
        }

        /// <summary>
        /// ビデオレンダラでの映像デコード動作を設定する。
        /// </summary>
        /// <param name="decodeMode">動作モード</param>
        public void SetVideoDecodeMode(VideoDecodeMode decodeMode)
        {
            Task.Factory.ExecuteStartNew
            (
                () =>
                {
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + decodeMode.ToString() + " is specified.");
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    try
                    {
                        // Only the two DXVA values reach the SDK; any other VideoDecodeMode is
                        // logged and then ignored.
                        switch (decodeMode)
                        {
                            case VideoDecodeMode.DxvaModeON:
                                outputControl.SetDxvaMode(DxvaMode.On);
                                break;

                            case VideoDecodeMode.DxvaModeOff:
                                outputControl.SetDxvaMode(DxvaMode.Off);
                                break;
                        }
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                    }
                    catch (InvalidOperationException e)
                    {
                        logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                    }
                }
            );
        }

        /// <summary>
        /// ビデオレンダラでの映像デコード動作を取得する。
        /// </summary>
        /// <returns>デコード動作</returns>
        public VideoDecodeMode GetVideoDecodeMode()
        {
            Pixela.DMx.Type.DxvaMode pxDxvaMode;
            try
            {
                pxDxvaMode = outputControl.GetDxvaMode();
                // Only On and Off map to a mode; any other SDK value falls through to the
                // DxvaModeOff return below.
                switch (pxDxvaMode)
                {
                    case Pixela.DMx.Type.DxvaMode.On: return VideoDecodeMode.DxvaModeON;
                    case Pixela.DMx.Type.DxvaMode.Off: return VideoDecodeMode.DxvaModeOff;
                }
            }
            catch (InvalidOperationException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
            }
            catch (ArgumentOutOfRangeException e)
            {
                logger.Err(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
            }
            // Covers both failures and unrecognised SDK values, so DXVA reads as off whenever its
            // state cannot be determined.
            return VideoDecodeMode.DxvaModeOff;
        }

        public void RepaintVideo()
        {
            // Queued like the setters, so the repaint happens after this call returns. It logs the
            // short type name, unlike most other members, which log the full name.
            Task.Factory.ExecuteStartNew
            (
                () =>
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    try
                    {
                        this.outputControl.RepaintVideo();
                    }
                    catch (InvalidOperationException e)
                    {
                        // MethodBase.GetCurrentMethod().ToString() logs the full method signature,
                        // not only its name.
                        logger.Err(this.GetType().Name + ":" + MethodBase.GetCurrentMethod().ToString() + ":" + e.Message);
                    }
                }
            );
        }
        #endregion IOutputController

        /// <summary>
        /// OBRINIX_VIDEO_PLAYER_SDKに渡す値に変換する
        /// VariableSDK_1.0_rev4_20130204.xls VALCHK[]行目
        /// </summary>
        /// <param name="val"></param>
        /// <returns>OBRINIX_VIDEO_PLAYER_SDK向けお直し値</returns>
        private static int TranslateVol(int val)
        {
            // Stays 0 when val is 0. This avoids Math.Log(0, 10000), which is negative infinity.
            double logVal = 0;

            if (val != 0)
            {
                // Maps 1..10000 onto 0..10000 on a log scale: log base 10000 of val, scaled by
                // 10000. Example: 100 gives 0.5 * 10000 = 5000, and 1 gives 0.
                logVal = (Math.Log(val, 10000) * 10000);
            }

            // The cast truncates: 50 gives 4247.4..., stored as 4247. The Volume getter rounds
            // 10000^0.4247 ≈ 49.99 back to 50.
            return ((int)logVal);
        }

        /// <summary>
        /// 言語リスト生成
        /// </summary>
        /// <param name="list">OBRINIX_VIDEO_PLAYER_SDK言語リスト</param>
        /// <returns>言語リスト</returns>
        private static List<LanguageInfo> CreateLanguageList(CaptionLanguage[] list)
        {
            // Always returns a new list. A null SDK array gives an empty list, which the two
            // Get...Components methods depend on to return a non-null result.
            List<LanguageInfo> components = new List<LanguageInfo>();
            if (list != null)
            {
                list.ExecuteForEach(t =>
                {
                    LanguageInfo comp = new LanguageInfo();
                    // Both fields are cast by number, so the SDK's integer tag and code values
                    // must match the LanguageTag and LanguageCode enum values. No check is made.
                    comp.Tag = (LanguageTag)t.LanguageTag;
                    comp.Code = (LanguageCode)t.LanguageCode;
                    components.Add(comp);
                });
            }
            return components;
        }

        /// <summary>
        /// OBRINIX_VIDEO_PLAYER_SDKに渡す値に変換する
        /// VariableSDK_1.0_rev4_20130204.xls VALCHK[]行目
        /// </summary>
        /// <param name="value">表示モード</param>
        /// <returns>変換後</returns>
        private VideoWideMode TranslateToPxViewMode(VideoViewMode value)
        {
            // Fill maps to the SDK's Fit, and WideZoom maps to WideZoom. Normal and any other
            // value map to Normal, and each choice is logged.
            switch (value)
            {
                case VideoViewMode.WideZoom:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = WideZoom");
                    return Pixela.DMx.Type.VideoWideMode.WideZoom;
                case VideoViewMode.Fill:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = Fit");
                    return Pixela.DMx.Type.VideoWideMode.Fit;
                default:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = Normal");
                    return Pixela.DMx.Type.VideoWideMode.Normal;
            }
        }

        /// <summary>
        /// VideoPlayerSDKのVideoWideModeを表示モードに変換する
        /// </summary>
        /// <param name="value">映像ワイドモード</param>
        /// <returns>変換後の表示モード</returns>
        private VideoViewMode TranslateToViewMode(VideoWideMode value)
        {
            // Inverse of TranslateToPxViewMode: Fit maps back to Fill. Normal and any unlisted SDK
            // value map to Normal, so a round trip keeps only these three modes.
            switch (value)
            {
                case Pixela.DMx.Type.VideoWideMode.WideZoom:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = WideZoom");
                    return VideoViewMode.WideZoom;
                case Pixela.DMx.Type.VideoWideMode.Fit:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = Fit");
                    return VideoViewMode.Fill;
                case Pixela.DMx.Type.VideoWideMode.Normal:
                default:
                    logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":" + "VideoWideMode = Normal");
                    return VideoViewMode.Normal;
            }
        }

        /// <summary>
        /// 音量設定。
        /// </summary>
        /// <param name="param">設定内容</param>
        private void SetAudioSetting(AudioOutputParameter param)
        {
            // Queues its own task even though both callers already run inside one. The SDK call is
            // therefore two tasks away from the property setter, and this code does nothing to
            // order successive volume and mute changes.
            Task.Factory.ExecuteStartNew
            (
                () =>
                {
                    logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + " Volume = " + param.Volume.ToString() + ", IsMute = " + param.IsMute.ToString());
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    try
                    {
                        // The whole parameter block is sent at once, so volume and mute are always
                        // written together. This is why the IsMute setter first reads the current
                        // volume.
                        outputControl.SetAudioOutputParameter(param);
                    }
                    catch (ArgumentNullException e)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                    }
                    catch (InvalidOperationException e)
                    {
                        logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":e.Message : " + e.Message);
                    }
                }
            );
        }
    }
}
