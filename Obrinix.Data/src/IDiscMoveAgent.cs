/*
 * Declares disc writing in stages: Initialize with a Proxy, drive enumeration and selection,
 * SetupContents and StartWriting, then closing and ejecting. Async steps report through typed
 * events instead of return values. A separate group manages disc keys by DiscKeyType:
 * KeyStatusLoaded carries a DiscKeyStatus, and KeyStatusUpdated carries nothing.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;

namespace Obrinix.Data
{
    public interface IDiscMoveAgent
    {
        event System.EventHandler<AsyncEventWithDataArgs<IList<Drive>>> DriveEnumerated;
        event System.EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;
        event System.EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;
        event System.EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;
        event System.EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        bool IsWriting { get; }

        void Initialize(Proxy proxy);
        void Uninitialize();
        void EnumerateDrivesAsync();
        void CancelEnumerateDrivesAsync();
        void SelectDriveAsync(Drive drive);
        DiscInfo GetDiscInfo();

        void SetupContents(IList<Record> records);
        /// <summary>
        /// The defaults are no format, AirQuality, WritingDefinition.VideoBitrateHigh kbps and
        /// H264. The size and time estimators below share the same kbps and encodeType defaults, so
        /// an estimate describes a write only when both get the same values.
        /// </summary>
        void StartWriting(Record target, ulong[] Chapters, bool isFormat = false, ContentQuality quality = ContentQuality.AirQuality, int kbps = WritingDefinition.VideoBitrateHigh, EncodeType encodeType = EncodeType.H264);
        void CancelWriting();
        bool CloseDisc();
        void EjectDisc();
        /// <summary>
        /// Both size methods return ulong for one Record on a given DiscType, while EstimateTime
        /// returns int.
        /// </summary>
        ulong CalculateWritingSize(Record record, DiscType discType, int kbps = WritingDefinition.VideoBitrateHigh, EncodeType encodeType = EncodeType.H264);
        ulong CalculateWritingNeedLocalSize(Record record, DiscType discType, int kbps = WritingDefinition.VideoBitrateHigh, EncodeType encodeType = EncodeType.H264);
        int EstimateTime(Record record, DiscType discType, int kbps = WritingDefinition.VideoBitrateHigh, EncodeType encodeType = EncodeType.H264);

        void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null);
        void DownloadKeyAsync(DiscKeyType type);
        void ActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);
        void DeActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);
        void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);
    }
}
