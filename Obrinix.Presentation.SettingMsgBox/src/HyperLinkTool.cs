namespace Obrinix.Presentation.SettingMsgBoxDialog
{
    /// <summary>
    /// Which link SettingMsgBoxWithLink shows under the message. Values its switch does not list
    /// show no link.
    /// </summary>
    public enum HyperLinkTool
    {
        None = 0,
        DeviceSearchSupport = 1,
        About_PS4nasne_1 = 2,
        About_PS4nasne_2 = 3,
        ConfirmYourPS4nasne = 4,
        ConfirmYourPS4nasne2 = 5,
        AutoExtractFromStr = 6,
        NaviWithUri = 7
    }
}
