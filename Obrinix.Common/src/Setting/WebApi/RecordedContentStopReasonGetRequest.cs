namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// 録画用コンテンツ配信停止理由取得要求パラメータ
    /// </summary>
    [Request("/status/recordedContentStopReasonGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class RecordedContentStopReasonGetRequest
    {
    }
}
