/*
 * Reads and writes remembered screen settings through the application setting store of the
 * business factory, one typed record per setting. Each getter asks the store for just its own
 * record type and falls back to a default when nothing comes back. Each setter saves a new record
 * built from its argument alone.
 */
using System;
using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Keeps what the screens remember between runs (guide zoom and broadcast tab, exploration
    /// state, last played channel, scene search step, video list mode, the network adapter the
    /// devices were found on) in the application settings store, one record per type.
    /// </summary>
    public class ProgramInfoSaver
    {
        private static readonly ProgramInfoSaver instance = new ProgramInfoSaver();

        private ProgramInfoSaver()
        {
        }

        public static ProgramInfoSaver Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Asks the store for a one-type list and looks that type up in the returned map. A null
        /// map, a missing key or a value of another type all give null.
        /// </summary>
        private static T Load<T>() where T : class
        {
            var loaded = BusinessFactoryGetter.Instance.ApplicationSetting.Load(new List<Type>() { typeof(T) });
            object value;
            return (loaded != null && loaded.TryGetValue(typeof(T), out value)) ? value as T : null;
        }

        /// <summary>
        /// Wraps the single record in a list, the form the store's Save takes.
        /// </summary>
        private static void Save(object value)
        {
            BusinessFactoryGetter.Instance.ApplicationSetting.Save(new List<object>() { value });
        }

        public int GetEPGZoom()
        {
            var zoom = Load<EPGZoom>();
            // With no stored zoom the result is 0.
            return (zoom != null) ? zoom.ZoomType : 0;
        }

        public void UpdateEPGZoom(int zoomType)
        {
            Save(new EPGZoom() { ZoomType = zoomType });
        }

        public bool GetExploreFirst()
        {
            var first = Load<ExploreFirst>();
            // With no stored record the exploration counts as a first visit, so the result is
            // true.
            return (first == null) || first.IsFirst;
        }

        public void UpdateExploreFirst(bool isFirst)
        {
            Save(new ExploreFirst() { IsFirst = isFirst });
        }

        public GuideTansakuStatus GetGuideTansakuStatus()
        {
            // Returns a new default object instead of null, as GetLastPlayChannelInfo does, so
            // callers can read its fields without a null check.
            return Load<GuideTansakuStatus>() ?? new GuideTansakuStatus();
        }

        public LastPlayContentInfo GetLastPlayChannelInfo()
        {
            return Load<LastPlayContentInfo>() ?? new LastPlayContentInfo();
        }

        public NicIpAddress GetNicIpAddress()
        {
            // Unlike the other getters, this one passes null through when no adapter was stored.
            return Load<NicIpAddress>();
        }

        public void SetNicIpAddress(string ipAddress)
        {
            Save(new NicIpAddress() { IpAddress = ipAddress });
        }

        public TimeSpanLevel GetSceneSearchTimeSpanLevel()
        {
            var level = Load<SceneSearchTimeSpanLevel>();
            // With no stored level, the result is the enum's zero value.
            return (level != null) ? level.SpanLevel : default(TimeSpanLevel);
        }

        public void UpdateTimeSpanLevel(TimeSpanLevel level)
        {
            Save(new SceneSearchTimeSpanLevel() { SpanLevel = level });
        }

        public void SetVideoPluginStartupMode(bool isGroupMode)
        {
            Save(new VideoPluginStartupMode() { IsGroupMode = isGroupMode });
        }

        public void UpdateEPGLastBroadcastType(EPGCurrentBroadcastingType type)
        {
            Save(new EPGLastBroadcast() { LastBroadcastingType = type.broadcastingType });
        }

        public void UpdateEPGLastGuideBroadcastType(EPGCurrentGuideBroadcastingType type)
        {
            Save(new EPGLastGuideBroadcast() { LastGuideBroadcastingType = type.guideBroadcastingType });
        }
    }

}
