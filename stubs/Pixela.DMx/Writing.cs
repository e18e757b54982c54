// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the disc writer (BD/DVD) and the
// protected-media writer. The drives are devices: the stand-in lists one BD/DVD drive, which reports no disc
// (NoDevice when selected), and no protected medium; it holds what it is told and writes nothing. Writing keys
// come from the licence server, which always refuses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pixela.DMx.Contents;
using Pixela.DMx.Type;

namespace Pixela.DMx
{
    public class DriveInfo
    {
        public string DriveLetter { get; set; }
        public bool CanWriteBDAV { get; set; }
        public bool CanWriteDVDVR { get; set; }
        public uint DriveNumberForBDAV { get; set; }
        public uint DriveNumberForDVDVR { get; set; }
    }

    public class MediumInfo
    {
        public MediumType MediumType { get; set; }
        public MediumStatus MediumStatus { get; set; }
        public uint UdfVersion { get; set; }
        public bool NeedFormat { get; set; }
        public bool CanFormat { get; set; }
        public ulong FreeDiscSpace { get; set; }
        public ulong DiscCapacity { get; set; }
        public uint WriteSpeed { get; set; }
        public byte MediumSize { get; set; }
        public byte LayerNumber { get; set; }
    }

    public class AVFormatInfo
    {
        public uint OriginalChapterNumber { get; set; }
        public uint OriginalPlayItemNumber { get; set; }
        public uint OriginalPlaylistNumber { get; set; }
        public uint UserDefinedChapterNumber { get; set; }
        public uint UserDefinedPlayItemNumber { get; set; }
        public uint UserDefinedPlaylistNumber { get; set; }
    }

    public class VideoParameter
    {
        public VideoEncodeType VideoEncodeType { get; set; }
        public uint VideoBitrateHD { get; set; }
        public uint VideoBitrateSD { get; set; }
    }

    public class AudioParameter
    {
    }

    public class Playlist
    {
        public Playlist() { this.Chapters = new List<ulong>(); }
        public List<ulong> Chapters { get; private set; }
    }

    public class TitleText
    {
        public TitleText() { this.LocalizedTitle = new List<byte>(); }
        public CharCode CharCode { get; set; }
        public List<byte> LocalizedTitle { get; private set; }
    }

    public class WritingParameter
    {
        public AudioParameter AudioParameter { get; set; }
        public VideoParameter VideoParameter { get; set; }
        public Playlist OriginalPlaylist { get; set; }
        public TitleText OriginalPlaylistDetail { get; set; }
    }

    public class NsmWritingParameter
    {
        public NsmWritingParameter()
        {
            this.VideoParameter = new VideoParameter();
            this.Chapters = new List<uint>();
        }

        public VideoParameter VideoParameter { get; set; }
        public List<uint> Chapters { get; private set; }
        public uint RepOffset { get; set; }
        public AspectRatio ThumbnailRatio { get; set; }
        public System.IO.Stream Thumbnail { get; set; }
        public string TitleDetail { get; set; }
    }

    public class NsmDeviceInfo
    {
        public char DriveLetter { get; set; }
        public ulong UniqueId { get; set; }
        public FilesystemFormat FileSystem { get; set; }
        public string VolumeLabel { get; set; }
        public ulong TotalByteSize { get; set; }
        public ulong FreeByteSize { get; set; }
        public NsmMediaType MediaType { get; set; }
        public bool IsWriteProtected { get; set; }
    }

    public interface IWritingControl
    {
        void SetTemporaryPath(string path);
        IList<DriveInfo> GetDriveInformation();
        string GetDriveName(MediumFormatType format, uint driveNumber);
        DriveStatus SelectDrive(MediumFormatType format, uint driveNumber);
        MediumInfo GetMediumInfo();
        AVFormatInfo GetAVFormatInfo();
        void PrepareWriting(CdsObject content, Res res, WritingParameter parameter);
        void StartWriting(bool format);
        void AbortWriting();
        void CloseDisc();
        void Finalize(bool a, bool b);
        void LoadEjectDisc(bool eject);
        void DownloadKeyPatch(WritingKeyType type);
        void ActivateKey(WritingKeyType type, byte[] p1, byte[] p2);
        void DeActivateKey(WritingKeyType type, byte[] p1, byte[] p2);
        void DeActivateKeyAll(WritingKeyType type, byte[] p1, byte[] p2);
        WritingErrorCode GetKeyStatus(WritingKeyType type, bool bypass);
    }

    public interface INsmControl
    {
        ReadOnlyCollection<NsmDeviceInfo> GetAllDevicesInfo();
        void SelectNsmDevice(ulong uniqueId);
        void FormatNsm();
        void PrepareWriting(CdsObject content, Res res, NsmWritingParameter parameter);
        void StartWriting();
        void AbortWriting();
    }

    /// <summary>The BD/DVD writer with one drive and no disc in it.</summary>
    internal sealed class WritingDevice : IWritingControl
    {
        public string TemporaryPath { get; private set; }

        public void SetTemporaryPath(string path) { this.TemporaryPath = path; }

        public IList<DriveInfo> GetDriveInformation()
        {
            return new List<DriveInfo> { new DriveInfo { DriveLetter = "Z:", CanWriteBDAV = true, CanWriteDVDVR = true } };
        }

        public string GetDriveName(MediumFormatType format, uint driveNumber) { return "Stand-in BD/DVD drive"; }

        public DriveStatus SelectDrive(MediumFormatType format, uint driveNumber) { return DriveStatus.NoDevice; }

        public MediumInfo GetMediumInfo() { throw NoDrive(); }

        public AVFormatInfo GetAVFormatInfo() { throw NoDrive(); }

        /// <summary>Writing a protected title needs its key from the licence server, which refuses.</summary>
        public void PrepareWriting(CdsObject content, Res res, WritingParameter parameter) { throw KeyServer.Refuse(); }

        public void StartWriting(bool format) { throw NoDrive(); }

        public void AbortWriting() { }

        public void CloseDisc() { throw NoDrive(); }

        public void Finalize(bool a, bool b) { throw NoDrive(); }

        public void LoadEjectDisc(bool eject) { throw NoDrive(); }

        public void DownloadKeyPatch(WritingKeyType type) { throw KeyServer.Refuse(); }

        public void ActivateKey(WritingKeyType type, byte[] p1, byte[] p2) { throw KeyServer.Refuse(); }

        public void DeActivateKey(WritingKeyType type, byte[] p1, byte[] p2) { throw KeyServer.Refuse(); }

        public void DeActivateKeyAll(WritingKeyType type, byte[] p1, byte[] p2) { throw KeyServer.Refuse(); }

        public WritingErrorCode GetKeyStatus(WritingKeyType type, bool bypass) { return WritingErrorCode.WET_KEYNOTFOUND; }

        internal static InvalidOperationException NoDrive()
        {
            return new InvalidOperationException("No disc is in the drive.");
        }
    }

    /// <summary>The protected-media writer with no medium attached.</summary>
    internal sealed class NsmDevice : INsmControl
    {
        public ReadOnlyCollection<NsmDeviceInfo> GetAllDevicesInfo() { return new ReadOnlyCollection<NsmDeviceInfo>(new List<NsmDeviceInfo>()); }

        public void SelectNsmDevice(ulong uniqueId) { throw WritingDevice.NoDrive(); }

        public void FormatNsm() { throw WritingDevice.NoDrive(); }

        public void PrepareWriting(CdsObject content, Res res, NsmWritingParameter parameter) { throw KeyServer.Refuse(); }

        public void StartWriting() { throw WritingDevice.NoDrive(); }

        public void AbortWriting() { }
    }
}
