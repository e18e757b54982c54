using System;

namespace Obrinix.Common
{
    /// <summary>
    /// デバイス種別を使役関係を含めて機械的に判断するためのフラグを格納するEnum。
    /// </summary>
    [Flags]
    public enum DeviceTypeFlags : uint
    {
        /// <summary>
        /// デバイス種別無し
        /// </summary>
        Null            = 0x00000000,

        /// <summary>
        /// Sony
        /// </summary>
        Sony            = 0x00000001,

        /// <summary>
        /// Panasonic
        /// </summary>
        Panasonic       = 0x00000002,

        /// <summary>
        /// Toshiba
        /// </summary>
        Toshiba         = 0x00000004,

        /// <summary>
        /// Sharp
        /// </summary>
        Sharp           = 0x00000008,

        /// <summary>
        /// IODATA
        /// </summary>
        IoData          = 0x00000010,

        /// <summary>
        /// nasne
        /// </summary>
        nasne           = 0x00000100,

        /// <summary>
        /// BDレコーダ
        /// </summary>
        BDR             = 0x00000200,

        /// <summary>
        /// StB
        /// </summary>
        STB             = 0x00000400,

        /// <summary>
        /// NAS
        /// </summary>
        NAS             = 0x00000800,

        /// <summary>
        /// TV
        /// </summary>
        TV              = 0x00001000,

        /// <summary>
        /// 自動割当DMS
        /// </summary>
        DMS             = 0x00008000,

        /// <summary>
        /// Sony BDレコーダ
        /// </summary>
        SonyBDR         = Sony | BDR,

        /// <summary>
        /// Panasonic BDレコーダ
        /// </summary>
        PanasonicBDR    = Panasonic | BDR,

        /// <summary>
        /// Toshiba BDレコーダ
        /// </summary>
        ToshibaBDR      = Toshiba | BDR,

        /// <summary>
        /// Sharp BDレコーダ
        /// </summary>
        SharpBDR        = Sharp | BDR,

        /// <summary>
        /// IODATA RECBOX
        /// </summary>
        RECBOX          = IoData | NAS,

        /// <summary>
        /// メーカマスク
        /// </summary>
        ManufactureMask = 0x000000FF,

        /// <summary>
        /// 種別マスク
        /// </summary>
        CategoryMask    = 0x0000FF00,

        /// <summary>
        /// アイコンマスク
        /// </summary>
        DeviceIconMask  = 0x0000FFFF,
        TypeMask = CategoryMask,
        BdrDms = BDR | DMS,
        TvDms = TV | DMS,
        NasDms = NAS | DMS,
        NN_RM = 0x00002000,
        NN_46 = 0x00004000,
        NN_8_REC = 0x00006000,
        NN_B90 = 0x0000A000,
        NN_FLEX = 0x0000C000,
        ModelMask = 0x0FF00000,
        TypeRDZD = 0x00100000,
        TypeRDZDS2 = 0x00200000,
        TypeRDZDS4 = 0x00300000,

        None = Null,

        Nasne = nasne,

        DTCP = BDR,

        AVHD = TV,

        PanasonicPTVR = Panasonic,

        SharpAquivos = Sharp,

        Recbox = RECBOX,

        SonyBdrRegius = SonyBDR,

        StreamCruiserForTV = STB,

        Si3 = DMS,

        MajorDms = 0x00070000,

        LegacyDlnaDms = 0x00010000,

        VardiaV1Dms = 0x00020000,

        RegzaV2ZsDms = 0x00030000,

        RegzaV2DmsSync = 0x00040000,
    }
}
