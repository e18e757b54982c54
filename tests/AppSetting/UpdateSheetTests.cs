using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Presentation.AppSettingPlugin;
using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.AppSetting
{
    public class UpdateSheetTests
    {
        public UpdateSheetTests()
        {
            TestFolders.Use();
            // The program's start creates the factories through AppSettingMgr first.
            AppSettingMgr.GetInstance();
        }

        /// <summary>
        /// What the update sheet shows for the start's version check (GetIsStartUpdate): on where
        /// nothing is stored, as the start takes it, and off once the sheet's Save applied off.
        /// </summary>
        [Fact]
        public void StartVersionCheck_IsOnWhereNothingIsStored_AndReadsBackWhatTheSheetApplied()
        {
            Assert.True(new AppSettingViewModel(null).GetIsStartUpdate());

            new AppSettingViewModel(null).ApplySettings(null, new Dictionary<AppSettingCategoryID, object> { { AppSettingCategoryID.AppSet_StartVersionCheck, false } });

            Assert.False(new AppSettingViewModel(null).GetIsStartUpdate());
        }
    }
}
