/*
 * Word kinds: None is another name for Unknown (0), and Other is 999.
 */
namespace Obrinix.Common.Explorer
{
    public enum WordTypeCode
    {
        Unknown = 0,
        Noun = 1,
        Other = 999,
        None = Unknown,
    }
}
