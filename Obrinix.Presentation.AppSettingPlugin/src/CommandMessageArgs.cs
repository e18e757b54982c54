namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// The parameter the setting sheets keep beside each of their commands. No sheet reads a
    /// value from it, so it holds none.
    /// </summary>
    public class CommandMessageArgs
    {
    }
}
