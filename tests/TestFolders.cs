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
            // The plugin loader builds the program's folder with Windows separators; here it is the
            // same folder (the test output, beside the plugins), set before any test creates the
            // plugin manager.
            typeof(Obrinix.Presentation.UIPluginManager.UIPluginInfo).GetField("_uiPluginFolderName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, Path.GetDirectoryName(typeof(TestFolders).Assembly.Location) + Path.DirectorySeparatorChar);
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
