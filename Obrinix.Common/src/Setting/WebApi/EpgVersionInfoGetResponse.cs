namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// EPG更新時刻ファイル(ADF)取得応答
    /// </summary>
    [Response(DataType.Binary)]
    public class EpgVersionInfoGetResponse
    {
    }
}
