using System;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    /// <summary>
    /// Root page that groups the broadcast settings: channels, the BS/CS antenna power and the
    /// parental rating. It has no control of its own, and Save and Load do nothing.
    /// </summary>
    public class EpgBroadcastBodySheet : SettingSheetBase
    {
        public override UserControl Control
        {
            get { return null; }
        }

        public override int Id
        {
            get { return (int)SheetCategoryId.EpgBroadcast_Body; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_10"); }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        public override void Save(bool isSave = true)
        {
        }

        public override void Load(bool isReload = false)
        {
        }

        public override Type[] GetChildTypes()
        {
            return new Type[] { typeof(ChannelSheet), typeof(BsPowerSheet), typeof(ParentalRatingSheet) };
        }
    }
}
