/*
 * Supplies the comparers that order recorded videos (ObrinixRecord) and recording schedules
 * (ObrinixRecordingSchedule) when a list is sorted. The video comparers come in pairs: a
 * non-generic IComparer that casts its object arguments with as, and a generic
 * IComparer<ObrinixRecord> that applies the same rules to typed records. Both first push null
 * entries, and entries with a null Record, to the end. They then rank by one field and pass ties
 * to CompareCommon helpers, mostly the descending start-date one. Most schedule comparers treat a
 * null schedule as equal, and they break ties through CompareCommon start-time or title helpers.
 * The storage comparers query the shared ObrinixPCommonFactory device manager on every comparison,
 * so their result depends on which devices it knows at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoContainerSizeDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// OBRINIX Video Container Size Descending Sort Compare T For Group
        /// </summary>
        /// <param name="obrinixRecordx">[IN] Object obrinixRecordx</param>
        /// <param name="obrinixRecordy">[IN] Object obrinixRecordy</param>
        /// <returns></returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // These are the sort keys for the two sides. Each is GroupSize when that is non-zero.
            // Otherwise it is the record's own containerSize.main plus containerSize.mobile, or 0
            // when the record is still recording or has no containerSize. Example: GroupSize 0
            // with main 300 and mobile 20 gives a key of 320.
            double groupXsize, groupYsize;
            // A null argument sorts after any non-null one. Two nulls compare as 0, a null x
            // returns 1 so x moves later, and a null y returns -1. The checks on Record below
            // repeat this rule one level down.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            // A record whose Record is null also sorts after every record that has one. Because of
            // this check, the size reads further down never touch a null Record.
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            groupXsize = 0;
            // A non-zero GroupSize takes priority over the record's own sizes. The record's
            // containerSize is consulted only when GroupSize is exactly 0.
            if (obrinixRecordx.GroupSize != 0)
            {
                groupXsize = obrinixRecordx.GroupSize;
            }
            else
            {
                // A record that is still recording contributes 0, as does one with no
                // containerSize, so it lands after every record with a positive size.
                if (obrinixRecordx.Record.recordingFlag != (int)RecordingFlag.RECORDING)
                {
                    if (null != obrinixRecordx.Record.containerSize)
                    {
                        groupXsize = obrinixRecordx.Record.containerSize.main +
                         obrinixRecordx.Record.containerSize.mobile;
                    }
                }
            }
            // The key for y is computed by the same rule as for x, so both sides are measured the
            // same way before the comparison.
            groupYsize = 0;
            if (obrinixRecordy.GroupSize != 0)
            {
                groupYsize = obrinixRecordy.GroupSize;
            }
            else
            {
                if (obrinixRecordy.Record.recordingFlag != (int)RecordingFlag.RECORDING)
                {
                    if (null != obrinixRecordy.Record.containerSize)
                    {
                        groupYsize = obrinixRecordy.Record.containerSize.main +
                             obrinixRecordy.Record.containerSize.mobile;
                    }
                }
            }

            // The larger size sorts first: x 500 against y 320 returns -1, and x 320 against y 500
            // returns 1. Equal sizes, including two zeros, return 0 with no further key, so their
            // relative order is not defined by this comparer.
            if (groupXsize > groupYsize)
            {
                return -1;
            }
            if (groupXsize < groupYsize)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoQualityDescendingSortCompare : IComparer
    {
        /// <summary>
        /// Compare two ObrinixRecord object videoQuality
        /// </summary>
        /// <param name="x">IN: ObrinixRecord object</param>
        /// <param name="y">IN: ObrinixRecord object</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // The as casts turn any argument that is not an ObrinixRecord into null. Such objects
            // fall into the null handling below and sort to the end instead of causing an
            // exception.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            // A record with a null Record sorts after one that has a Record, so the quality reads
            // below always have a Record to read.
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }

            // Records whose quality equals VideoQuality.NRT go after every other record. Two NRT
            // records are ordered by CompareCommon.VideoStartDateTimeDescendingSortCompare. This
            // method passes that helper the original objects x and y, not the cast records.
            if (obrinixRecordx.Record.quality == (int)VideoQuality.NRT)
            {
                if (obrinixRecordy.Record.quality == (int)VideoQuality.NRT)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // x is not NRT on this branch, so an NRT y sorts after it. Two non-NRT records go
                // on to the priority comparison.
                if (obrinixRecordy.Record.quality == (int)VideoQuality.NRT)
                {
                    return -1;
                }
            }

            // A higher value from GetObrinixRecordProrioty sorts first. Equal priority falls back
            // to newest start date.
            if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) < CompareCommon.GetObrinixRecordProrioty(obrinixRecordy))
            {
                // Example: priority 2 for x and 5 for y returns 1, so y comes before x.
                // GetObrinixRecordProrioty can be called up to four times per comparison, so the
                // result relies on it giving the same value for the same record each time.
                return 1;
            }
            if (CompareCommon.GetObrinixRecordProrioty(obrinixRecordx) > CompareCommon.GetObrinixRecordProrioty(obrinixRecordy))
            {
                return -1;
            }
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
        }
    }
	/// <summary>
	/// [Content Info Compare Func Class]: [Content Info Compare Func]
	/// </summary>
	public class ObrinixVideoQualityDescendingSortCompareT : IComparer<ObrinixRecord>
	{
        /// <summary>
        /// Compare two ObrinixRecord object videoQualityT
        /// </summary>
        /// <param name="obrinixRecordx">IN: ObrinixRecord object</param>
        /// <param name="obrinixRecordy">IN: ObrinixRecord object</param>
        /// <returns></returns>
		public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
		{
			// The rules match the non-generic quality comparer step for step: nulls and null
			// Records go last, NRT records follow all others, then higher priority leads, then
			// start date decides.
			if (null == obrinixRecordx) 
			{
				if (null == obrinixRecordy) 
				{
					return 0;
				} 
				else
				{
					return 1;
				}
			}
			if (null == obrinixRecordy)
			{
				return -1;
			}
			if (null == obrinixRecordx.Record) 
			{
				if (null == obrinixRecordy.Record) 
				{
					return 0;
				} 
				else
				{
					return 1;
				}
			}
			if (null == obrinixRecordy.Record)
			{
				return -1;
			}
			// Two NRT records are ordered by the start-date helper, which here receives the typed
			// records themselves. A single NRT record sorts after the other record.
			if (obrinixRecordx.Record.quality == (int)VideoQuality.NRT) 
			{
				if (obrinixRecordy.Record.quality == (int)VideoQuality.NRT) 
				{
					return CompareCommon.VideoStartDateTimeDescendingSortCompare (obrinixRecordx, obrinixRecordy);
				} 
				else
				{
					return 1;
				}
			} 
            else 
            {
                if (obrinixRecordy.Record.quality == (int)VideoQuality.NRT)
                { 
					return -1;
				}
			}
            
			// Example: x priority 1 against y priority 3 returns 1, placing y first. Equal
			// priorities fall through to the start-date comparison on the last line.
			if (CompareCommon.GetObrinixRecordProrioty (obrinixRecordx) < CompareCommon.GetObrinixRecordProrioty (obrinixRecordy))
			{
				return 1;
			}
			if (CompareCommon.GetObrinixRecordProrioty (obrinixRecordx) > CompareCommon.GetObrinixRecordProrioty (obrinixRecordy))
			{
				return -1;
			}
			return CompareCommon.VideoStartDateTimeDescendingSortCompare (obrinixRecordx, obrinixRecordy);
		}
	}

    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoStorageDescendingSortCompare : IComparer
    {
        /// <summary>
        /// Compare two ObrinixRecord object Storage
        /// </summary>
        /// <param name="x">IN: ObrinixRecord object</param>
        /// <param name="y">IN: ObrinixRecord object</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Arguments that are not ObrinixRecord become null here and sort after real records,
            // as in the other video comparers.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // Handles x with a null DeviceId. If y's DeviceId is also null or empty, start date
            // decides; otherwise x sorts after y. An x with an empty DeviceId is not caught here
            // and continues to the device lookup.
            if (null == obrinixRecordx.Record.DeviceId)
            {
                if (null == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                if (string.Empty == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return 1;
            }
            if (null == obrinixRecordy)
            {
                if (string.Empty == obrinixRecordx.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                else
                {
                    return -1;
                }
            }
            // The device manager is fetched from the factory singleton on every comparison.
            // Without it no device data is available, so the pair is ordered by start date alone.
            var devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == devicemanager)
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }
            // Both DeviceIds are resolved to DeviceService objects. A record whose device cannot
            // be found sorts after one whose device is found, and two unresolved devices fall back
            // to start date.
            Obrinix.Business.DeviceService deviceServicex = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixRecordx.Record.DeviceId);
            Obrinix.Business.DeviceService deviceServicey = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixRecordy.Record.DeviceId);
            if (null == deviceServicex)
            {
                if (null == deviceServicey)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return 1;
            }
            if (null == deviceServicey)
            {
                return -1;
            }
            // The same rule applies to device Properties: a device without Properties sorts after
            // one that has them, and two such devices are ordered by start date.
            if (null == deviceServicex.Properties)
            {
                if (null == deviceServicey.Properties)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return 1;
            }
            if (null == deviceServicey.Properties)
            {
                return -1;
            }
            // This branch handles x on a network DMS device. If y's device is of type BCAS, x
            // sorts after it. Otherwise the higher DeviceIndex comes first; for example, x 1
            // against y 2 returns 1, so y leads. Then storage and start date decide.
            if (deviceServicex.Properties.IsNetworkDms)
            {
                if (deviceServicey.Properties.DeviceType == (Obrinix.Common.DeviceType)((int)DeviceType.BCAS))
                {
                    return 1;
                }
                if (obrinixRecordx.DeviceIndex < obrinixRecordy.DeviceIndex)
                {
                    return 1;
                }
                if (obrinixRecordx.DeviceIndex > obrinixRecordy.DeviceIndex)
                {
                    return -1;
                }
                // Within the same DeviceIndex, a record on CompareCommon.STORAGE_ID_HDD sorts
                // before a record on any other storage. Two HDD records, or two non-HDD records,
                // are ordered by start date.
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordx.Record.storageId)
                {
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                }
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                {
                    return 1;
                }
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }
            else
            {
                // This branch handles x on a device that is not a network DMS. If y's device is
                // BCAS or is also not a network DMS, start date decides. Otherwise y is on a
                // non-BCAS network DMS device and x sorts first.
                if (deviceServicey.Properties.DeviceType == (Obrinix.Common.DeviceType)((int)DeviceType.BCAS) ||
                    !deviceServicey.Properties.IsNetworkDms)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return -1;
            }
        }
    }



	/// <summary>
	/// [Content Info Compare Func Class]: [Content Info Compare Func]
	/// </summary>
    public class ObrinixVideoStorageDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// OBRINIX Video Storage Descending Sort Compare T
        /// </summary>
        /// <param name="obrinixRecordx">[IN] obrinixRecordx</param>
        /// <param name="obrinixRecordy">[IN] obrinixRecordy</param>
        /// <returns></returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // This is a typed copy of ObrinixVideoStorageDescendingSortCompare with the same steps
            // in the same order. The only difference is that the start-date helper receives the
            // typed records.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // A null DeviceId on x ties with a null or empty DeviceId on y and goes to start date;
            // against any other DeviceId, x sorts after y.
            if (null == obrinixRecordx.Record.DeviceId)
            {
                if (null == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                if (string.Empty == obrinixRecordy.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return 1;
            }
            if (null == obrinixRecordy)
            {
                if (string.Empty == obrinixRecordx.Record.DeviceId)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return -1;
                }
            }
            // Device data comes from the factory's device manager on each call. If it is
            // unavailable, start date alone orders the pair.
            var devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == devicemanager)
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
            // A device that cannot be resolved sorts after a resolved one, and a device with null
            // Properties sorts after one that has them. Two missing devices, or two missing
            // Properties, go to start date.
            Obrinix.Business.DeviceService deviceServicex = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixRecordx.Record.DeviceId);
            Obrinix.Business.DeviceService deviceServicey = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixRecordy.Record.DeviceId);
            if (null == deviceServicex)
            {
                if (null == deviceServicey)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return 1;
            }
            if (null == deviceServicey)
            {
                return -1;
            }
            if (null == deviceServicex.Properties)
            {
                if (null == deviceServicey.Properties)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return 1;
            }
            if (null == deviceServicey.Properties)
            {
                return -1;
            }
            // x is on a network DMS device. A BCAS device on y places x after it. Otherwise a
            // higher DeviceIndex leads, then records on STORAGE_ID_HDD lead, then start date
            // decides.
            if (deviceServicex.Properties.IsNetworkDms)
            {
                if (deviceServicey.Properties.DeviceType == (Obrinix.Common.DeviceType)((int)DeviceType.BCAS))
                {
                    return 1;
                }
                if (obrinixRecordx.DeviceIndex < obrinixRecordy.DeviceIndex)
                {
                    return 1;
                }
                if (obrinixRecordx.DeviceIndex > obrinixRecordy.DeviceIndex)
                {
                    return -1;
                }
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordx.Record.storageId)
                {
                    if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                    {
                        return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                    }
                    return -1;
                }
                if (CompareCommon.STORAGE_ID_HDD == obrinixRecordy.Record.storageId)
                {
                    return 1;
                }
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
            else
            {
                // x is not on a network DMS device. x sorts first only when y is on a network DMS
                // device that is not BCAS; every other case is ordered by start date.
                if (deviceServicey.Properties.DeviceType == (Obrinix.Common.DeviceType)((int)DeviceType.BCAS) ||
                    !deviceServicey.Properties.IsNetworkDms)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return -1;
            }
        }
    }

    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoCopyCountDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Video Copy Count Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // The ascending copy-count result is negated, so the entry
            // CompareCommon.CopyCountAscendingSortCompare places first ends up last, and a 0
            // result stays 0. Any argument that is not an ObrinixRecord reaches that helper as
            // null, so the helper alone decides how nulls are ordered.
            return -1 * CompareCommon.CopyCountAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

	/// <summary>
	/// [Content Info Compare Func Class]: [Content Info Compare Func]
	/// </summary>
	public class ObrinixVideoCopyCountDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// OBRINIX Video Copy Count Descending Sort Compare T
        /// </summary>
        /// <param name="x">[IN] x</param>
        /// <param name="y">[IN] y</param>
        /// <returns></returns>
		public int Compare(ObrinixRecord x, ObrinixRecord y)
		{
			// The typed comparer applies the same negation, and x and y reach the helper
			// unchanged.
			return -1 * CompareCommon.CopyCountAscendingSortCompare (x, y);
		}
	}

    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoProtectFlagDescendingSortCompare : IComparer
    {

        /// <summary>
        /// OBRINIX Video Protect Flag Descending Sort Compare
        /// </summary>
        /// <param name="x">Object x</param>
        /// <param name="y">Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Nulls and records with a null Record sort last, in the same pattern as the other
            // video comparers.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // Records whose protectFlag equals ProtectFlag.PROTECT sort before all others. Because
            // protectFlag is an int, any other value counts as unprotected. Within each group,
            // CompareCommon.VideoStartDateTimeDescendingSortCompare decides and receives the
            // original objects.
            if ((int)ProtectFlag.PROTECT == obrinixRecordx.Record.protectFlag)
            {
                if ((int)ProtectFlag.PROTECT == obrinixRecordy.Record.protectFlag)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return -1;
            }
            if ((int)ProtectFlag.PROTECT == obrinixRecordy.Record.protectFlag)
            {
                return 1;
            }
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
        }
    }

	/// <summary>
	/// [Content Info Compare Func Class]: [Content Info Compare Func]
	/// </summary>
    public class ObrinixVideoProtectFlagDescendingSortCompareT : IComparer<ObrinixRecord>
	{
        /// <summary>
        /// OBRINIX Video Protect Flag Descending Sort Compare T
        /// </summary>
        /// <param name="obrinixRecordx">[IN] obrinixRecordx</param>
        /// <param name="obrinixRecordy">[IN] obrinixRecordy</param>
        /// <returns></returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // The typed version keeps the same null handling: a null record, or a null Record,
            // goes after a non-null one.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // Protected records lead and unprotected ones follow. Two records with the same
            // protection state are ordered by start date through the typed records.
            if ((int)ProtectFlag.PROTECT == obrinixRecordx.Record.protectFlag)
            {
                if ((int)ProtectFlag.PROTECT == obrinixRecordy.Record.protectFlag)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return -1;
            }
            if ((int)ProtectFlag.PROTECT == obrinixRecordy.Record.protectFlag)
            {
                return 1;
            }
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
	}

    /// <summary>
    /// [Content Info Compare Func Class]: [Content Info Compare Func]
    /// </summary>
    public class ObrinixVideoWatchLaterDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Video Watch Later Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Nulls and records with a null Record sort after complete records, so IsWatchLater is
            // read only when both Records exist.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // Records with IsWatchLater set sort before those without it. When both records are in
            // the same group, CompareCommon.VideoStartDateTimeDescendingSortCompare orders them.
            if (obrinixRecordx.Record.IsWatchLater)
            {
                if (obrinixRecordy.Record.IsWatchLater)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }
                return -1;
            }
            if (obrinixRecordy.Record.IsWatchLater)
            {
                return 1;
            }
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
        }
    }

	/// <summary>
	/// [Content Info Compare Func Class]: [Content Info Compare Func]
	/// </summary>
    public class ObrinixVideoWatchLaterDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// OBRINIX Video Watch Later Descending Sort Compare T
        /// </summary>
        /// <param name="obrinixRecordx">[IN] obrinixRecordx</param>
        /// <param name="obrinixRecordy">[IN] obrinixRecordy</param>
        /// <returns></returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // The null checks match the non-generic watch-later comparer: null records and null
            // Records go to the end.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy)
            {
                return -1;
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            if (null == obrinixRecordy.Record)
            {
                return -1;
            }
            // Watch-later records come first, and ties within either group go to the start-date
            // helper with the typed records.
            if (obrinixRecordx.Record.IsWatchLater)
            {
                if (obrinixRecordy.Record.IsWatchLater)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                return -1;
            }
            if (obrinixRecordy.Record.IsWatchLater)
            {
                return 1;
            }
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleCheckMarkAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Check Mark Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // If either argument is null or not an ObrinixRecordingSchedule, the pair compares as
            // equal. Such entries therefore get no defined position relative to the others.
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley))
            {
                return 0;
            }

            // Unselected schedules sort before selected ones; x selected with y unselected returns
            // 1. Inside each group, CompareCommon.ScheduleStartDateTimeAscendingSortCompare
            // decides and receives the original objects.
            if (true == obrinixScheduleX.IsSelected)
            {
                if (true == obrinixScheduley.IsSelected)
                {
                    return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                }
                return 1;
            }
            if (true == obrinixScheduley.IsSelected)
            {
                return -1;
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleChannelAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Channel Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Unlike most comparers here, a null schedule sorts first: a null x returns -1 and a
            // null y returns 1. The RecordingSchedule checks that follow use the same direction.
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;

            if (null == obrinixScheduleX)
            {
                if (null == obrinixScheduley)
                {
                    return 0;
                }
                return -1;
            }
            if (null == obrinixScheduley)
            {
                return 1;
            }

            if (null == obrinixScheduleX.RecordingSchedule)
            {
                if (null == obrinixScheduley.RecordingSchedule)
                {
                    return 0;
                }
                return -1;
            }
            if (null == obrinixScheduley.RecordingSchedule)
            {
                return 1;
            }
            // The resulting group order by broadcastingType is: any type other than TYPE_DATA,
            // TYPE_BS and TYPE_CS first, then TYPE_DATA, then TYPE_BS, then TYPE_CS. Inside one
            // group the channel number decides, and equal channels go to the ascending start-time
            // helper.
            int iRet = 0;
            switch (obrinixScheduleX.RecordingSchedule.broadcastingType)
            {
                // data
                case (int)BroadcastingType.TYPE_DATA:
                    // Two data schedules are compared by channel number, and a 0 result passes the
                    // decision to start time.
                    if ((int)BroadcastingType.TYPE_DATA == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                    }
                    // A data schedule comes before BS and CS schedules but after schedules of any
                    // other broadcasting type, which is why this case returns 1 at the end.
                    if (((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType))
                    {
                        return -1;
                    }
                    return 1;
                // BS
                case (int)BroadcastingType.TYPE_BS:
                    // A BS schedule comes before CS. It comes after data and any other type, and
                    // it ties to the channel comparison only against another BS schedule.
                    if ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        return -1;
                    }
                    if ((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                    }
                    return 1;
                // CS
                case (int)BroadcastingType.TYPE_CS:
                    // A CS schedule is compared by channel only against another CS schedule;
                    // against every other type it returns 1, which places CS last.
                    if ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                    }
                    return 1;
                default:
                    // For a broadcasting type outside the three named ones, x comes before any
                    // DATA, BS or CS schedule. Two such schedules are ordered by channel and then
                    // by start time.
                    if (((int)BroadcastingType.TYPE_DATA == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType))
                    {
                        return -1;
                    }
                    iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                    if (0 != iRet)
                    {
                        return iRet;
                    }
                    return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
            }
        }

        /// <summary>
        /// Compares two channel numbers by their last four decimal digits. It first compares the
        /// value with its final digit cleared, then compares that final digit. Example: 10101 and
        /// 101 both reduce to 100 and 1, so they return 0 and start time decides. For 120 against
        /// 115, the reduced values are 120 and 110, so 1 is returned.
        /// </summary>
        private int CompareChannelNumber(int x, int y)
        {
            int iChanNumX = x;
            // Only the last four digits are kept. For example, 1234567 % 10000 is 4567; the detail
            // digit 7 is split off, leaving 4560 for the first comparison.
            int iChanNumSubX = iChanNumX % 10000;
            int iChanNumDetailX = iChanNumSubX % 10;
            iChanNumSubX = iChanNumSubX - iChanNumDetailX;

            int iChanNumY = y;
            int iChanNumSubY = iChanNumY % 10000;
            int iChanNumDetailY = iChanNumSubY % 10;
            iChanNumSubY = iChanNumSubY - iChanNumDetailY;

            // A larger reduced value makes x sort later, which gives ascending channel order. The
            // detail digit is consulted only when the reduced values match.
            if (iChanNumSubX > iChanNumSubY)
            {
                return 1;
            }
            if (iChanNumSubX < iChanNumSubY)
            {
                return -1;
            }
            if (iChanNumDetailX > iChanNumDetailY)
            {
                return 1;
            }
            if (iChanNumDetailX < iChanNumDetailY)
            {
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleTitleAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Title Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            // If either argument is null, is not a schedule, or has a null RecordingSchedule, the
            // pair compares as equal.
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // CSpecialFontTitleSort.SpecialCompare ranks the two titles. Only a 0 result from it
            // falls through to the ascending start-time helper.
            int iRet = CSpecialFontTitleSort.SpecialCompare(obrinixScheduleX.RecordingSchedule.title, obrinixScheduley.RecordingSchedule.title);
            if (0 != iRet)
            {
                return iRet;
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleStartDateTimeAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Start Date Time Ascending Sort Compare
        /// </summary>
        /// <param name="objectx">[IN] Object x</param>
        /// <param name="objecty">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object objectx, object objecty)
        {
            ObrinixRecordingSchedule obrinixScheduleX = objectx as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = objecty as ObrinixRecordingSchedule;
            // A missing schedule or RecordingSchedule on either side yields 0, so no time data is
            // read for it.
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // TimeCompare.Compare receives both the start time and the duration of each schedule.
            // A non-zero result is returned unchanged. Only a tie reaches
            // CompareCommon.ScheduleTitleAscendingSortCompare, which receives the original
            // objects.
            var timeCompareResult = TimeCompare.Compare(
                obrinixScheduleX.RecordingSchedule.startDateTime,
                obrinixScheduleX.RecordingSchedule.duration,
                obrinixScheduley.RecordingSchedule.startDateTime,
                obrinixScheduley.RecordingSchedule.duration);
            if (0 != timeCompareResult)
            {
                return timeCompareResult;
            }
            return CompareCommon.ScheduleTitleAscendingSortCompare(objectx, objecty);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleDurationAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Duration Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // The Duration strings are compared with string.Compare, which uses the current
            // culture, and the result is reduced to 1 or -1. A tie, including two null strings,
            // goes to the start-time helper.
            int iRet = string.Compare(obrinixScheduleX.Duration, obrinixScheduley.Duration);
            if (0 < iRet)
            {
                return 1;
            }
            if (0 > iRet)
            {
                return -1;
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleContainerAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Container Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // GenerationContainerSize turns each estimatedSize into its display text. Equal texts
            // are treated as a tie and go to start time, even when the raw estimatedSize values
            // differ.
            string containerSizeX = GenerateListPropertyFactory.GenerationContainerSize(obrinixScheduleX.RecordingSchedule.estimatedSize);
            string containerSizey = GenerateListPropertyFactory.GenerationContainerSize(obrinixScheduley.RecordingSchedule.estimatedSize);
            if (string.Compare(containerSizeX, containerSizey).Equals(0))
            {
                return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
            }
            else
            {
                // This runs only when the texts differ. The smaller estimatedSize comes first, and
                // equal raw sizes fall through to the start-time comparison after this block.
                if (obrinixScheduleX.RecordingSchedule.estimatedSize > obrinixScheduley.RecordingSchedule.estimatedSize)
                {
                    return 1;
                }
                if (obrinixScheduleX.RecordingSchedule.estimatedSize < obrinixScheduley.RecordingSchedule.estimatedSize)
                {
                    return -1;
                }
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleQualityAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Quality Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // The larger quality value sorts first. For example, x quality 1 against y quality 3
            // returns 1, putting y ahead. Equal qualities go to start time.
            if (obrinixScheduleX.RecordingSchedule.quality < obrinixScheduley.RecordingSchedule.quality)
            {
                return 1;
            }
            if (obrinixScheduleX.RecordingSchedule.quality > obrinixScheduley.RecordingSchedule.quality)
            {
                return -1;
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleStorageAscendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Storage Ascending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // Device data comes from the factory's device manager on each call. Without a manager,
            // only start time orders the pair.
            var devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == devicemanager)
            {
                return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
            }
            Obrinix.Business.DeviceService deviceServiceX = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixScheduleX.RecordingSchedule.DeviceId);
            Obrinix.Business.DeviceService deviceServicey = devicemanager.GetDeviceServiceFromAllDeviceByID(obrinixScheduley.RecordingSchedule.DeviceId);
            // A schedule whose DeviceId resolves to no device sorts first, the opposite of the
            // video storage comparers. Two unresolved devices fall back to start time.
            if (null == deviceServiceX)
            {
                if (null == deviceServicey)
                {
                    return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                }
                return -1;
            }
            if (null == deviceServicey)
            {
                return 1;
            }
            // A device with null Properties also sorts before one that has Properties, and two
            // such devices are ordered by start time.
            if (null == deviceServiceX.Properties)
            {
                if (null == deviceServicey.Properties)
                {
                    return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
                }
                return -1;
            }
            if (null == deviceServicey.Properties)
            {
                return 1;
            }
            // Network DMS devices sort ahead of other devices. For a network DMS device, a lower
            // DeviceIndex comes first, then a lower storageId, then start time. Non-DMS devices
            // are ordered by start time only.
            if (deviceServiceX.Properties.IsNetworkDms != deviceServicey.Properties.IsNetworkDms)
            {
                return deviceServiceX.Properties.IsNetworkDms ? -1 : 1;
            }
            if (deviceServiceX.Properties.IsNetworkDms)
            {
                // Example: DeviceIndex 0 against 2 returns -1. With equal indexes, storageId 1
                // against 3 also returns -1, and only identical index and storage reach start
                // time.
                if (obrinixScheduleX.DeviceIndex < obrinixScheduley.DeviceIndex)
                {
                    return -1;
                }
                if (obrinixScheduleX.DeviceIndex > obrinixScheduley.DeviceIndex)
                {
                    return 1;
                }
                if (obrinixScheduleX.RecordingSchedule.storageId < obrinixScheduley.RecordingSchedule.storageId)
                {
                    return -1;
                }
                if (obrinixScheduleX.RecordingSchedule.storageId > obrinixScheduley.RecordingSchedule.storageId)
                {
                    return 1;
                }
                return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
            }
            return CompareCommon.ScheduleStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleCheckMarkDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Check Mark Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            // A null argument, or one that is not a schedule, makes the pair equal, as in the
            // ascending check-mark comparer.
            if ((null == obrinixScheduleX) || (null == obrinixScheduley))
            {
                return 0;
            }
            // Selected schedules come first here, the reverse of the ascending comparer. Ties
            // within either group go to CompareCommon.ScheduleStartDateTimeDescendingSortCompare.
            if (true == obrinixScheduleX.IsSelected)
            {
                if (true == obrinixScheduley.IsSelected)
                {
                    return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                }
                return -1;
            }
            if (true == obrinixScheduley.IsSelected)
            {
                return 1;
            }
            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleChannelDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Channel Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;

            // Null schedules and null RecordingSchedules sort last in this descending comparer,
            // the mirror image of the ascending channel comparer.
            if (null == obrinixScheduleX)
            {
                if (null == obrinixScheduley)
                {
                    return 0;
                }
                return 1;
            }
            if (null == obrinixScheduley)
            {
                return -1;
            }

            if (null == obrinixScheduleX.RecordingSchedule)
            {
                if (null == obrinixScheduley.RecordingSchedule)
                {
                    return 0;
                }
                return 1;
            }
            if (null == obrinixScheduley.RecordingSchedule)
            {
                return -1;
            }
            int iRet = 0;
            // The group order is reversed: TYPE_CS first, then TYPE_BS, then TYPE_DATA, then any
            // other type. Within a group, the higher channel leads and the descending start-time
            // helper breaks ties.
            switch (obrinixScheduleX.RecordingSchedule.broadcastingType)
            {
                // data
                case (int)BroadcastingType.TYPE_DATA:
                    if ((int)BroadcastingType.TYPE_DATA == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                    }
                    // A data schedule goes after BS and CS but before schedules of other types.
                    if (((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType))
                    {
                        return 1;
                    }
                    return -1;
                // BS
                case (int)BroadcastingType.TYPE_BS:
                    // BS goes after CS and ahead of data and other types. Two BS schedules compare
                    // by channel and then by start time.
                    if ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        return 1;
                    }
                    if ((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                // CS
                case (int)BroadcastingType.TYPE_CS:
                    // CS leads every other type, and two CS schedules go to the channel
                    // comparison.
                    if ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType)
                    {
                        iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                        if (0 != iRet)
                        {
                            return iRet;
                        }
                        return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
                    }
                    return -1;
                default:
                    // Schedules of other types go after DATA, BS and CS. Two of them are ordered
                    // by channel, then by descending start time.
                    if (((int)BroadcastingType.TYPE_DATA == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_BS == obrinixScheduley.RecordingSchedule.broadcastingType) ||
                        ((int)BroadcastingType.TYPE_CS == obrinixScheduley.RecordingSchedule.broadcastingType))
                    {
                        return 1;
                    }
                    iRet = CompareChannelNumber(obrinixScheduleX.RecordingSchedule.channelNumber, obrinixScheduley.RecordingSchedule.channelNumber);
                    if (0 != iRet)
                    {
                        return iRet;
                    }
                    return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
            }
        }

        /// <summary>
        /// The split is the same as in the ascending version, with the signs reversed. For 120
        /// against 115, the reduced values are 120 and 110, so -1 is returned and the higher
        /// channel comes first.
        /// </summary>
        private int CompareChannelNumber(int x, int y)
        {
            int iChanNumX = x;
            int iChanNumSubX = iChanNumX % 10000;
            int iChanNumDetailX = iChanNumSubX % 10;
            iChanNumSubX = iChanNumSubX - iChanNumDetailX;

            int iChanNumY = y;
            int iChanNumSubY = iChanNumY % 10000;
            int iChanNumDetailY = iChanNumSubY % 10;
            iChanNumSubY = iChanNumSubY - iChanNumDetailY;

            if (iChanNumSubX > iChanNumSubY)
            {
                return -1;
            }
            if (iChanNumSubX < iChanNumSubY)
            {
                return 1;
            }
            if (iChanNumDetailX > iChanNumDetailY)
            {
                return -1;
            }
            if (iChanNumDetailX < iChanNumDetailY)
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleTitleDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Title Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // The title comparison is negated to reverse title order. A 0 result stays 0 and moves
            // on to the descending start-time helper.
            int iRet = -CSpecialFontTitleSort.SpecialCompare(obrinixScheduleX.RecordingSchedule.title, obrinixScheduley.RecordingSchedule.title);
            if (0 != iRet)
            {
                return iRet;
            }
            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleStartDateTimeDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Start Date Time Descending Sort Compare
        /// </summary>
        /// <param name="objectx">[IN] Object x</param>
        /// <param name="objecty">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object objectx, object objecty)
        {
            ObrinixRecordingSchedule obrinixScheduleX = objectx as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = objecty as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // Start time and duration go to TimeCompare.Compare. A non-zero result is negated so
            // that what the ascending comparer puts first comes last. A tie goes to
            // CompareCommon.ScheduleTitleDescendingSortCompare.
            var timeCompareResult = TimeCompare.Compare(
                obrinixScheduleX.RecordingSchedule.startDateTime,
                obrinixScheduleX.RecordingSchedule.duration,
                obrinixScheduley.RecordingSchedule.startDateTime,
                obrinixScheduley.RecordingSchedule.duration);
            if (0 != timeCompareResult)
            {
                return -1 * timeCompareResult;
            }
            return CompareCommon.ScheduleTitleDescendingSortCompare(objectx, objecty);
        }
    }

    /// <summary>
    /// [Scheduler Info Compare Func Class]: [Scheduler Info Compare Func]
    /// </summary>
    public class ObrinixScheduleDurationDescendingSortCompare : IComparer
    {
        /// <summary>
        /// OBRINIX Schedule Duration Descending Sort Compare
        /// </summary>
        /// <param name="x">[IN] Object x</param>
        /// <param name="y">[IN] Object y</param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixScheduleX = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixScheduley = y as ObrinixRecordingSchedule;
            if ((null == obrinixScheduleX) || (null == obrinixScheduley)
                || (null == obrinixScheduleX.RecordingSchedule)
                || (null == obrinixScheduley.RecordingSchedule))
            {
                return 0;
            }
            // Duration is compared as text in the same way as in the ascending comparer, but with
            // the signs swapped: a string that string.Compare ranks higher comes first. A tie goes
            // to descending start time.
            int iRet = string.Compare(obrinixScheduleX.Duration, obrinixScheduley.Duration);
            if (0 < iRet)
            {
                return -1;
            }
            if (0 > iRet)
            {
                return 1;
            }
            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
