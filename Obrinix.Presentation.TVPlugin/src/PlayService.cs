using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Player;

namespace Obrinix.Presentation.TVPlugin
{
    /// <summary>
    /// Wraps one player created by the business layer, exposing its controller and its video panel.
    /// </summary>
    public class PlayService
    {
        private string strUDN;
        public string StrUDN
        {
            get { return strUDN; }
            set { strUDN = value; }
        }     
        private IPlayerController _PlayerController;
        public IPlayerController PlayerController
        {
            get { return _PlayerController; }            
        }
        private UserControl _PlayPanel;

        /// <summary>
        /// 视频播放面板
        /// </summary>
        public UserControl PlayPanel
        {
            get { return _PlayPanel; }
        }
        private IPlayerService _PlayServiceInstance;
        public IPlayerService PlayServiceInstance
        {
            get
            {
                return _PlayServiceInstance;
            }            
        }
        public PlayService() 
        {
            // If CreatePlayer returns null, PlayerController and PlayPanel stay null. Initialize,
            // UnInitialize and any use of PlayPanel then throw.
            _PlayServiceInstance = BusinessFactoryGetter.Instance.PlayerManagement.CreatePlayer();
            if (_PlayServiceInstance != null)
            {
                _PlayerController = _PlayServiceInstance.PlayerController;
                _PlayPanel = _PlayServiceInstance.VideoControl;
            }         
        }
        public void Initialize()
        {           
            // Audio mode is DOLBY only for YES (the sheet's AAC). Any other value, including the
            // PCM default when the setting is not written, gives DTS.
            AppSettingVoiceFormatEnum enVoiceFormat = AppSettingVoiceFormatEnum.All;
            AppSettingMgr.GetInstance().GetAppSettingVoiceFormat(out enVoiceFormat);         
            //不开D3D
            bool bValue=false;
            AppSettingMgr.GetInstance().GetAppSettingDXVAValue(out bValue);
            // When the DXVA setting is true (also its default), Vmr9 decoding is used. Otherwise
            // software decoding is used.
            if (true == bValue)
            {                 
                _PlayerController.Initialize(VideoDecodeMode.Vmr9, (enVoiceFormat == AppSettingVoiceFormatEnum.YES) ? AudioDecodeMode.DOLBY : AudioDecodeMode.DTS, IsHightQuality());          
            }
            else
            {
                _PlayerController.Initialize(VideoDecodeMode.Software, (enVoiceFormat == AppSettingVoiceFormatEnum.YES) ? AudioDecodeMode.DOLBY : AudioDecodeMode.DTS, IsHightQuality());
            }           
        }
        public void UnInitialize() 
        {
            _PlayerController.UnInitialize();
        }
        /// <summary>
        /// 是否为高清
        /// </summary>
        /// <returns></returns>
        public Ildb IsHightQuality()
        {
            Ildb result = Ildb.Normal;
            // Only YES (the sheet's High) gives HiRes. Any other value gives Normal; with nothing
            // stored the setting manager gives High except on a lower-spec PC.
            AppSettingAudioQualityEnum viewQuality = AppSettingAudioQualityEnum.YES;
            AppSettingMgr.GetInstance().GetAppSettingViewQuality(out viewQuality);
            if (viewQuality == AppSettingAudioQualityEnum.YES)
            {
                result = Ildb.HiRes;
            }
            else
            {
                result = Ildb.Normal;
            }
            return result;
        }
    }
}
