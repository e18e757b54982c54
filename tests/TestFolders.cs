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

    /// <summary>
    /// There is no UI thread in the tests: what the layers post to the UI context runs at once.
    /// </summary>
    public static class UIPosts
    {
        public static void RunAtOnce()
        {
            TaskExtension.SetUIContestTaskScheduler(System.Threading.Tasks.TaskScheduler.Default, (priority, method) => { method.DynamicInvoke(); return null; }, (priority, method) => method.DynamicInvoke());
        }
    }
}
