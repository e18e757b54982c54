using System.IO;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// File system helpers of the classes that keep files under the application's data folder;
    /// those classes also raise events, like EventRaiserBase.
    /// </summary>
    public class ApplicationIoUtility : EventRaiserBase
    {
        /// <summary>
        /// Creates the folder (and any missing parents) if it doesn't exist yet.
        /// </summary>
        protected static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it; a missing folder is left as it is.
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
