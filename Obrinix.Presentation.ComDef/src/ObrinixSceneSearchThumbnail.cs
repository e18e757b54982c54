/*
 * View model for one scene-search thumbnail slot that raises PropertyChanged for each property it
 * sets. Assigning Thumbnail drives the display. A null thumbnail clears the image and marks the
 * slot incomplete; a non-null one converts its bitmap and marks the slot complete. One constructor
 * builds an empty placeholder that carries the record and count; the other builds an update object
 * from a thumbnail.
 */
using System.ComponentModel;
using Obrinix.Common;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
	public class ObrinixSceneSearchThumbnail : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private bool _isCompleted;
		public bool IsCompleted
		{
			get
			{
				return this._isCompleted;
			}
			set
			{
				this._isCompleted = value;
				this.RaisePropertyChanged("IsCompleted");
			}
		}

		private bool _isDefaultThumbnail;
		public bool IsDefaultThumbnail
		{
			get
			{
				return _isDefaultThumbnail;
			}
			set
			{
				_isDefaultThumbnail = value;
				RaisePropertyChanged("IsDefaultThumbnail");
			}
		}

		private Obrinix.Common.Record _ssRecord;
		public Obrinix.Common.Record SSRecord
		{
			get
			{
				return _ssRecord;
			}
			set
			{
				_ssRecord = value;
				this.RaisePropertyChanged("SSRecord");
			}
		}

		private int _recordCount;
		public int RecordCount
		{
			get
			{
				return _recordCount;
			}
			set
			{
				_recordCount = value;
				RaisePropertyChanged("RecordCount");
			}
		}

		private int _id;
		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
				this.RaisePropertyChanged("Id");
			}
		}

		private BitmapSource _sceneSearchThumbnail;
		public BitmapSource SceneSearchThumbnail
		{
			get
			{
				return _sceneSearchThumbnail;
			}
			set
			{
				_sceneSearchThumbnail = value;
				RaisePropertyChanged("SceneSearchThumbnail");
			}
		}

		private Thumbnail _thumbnail;
		public Thumbnail Thumbnail
		{
			get
			{
				return _thumbnail;
			}
			set
			{
				_thumbnail = value;
				// IsCompleted is derived here, so it replaces any value set earlier.
				if (_thumbnail == null)
				{
					IsCompleted = false;
					SceneSearchThumbnail = null;
				}
				else
				{
					IsCompleted = true;
					SceneSearchThumbnail = ThumbnailConverter.BitmapSourceCreate(_thumbnail.BitmapSource);
				}
				RaisePropertyChanged("Thumbnail");
			}
		}

		//init
		public ObrinixSceneSearchThumbnail(int id, Obrinix.Common.Record re, int count)
		{
			this.IsDefaultThumbnail = false;
			this.IsCompleted = false;
			this.Id = id;
			// Null here clears the image and IsCompleted again through the Thumbnail setter.
			// SSRecord and RecordCount are set only by this constructor.
			this.Thumbnail = null;
			this.SSRecord = re;
			this.RecordCount = count;
		}

		//update
		public ObrinixSceneSearchThumbnail(Obrinix.Common.Thumbnail thumbnail, int id, bool isCompleted = true)
		{
			// This value is replaced at once by the Thumbnail setter below, which sets IsCompleted
			// from whether thumbnail is null.
			this.IsCompleted = isCompleted;
			this.Id = id;
			this.Thumbnail = thumbnail;
		}

		private void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
