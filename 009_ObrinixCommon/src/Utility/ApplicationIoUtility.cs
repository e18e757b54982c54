using System.IO;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// File system helpers of the classes that keep files under the application's data folder.
    /// </summary>
    public class ApplicationIoUtility
    {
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
