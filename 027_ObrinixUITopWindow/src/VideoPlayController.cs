namespace Obrinix.UITopWindow
{
    public class VideoPlayController
    {
        public VideoPlayController()
        {

        }

        /// <summary>
        /// Callback types only; this class holds no state or handlers.
        /// </summary>
        public delegate void UpdatePlayerStatusHandler(Common.PlaybackStatus playerStatus);

        public delegate void DelSetAudioposition();

        public delegate void PlaybackConditionNotify(Common.PlaybackCondition condition);

        /// <summary>
        /// Carries status, position, length, formatted time and volume in one call.
        /// </summary>
        public delegate void Update(Common.PlaybackStatus status, long position, long length, string time, int volume);
    }
}
