namespace Obrinix.Presentation.ComDef
{
    public class DeviceEventData
    {
        /// <summary>
        /// Specify if it is the main device
        /// </summary>
        public bool IsMainDevice;
        /// <summary>
        /// Specify if the device will be used to retrieve EPG or not
        /// </summary>
        public bool IsEpgDevice;

        public Business.DeviceService ds;

        public DeviceEventData(IDeviceManager dm, Business.DeviceService ds)
        {
            this.ds = ds;
            IsMainDevice = dm.IsMainDeviceService(ds);
            // The main device always counts as an EPG device; the || also skips the EPG lookup
            // when it is the main device.
            IsEpgDevice = IsMainDevice || dm.IsEpgDeviceService(ds);
        }

        public override string ToString()
        {
            // Null device or null Properties print a marker, so logging never throws.
            return string.Format("IsMainDevice={0}, IsEpgDevice={1}, {2}", IsMainDevice, IsEpgDevice, ds == null ? "null" : ds.Properties == null ? "null Prop" : ds.Properties.Name);
        }
    }
}
