namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Start-up and environment checks (CheckMoudle.Instance).
    /// </summary>
    public interface ICheckManager
    {
        bool CheckNetworkState();

        bool CheckCurrentThreadIsAdmin();
    }
}
