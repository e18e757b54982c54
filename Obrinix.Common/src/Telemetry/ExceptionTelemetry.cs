/*
 * Lists the telemetry metric kinds and the ways a user action can be triggered.
 */
using Microsoft.ApplicationInsights;

namespace Obrinix.Common.Telemetry
{
    public enum ExceptionMetricType
    {
        VideoCount, ThumbnailCacheCount, ThumbnailCacheSize
    }

    public enum TriggerType
    {
        /// <summary>
        /// None is 0 and the rest count up from it, so Key is 1 and View is 17.
        /// </summary>
        None = 0, Key, ContextMenu, Click, Tap, Flick, Other,
        Auto, Bubble, Button, Event, Interact, Internal, Manual, RightClick, RightClickMenu, ShortcutKey, View
    }
}
