/*
 * Fetches an area's future programme ranking as XML from the configured host. It then reads, as
 * JSON from the same host, the provider named by the area and that provider's channels, and fills
 * in the service id and channel number of each ranked programme whose station name matches a
 * channel name. GetFutureRankingAsync runs this on a task and reports through
 * FutureRankingCompleted. The CancellationTokenSource it returns is what
 * CancelGetFutureRankingAsync acts on. Cancellation is checked only between the steps, not inside
 * the HTTP calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Obrinix.Common;
using Obrinix.Common.Explorer;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Explorer
{
    /// <summary>
    /// The future programme ranking of an area (FutureRankingResponse from the ranking service),
    /// each entry associated with its channel by station name in the metadata service's channel
    /// list of the area's provider. Both services are on the CloudServiceHost setting (this
    /// machine by default).
    /// </summary>
    public sealed class MfAssociateAgent : EventRaiserBase, IScheduleRankingAgent
    {
        /// <summary>
        /// Read once, in the static initializer, so a changed setting is seen only by a new
        /// process.
        /// </summary>
        private static readonly string host = RegistryUtility.ReadValueString(RegistryUtility.CloudServiceHost, "127.0.0.1:64260");

        public event EventHandler<AsyncEventWithDataArgs<IList<FuturePopularSchedule>>> FutureRankingCompleted;

        /// <summary>
        /// Starts the fetch; the handle is the CancellationTokenSource CancelGetFutureRankingAsync
        /// takes. FutureRankingCompleted is raised on the creating thread's context.
        /// </summary>
        public object GetFutureRankingAsync(string areaId)
        {
            var cts = new CancellationTokenSource();
            // The token is not given to StartNew, so a cancel made before the task starts still
            // runs the first download, then stops at the first check and reports cancelled.
            Task.Factory.StartNew(() =>
            {
                // Sets the culture on the pool thread before any parsing happens.
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                IList<FuturePopularSchedule> list = null;
                Exception error = null;
                try
                {
                    list = this.GetFutureRanking(areaId, cts.Token);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other failure is reported as the event's error, with a null list.
                    error = ex;
                }
                // Read from the source rather than from which exception was caught. A cancel that
                // arrives after the work finished therefore still reports cancelled and drops the
                // list.
                var cancelled = cts.IsCancellationRequested;
                this.FireEventOnUIContext(this.FutureRankingCompleted,
                    new AsyncEventWithDataArgs<IList<FuturePopularSchedule>>(cancelled ? null : list, error, cancelled));
            });
            // Returned at once, before the task has done any work.
            return cts;
        }

        public void CancelGetFutureRankingAsync(object handle)
        {
            // A handle that is not a CancellationTokenSource, null included, is ignored.
            var cts = handle as CancellationTokenSource;
            if (cts != null)
            {
                cts.Cancel();
            }
        }

        private IList<FuturePopularSchedule> GetFutureRanking(string areaId, CancellationToken token)
        {
            FutureRankingResponse ranking;
            // The area id is escaped for the query string; null becomes an empty area.
            var request = WebRequest.Create(string.Format("http://{0}/ranking/future.xml?area={1}", host, Uri.EscapeDataString(areaId ?? string.Empty)));
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                ranking = (FutureRankingResponse)new XmlSerializer(typeof(FutureRankingResponse)).Deserialize(stream);
            }
            token.ThrowIfCancellationRequested();

            var channels = this.GetAreaChannels(areaId);
            token.ThrowIfCancellationRequested();

            var list = new List<FuturePopularSchedule>();
            // A response without entries gives an empty list.
            foreach (var item in ranking.Ranking ?? new FutureRanking[0])
            {
                var schedule = new FuturePopularSchedule();
                schedule.Title = item.Prog != null ? item.Prog.Title : null;
                schedule.ChannelName = item.AnalogStationName;
                // Parsed with the invariant culture. An unparsable time throws, and the whole
                // fetch then fails with that error.
                schedule.StartDate = DateTime.Parse(item.StartedAt, CultureInfo.InvariantCulture);
                schedule.EndDate = DateTime.Parse(item.EndedAt, CultureInfo.InvariantCulture);
                int score;
                // A missing Popular or a non-numeric score gives 0: "87" gives 87, "n/a" gives 0.
                schedule.Score = item.Popular != null && int.TryParse(item.Popular.Score, out score) ? score : 0;
                // Every entry is marked TD, whatever its station.
                schedule.BroadcastingType = BroadcastingType.TD;
                // Exact, case-sensitive name match, and the first match wins. Without a match,
                // ServiceId and ChannelNum keep their defaults.
                var channel = channels.Find(c => c.name == item.AnalogStationName);
                if (channel != null)
                {
                    schedule.ServiceId = channel.serviceId;
                    int num;
                    // Text such as "012" gives 12; non-numeric text gives 0.
                    schedule.ChannelNum = int.TryParse(channel.num, out num) ? num : 0;
                }
                list.Add(schedule);
            }
            return list;
        }

        /// <summary>
        /// The channels of the provider named by the area id; empty when there is none.
        /// </summary>
        private List<MfChannel> GetAreaChannels(string areaId)
        {
            var providers = OBRINIXUtil.HttpJsonGetRequest<MfResponseProvider>(string.Format("http://{0}/v2/rest/tv/country/JPN/provider.json", host), 30000);
            // The area id is compared with the provider's name, not its id, and the first match
            // wins.
            var provider = providers != null && providers.items != null ? providers.items.Find(p => p.name == areaId) : null;
            if (provider == null)
            {
                return new List<MfChannel>();
            }
            var channels = OBRINIXUtil.HttpJsonGetRequest<MfResponseChannel>(string.Format("http://{0}/v2/rest/tv/provider/{1}/channel.json", host, provider.id), 30000);
            // Never returns null, so Find in GetFutureRanking needs no null check.
            return channels != null && channels.items != null ? channels.items : new List<MfChannel>();
        }
    }
}
