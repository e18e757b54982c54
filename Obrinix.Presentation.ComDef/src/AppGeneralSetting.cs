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

using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Threading;
using Obrinix.Presentation;
using Obrinix.Presentation.ComDef;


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
