/*
 * Refreshes the disc configuration page from the current disc and the records queued for writing.
 * Local delegates capture the page and disc info to compute the capacity bar lengths, the bytes
 * needed, the time estimate and whether space is short. The caller's branch depends on whether the
 * disc is BD, DVD or SeeQVault. Each branch sets the encode type or bitrate from the quality
 * combo, writes the bound properties and stores `_selectedEncodeType` and `_selectedBitrate`. The
 * begin command is then told to re-check whether it can run.
 */
using System;
using System.Timers;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    internal partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        #region Private Helpers

        /// <summary>
        /// Uses the disc-kind branches to pick the encode settings, so which branch runs decides
        /// both the needed size and the stored encode type and bitrate. When `discInfo` is null,
        /// only the chapter info is refreshed, because the delegates that read `discInfo` are
        /// called only inside the non-null block.
        /// </summary>
        private void UpdateInformationOnDiscCfgPage(SubPageDiscCfg discCfg, DiscInfo discInfo)
        {
            _logger.Info("UpdateInformationOnDiscCfgPage()");

            // Returns the pixel length of the used part of the capacity bar, scaled from bytes to
            // the width of `CapacityIndicateBar`.
            Func<double> discCapacityUsedLen = () => 
            {
                // A zero capacity would divide by zero below, and free space above capacity would
                // make used space negative, so both cases draw the bar as full.
                if ((0 == discInfo.DiscCapacity) || discInfo.DiscCapacity < discInfo.FreeDiscSpace)
                {
                    _logger.Warning("Impossible thing happens: discInfo.DiscCapacity == 0 || discInfo.DiscCapacity < discInfo.FreeDiscSpace");
                    return discCfg.CapacityIndicateBar.Width; // Full
                }
                // With formatting selected, the disc counts as empty (length 0), except in the
                // SeeQVault DVD-R/DVD+R case below.
                if (NeedFormatChecked)
                {
                    if (null != discInfo.SeeQVault)
                    {
                        if (discInfo.DiscType == DiscType.DVD_R || discInfo.DiscType == DiscType.DVD_RPLUS_R)
                        {
                            // For SeeQVault DVD-R or DVD+R, formatting gets back only the
                            // SeeQVault folder, so that folder still counts as free. For example,
                            // width 300, capacity 4700, free 1000 and folder 700 give
                            // 300*(4700-1700)/4700 ≈ 191.
                            return discCfg.CapacityIndicateBar.Width * (discInfo.DiscCapacity - (discInfo.FreeDiscSpace + discInfo.SeeQVault.SqvFolderSize)) / discInfo.DiscCapacity;
                        }
                    }
                    return 0;
                }
                // Shows used space as a share of the bar. For example, width 300, capacity 25 GB
                // and free 10 GB give 300*15/25 = 180.
                return discCfg.CapacityIndicateBar.Width * (discInfo.DiscCapacity - discInfo.FreeDiscSpace) / discInfo.DiscCapacity;
            };

            // Scales the needed bytes to a bar length the same way, without clamping, so needs
            // larger than capacity give a length past the bar width. For example, width 300, 5 GB
            // needed on 25 GB gives 60.
            Func<ulong, double> discCapacityNeedLen = (ulong neededBytes) =>
            {
                if (0 != discInfo.DiscCapacity)
                {
                    return discCfg.CapacityIndicateBar.Width * neededBytes / discInfo.DiscCapacity;
                }
                else // Full
                {
                    // With zero capacity the ratio is undefined, so the needed bar is drawn full.
                    return discCfg.CapacityIndicateBar.Width;
                }
            };

            // Asks `DiscMoveInterface` for the total write time of the records at the given encode
            // type and formats it with `SecondFormatTime`. This is used for both BD and SeeQVault.
            Func<IList<Record>, EncodeType, string> estTimeBD = (IList<Record> recordList, EncodeType et) =>
            {
                int timeSpan = DiscMoveInterface.instance.EstimateBDSumTime(recordList, discInfo.DiscType, et);
                return OBRINIXTool.SecondFormatTime(timeSpan);
            };

            // Same estimate for DVD, keyed by bitrate instead of encode type.
            Func<IList<Record>, int, string> estTimeDVD = (IList<Record> recordList, int br) =>
            {
                int timeSpan = DiscMoveInterface.instance.EstimateDVDSumTime(recordList, discInfo.DiscType, br);
                return OBRINIXTool.SecondFormatTime(timeSpan);
            };

            // Total bytes the records take when written at the given encode type on this disc
            // type. This is shared by the BD and SeeQVault paths.
            Func<IList<Record>, EncodeType, ulong> calcBDSizeNeeded = (IList<Record> recordList, EncodeType et) =>
            {
                return DiscMoveInterface.instance.CalculateWritingBDSumSize(recordList, discInfo.DiscType, et);
            };

            // Total bytes for DVD at a given bitrate. The auto-select chain below calls it
            // repeatedly.
            Func<IList<Record>, int, ulong> CalcDVDSizeNeeded = (IList<Record> recordList, int br) =>
            {
                return DiscMoveInterface.instance.CalculateWritingDVDSumSize(recordList, discInfo.DiscType, br);
            };

            // Reports whether the needed bytes exceed the space available. The available space
            // follows the same formatting rules as the used-length bar.
            Func<ulong, bool> discCapacityNotEnough = (ulong neededBytes) =>
            {
                if (null != discInfo.SeeQVault)
                {
                    if (discInfo.DiscType == DiscType.DVD_R || discInfo.DiscType == DiscType.DVD_RPLUS_R)
                    {
                        // For SeeQVault DVD-R/DVD+R, formatting adds only the SeeQVault folder
                        // size to the free space.
                        return (NeedFormatChecked ? discInfo.FreeDiscSpace + discInfo.SeeQVault.SqvFolderSize : discInfo.FreeDiscSpace) < neededBytes;
                    }
                }
                // For any other disc, formatting makes the whole capacity available. Otherwise
                // only the current free space counts.
                return (NeedFormatChecked ? discInfo.DiscCapacity : discInfo.FreeDiscSpace) < neededBytes;
            };
            
            // 2) Update information
            updateChapterInfo();


            //---I: discInfo description on UI---//
            if(null != discInfo)
            {   
                //->a;BD
                if (DiscMoveInterface.instance.IsBD(discInfo))
                {
                    // Add a 128 to quality combo unless a record already has that quality
                    if (1 == QualityComboBoxSource.Count)
                    {
                        // The quality check keeps the extra entry out when any queued record
                        // already has that quality value.
                        var exist = MoveRecordCol.FindMatched(r => r.RecordItem.Record.quality == 500);
                        if (null == exist)
                            QualityComboBoxSource.Insert(1, GetString.GetResourceFromResourceDictionary("M_EXPORT_128"));
                    }
                    DiscEjectVisibility = Visibility.Visible;
                    // Index 1 exists only if the entry was inserted. Without it the combo has one
                    // item, so the result is `mpeg2`.
                    _selectedEncodeType = discCfg.qualityCombo.SelectedIndex == 1 ? EncodeType.bd50i : EncodeType.mpeg2;
                    IList<Record> recordsToBeWrite = GetListOfRecordsToBeWrite();
                    ulong neededBytes = calcBDSizeNeeded(recordsToBeWrite, _selectedEncodeType);
                    // Formats the needed byte count with 1024 as the unit base for display.
                    NeededWritingSize = FileSizeUtility.SizeToString(neededBytes, 1024);
                    //---I.a Space Information---//
                    UsedCapacityLen = discCapacityUsedLen();
                    NeededCapacityLen = discCapacityNeedLen(neededBytes);                  
                    // Sets the flag that the begin command reads through `RaiseCanExecuteChanged`
                    // at the end of this method.
                    DiscCapacityNotEnough = discCapacityNotEnough(neededBytes);

                    TimeCost = estTimeBD(recordsToBeWrite, _selectedEncodeType);
                    // -1 marks that no DVD bitrate applies; BD sizing is driven by
                    // `_selectedEncodeType` alone.
                    _selectedBitrate = -1;
                    _logger.Info("EncodeType selected " + _selectedEncodeType+ "; neededBytes calculated " + neededBytes);
                }

                else
                {
                    //->b;DVD
                    if (DiscMoveInterface.instance.IsDVD(discInfo))
                    {
                        DiscEjectVisibility = Visibility.Visible;
                        IList<Record> recordsToBeWrite = GetListOfRecordsToBeWrite();
                        //---I.b.1 Bitrate select---//
                        int br = -1;
                        _logger.Info("discCfg.qualityCombo.SelectedIndex: " + discCfg.qualityCombo.SelectedIndex);
                        // Indexes 0, 1 and 2 map to fixed bitrates. Any other index, including -1
                        // for no selection, falls to the auto-select path.
                        switch (discCfg.qualityCombo.SelectedIndex)
                        {
                            case 0: br = 9300; break;
                            case 1: br = 4770; break;
                            case 2: br = 2430; break;
                            default: br = -1; break;
                        }

                        ulong neededBytes = 0;
                        // A fixed bitrate is used as is, even when the result does not fit;
                        // `DiscCapacityNotEnough` reports that case.
                        if (br != -1)
                        {
                            neededBytes = CalcDVDSizeNeeded(recordsToBeWrite, br);
                        }
                        else
                        {
                            // Auto Select
                            Func<int, ulong> func = (int b) => CalcDVDSizeNeeded(recordsToBeWrite, b);
                            // Each `br = …` assignment inside the call records the bitrate tried,
                            // so after the chain `br` holds the last bitrate evaluated. The chain
                            // steps down from 9300 until the size fits in `FreeDiscSpace`. The
                            // formatting option is not considered here.
                            neededBytes = func(br = 9300);
                            if (neededBytes > discInfo.FreeDiscSpace)
                            {
                                neededBytes = func(br = 8800);
                                if (neededBytes > discInfo.FreeDiscSpace)
                                {
                                    neededBytes = func(br = 8300);
                                    if (neededBytes > discInfo.FreeDiscSpace)
                                    {
                                        neededBytes = func(br = 7800);
                                        if (neededBytes > discInfo.FreeDiscSpace)
                                        {
                                            neededBytes = func(br = 7300);
                                            if (neededBytes > discInfo.FreeDiscSpace)
                                            {
                                                neededBytes = func(br = 6800);
                                                if (neededBytes > discInfo.FreeDiscSpace)
                                                {
                                                    neededBytes = func(br = 6300);
                                                    if (neededBytes > discInfo.FreeDiscSpace)
                                                    {
                                                        neededBytes = func(br = 4770);
                                                        if (neededBytes > discInfo.FreeDiscSpace)
                                                        {
                                                            neededBytes = func(br = 4300);
                                                            if (neededBytes > discInfo.FreeDiscSpace)
                                                            {
                                                                neededBytes = func(br = 3800);
                                                                if (neededBytes > discInfo.FreeDiscSpace)
                                                                {
                                                                    neededBytes = func(br = 3300);
                                                                    if (neededBytes > discInfo.FreeDiscSpace)
                                                                    {
                                                                        neededBytes = func(br = 3200);
                                                                        if (neededBytes > discInfo.FreeDiscSpace)
                                                                        {
                                                                            // 2430 is the floor. Its size is kept even if it
                                                                            // still exceeds free space, and the shortfall then
                                                                            // shows through `DiscCapacityNotEnough`.
                                                                            neededBytes = func(br = 2430);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // From here on, `neededBytes` and `br` describe the chosen bitrate, fixed
                        // or auto-selected.
                        NeededWritingSize = FileSizeUtility.SizeToString(neededBytes, 1024);

                        //---I.b.1.1 Space Information---//
                        UsedCapacityLen = discCapacityUsedLen();
                        NeededCapacityLen = discCapacityNeedLen(neededBytes); 
                        DiscCapacityNotEnough = discCapacityNotEnough(neededBytes);

                        // The estimate uses the same `br` that produced `neededBytes`, so time and
                        // size stay consistent.
                        TimeCost = estTimeDVD(recordsToBeWrite, br);
                        // `_selectedBitrate` and `_selectedEncodeType` are stored together; DVD
                        // always uses `mpeg2` with the chosen bitrate.
                        _selectedBitrate = br;
                        _selectedEncodeType = EncodeType.mpeg2; // DEFAULT
                        _logger.Info("bitrate calculated " + br + "; neededBytes calculated " + neededBytes);
                    }
                    //-->c;Seeqvault
                    else if (DiscMoveInterface.instance.IsSeeQVault(discInfo))
                    {
                        // Entries are added only while the combo holds a single item, so later
                        // calls do not add them again.
                        if (1 == QualityComboBoxSource.Count)
                        {
                            var exist = MoveRecordCol.FindMatched(r => r.RecordItem.Record.quality == 500);
                            if (null == exist)
                                QualityComboBoxSource.Insert(1, GetString.GetResourceFromResourceDictionary("M_EXPORT_128"));
                            // The second entry is always appended. It lands at index 2 when the
                            // first was inserted, otherwise at index 1.
                            QualityComboBoxSource.Add(GetString.GetResourceFromResourceDictionary("M_EXPORT_138"));
                        }
                                
                        // No eject control is shown for SeeQVault.
                        DiscEjectVisibility = Visibility.Collapsed;
                        switch (discCfg.qualityCombo.SelectedIndex)
                        {
                            case 1:
                                // Index 1 means `bd50i` only when both extra entries are present
                                // (count 3). With count 2 the item at index 1 is the appended one,
                                // which maps to `h264_Optimized`.
                                _selectedEncodeType = (2 < QualityComboBoxSource.Count) ? EncodeType.bd50i : EncodeType.h264_Optimized;
                                break;
                            case 2:
                                _selectedEncodeType = EncodeType.h264_Optimized;
                                break;
                            case 0:
                            default:
                                _selectedEncodeType = EncodeType.mpeg2;
                                break;
                        }

                        IList<Record> recordsToBeWrite = GetListOfRecordsToBeWrite();
                        // SeeQVault is sized with the BD calculation and the chosen encode type.
                        ulong neededBytes = calcBDSizeNeeded(recordsToBeWrite, _selectedEncodeType);
                        NeededWritingSize = FileSizeUtility.SizeToString(neededBytes, 1024);
                        //---I.a Space Information---//
                        UsedCapacityLen = discCapacityUsedLen();
                        NeededCapacityLen = discCapacityNeedLen(neededBytes);
                        DiscCapacityNotEnough = discCapacityNotEnough(neededBytes);
                        TimeCost = estTimeBD(recordsToBeWrite, _selectedEncodeType);
                        // As in the BD branch, -1 marks that no DVD bitrate applies.
                        _selectedBitrate = -1;
                        _logger.Info("EncodeType selected " + _selectedEncodeType + "; neededBytes calculated " + neededBytes);
                    }
                }

                // Runs after `DiscCapacityNotEnough` and the other values are updated, so the
                // begin command's enabled state reflects this refresh.
                BDDVDMove_BeginCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
    }
}
