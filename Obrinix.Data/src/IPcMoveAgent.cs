/*
 * Contract for moving a Record. Updated carries int data and Completed carries a Record. IsMoving
 * and CancelMoveAsync cover a move in progress.
 */
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;

namespace Obrinix.Data
{
    public interface IPcMoveAgent
    {
        event System.EventHandler<AsyncEventWithDataArgs<int>> Updated;
        event System.EventHandler<AsyncEventWithDataArgs<Record>> Completed;
        bool IsMoving { get; }
        void MoveAsync(bool forMediaWrite, Record record, ContentQuality quality = ContentQuality.AirQuality, EncodeType encode = EncodeType.H264, Proxy proxy = null);
        void CancelMoveAsync();
        /// <summary>
        /// Here bitrate defaults to 0, unlike the WritingDefinition.VideoBitrateHigh default on
        /// IDiscMoveAgent's estimators.
        /// </summary>
        int EstimateTime(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.H264, int bitrate = 0);
    }
}
