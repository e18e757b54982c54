/*
 * Decides whether schedule-dialog commands may run for a programme guide item or a channel. Each
 * static method returns a bool and logs its argument and outcome through a PfCheckInOut scope.
 * Each method that reads devices gets the device manager from the shared common factory instance,
 * so results depend on which devices are connected and on the main device's clock at call time.
 * CanExecuteForEpgItemCommon is the shared gate: the program-info, delete and create/modify checks
 * call it first unless execCanExecCommon is false. They then add their own conditions, such as a
 * readable device time, an existing schedule or a suitable connected schedule-capable device.
 */
using System;
using System.Linq;
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// CanExecCommon
    /// </summary>
    public class CanExecCommon
    {
        /// <summary>
        /// Returns false for null. Any other item passes unless it is GuideAudio, which also needs
        /// at least one AC300 device in AllDeviceCollection that the device manager reports as
        /// connected. A null result from FindMatched is treated as no such device.
        /// </summary>
        static public bool CanExecuteForEpgItemCommon(EPGItem epgItem)
        {
            // The log scope is opened before any check, so the argument is recorded even for a
            // null item, shown as the literal text null.
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecuteForEpgItemCommon({0})",
                (null == epgItem) ? "null" : epgItem.Title))
            {
                bool retVal = false;

                if (null != epgItem)
                {
                    retVal = true;
                    if (BroadcastingType.GuideAudio == epgItem.BroadcastingType)
                    {
                        IDeviceManager dm =
                            ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        DeviceService ds = dm.AllDeviceCollection.FindMatched((t) =>
                        {
                            if ((t.Properties.DeviceType != DeviceType.AC300) ||
                                (dm.IsConnected(t) == false))
                            {
                                return (false);
                            }

                            return (true);
                        });

                        if (null == ds)
                        {
                            retVal = false;
                        }
                    }
                }

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }

        /// <summary>
        /// Succeeds when the item is non-null, passes the common gate (or the gate is skipped) and
        /// the main device returns a real time. DateTime.MinValue from GetDeviceTime is treated as
        /// the clock being unavailable.
        /// </summary>
        static public bool CanExecuteProgramInfo(EPGItem epgItem,
            bool execCanExecCommon = true)
        {
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecuteProgramInfo({0})",
                (null == epgItem) ? "null" : epgItem.Title))
            {
                bool retVal = false;

                if (null != epgItem)
                {
                    // Passing execCanExecCommon as false skips the common gate, so a caller that
                    // has already run it avoids repeating the device lookup.
                    if ((false == execCanExecCommon) ||
                        (true == CanExecCommon.CanExecuteForEpgItemCommon(epgItem)))
                    {
                        IDeviceManager dm =
                                    ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        DateTime now = dm.GetDeviceTime(dm.MainDevice);
                        retVal = (now != DateTime.MinValue);
                    }
                }

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }

        static public bool CanExecuteDeleteSchedule(EPGItem epgItem,
            bool withoutTimeSchedule = true, bool execCanExecCommon = true)
        {
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecuteDeleteSchedule({0})",
                (null == epgItem) ? "null" : epgItem.Title))
            {
                bool retVal = false;

                if (null != epgItem)
                {
                    if ((false == execCanExecCommon) ||
                        (true == CanExecCommon.CanExecuteForEpgItemCommon(epgItem)))
                    {
                        // The outcome is whatever ScheduleCommon.IsExistsTargetSchedule reports
                        // for this item with true as its second argument; no device or time check
                        // is made here.
                        retVal = ScheduleCommon.IsExistsTargetSchedule(epgItem, true);
                    }
                }

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }

        /// <summary>
        /// Needs a readable main-device time earlier than the item's EndDate, then a connected
        /// device with IsScheduleSupport whose type suits the broadcast: AC300 for GuideAudio
        /// items, and anything but AC300 otherwise. For example, a GuideAudio item with only
        /// non-AC300 schedule-capable devices connected returns false, as does any item whose
        /// EndDate is at or before the device time.
        /// </summary>
        static public bool CanExecuteCreateOrModifySchedule(EPGItem epgItem,
            bool withoutTimeSchedule = true, bool execCanExecCommon = true)
        {
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecuteCreateOrModifySchedule({0})",
                (null == epgItem) ? "null" : epgItem.Title))
            {
                bool retVal = false;

                if (null != epgItem)
                {
                    if ((false == execCanExecCommon) ||
                        (true == CanExecCommon.CanExecuteForEpgItemCommon(epgItem)))
                    {
                        IDeviceManager dm =
                            ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        DateTime now = dm.GetDeviceTime(dm.MainDevice);

                        if ((now != DateTime.MinValue) &&
                            (now < epgItem.EndDate))
                        {
                            var dsl = dm.AllDeviceCollection.FindMatchedAll((t) =>
                            {
                                if ((false == t.Properties.IsScheduleSupport) ||
                                    (dm.IsConnected(t) == false))
                                {
                                    return (false);
                                }

                                return (true);
                            });

                            if (null != dsl)
                            {
                                // The first device that meets the type rule is enough; a null from
                                // FirstOrDefault means no suitable device.
                                var contact = dsl.FirstOrDefault((t) =>
                                {
                                    if (epgItem.BroadcastingType == BroadcastingType.GuideAudio)
                                    {                                        
                                        if (DeviceType.AC300 != t.Properties.DeviceType)
                                        {
                                            return (false);
                                        }
                                    }
                                    else
                                    {
                                        if (DeviceType.AC300 == t.Properties.DeviceType)
                                        {
                                            return (false);
                                        }
                                    }

                                    return (true);
                                });

                                if (null != contact)
                                {
                                    retVal = true;
                                }
                            }
                        }
                    }
                }

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }

        static public bool CanExecutePlayChannel(ChannelItem chItem)
        {
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecutePlayChannel({0})",
                (null == chItem) ? "null" :
                    string.Format("[{0}, {1}]", chItem.broadcastingType, chItem.ChannelNumber)))
            {
                bool retVal = false;

                retVal = true;

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }

        /// <summary>
        /// Only the time window is checked here. With isCheckTime false the result is true for any
        /// non-null item; otherwise the main device time must be known and fall between StartDate
        /// inclusive and EndDate exclusive. For example, for a 20:00–21:00 item, a device time of
        /// 20:00 passes and 21:00 fails.
        /// </summary>
        static public bool CanExecutePlayChannel(EPGItem epgItem,
            bool isCheckTime = true, bool execCanExecCommon = true)
        {
            using (var pfcio = new PfCheckInOut(
                "[CanExecCommon] CanExecutePlayChannel({0}, {1}, {2})",
                (null == epgItem) ? "null" : epgItem.Title, isCheckTime, execCanExecCommon))
            {
                bool retVal = false;

                if (null != epgItem)
                {
                    IDeviceManager dm =
                        ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                    // checkTimeResult starts true when no check is wanted, so the time block below
                    // runs only when isCheckTime is true.
                    bool checkTimeResult = (true == isCheckTime) ? false : true;

                    if (false == checkTimeResult)
                    {
                        DateTime now = dm.GetDeviceTime(dm.MainDevice);

                        checkTimeResult = (now != DateTime.MinValue) && 
                            (epgItem.StartDate <= now) && (now < epgItem.EndDate);
                    }

                    if (true == checkTimeResult)
                    {
                        retVal = true;
                    }
                }

                pfcio.Result(retVal.ToString());
                return (retVal);
            }
        }
    }
}
