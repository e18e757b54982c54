using System.Collections.Generic;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.AppSetting
{
    public class AppSettingViewModelTests
    {
        public AppSettingViewModelTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();
        }

        [Fact]
        public void SaveSettingImmediately_StoresTheExportFolderThatTheProgramReadsBack()
        {
            // The settings window passes itself; the view model only keeps it as an owner.
            var viewModel = new AppSettingViewModel(null);

            // What the export sheet saves once a folder is chosen.
            viewModel.SaveSettingImmediately(new List<object> { new AppSettingHDDExportPath { ExportPath = "/tmp/obrinix-export" } });

            string path;
            Assert.True(AppSettingMgr.GetInstance().GetAppSettingHDDExportPath(out path));
            Assert.Equal("/tmp/obrinix-export", path);
        }
    }
}
