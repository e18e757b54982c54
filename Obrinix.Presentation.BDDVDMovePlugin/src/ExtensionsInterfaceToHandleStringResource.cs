namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Marks the classes that look up display strings through the S(key) extension
    /// (ExtensionsInterfaceToHandleStringResourceImplementaion).
    /// </summary>
    public interface ExtensionsInterfaceToHandleStringResource
    {
    }
}
