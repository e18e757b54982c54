namespace Obrinix.Common
{
    /*
    * 備考：
    *  独自定義のenumが必要な時は50番台を利用して追加すること。
    *  独自に追加したものは定期的にSDK提供元に問い合わせてみてオフィシャルのSDKに反映を依頼し、
    *  追加されたら残したものを削除して一次開発プロジェクトにてSDKを更新すること
    */
        /*
         *  放送種別
         *   放送方式を示す
         *   番組情報テーブルにて使用
         */
    public enum BroadcastingType
    {
        /// <summary>
        /// 地上波
        /// </summary>
        TA                 = 1,

        /// <summary>
        /// 地上デジタル
        /// </summary>
        TD                 = 2,

        /// <summary>
        /// BSデジタル
        /// </summary>
        BS                 = 3,

        /// <summary>
        /// CSデジタル
        /// </summary>
        CS                 = 4,

        /// <summary>
        /// 外部入力
        /// </summary>
        ExternalInput      = 100,

        /// <summary>
        /// CS（１２ＣＨ扱い）
        /// </summary>
        CS12x              = 5,

        /// <summary>
        /// ひかりＴＶ
        /// </summary>
        TalleLix           = 9,

        /// <summary>
        /// RecordersInternalContent
        /// </summary>
        RecordersInternalContent = 101,

        /// <summary>
        /// 無効
        /// </summary>
        Null               = 0,

        /// <summary>
        /// 放送局名のない番組(独自定義)
        /// </summary>
        NameLess           = 50,

        /// <summary>
        /// 録画不可番組(独自定義)
        /// </summary>
        CanNotRecord       = 51,

        /// <summary>
        /// 持ち出しファイル(MPEG2-TS)(独自定義)
        /// </summary>
        MPEG2TS_LOGO_DATA  = 52,
        // Names the presentation layer (Obrinix.Presentation.ComDef) uses. Where a name means one of the types above it
        // takes that type's value; すべて/Unknown/Undefined mean "no particular type" (Null).
        すべて = Null,
        Unknown = Null,
        Undefined = Null,
        Analog = TA,
        地デジ = TD,
        DigitalTerrestrial = TD,
        TYPE_BS = BS,
        SAT_BS = BS,
        TYPE_CS = CS,
        SAT_CS = CS,
        // Obrinix.Presentation.ComDef's EPG queries group by these: BS programmes, whose detail is in the LDT tables, are
        // BS (LDT, BSLDTl, 民放BS); SKY PerfecTV (スカパー) and its twin's CSDATA are CS12x.
        BROADCASTING_EXT_JK = 102,
        BROADCASTING_MOVEBACK,
        BS1SEG,
        BSLDTl = BS,
        CSDATA = CS12x,
        CSTl = 107,
        CSn = CS12x,
        GRDTl = 109,
        // The ground (terrestrial) type Obrinix.Presentation.ComDef's channel scan cancel sends before any scan began.
        GROUND = TD,
        LDT = BS,
        NHKBS = 112,
        SAT_4K8K,
        TYPE_DATA,
        Terrestrial = TD,
        ThirdPartyTl = 116,
        UHFDTl,
        スカパー = CS12x,
        民放BS = BS,

        BShi = BS,

        ip = 1000,
        // Names Obrinix.Data.DeviceManagement uses. Satellite/Communication*/CS124 name BS, 110-degree CS and CS 124/128;
        // CDT (terrestrial logo data) is TD; NetWork_Channel is the STB's TalleLix network.
        Satellite = BS,
        Communication110 = CS,
        Communication124_128 = CS12x,
        CS124 = CS12x,
        CDT = TD,
        NetWork_Channel = TalleLix,
        CATV = 53,
        CATV_DARK = 54,
        // Title kinds Obrinix.Data.DeviceManagement's TitleAgent checks in a record's broadcastingType.
        TimeShiftTS = 55,
        // Names Obrinix.Presentation.SchedulePlugin and Obrinix.Presentation.VideoPlugin use: None is no particular type; CS_Pelvovan is the channel list the
        // title list repairs CS titles from.
        None = Null,
        CS_Pelvovan = 58,
        InProgresTSTarget = 56,
        // Names Obrinix.Presentation.HomePlugin (home) uses. TYPE_DIGITAL/Digital are digital terrestrial, TYPE_IP the IP
        // (TalleLix) channels, isdb_s the BS satellite, bs4k the 4K satellite, Data the data
        // broadcast; Voice is the audio (radio) service as GuideAudio, Video stands apart.
        TYPE_DIGITAL = TD,
        Digital = TD,
        TYPE_IP = TalleLix,
        isdb_s = BS,
        bs4k = SAT_4K8K,
        Data = TYPE_DATA,
        Video = 59,
        Voice = GuideAudio,
        // Names Obrinix.Presentation uses. All is no particular type (Null), TerrestrialDigital is TD; the STB's
        // programmes (STB, BCT_DAMMY9 "dummy 9", DPORTAL) are TalleLix (9); GuideAudio stands apart.
        All = Null,
        TerrestrialDigital = TD,
        STB = TalleLix,
        BCT_DAMMY9 = TalleLix,
        DPORTAL = TalleLix,
        GuideAudio = 57,
        // Names Obrinix.Presentation.InitializeSettingPlugin (the first-start wizard) uses. Satellite_BSCS is the BS/CS scan (the recorder's
        // 3) and its BS list, Satellite_CS the CS list; the terrestrial scan panel scans and reads
        // BS_CS_DIGITAL, the list the wizard files under GUIDE: both TD. BSCS_BSCS_160 (no scan
        // begun yet), BC and MUX stand apart.
        Satellite_BSCS = BS,
        Satellite_CS = CS,
        BS_CS_DIGITAL = TD,
        GUIDE = TD,
        BSCS_BSCS_160 = 301,
        BC = 302,
        MUX = 303,
        // Names Obrinix.Presentation.DeviceSettingPlugin uses: the UHF band and terrestrial television are TD; BS_CS is the BS/CS
        // scan (the recorder's 3, BS).
        BROADCASTINGTYPE_UHF = TD,
        TerrestrialTelevision = TD,
        BS_CS = BS,
        // Names Obrinix.UITopWindow's TV bar uses: terrestrial, BS digital, cable and all tuners are TD, BS, CATV
        // and Null; terrestrial with six channels available stands apart.
        BCT_TVTER = TD,
        BCT_TVBSD = BS,
        BCT_TVCATV = CATV,
        BCT_TUNER_ALL = Null,
        BCT_TVTER_SIXCH_AVAILABLE = 60,
        // Names Obrinix.Presentation.GuidePlugin and Obrinix.Presentation.SchedulePlugin use. Those that clearly name an existing kind take its value; the
        // kinds that stand apart get their own.
        NONE = Null,
        TV = TD,
        TV_DIGITAL = TD,
        Ground = TD,
        City = TD,
        GroundWaveAnalog = TA,
        BS_DIGITAL = BS,
        CS_DIGITAL = CS,
        CS1 = CS,
        SKY = CS,
        CSNPPV = CS,
        CS2 = CS12x,
        SKY_12X = CS12x,
        CSLPCM = CS12x,
        TALLELIX_IPTV = TalleLix,
        BS4K = SAT_4K8K,
        UPC = CATV,
        GroundWaveTerrestrial = 1100,
        TV_SAT_DIGITAL = 1102,
        Custom = 1103,
        NetEPG = 1104,
        Media_Program = 1105,
        TR3 = 1106,
        // Names Obrinix.Presentation.AppSettingPlugin (app settings) uses for the channel lists: terrestrial, BS, 110-degree CS,
        // CS 124/128 and the TalleLix (hikari) network; VlinkTV, VlinkRadio and Vod stand apart.
        BCT_TERRA = TD,
        BCT_BSCS = BS,
        BCT_CS = CS,
        BCT_CS12CS3 = CS12x,
        BCT_HIKARI = TalleLix,
        BOTH_HIKARI_TV = TalleLix,
        BR_DTV_GROUND = TD,
        BR_DTV_BS = BS,
        BR_DTV_CS = CS,
        BR_DTV_CS12x = CS12x,
        MoreTVSatellite = TalleLix,
        BROADCASTING_TYPE_CH_T_DIGITAL = TD,
        BROADCASTING_TYPE_CH_BS_DIGITAL = BS,
        BROADCASTING_TYPE_CH_CS110_DIGITAL = CS,
        BROADCASTING_TYPE_CH_CS12X_DIGITAL = CS12x,
        BROADCASTING_TYPE_CH_TALLELIX_DIGITAL = TalleLix,
        BctTd = TD,
        BctBs = BS,
        BctCs = CS,
        BctCs12 = CS12x,
        BctTalleLix = TalleLix,
        VlinkTV = 1301,
        VlinkRadio = 1302,
        Vod = 1303,
        // Names Obrinix.Presentation.SpecialPlugin (special) uses for a record's type: GR (ground) is terrestrial digital;
        // EPG_Extend and OTHER (any type not listed) stand apart.
        GR = TD,
        EPG_Extend = 61,
        OTHER = 62,
    };

    /*
     *  DB値タイプ定義
     *   NamedValue型の値タイプ
     */
    public enum DBDataType
    {
        /// <summary>
        /// 不明
        /// </summary>
        DT_UNKNOWN = 0,

        /// <summary>
        ///整数型
        /// </summary>
        DT_INTEGER = 1,

        /// <summary>
        ///浮動小数点型
        /// </summary>
        DT_FLOAT = 2,

        /// <summary>
        ///テキスト文字列型
        /// </summary>
        DT_TEXT = 3,

        /// <summary>
        ///Blob型
        /// </summary>
        DT_BLOB = 4,

        /// <summary>
        ///NULL型
        /// </summary>
        DT_NULL = 5
    };

    /// <summary>
    /// ①ダッシュボードのデータベースに関するAPIが返すエラーコードの種類
    /// ②ビューア(放送画面/FF)のデータベースに関するAPIが返すエラーコードの種類
    /// ③EDCのデータベースに関するAPIが返すエラーコードの種類
    /// </summary>
    public enum DBERRORCODE
    {
        /// <summary>
        /// 成功
        /// </summary>
        ERR_SUCCESS = 0,

        /// <summary>
        /// 失敗
        /// </summary>
        ERR_FAILURE = -1,


        //-----------------------------
        // sqlite result code
        //-----------------------------

        /// <summary>
        /// 成功
        /// </summary>
        SQLITE_OK = 0,           /* Successful result */

        /// <summary>
        /// SQL エラーによるの失敗
        /// </summary>
        SQLITE_ERROR = 1,           /* SQL error or missing database */

        /// <summary>
        /// SQLite 内部の論理的エラー
        /// </summary>
        SQLITE_INTERNAL = 2,           /* Internal logic error in SQLite */

        /// <summary>
        /// 許可拒否によるアクセス失敗
        /// </summary>
        SQLITE_PERM = 3,           /* Access permission denied */

        /// <summary>
        /// Callback ルーチンの abort による命令の失敗
        /// </summary>
        SQLITE_ABORT = 4,           /* Callback routine requested an abort */

        /// <summary>
        /// 他プロセスの処理中によるデータベース・ファイルが、ロックされた
        /// </summary>
        SQLITE_BUSY = 5,           /* The database file is locked */

        /// <summary>
        /// データベース・テーブルが、他プロセスによりロックされている
        /// </summary>
        SQLITE_LOCKED = 6,           /* A table in the database is locked */

        /// <summary>
        /// malloc() が NULL を返した
        /// </summary>
        SQLITE_NOMEM = 7,           /* A malloc() failed */

        /// <summary>
        /// 書き込み不可能
        /// </summary>
        SQLITE_READONLY = 8,           /* Attempt to write a readonly database */

        /// <summary>
        /// プロセスによる命令中断
        /// </summary>
        SQLITE_INTERRUPT = 9,           /* Operation terminated by sqlite3_interrupt()*/

        /// <summary>
        /// ディスク I/O でのエラー
        /// </summary>
        SQLITE_IOERR = 10,           /* Some kind of disk I/O error occurred */

        /// <summary>
        /// データベース・ファイルのイメージが不正
        /// </summary>
        SQLITE_CORRUPT = 11,           /* The database disk image is malformed */

        /// <summary>
        /// 検索中、テーブルまたはレコードが見つからない
        /// </summary>
        SQLITE_NOTFOUND = 12,           /* NOT USED. Table or record not found */

        /// <summary>
        /// ディスク空き無し
        /// </summary>
        SQLITE_FULL = 13,           /* Insertion failed because database is full */

        /// <summary>
        /// データベース・ファイルのオープンが不可能
        /// </summary>
        SQLITE_CANTOPEN = 14,           /* Unable to open the database file */

        /// <summary>
        /// データベース・ロックがプロトコル処理の最後の部分でエラー
        /// </summary>
        SQLITE_PROTOCOL = 15,           /* Database lock protocol error */

        /// <summary>
        /// 内部使用
        /// </summary>
        SQLITE_EMPTY = 16,           /* Database is empty */

        /// <summary>
        /// スキーマ内の情報の変更があったため、実行中のクエリより無効と判定される
        /// </summary>
        SQLITE_SCHEMA = 17,           /* The database schema changed */

        /// <summary>
        /// BLOB/TEXT のサイズが 長すぎる、または文字列のくくり忘れ
        /// </summary>
        SQLITE_TOOBIG = 18,           /* Too much data for one row of a table */

        /// <summary>
        /// (SQL 文中の UNIQUE、CHECK、NOT NULL の類の制約条件で発生）
        /// </summary>
        SQLITE_CONSTRAINT = 19,           /* Abort due to constraint violation */

        /// <summary>
        /// カラムデータ型の不一致
        /// </summary>
        SQLITE_MISMATCH = 20,           /* Data type mismatch */

        /// <summary>
        /// ライブラリ使用法の誤り
        /// </summary>
        SQLITE_MISUSE = 21,           /* Library used incorrectly */

        /// <summary>
        /// Uses OS features not supported on host
        /// </summary>
        SQLITE_NOLFS = 22,           /* Uses OS features not supported on host */

        /// <summary>
        /// 認証の失敗
        /// </summary>
        SQLITE_AUTH = 23,           /* Authorization denied */

#pragma warning disable 1591    // 警告CS1591を抑止

        /// <summary>
        /// These members have no XML docs, which is why CS1591 is suppressed above. Each value
        /// equals SQLite's primary result code of the same name, so none may be renumbered.
        /// ERR_SUCCESS and SQLITE_OK both use 0, so turning 0 back into a name cannot tell them
        /// apart. Per the note at the top of the file, additions of your own go in the 50s, which
        /// stays clear of -1 to 28 and of 100 and 101.
        /// </summary>
        SQLITE_FORMAT = 24,           /* Auxiliary database format error */
        SQLITE_RANGE = 25,           /* 2nd parameter to sqlite3_bind out of range */
        SQLITE_NOTADB = 26,           /* File opened that is not a database file */
        SQLITE_NOTICE = 27,           /* Notifications from sqlite3_log() */
        SQLITE_WARNING = 28,           /* Warnings from sqlite3_log() */

        /// <summary>
        /// SQLite3_step() が利用可能な行を返した
        /// </summary>
        SQLITE_ROW = 100,         /* sqlite3_step() has another row ready */

        /// <summary>
        /// SQLite3_step() が完了
        /// </summary>
        SQLITE_DONE = 101,         /* sqlite3_step() has finished executing */

        /// <summary>
        /// エラーなし
        /// </summary>
        DBERRORCODE_OK = 0,

        /// <summary>
        /// テーブルが存在しない
        /// </summary>
        DBERRORCODE_NO_TABLE = 1,

        /// <summary>
        /// ロック中
        /// </summary>
        DBERRORCODE_LOCKED = 2,

        /// <summary>
        /// SQL定義エラー
        /// </summary>
        DBERRORCODE_SQL_ERROR = 3,

        /// <summary>
        /// テーブルが空
        /// </summary>
        DBERRORCODE_SQLITE_EMPTY = 4,

        /// <summary>
        /// バージョンが一致しない
        /// </summary>
        DBERRORCODE_NO_MATCH_VERSION = 5,

        /// <summary>
        /// DBファイルの書き込みエラー（ファイルが存在していない可能性もあり）
        /// </summary>
        DBERRORCODE_IO_ERROR = 6,

        /// <summary>
        /// データベース読込エラー
        /// </summary>
        DBERRORCODE_SQLITE_ERROR = 7,

        /// <summary>
        /// Names the EPG database callers use for success and failure.
        /// </summary>
        ERROR_CODE_NONE = ERR_SUCCESS,
        ERROR_CODE1 = ERR_FAILURE,
    };
}
