/*
 * Provides the IImprovement implementation handed out by ImprovemtnFactory.Instance; every method
 * ignores its arguments and returns 0 immediately, and the Async-named methods complete
 * synchronously.
 */
namespace Obrinix.Common.Improvement
{
    internal class PELVOVANImprovementImpl : IImprovement
    {
        public int Initialize()
        {
            return 0;
        }

        public int Finalize()
        {
            return 0;
        }

        /// <summary>
        /// These overloads take two, three or four keys.
        /// </summary>
        public int SubmitEventAsync(string key1, string key2)
        {
            return 0;
        }

        public int SubmitEventAsync(string key1, string key2, string key3)
        {
            return 0;
        }

        public int SubmitEventAsync(string key1, string key2, string key3, string key4)
        {
            return 0;
        }

        /// <summary>
        /// Callers may omit isOn, which then defaults to true.
        /// </summary>
        public int SubmitSettingDiscreteAsync(string key1, string key2, string value, bool isOn = true)
        {
            return 0;
        }

        public int SubmitSettingConitnueAsync(string key1, string key2, int value)
        {
            return 0;
        }
    }
}
