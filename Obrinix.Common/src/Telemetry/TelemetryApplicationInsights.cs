/*
 * Sends events and page views through an Application Insights client, building each item from
 * layers merged in a fixed order. Fill copies the shared global properties and metrics, then this
 * instance's Properties, then the call's own properties and metrics, so a later layer overwrites
 * an earlier one that has the same key. The key and value overloads sort each pair into a property
 * or a metric through Add, and the trigger overloads add the trigger as the "Trigger" property.
 * SetGloblExceptionMetric writes static counts of TelemetryFactoryApplicationInsights, not state
 * of this instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace Obrinix.Common.Telemetry
{
    /// <summary>
    /// ITelemetry sent through the Application Insights client. The global properties and metrics
    /// (kept by TelemetryFactoryApplicationInsights under its lock) go with every item.
    /// </summary>
    internal class TelemetryApplicationInsights : ITelemetry
    {
        /// <summary>
        /// These three are shared with other instances; the two dictionaries are read only while
        /// holding globalSyncObj.
        /// </summary>
        private readonly object globalSyncObj;
        private readonly Dictionary<string, string> globalProperties;
        private readonly Dictionary<string, double> globalMetrics;
        private readonly TelemetryClient client = new TelemetryClient();

        public TelemetryApplicationInsights(object globalSyncObj, Dictionary<string, string> globalProperties,
            Dictionary<string, double> globalMetrics, IDictionary<string, string> properties)
        {
            this.globalSyncObj = globalSyncObj;
            this.globalProperties = globalProperties;
            this.globalMetrics = globalMetrics;
            // A null argument becomes an empty dictionary, so Fill can always loop over it.
            this.Properties = properties ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Properties { get; private set; }

        public void TrackEvent(string eventName, TriggerType trigger, string key1 = null, object value1 = null, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null)
        {
            var properties = new Dictionary<string, string>();
            var metrics = new Dictionary<string, double>();
            // The trigger is set before the pairs, so a pair keyed "Trigger" with a text value
            // replaces it.
            properties["Trigger"] = trigger.ToString();
            Add(properties, metrics, key1, value1, key2, value2, key3, value3, key4, value4);
            this.TrackEvent(eventName, properties, metrics);
        }

        public void TrackEvent(string eventName, string key1, object value1, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null)
        {
            var properties = new Dictionary<string, string>();
            var metrics = new Dictionary<string, double>();
            Add(properties, metrics, key1, value1, key2, value2, key3, value3, key4, value4);
            this.TrackEvent(eventName, properties, metrics);
        }

        public void TrackEvent(string eventName, TriggerType trigger, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            // The properties are copied so the caller's dictionary is not changed; the trigger
            // then overwrites any "Trigger" the caller already put in it.
            var all = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            all["Trigger"] = trigger.ToString();
            this.TrackEvent(eventName, all, metrics);
        }

        public void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            var item = new EventTelemetry(eventName);
            this.Fill(item.Properties, item.Metrics, properties, metrics);
            this.client.TrackEvent(item);
        }

        public void TrackPageView(string pageName, TimeSpan duration, string key1 = null, object value1 = null, string key2 = null, object value2 = null,
            string key3 = null, object value3 = null, string key4 = null, object value4 = null)
        {
            var properties = new Dictionary<string, string>();
            var metrics = new Dictionary<string, double>();
            Add(properties, metrics, key1, value1, key2, value2, key3, value3, key4, value4);
            var item = new PageViewTelemetry(pageName) { Duration = duration };
            this.Fill(item.Properties, item.Metrics, properties, metrics);
            this.client.TrackPageView(item);
        }

        public void SetGloblExceptionMetric(ExceptionMetricType type, double value)
        {
            // Types not listed here are ignored.
            switch (type)
            {
                case ExceptionMetricType.VideoCount:
                    TelemetryFactoryApplicationInsights._videoListCount = value;
                    break;
                case ExceptionMetricType.ThumbnailCacheCount:
                    TelemetryFactoryApplicationInsights._thumbnailCacheCount = value;
                    break;
                case ExceptionMetricType.ThumbnailCacheSize:
                    TelemetryFactoryApplicationInsights._thumbnailCacheSize = value;
                    break;
            }
        }

        private static void Add(IDictionary<string, string> properties, IDictionary<string, double> metrics, params object[] pairs)
        {
            // Pairs are read two at a time, and a pair with a null key is skipped. For example,
            // "Count", 3 becomes metrics["Count"] = 3.0, while "Name", null becomes an empty
            // string in properties["Name"], because Convert.ToString returns that for null.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                var key = pairs[i] as string;
                var value = pairs[i + 1];
                if (key == null)
                {
                    continue;
                }
                // Only these seven numeric types become metrics; other types, such as decimal or
                // byte, are sent as text.
                if (value is double || value is float || value is int || value is long || value is uint || value is ulong || value is short)
                {
                    metrics[key] = Convert.ToDouble(value);
                }
                else
                {
                    properties[key] = Convert.ToString(value);
                }
            }
        }

        private void Fill(IDictionary<string, string> toProperties, IDictionary<string, double> toMetrics,
            IDictionary<string, string> properties, IDictionary<string, double> metrics)
        {
            // The lock covers only the copy of the globals, so the rest of the merge and the send
            // run without it.
            lock (this.globalSyncObj)
            {
                foreach (var pair in this.globalProperties) toProperties[pair.Key] = pair.Value;
                foreach (var pair in this.globalMetrics) toMetrics[pair.Key] = pair.Value;
            }
            foreach (var pair in this.Properties) toProperties[pair.Key] = pair.Value;
            if (properties != null) foreach (var pair in properties) toProperties[pair.Key] = pair.Value;
            if (metrics != null) foreach (var pair in metrics) toMetrics[pair.Key] = pair.Value;
        }
    }
}
