/*
 * Fetches chapter data for a recording from a device and reports it through the
 * GetChapterCompleted event. GetChapterAsync gets a pass-through agent from the device, subscribes
 * to its completion, then sends a chapter-data request built from the record's id. The completion
 * handler casts the returned data to Chapter and raises the event. Errors thrown while setting up
 * or sending the request are logged and reported through the same event.
 */
using System;
using System.Collections.ObjectModel;

using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    class BdrChapterAgent : EventRaiserBase, IChapterAgent
    {
        /// <summary>
        /// Device whose pass-through agent carries each chapter request; set by the constructor.
        /// </summary>
        IDevice device;

        public BdrChapterAgent(IDevice device, IThumbnailMapDecoder thumbnialmapDecoder = null, INvrChapterDecoder chpDecoder = null)
        {
            this.device = device;
        }

        public event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;

#pragma warning disable 067
        public event EventHandler<AsyncEventWithNoDataArgs> SaveChapterCompleted;
#pragma warning restore 067

        public void GetChapterAsync(Record record)
        {
            using (MethodInOut inout = new MethodInOut("[{0}][BdrChapterAgent] GetChapterAsync({1})",
                                                          device != null && device.Properties != null ? device.Properties.Name : "unknown",
                                                          record != null ? record.title : "null"))
            {
                try
                {
                    var request = device.CreatePassThroughAgent();
                    // The handler is attached before ProcessAsync runs, so a completion raised
                    // during that call still reaches subscribers.
                    request.Completed += (o, e) =>
                    {
                        using (MethodInOut inOut = new MethodInOut("[{0}][BdrChapterAgent] GetChapterAsync({1}) - Completed",
                                                               device != null && device.Properties != null ? device.Properties.Name : "unknown",
                                                               record != null ? record.title : "null"))
                        {
                            // A null e.Data casts to a null Chapter, so subscribers must check
                            // both Data and Error.
                            FireEvent(GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>((Chapter)e.Data, e.Error));

                            inOut.Result(string.Format("chapter num={0}, error={1}",
                                         (e.Data != null && ((Chapter)e.Data).Collection != null) ? ((Chapter)e.Data).Collection.Count.ToString() : "null",
                                         e.Error != null ? e.Error.ToString() : "null"));
                        }
                    };

                    // A null record fails here on record.id, and the catch below reports that
                    // exception through the event.
                    request.ProcessAsync(new RecordContentChpDataRequest(record.id, 0, 0), record);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfo(string.Format("[{0}][BdrChapterAgent] GetChapterAsync({1}) Exception! {2}",
                                                      device != null && device.Properties != null ? device.Properties.Name : "unknown",
                                                      record != null ? record.title : "null",
                                                      ex));

                    // On failure, subscribers get a Chapter built from the record, never a null
                    // Data, together with the exception.
                    FireEvent(GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(new Chapter(record, null), ex));
                }

                // The outer log records an empty result on both paths, because the chapter count
                // is logged in the completion handler.
                inout.Result("");
            }
        }

        public void SaveChapterAsync(string moveObjId, Chapter chp)
        {
            throw new NotImplementedException();
        }

        public void DeleteChapterAsync(Record record)
        {
            throw new NotImplementedException();
        }
    }
}
