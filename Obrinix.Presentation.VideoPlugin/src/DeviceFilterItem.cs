/*
 * Four small holder classes each wrap the string given to their constructor, and DeviceFilterItem
 * also keeps a device id. Their properties read and write backing fields directly, with no checks
 * or change notification.
 */
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Setting;

namespace Obrinix.Presentation.VideoPlugin
{
    public class GenreFilterItem
    {

        /// <summary>
        /// Starts as an empty string, but the constructor always overwrites it with its argument,
        /// so a null argument is stored as null.
        /// </summary>
        private string _genreFilterString = string.Empty;

        public GenreFilterItem(string filterString)
        {
            this.GenreFilterString = filterString;
        }

        public string GenreFilterString
        {
            get
            {
                return _genreFilterString;
            }
            set
            {
                _genreFilterString = value;
            }
        }
    }

    public class DeviceFilterItem
    {
        #region property

        public string DeviceId{ get; set; }

        private string _DeviceName = string.Empty;
        public string DeviceName
        {
            get
            {
                return _DeviceName;
            }
            set
            {
                _DeviceName = value;
            }
        }
        #endregion

        /// <summary>
        /// The name goes straight into the backing field and the id through the auto-property, with
        /// no checks. Either one may end up null.
        /// </summary>
        public DeviceFilterItem(string deviceName, string deviceId)
        {
            _DeviceName = deviceName;
            this.DeviceId = deviceId;
        }
     
    }

    public class VideoFilterItem
    {
        public string VideoItem
        {
            get
            {
                return _VideoItem;
            }
            set
            {
                _VideoItem = value;
            }
        }
        /// <summary>
        /// As in the other holders, the empty default lasts only until the constructor assigns the
        /// argument.
        /// </summary>
        private string _VideoItem = string.Empty;

        public VideoFilterItem(string itemname)
        {
            _VideoItem = itemname;
        }
    }
    public class ConditionFilterItem
    {
        public string ConditionItem
        {
            get
            {
                return _ConditionItem;
            }
            set
            {
                _ConditionItem = value;
            }
        }
        private string _ConditionItem = string.Empty;
        /// <summary>
        /// Stores the argument unchanged. The property setter can replace it later.
        /// </summary>
        public ConditionFilterItem(string itemname)
        {
            _ConditionItem = itemname;
        }

    }
}
