namespace Obrinix.Common
{
    /// <summary>
    /// Values are explicit, so they stay stable if members are reordered; Null uses 99, leaving
    /// room after 7 for new kinds.
    /// </summary>
    public enum DeviceType
    {
        Local = 0,
        Nvr = 1,
        Bdr = 2,
        Renderer = 3,
        LocalDms = 4,
        NonSupportBdr = 5,
        NonSupportNetworkDms = 6,
        STB = 7,
        Null = 99,
        DeviceTypePcDlna = 8,
        DeviceTypePcRemocon = 9,
        DeviceTypeUnknown = 10,
        BDR = Bdr,
        BD_RECORDER = Bdr,
        HDD = Local,
        LocalHdd = Local,
        WA = 20,
        HIKARI_TV = 21,
        P_CODE = 22,
        TV = 23,
        Public = 24,
        Network = 25,
        UsbHdd = 26,
        Wss = 27,
        ObrinixCm1 = 28,
        Sights = 29,
        DISC = 30,
        MEDIASERVER = 31,
        DMSSERVER = 32,
        LocalRecorder = 33,
        Dmr = Renderer,
        Stb = STB,
        LocalDevice = Local,
        NvrServer = Nvr,
        TypeNasne = Nvr,
        TypeNone = Null,
        LocalServer = 2033,
        CHGDEVICE = 2000,
        DeviceHttpImport = 2001,
        // Names Obrinix.Presentation.ComDef's title state (ObrinixRecord.CanPlay/CanMove) reads: the PC's own titles
        // (always playable) and the recorder's (resVal and play object checked).
        DevicePlayer = Local,
        DeviceTypeDevice = Nvr,
        DeviceTypePSSlave = 2004,
        DeviceTypeSmartPad = 2005,
        DeviceTypeSmartPhone = 2006,
        EXT_REC = 2008,
        NICO = NonSupportNetworkDms,
        NT99510_DEVELOP_BOARD = 2010,
        NotSupport = 2011,
        NvrDms = 2012,
        OctoPlayer = 2013,
        Others = 2014,
        PC_DMP = 2015,
        PC_DMS = 2016,
        Pc = 2017,
        REC = 2018,
        RecBox = Nvr,
        Recorder = 2020,
        Smartphone = 2021,
        Storage = 2022,
        TP = 2023,
        TVREMOTECONTROLLER = 2024,
        TalleLixSTB = STB,
        Timeline = 2026,
        Tv_DMP = 2027,
        Tv_DMS = 2028,
        TypePCNasne = 2029,
        TypeRDZD = 2030,
        TypeSVRS = 2031,
        Virtual = 2032,
        BCAS = 2034,

        nasne = Nvr,

        SonyBdrRegius = Bdr,

        SonyBdrRegiusOldmodel = NonSupportBdr,

        DLNA = NonSupportNetworkDms,

        PcTvStreamCruiserForTV = STB,

        DLNARenderer = Renderer,

        Unknown = DeviceTypeUnknown,

        LocalMedia = Local,

        LocalShareMedia = LocalDms,

        Database = 1000,

        Pisee = 1001,

        LocalCardInternal = 1002,

        RECORDER = 1003,

        REC0 = 1004,

        ZBT90 = 1005,

        Transcoder = 1006,

        ZmpTranscoder = 1007,

        Diga = 1008,

        DigaDms = 1009,

        Toshiba = 1010,

        // Names Obrinix.Data.DeviceManagement uses. Nvr/Bdr/STB/DMSSERVER names take those values; the kinds that stand
        // apart get their own.
        NVR = Nvr,
        NR = Nvr,
        NvrWeb = Nvr,
        DMR = Nvr,
        Bd = Bdr,
        OBRINIX_STB = STB,
        Dms = DMSSERVER,
        BdPortable = 1011,
        WirelessDevice = 1012,
        DIXIM_NET = 1013,
        PxPvr = 1014,
        Historical = 1015,
        BDRStreamPlayer = 1016,
        // Names Obrinix.Presentation.VideoPlugin (the title list) uses.
        NonSuportBdr = NonSupportBdr,
        LDMS = LocalDms,
        DV_Phone = Smartphone,
        ST_DMSD = 2035,
        ST_HNAS = 2036,
        Pelvovan = 2037,
        // Names Obrinix.Presentation uses. NVRECORDER/BDRECORDER are Nvr/Bdr, DTVStation the STB, Non no device
        // (Null); the models and kinds that stand apart get their own.
        NVRECORDER = Nvr,
        BDRECORDER = Bdr,
        DTVStation = STB,
        Non = Null,
        InternalBD = 3201,
        AC300 = 3202,
        BRAVIA_TV = 3203,
        SoapClientDeviceSimulator = 3204,
        DEVICE_TYPE_GRAFFIA = 3205,
        SMALL = 3206,
        SMALL_NEW = 3207,
        STD_ZR = 3208,
        // Names Obrinix.Presentation.SchedulePlugin uses for the set-top box.
        DEVICE_TYPE_STB = STB,
        DR = STB,
        // Names Obrinix.Presentation.UISharedControl uses.
        DeviceTypeRecorder = Recorder,
        DeviceTypeCap = 3001,
        DeviceTypeDTCP = 3002,
        // Name Obrinix.Presentation.HomePlugin uses: a home server as main device.
        HomeServer = 3100,
        // Names Obrinix.Presentation.InitializeSettingPlugin uses. TYPE_LOCAL is the local device; the others stand apart.
        TYPE_LOCAL = Local,
        TYPE_MAIN = 3401,
        E_DEVICETYPE_DMPD3 = 3402,
        E_DEVICETYPE_DMPFX = 3403,
        IPHONE = 3404,
        VNTREMOTE_TABLET = 3405,
        PURERI = 3406,
        CEDAR = 3407,
        // Names Obrinix.Presentation.GuidePlugin uses.
        Live_EPG = 3004,
        DV2000 = 3005,
        BG = 3006,
        // Names Obrinix.Presentation.AppSettingPlugin uses: recorder kinds and models of their own.
        VCR = 3301,
        DVD = 3302,
        EDDDMSC1 = 3303,
        E = 3304,
    }
}
