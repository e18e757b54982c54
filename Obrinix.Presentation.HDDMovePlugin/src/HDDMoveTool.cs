/*
 * Gathers static helpers that the move plugin's dialogs call around a move. They find the window
 * hosting a control, check the network and power state, read the key flag from player management,
 * and reach a shared log. HDDExportUILog creates that log on first use and reuses it afterwards.
 * HDDMoveFailItem holds the title and exception text of one failed record and raises
 * PropertyChanged on each set so bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public class HDDMoveTool
    {
        public static Window GetOwnerWnd(UserControl ctrl)
        {
            Window wndOwner = null;
            // A null control yields a null owner instead of calling Window.GetWindow.
            if (null != ctrl)
            {
                wndOwner = Window.GetWindow(ctrl);
            }
            return wndOwner;
        }

        //静态方法
        public static bool CheckNetState(Window owner)
        {
            bool boolean = true;
            if (!CheckMoudle.Instance.CheckNetworkState())
            {
                MessageDialog msgDialog = new MessageDialog();
                // Shows a close-only message owned by the given window. CRLF is passed as the
                // format argument, so a {0} in the resource text becomes a line break.
                msgDialog.ObrinixMessageDialog(String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02"), "\r\n"), DialogType.DLGTYPE_CLOSE, owner);
                boolean = false;
            }
            return boolean;
        }

        public static bool IsPowerPlugged()
        {
            // Only Online counts as plugged. Offline and Unknown both return false, so a machine
            // whose power line state cannot be read is treated as running on battery.
            return System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Online;
        }
        public static bool HasEffectiveDTLKKey()
        {
            bool isDTLKKeyRet = false;
            isDTLKKeyRet = BusinessFactoryGetter.Instance.PlayerManagement.HasKey;

            return isDTLKKeyRet;
        }

        public static PresentationLog LOG
        {
            get
            {
                return HDDExportUILog.GetLogInstance();
            }
        }

    }

    public class HDDExportUILog
    {
        private HDDExportUILog() { }

        private static PresentationLog _hDDExportLog;

        public static PresentationLog GetLogInstance()
        {
            // Built on the first call with the HDD export logger config and returned unchanged on
            // every later call.
            if (null == _hDDExportLog)
            {
                _hDDExportLog = new PresentationLog(LoggerConfig.VRL_UI_HDDEXPORT);
            }
            return _hDDExportLog;
        }
    }

    public sealed class HDDMoveFailItem : INotifyPropertyChanged
    {
       
        private String _hddmoveFailRecordTitle = String.Empty;
        private String _hddMoveFailRecordException = String.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public String HDDMoveFailRecordTitle
        {
            get { return _hddmoveFailRecordTitle; }
            set { _hddmoveFailRecordTitle = value; OnPropertyChanged("HDDMoveFailRecordTitle"); }
        }
        public String HDDMoveFailRecordException
        {
            get { return _hddMoveFailRecordException; }
            set { _hddMoveFailRecordException = value; OnPropertyChanged("HDDMoveFailRecordException"); }
        }
    }
}
