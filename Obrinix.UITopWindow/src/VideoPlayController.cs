using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Player;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// Drives the player (Obrinix.Data.Agent's, through the business layer) for the control bars: plays an item,
    /// pauses, seeks and sets the volume, and reports the player's status and, once a second while
    /// it plays, its position, length and volume.
    /// </summary>
    public class VideoPlayController
    {
        private IPlayerController _player;

        private readonly DispatcherTimer _timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };

        public VideoPlayController()
        {
            _timer.Tick += (s, e) => OnUpdate();
        }

        /// <summary>
        /// The callback types of the player's reports.
        /// </summary>
        public delegate void UpdatePlayerStatusHandler(Common.PlaybackStatus playerStatus);

        public delegate void DelSetAudioposition();

        public delegate void PlaybackConditionNotify(Common.PlaybackCondition condition);

        /// <summary>
        /// Carries status, position, length, formatted time and volume in one call.
        /// </summary>
        public delegate void Update(Common.PlaybackStatus status, long position, long length, string time, int volume);

        /// <summary>
        /// The player's status, on the UI thread.
        /// </summary>
        public event UpdatePlayerStatusHandler PlayerStatusChanged;

        public event Update Updated;

        /// <summary>
        /// What plays now (a Record or a Channel); null before the first play.
        /// </summary>
        public PlayableInformation Item { get; private set; }

        /// <summary>
        /// The player the TV plugin built; it is rebuilt after a player error.
        /// </summary>
        public IPlayerController Player
        {
            get { return _player; }
            set
            {
                if (_player != null)
                {
                    _player.PlaybackStatusChanged -= OnPlaybackStatusChanged;
                }
                _player = value;
                _player.PlaybackStatusChanged += OnPlaybackStatusChanged;
            }
        }

        public void Play(PlayableInformation item, long position)
        {
            Item = item;
            _player.Play(item, position, ContentQuality.High);
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
            if (_player != null && _player.IsPlaying)
            {
                _player.Stop();
            }
        }

        public void PlayOrPause()
        {
            if (PlaybackStatus.Pause == _player.Status)
            {
                _player.Resume();
            }
            else
            {
                _player.Pause();
            }
        }

        public void Seek(long position)
        {
            if (_player.CanSeek)
            {
                _player.Seek(Math.Max(0, Math.Min(position, _player.Duration)));
            }
        }

        /// <summary>
        /// Fast forward or back at the fastest step rate the player takes (±120).
        /// </summary>
        public void Fast(bool forward)
        {
            if (forward)
            {
                _player.FF(120);
            }
            else
            {
                _player.FR(-120);
            }
        }

        public void SetVolume(int volume)
        {
            if (_player != null && _player.OutputController != null)
            {
                _player.OutputController.Volume = volume;
            }
        }

        private void OnPlaybackStatusChanged(object sender, AsyncEventWithDataArgs<PlaybackStatus> e)
        {
            Task.Factory.ExecuteOnUIContext(() =>
            {
                if (PlayerStatusChanged != null)
                {
                    PlayerStatusChanged(e.Data);
                }
                OnUpdate();
            }, DispatcherPriority.Normal);
        }

        private void OnUpdate()
        {
            if (_player == null || Updated == null)
            {
                return;
            }
            long position = Math.Max(0, _player.CurrentPosition);
            string time = string.Format("{0:hh\\:mm\\:ss} / {1:hh\\:mm\\:ss}", TimeSpan.FromMilliseconds(position), TimeSpan.FromMilliseconds(_player.Duration));
            Updated(_player.Status, position, _player.Duration, time, (_player.OutputController == null) ? 0 : _player.OutputController.Volume);
        }
    }
}
