namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Values of a recording's or schedule's storageId: the recorder's own disk, the disk
    /// attached to it, a USB flash memory.
    /// </summary>
    public enum StorageType
    {
        InnerHDD = 0,
        OuterHDD_nasne = 1,
        UsbFlashMemory = 2,
    }
}
