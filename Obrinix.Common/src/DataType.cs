namespace Obrinix.Common
{
    /// <summary>
    /// 文字列検索をする際に、検索対象となるデータ項目の名前を示す定数
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 種別未定
        /// </summary>
        None = 0,

        /// <summary>
        /// 文字列クエリによる検索結果
        /// </summary>
        TextQuery,

        /// <summary>
        /// JSONポインタによる検索結果
        /// </summary>
        Json,

        /// <summary>
        /// バイナリセレクタによる検索結果
        /// </summary>
        Binary,

        /// <summary>
        /// 文字列クエリとバイナリセレクタの両方を含むデータによる検索結果
        /// </summary>
        TextQueryAndBinary,
        FILE = 5,

        /// <summary>
        /// Names Obrinix.Data.DeviceManagement uses: QueryString is the text query; ImageStream is binary data.
        /// </summary>
        QueryString = TextQuery,
        ImageStream = Binary,
        // Name Obrinix.Presentation.InitializeSettingPlugin uses: an error reply (no response class declares it).
        ERROR = 100,
        // Name Obrinix.Presentation.SpecialPlugin uses: a task reply, which its handlers skip (no response class declares it).
        Task = 101,
    }
}
