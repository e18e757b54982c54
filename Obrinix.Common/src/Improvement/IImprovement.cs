/*
 * Reports usage events and settings through calls that return an int; event overloads take two,
 * three or four keys.
 */
namespace Obrinix.Common.Improvement
{
    public interface IImprovement
    {
        int Initialize();

        int Finalize();

        int SubmitEventAsync(string key1, string key2);

        int SubmitEventAsync(string key1, string key2, string key3);

        int SubmitEventAsync(string key1, string key2, string key3, string key4);

        /// <summary>
        /// isOn is true when the caller leaves it out.
        /// </summary>
        int SubmitSettingDiscreteAsync(string key1, string key2, string value, bool isOn = true);

        int SubmitSettingConitnueAsync(string key1, string key2, int value);
    }
}
