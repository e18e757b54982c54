namespace Obrinix.Common.Setting
{
    /// <summary>
    /// メソッド種別
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>GETメソッド</summary>
        GET,

        /// <summary>POSTメソッド</summary>
        POST
    }
}
