/*
 * Declares a class-level attribute that records, for a request parameter class, its command path,
 * port string, HTTP method, payload DataType and Content-Type header value. The two constructors
 * differ only in ContentType: the four-argument one leaves it empty and the five-argument one
 * takes it from the caller. Command and Method cannot change after construction, while DataType,
 * ContentType and Port stay publicly settable.
 */
namespace Obrinix.Common.Setting
{
    using System;

    /// <summary>
    /// コマンド名、通信プロトコル、通信方法の属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RequestAttribute : Attribute
    {
        /// <summary>
        /// コマンドURL、通信プロトコル、通信方法をRequest属性にセットします
        /// </summary>
        public RequestAttribute(string command, string port, HttpMethod method, DataType dataType)
        {
            Command = command;
            Method = method;
            // An empty string, not null, stands for no explicit Content-Type.
            ContentType = "";
            Port = port;
            DataType = dataType;
        }

        /// <summary>
        /// コマンドURL、通信プロトコル、通信方法をRequest属性にセットします
        /// </summary>
        public RequestAttribute(string command, string port, HttpMethod method, DataType dataType, string contentType)
        {
            Command = command;
            Method = method;
            ContentType = contentType;
            Port = port;
            DataType = dataType;
        }

        /// <summary>
        /// コマンドURL
        /// </summary>
        public string Command { get; private set; }

        /// <summary>
        /// Webメソッド
        /// </summary>
        public HttpMethod Method { get; private set; }

        /// <summary>
        /// 送信データの形式
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// ヘッダのContentTypeに指定する値。デフォルトはパラメータがない場合は"application/x-www-form-urlencoded"を使い、ある場合はPOST Bodyにjsonで設定する
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// 通信プロトコル
        /// </summary>
        public string Port { get; set; }
    }
}
