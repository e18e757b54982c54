using System.Collections.Generic;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// A screen the program can open first: its id and the name shown in the start-screen
    /// choice. AppStartItems keeps the order of AppStartViewID, which is the order shown.
    /// </summary>
    public class AppSettingViewItem
    {
        public AppSettingViewItem(AppStartViewID appStartID, string display)
        {
            AppStartID = appStartID;
            Display = display;
        }

        public AppStartViewID AppStartID { get; private set; }

        public string Display { get; private set; }

        public static readonly IList<AppSettingViewItem> AppStartItems = new List<AppSettingViewItem>()
        {
            new AppSettingViewItem(AppStartViewID.AppStart_Home, "ホーム"),
            new AppSettingViewItem(AppStartViewID.AppStart_Video, "ビデオ"),
            new AppSettingViewItem(AppStartViewID.AppStart_ProgramTable, "番組表"),
            new AppSettingViewItem(AppStartViewID.AppStart_Reservation, "予約一覧"),
            new AppSettingViewItem(AppStartViewID.AppStart_TV, "テレビ"),
        };
    }
}
