using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class AppSettingMgrTests
    {
        [Fact]
        public void Setting_IsSavedInTheSettingsDatabase_AndReadBackFromIt()
        {
            TestFolders.Use();
            try
            {
                var mgr = AppSettingMgr.GetInstance();
                mgr.IsAppInitialized = AppInitializedAction.AppInit_DeleteAllSettingData;

                // The getter goes back to the settings database each time.
                Assert.Equal(AppInitializedAction.AppInit_DeleteAllSettingData, mgr.IsAppInitialized);
            }
            finally
            {
                // AppSettingMgr starts the data layer on this thread's dispatcher, which no test pumps.
                UIPosts.RunAtOnce();
            }
        }
    }
}
