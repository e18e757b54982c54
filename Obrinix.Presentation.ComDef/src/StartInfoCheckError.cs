namespace Obrinix.Presentation.ComDef
{
    //启动检测错误码的值
    public enum StartInfoCheckError
    {
        S_OK = 0,//检测通过
        E_BCAS = 1,//插入数字CARD
        E_HDD = 2,//插入外置HDD
        E_UUID = 3,//更换主设备
        // The members of the second copy that stood in ObrinixInitializeEvent.cs, and the names
        // the initial-setting screen uses.
        StartInfoCheckNoError = S_OK,
        StartInfoCheckGetInfoFailed = 4,
        StartInfoCheckPcDeviceFalied = 5,
        NONE = S_OK,
        NOGETINITINFO = StartInfoCheckGetInfoFailed,
        IDNOTSET_FORWEA = 6,
        IDEMPTY_FORWEA = 7
    }

}
