namespace Obrinix.Common.Utility
{
    /// <summary>アプリケーションウィンドウ名</summary>
    public enum WindowID
    {
        /// <summary>名前未定</summary>
        Null = 0,

        /// <summary>初回起動画面</summary>
        Welcom,

        /// <summary>初回デバイス登録画面</summary>
        NewDeviceAdd,

        /// <summary>番組表画面</summary>
        UITopWindowObrinixCurrentEPG,

        /// <summary>HDDMoveView</summary>
        HDDMovePluginView,

        /// <summary>BDDVDMoveView</summary>
        BDDVDMoveView,

        /// <summary>HDDMoveProgress</summary>
        HDDMoveProgress,

        /// <summary>BDDVDMoveProgress</summary>
        BDDVDMoveProgress,

        /// <summary>PlayController</summary>
        PlayControllerPlugin,

        /// <summary>番組一覧画面</summary>
        TVPlugin,
        LIVE = TVPlugin,
        CHANGEDEVICE = 2000,
        SCHEDULE_ROOT = 2001,
        SCHEDULE_RESERVEDETAIL = 2002,
        SCHEDULE_NVRMANUAL = 2003,

        /// <summary>The window that shows the TV panel; the same window as Main</summary>
        MainWindow = 1000,

        /// <summary>The window that shows the WB panel</summary>
        GuideWindow = 1100,
        TV = TVPlugin,

        Main = MainWindow,

        Miracast = 1001,

        /// <summary>The initial-settings RDD window; the title list (Obrinix.Presentation.VideoPlugin) checks whether it is open</summary>
        RDD = 2004,
        WID_P_FIND = 3001,
        // Names the HDD move windows (Obrinix.Presentation.HDDMovePlugin) register under.
        HddExportWindows = HDDMovePluginView,
        HDDMoveProgressAW = HDDMoveProgress,
        // Names the BD/DVD move windows (Obrinix.Presentation.BDDVDMovePlugin) register under.
        CD_EXPORT_SETTINGS_VIEW = BDDVDMoveView,
        EncMovingDialog = BDDVDMoveProgress,
        // Names Obrinix.Presentation.InitializeSettingPlugin uses: the wizard from the welcome start is the welcome window, from any
        // other start the new-device window (Obrinix.Data.Agent refuses browsing while it is open).
        FIRST_TIME = Welcom,
        DEVICE_INIT = NewDeviceAdd,
        // Names Obrinix.Presentation.GuidePlugin asks ObrinixActiveWnds about.
        None = Null,
        WND_GUIDE = GuideWindow,
        WND_SETCH = 3002,
        WND_DEVICEMNG = 3003,
    }
}
