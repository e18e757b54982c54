namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// One broadcast area choice: the area id, its prefecture, the postal code it is set with and
    /// the name shown (the first-start wizard, Obrinix.Presentation.InitializeSettingPlugin, sets the device's area from the same fields).
    /// </summary>
    public class DeviceAreaInfo
    {
        public DeviceAreaInfo(int areaIdentifierCode, long pref, string zipCode, string areaName)
        {
            AreaIdentifierCode = areaIdentifierCode;
            Pref = pref;
            ZipCode = zipCode;
            AreaName = areaName;
        }

        public int AreaIdentifierCode { get; private set; }

        public long Pref { get; private set; }

        public string ZipCode { get; private set; }

        public string AreaName { get; private set; }

        public override string ToString()
        {
            return AreaName;
        }
    }
}
