/*
 * Immutable snapshot of a recordable disc: its type, recording status, UDF version, format needs,
 * space, write speed, size, layers, and its chapter, play item and playlist counts. The
 * constructor copies each argument into a property with a private setter, so the values are fixed
 * once the object is built. The SeeQVault details are optional and stay null unless they are
 * passed in.
 */
namespace Obrinix.Common.Move
{
	/// <summary>
	/// ディスク情報企画クラスを表します。
	/// </summary>
	public sealed class DiscInfo
	{
		/// <summary>
		/// ディスク情報を初期化します。
		/// </summary>
		public DiscInfo(
			DiscType discType,
			MediumStatus status,
			uint udf,
			bool needFormat,
			bool canFormat,
			ulong freeSpace,
			ulong discCapacity,
			uint writeSpeed,
			byte size,
			byte layer,
			uint originalChapterNumber,
			uint originalPlayItemNumber,
			uint originalPlaylistNumber,
			uint userDefinedChapterNumber,
			uint userDefinedPlayItemNumber,
			uint userDefinedPlaylistNumber,
			SeeQVaultMediaInfo seeQVault = null)
		{
			DiscType = discType;
			Status = status;
			UdfVersion = udf;
			NeedFormat = needFormat;
			CanFormat = canFormat;
			FreeDiscSpace = freeSpace;
			DiscCapacity = discCapacity;
			WriteSpeed = writeSpeed;
			MediumSize = size;
			LayerNumber = layer;
			OriginalChapterNumber = originalChapterNumber;
			OriginalPlayItemNumber = originalPlayItemNumber;
			OriginalPlaylistNumber = originalPlaylistNumber;
			UserDefinedChapterNumber = userDefinedChapterNumber;
			UserDefinedPlayItemNumber = userDefinedPlayItemNumber;
			UserDefinedPlaylistNumber = userDefinedPlaylistNumber;
			SeeQVault = seeQVault;
		}
		
		/// <summary>
		/// Recording status of the medium. Several names share one number, so a comparison treats
		/// Unknown, UNKNOWN and NoInformation as the same value, and a switch cannot list two of
		/// these aliases as separate cases.
		/// </summary>
		public enum MediumStatus
		{
			/// <summary>
			/// 未記録状態を表します。
			/// </summary>
			Empty = 0,
			
			/// <summary>
			/// ヘッダ情報から記録状態を検出できない状態を表します。
			/// </summary>
			Incomplete = 1,
			
			/// <summary>
			/// 記録可能な状態を表します。
			/// </summary>
			Complete = 2,
			
			Others = 3,

			/// <summary>
			/// Because these aliases reuse the numbers above, ToString on such a value may return
			/// any of the names that share that number.
			/// </summary>
			BLANK = Empty,

			NOT_SUPPORT = Others,

			UNKNOWN = Incomplete,

			Unknown = Incomplete,

			NoInformation = Incomplete,

			Appendable = Complete,

			/// <summary>
			/// NOT_BLANK and Completed have their own values outside the range 0–3, so they never
			/// compare equal to Empty, Complete or any of their aliases.
			/// </summary>
			NOT_BLANK = 1000,

			Completed = 1001,
		}

		public DiscType DiscType { get; private set; }
		
		public MediumStatus Status { get; private set; }
		
		public uint UdfVersion { get; private set; }
		
		public bool NeedFormat { get; private set; }

		/// <summary>
		/// ディスクのフォーマットに対応するかどうか
		/// </summary>
		public bool CanFormat { get; private set; }
		
		/// <summary>
		/// byte単位
		/// </summary>
		public ulong FreeDiscSpace { get; private set; }

		public ulong DiscCapacity { get; private set; }

		/// <summary>
		/// KB/s単位
		/// </summary>
		public uint WriteSpeed { get; private set; }
		
		public byte MediumSize { get; private set; }
		
		public byte LayerNumber { get; private set; }
		
		//BD-CMに限らず、ディスクに実際に記録されているchapterの数
		public uint OriginalChapterNumber { get; private set; }

		//BD-CMに限らず、ディスクに実際に記録されているplayitemの数
		public uint OriginalPlayItemNumber { get; private set; }

		//BD-CMに限らず、ディスクに実際に記録されているプレイリストの数
		public uint OriginalPlaylistNumber { get; private set; }

		//BD-CMの場合入れ替え制御上有効なchapterの数。メディアファイル記録枚数含む
		public uint UserDefinedChapterNumber { get; private set; }

		//BD-CMの場合入れ替え制御上有効なplayitemの数。メディアファイル記録枚数含む
		public uint UserDefinedPlayItemNumber { get; private set; }

		//BD-CMの場合入れ替え制御上有効なmove listの数。メディアファイル記録枚数含む
		public uint UserDefinedPlaylistNumber { get; private set; }

		/// <summary>
		/// Null when the constructor was called without SeeQVault information.
		/// </summary>
		public SeeQVaultMediaInfo SeeQVault { get; private set; }
	}
}
