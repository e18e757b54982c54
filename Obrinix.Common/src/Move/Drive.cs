/*
 * Describes one drive by its letter and name, with BD and DVD write ability, IDs and SeeQVault
 * flags. Only Name raises PropertyChanged, so bound views see name updates but no other changes.
 */
using System.ComponentModel;

namespace Obrinix.Common.Move
{
	public class Drive : INotifyPropertyChanged
	{
		#region Private Fields

		private string _Name;

		#endregion


		#region Constructors

		public Drive()
		{
			DriveLetter = string.Empty;
			Name = string.Empty;
			// The IDs start at -1 and the write flags at false until the drive's abilities are
			// filled in.
			BdId = -1;
			CanWriteBD = false;
			DvdId = -1;
			CanWriteDVD = false;
		}

		#endregion


		#region Properties

		public string DriveLetter { get; set; }

		public string Name 
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
				NotifyPropertyChanged("Name");
			}
		}

		public bool CanWriteBD { get; set; }

		public bool CanWriteDVD { get; set; }

		public int BdId { get; set; }

		public int DvdId { get; set; }

		#region SeeQVault

		/// <summary>
		/// SeeQVaultばいすかどうかをしめす。
		/// true: SeeQVaultである / false: SeeQVaultではない
		/// </summary>
		public bool IsSeeQVault { get; set; }

		/// <summary>
		/// SeeQVaultデバイスの固有IDを示す。
		/// SeeQVaultではないデバイスの場合、0を示す
		/// </summary>
		public ulong SeeQVaultDeviceId { get; set; }
		#endregion

		#endregion


		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		protected void NotifyPropertyChanged(string propertyName)
		{
			// Copying the delegate first keeps a handler removed on another thread from turning
			// the call into a null invocation.
			var h = PropertyChanged;
			if (h != null)
				h(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
