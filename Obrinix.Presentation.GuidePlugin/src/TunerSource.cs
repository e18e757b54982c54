/*
 * Tuner sources as bit values, where ALL combines every single source.
 */
namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Tuner source
    /// </summary>
    public enum TunerSource : int
    {
        Null = 0,
        TD = 1,
        BS = 2,
        CS = 4,
        /// <summary>
        /// ALL is TD | BS | CS, because 1 + 2 + 4 = 7.
        /// </summary>
        ALL = 7,
    }
}
