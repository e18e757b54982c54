using System.Windows.Controls;
using System.Windows;
using System.Management;
using System.Xml.Schema;

using Microsoft.Win32;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Business;
using Obrinix.Business.Utility;
using Obrinix.Business.Def.SearchSetting;
using Obrinix.Business.Listener.SearchSetting;
using Obrinix.Business.Msg.SearchSetting;
using Obrinix.Business.Factory;
using Obrinix.Business.Def;

using Obrinix.Presentation.Utility.TestControl;
using Obrinix.Presentation.Common;
using Obrinix.Presentation.Common.ERM;
using Obrinix.Presentation.Utility;
using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Threading;
using Obrinix.Business.Def.Entities;
using Obrinix.Data.Factory;
using Obrinix.Presentation;
using Obrinix.Business.Def.TpConnectModule;
using Obrinix.Presentation.ComDef;
using Obrinix.Data.Def;


namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 프로그램 일반 설정 정보
    /// </summary>
    public class AppGeneralSetting
    {
        /// <summary>
        /// 첫 번째 실행 결과
        /// </summary>
        public bool IsFristStartUp { get; set; }
    } 
}
