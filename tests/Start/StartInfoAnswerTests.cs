/*
 * Checks the start's InitInfoGet handler against the device manager's current device. Answer joins
 * App.AnswerInitInfo and a completion listener, raises InitInfoGet, unjoins both and returns what
 * the completion carried. The test expects a distinct error for no current device, then for a
 * fresh local device with a null Id and with an empty Id.
 */
using System;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.UITopWindow;
using Xunit;

namespace Obrinix.Tests.Start
{
    /// <summary>
    /// The start's answer to the first-start wizard's InitInfoGet, from the device the wizard
    /// registered (the device manager's current device).
    /// </summary>
    public class StartInfoAnswerTests
    {
        /// <summary>Asks as the wizard does, with the start's handler joined as the start joins it.</summary>
        public static StartInfoCheckError? Answer()
        {
            // Stays null unless the completion is raised before InitInfoGet returns, so a missing
            // answer fails the comparison.
            StartInfoCheckError? answer = null;
            EventHandler<AsyncEventWithDataArgs<StartInfoCheckError>> onAnswer = (s, e) => answer = e.Data;
            InitializeEvent.Instance.InitInfoGetEvent += App.AnswerInitInfo;
            InitializeEvent.Instance.InitInfoGetCompleteEvent += onAnswer;
            try
            {
                InitializeEvent.Instance.InitInfoGet();
            }
            finally
            {
                // Both handlers are removed so that later calls on the shared singleton do not
                // join them twice.
                InitializeEvent.Instance.InitInfoGetEvent -= App.AnswerInitInfo;
                InitializeEvent.Instance.InitInfoGetCompleteEvent -= onAnswer;
            }
            return answer;
        }

        [Fact]
        public void InitInfoGet_AnswersNoInformationOrAMissingOrEmptyId()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceService before = dm.CurrentDevice;
            DeviceService device = BusinessFactoryGetter.Instance.DeviceFinder.CreateLocalDevice();
            string id = device.Properties.Id;
            try
            {
                dm.CurrentDevice = null;
                Assert.Equal(StartInfoCheckError.NOGETINITINFO, Answer());

                dm.CurrentDevice = device;
                device.Properties.Id = null;
                Assert.Equal(StartInfoCheckError.IDNOTSET_FORWEA, Answer());
                device.Properties.Id = string.Empty;
                Assert.Equal(StartInfoCheckError.IDEMPTY_FORWEA, Answer());
            }
            finally
            {
                // The device manager comes from a shared factory, so the Id and current device are
                // restored even when an assert fails.
                device.Properties.Id = id;
                dm.CurrentDevice = before;
            }
        }
    }
}
