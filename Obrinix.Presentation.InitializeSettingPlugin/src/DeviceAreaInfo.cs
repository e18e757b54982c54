namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// One area choice of the area list: the area's identifier code, its prefecture id, a zip code
    /// and the text shown for it.
    /// </summary>
    public class DeviceAreaInfo
    {
        public DeviceAreaInfo(int areaIdentifierCode, long pref, string zipCode, string display)
        {
            AreaIdentifierCode = areaIdentifierCode;
            Pref = pref;
            ZipCode = zipCode;
            Display = display;
        }

        public int AreaIdentifierCode { get; private set; }

        public long Pref { get; private set; }

        public string ZipCode { get; private set; }

        public string Display { get; private set; }
    }
}
