using System;
using System.IO;
using Obrinix.Common;

namespace Obrinix.Tests
{
    /// <summary>
    /// Points the program's data and log folders at a new temporary folder.
    /// </summary>
    public static class TestFolders
    {
        public static string Use()
        {
            string root = Path.Combine(Path.GetTempPath(), "obrinix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            ApplicationInformation.DataDirectoryPath = Path.Combine(root, "Data");
            ApplicationInformation.DataDirectoryPathForTemporary = Path.Combine(root, "Data", "Temp");
            ApplicationInformation.LogDirectory = Path.Combine(root, "Log");
            Directory.CreateDirectory(ApplicationInformation.DataDirectoryPath);
            return root;
        }
    }
}
