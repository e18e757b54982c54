namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// ライブ映像状態取得要求パラメータ
    /// </summary>
    [Request("/status/liveStreamStatusListGet", PortType.WebApi, HttpMethod.GET, DataType.None)]
    public class LiveStreamStatusListGetRequest
    {
    }
}
