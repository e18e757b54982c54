namespace Obrinix.Common.Move
{
	/// <summary>
	/// SeeQVaultデバイス情報
	/// </summary>
	public class SeeQVaultMediaInfo
	{
		/// <summary>
		/// コンストラクタ。
		/// 引数の値をプロパティにセットする。
		/// </summary>
		/// <param name="driveLetter">ドライブ文字</param>
		/// <param name="deviceId">デバイスID</param>
		/// <param name="capacity">容量</param>
		/// <param name="freeSpace">残量</param>
		/// <param name="fileSystem">ファイルシステムタイプ</param>
		/// <param name="mediaType">メディアタイプ</param>
		/// <param name="isWriteProtected">ライトプロテクト</param>
		/// <param name="mediumName">メディア名</param>
		/// <param name="sqvFolderSize">SQV格納フォルダサイズ</param>
		public SeeQVaultMediaInfo(
			char driveLetter,
			ulong deviceId,
			ulong capacity,
			ulong freeSpace,
			FileSystemFormat fileSystem,
			NsmMediaType mediaType,
			bool isWriteProtected,
			string mediumName,
			ulong sqvFolderSize)
		{
			// Values are stored unchecked; FreeSpace is not compared with Capacity.
			DriveLetter = driveLetter;
			DeviceId = deviceId;
			Capacity = capacity;
			FreeSpace = freeSpace;
			FileSystem = fileSystem;
			MediaType = mediaType;
			IsWriteProtected = isWriteProtected;
			MediumName = mediumName;
			SqvFolderSize = sqvFolderSize;
		}

		/// <summary>
		/// ドライブ文字
		/// </summary>
		public char DriveLetter { get; private set; }

		/// <summary>
		/// デバイスID
		/// </summary>
		public ulong DeviceId { get; private set; }

		/// <summary>
		/// 容量
		/// </summary>
		public ulong Capacity { get; private set; }

		/// <summary>
		/// 残量
		/// </summary>
		public ulong FreeSpace { get; private set; }

		/// <summary>
		/// ファイルシステムタイプ
		/// </summary>
		public FileSystemFormat FileSystem { get; private set; }

		/// <summary>
		/// メディアタイプ
		/// </summary>
		public NsmMediaType MediaType { get; private set; }

		/// <summary>
		/// ライトプロテクト
		/// </summary>
		public bool IsWriteProtected { get; private set; }

		/// <summary>
		/// メディア名
		/// </summary>
		public string MediumName { get; private set; }

		/// <summary>
		/// SQV格納フォルダサイズ
		/// </summary>
		public ulong SqvFolderSize { get; private set; }

		/// <summary>
		/// ToString().
		/// </summary>
		public override string ToString()
		{
			// Free space comes before capacity inside the parentheses, e.g. "[SeeQVaultMediaInfo]
			// id=5, E, UsbStorage, ExFat, IsWriteProtected=False, (100 / 200), name, 10 ".
			return string.Format(
				"[SeeQVaultMediaInfo] id={0}, {1}, {2}, {3}, IsWriteProtected={4}, ({5} / {6}), {7}, {8} ",
				DeviceId, DriveLetter, MediaType, FileSystem, IsWriteProtected, FreeSpace, Capacity, MediumName, SqvFolderSize);
		}

		/// <summary>
		/// ファイルシステムフォーマット
		/// </summary>
		public enum FileSystemFormat
		{
			/// <summary>
			/// Unknown is 0, so a default value reads as Unknown; the later members count up from
			/// 1.
			/// </summary>
			Unknown = 0,
			Fat,
			ExFat,
			Ntfs,
			Xfs,
			Ext4,
			Ufs2,

			Fat32 = Fat,

			UnixFileSystem2 = Ufs2,
			// Names the BD/DVD move (Obrinix.Presentation.BDDVDMovePlugin) checks a SeeQVault medium's file system against.
			VFAT = Fat,
			EXFAT = ExFat,
			NTFS = Ntfs,
			UDF = 8,
		}

		/// <summary>
		/// メディアタイプ
		/// </summary>
		public enum NsmMediaType
		{
			/// <summary>
			/// Unknown is 0, so a default value reads as Unknown.
			/// </summary>
			Unknown = 0,
			UsbStorage,
			SdCard,

			Usb = UsbStorage,

			Sd = SdCard,

			None = Unknown,
		}
	}
}
