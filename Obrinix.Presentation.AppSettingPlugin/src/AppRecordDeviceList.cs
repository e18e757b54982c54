namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// A recording device of the record sheet's list: its service id (the RDSID it is stored
    /// under) and the name shown.
    /// </summary>
    public class AppRecordDeviceList
    {
        public AppRecordDeviceList(string recordDeviceID, string recordDeviceName)
        {
            RecordDeviceID = recordDeviceID;
            RecordDeviceName = recordDeviceName;
        }

        public string RecordDeviceID { get; private set; }

        public string RecordDeviceName { get; private set; }

        public override string ToString()
        {
            return RecordDeviceName;
        }
    }
}
