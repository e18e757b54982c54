using System.IO;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Base of the classes that keep files in the program's data folders: raises events like
    /// EventRaiserBase and creates and deletes those folders.
    /// </summary>
    public abstract class ApplicationIoUtility : EventRaiserBase
    {
        /// <summary>Creates the folder (and any missing parents) if it doesn't exist yet.</summary>
        protected static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>Deletes the folder with everything in it; a missing folder is no error.</summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
