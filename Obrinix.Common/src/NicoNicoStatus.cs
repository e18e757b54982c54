#pragma warning disable 1591
namespace Obrinix.Common
{
    /// <summary>
    /// THE NICO NICOステータス
    /// </summary>
    public enum NicoNicoStatus
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,

        /// <summary>
        /// アプリ：不明なエラー
        /// </summary>
        AppUnknownError = -1,

        /// <summary>
        /// アプリ：メンテナンス中
        /// </summary>
        UnderMaintenance = -2,

        /// <summary>
        /// アプリ：ニコチャンネル一覧取得失敗
        /// </summary>
        AppFailGetNicoChannelList = -3,

        /// <summary>
        /// アプリ：ネットワーク状態の確認に失敗
        /// </summary>
        AppFailCheckConnection = -4,

        /// <summary>
        /// 不明なエラー
        /// </summary>
        UnknownError = unchecked((int)0x80040200),

        /// <summary>
        /// システムエラー(WIN32)
        /// </summary>
        Win32Error = unchecked((int)0x80040201),

        /// <summary>
        /// システムエラー(WSA)
        /// </summary>
        WsaError = unchecked((int)0x80040202),

        /// <summary>
        /// 引数不正
        /// </summary>
        InvalidParams = unchecked((int)0x80040204),

        /// <summary>
        /// コメントウインドウの初期化エラー
        /// </summary>
        FailInitCommentWindow = unchecked((int)0x80040205),

        /// <summary>
        /// 放送通信クライアントを取得できない
        /// </summary>
        FailGetNGClient = unchecked((int)0x80040208),

        /// <summary>
        /// 放送通信所有者を取得できない
        /// </summary>
        FailGetNGOwner = unchecked((int)0x80040209),

        /// <summary>
        /// チャンネル一覧を取得できない
        /// </summary>
        FailGetChannels = unchecked((int)0x8004020C),

        /// <summary>
        /// ユーザチャンネル一覧を取得できない
        /// </summary>
        FailGetUserChannels = unchecked((int)0x8004020E),

        /// <summary>
        /// チャンネル情報を取得できない
        /// </summary>
        FailGetChannelInfo = unchecked((int)0x80040210),

        /// <summary>
        /// FLVURLを取得できない
        /// </summary>
        FailGetFlv = unchecked((int)0x80040211),

        /// <summary>
        /// 逆視聴キーの取得失敗
        /// </summary>
        FailGetWaybackKey = unchecked((int)0x80040213),

        /// <summary>
        /// コメント受信失敗
        /// </summary>
        FailRecvComment = unchecked((int)0x80040215),

        /// <summary>
        /// XML読み込み失敗
        /// </summary>
        FailLoadXML = unchecked((int)0x80040217),

        /// <summary>
        /// 接続失敗
        /// </summary>
        FailConnect = unchecked((int)0x80040218),

        /// <summary>
        /// 初期化失敗
        /// </summary>
        FailInitialize = unchecked((int)0x8004021A),

        /// <summary>
        /// 終了失敗
        /// </summary>
        FailUninitialize = unchecked((int)0x8004021B),

        /// <summary>
        /// ラジオチャンネル一覧取得失敗
        /// </summary>
        FailGetRadioChannels = unchecked((int)0x8004021C),

        /// <summary>
        /// 認証されていない
        /// </summary>
        NotAuth = unchecked((int)0x80040301),

        /// <summary>
        /// 切断状態
        /// </summary>
        Disconnect = unchecked((int)0x80040304),

        /// <summary>
        /// ログイン失敗
        /// </summary>
        FailLogin = unchecked((int)0x80040400),

        /// <summary>
        /// チャンネルが削除されている
        /// </summary>
        ChannelIsDeleted = unchecked((int)0x80040401),

        /// <summary>
        /// 放送通信の処理終了イベント受信
        /// </summary>
        LeaveByThread = unchecked((int)0x80040402),

        /// <summary>
        /// 戻り値なし
        /// </summary>
        NonError = 263424,

        HEADER_ERROR = -5,

        NICOSERVER_ERROR = -6,

        OTHER = -7,

        TIMEOUT = -8,
    }
}
