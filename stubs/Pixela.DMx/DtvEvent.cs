// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the events the SDK's devices raise.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pixela.DMx
{
    public enum DtvEvent
    {
        AdlStoredFile,
        Buffering,
        DecodeDataError,
        DecryptFailed,
        DownloadGnpAttent,
        DpgTimeUnSyncError,
        DtcpEncryptFinish,
        DtcpEncryptProgress,
        DurationChanged,
        EndOfStream,
        EventSyncTimeout,
        FatalError,
        FatalErrorResolved,
        ForceTermination,
        LicenseAcquisitionSucceeded,
        NewServerReachable,
        NewServerUnreachable,
        NotifyAudioRecordProgressStatus,
        NotifyEncodeProgressStatus,
        NotifyErrorRatio,
        NotifyFinalizerProgressStatus,
        NotifyFormatProgressStatus,
        NotifyIndexingProgressStatus,
        NotifyQuantityOfErrors,
        NotifyRecordProgressStatus,
        NsmAccessError,
        NsmDeviceAccessError,
        NsmDiscFullError,
        NsmDiscNearlyFullWarning,
        NsmDiscRemove,
        NsmDtcpFatalTan14402,
        NsmDtcpWarnTan14401,
        NsmFormatError,
        NsmServerAccessError,
        NsmServerAccessErrorRecoveryed,
        NsmServerAccessPoor,
        NsmServerAccessPoorRecoveryed,
        NsmServerSameContentAttent,
        NsmServerSameContentError,
        NsmServerSameContentInformation,
        OnContentVerificationError,
        OnDownloadKeyPatchComplete,
        OnEncodeComplete,
        OnEncodeError,
        OnEncodeStart,
        OnFinalizeComplete,
        OnFinalizeError,
        OnFinalizeStart,
        OnFormatComplete,
        OnFormatError,
        OnFormatStart,
        OnMediumChanged,
        OnRecordComplete,
        OnRecordError,
        OnRecordStart,
        OnWriteCheckComplete,
        OnWriteCheckError,
        OnWriteCheckStart,
        OnWriteError,
        OnWriteStart,
        Paused,
        PlayRateChanged,
        ReceiveEndNotify,
        Restore,
        RightInsufficience,
        SeekCompleted,
        ServerAccessError,
        SqvBgmDescramble,
        SqvEasDescramble,
        SqvLicDescramble,
        SqvTrimDescramble,
        SqvWmDescramble,
        StreamChanged,
        TranscodeAbort,
        TranscodeError,
        TranscodeFinish,
        TranscodeInvalid,
        TranscodeProgress,
        TranscodeStart,
        TranscodeWarning,
        UpdateAvailable,
        VideoProtectionError,
        WarnDecodeError,
        ZaoError,
    }

    /// <summary>An SDK event. Args[0] is the id of the device (uint) that raised it; the rest depend on the event.</summary>
    public class DtvEventArgs : EventArgs
    {
        public DtvEventArgs(DtvEvent dtvEvent, params object[] args)
        {
            this.DtvEvent = dtvEvent;
            this.Args = new ReadOnlyCollection<object>(new List<object>(args));
        }

        public DtvEvent DtvEvent { get; private set; }
        public ReadOnlyCollection<object> Args { get; private set; }

        public override string ToString()
        {
            return this.DtvEvent + "(" + string.Join(", ", this.Args) + ")";
        }
    }
}
