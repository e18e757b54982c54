using System;
using System.Collections.Generic;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// The application's telemetry: events and page views with their properties (text) and
    /// metrics (numbers). A value that is a number is sent as a metric, any other as a property;
    /// a pair whose key is null is left out.
    /// </summary>
    public interface ITelemetry
    {
        /// <summary>
        /// Properties sent with every event and page view of this instance.
        /// </summary>
        IDictionary<string, string> Properties { get; }

        void TrackEvent(string eventName, TriggerType trigger, string key1 = null, object value1 = null, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null);

        void TrackEvent(string eventName, string key1, object value1, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null);

        void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics);

        void TrackEvent(string eventName, TriggerType trigger, IDictionary<string, string> properties, IDictionary<string, double> metrics);

        void TrackPageView(string pageName, TimeSpan duration, string key1 = null, object value1 = null, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null);

        /// <summary>
        /// Keeps a count that is sent with every exception report.
        /// </summary>
        void SetGloblExceptionMetric(ExceptionMetricType type, double value);
    }
}
