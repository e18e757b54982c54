using System;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.UITopWindow;
using Xunit;

namespace Obrinix.Tests.Moves
{
    // BDDVDMoveViewMode's SeeQVault key step (nsmKeyCheck, nsmKeyActivate) asks ObrinixDLNsmKeyEvent
    // and its disc key step (allKeyDownloadHelper) ObrinixDLKeyEvent, which the start answers
    // (App.KeyRequests.cs); both tested here (the view model is a window's).
    public class BDDVDMoveTests
    {
        /// <summary>
        /// The SeeQVault key step: the check finds no key held, so the key is downloaded; the key
        /// server stand-in refuses, and Fail comes back, on which the step shows M_EXPORT_111.
        /// </summary>
        [Fact]
        public void SeeQVaultKeyStep_EndsInFail_AndNoKeyIsHeld_WhenTheKeyServerRefuses()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();

            var hub = ObrinixDLNsmKeyEvent.Instance;
            var done = new ManualResetEventSlim();
            DTCPKeyError? checkResult = null, result = null;
            EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> checkBack = (s, e) => { checkResult = e.Data; hub.DownlaodKey(); };
            EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> keyBack = (s, e) => { result = e.Data; done.Set(); };
            hub.CheckKeyEvent += App.AnswerNsmKeyCheck;
            hub.DownloadKeyEvent += App.AnswerNsmKeyDownload;
            hub.CheckKeyCompleteEvent += checkBack;
            hub.DownloadKeyCompleteEvent += keyBack;
            try
            {
                hub.CheckKey();

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key download result");
                Assert.Equal(DTCPKeyError.Fail, checkResult);
                Assert.Equal(DTCPKeyError.Fail, result);
                Assert.False(BusinessFactoryGetter.Instance.PlayerManagement.HasNsmKey);
            }
            finally
            {
                hub.CheckKeyEvent -= App.AnswerNsmKeyCheck;
                hub.DownloadKeyEvent -= App.AnswerNsmKeyDownload;
                hub.CheckKeyCompleteEvent -= checkBack;
                hub.DownloadKeyCompleteEvent -= keyBack;
            }
        }

        /// <summary>
        /// The disc key step as allKeyDownloadHelper runs it for every product but VP: the licence
        /// parameters asked (none held), then the DTCP key; the key server stand-in refuses, and
        /// Fail comes back, on which the step shows M_EXPORT_111.
        /// </summary>
        [Fact]
        public void DiscKeyStep_EndsInFail_WhenTheKeyServerRefuses()
        {
            TestFolders.Use();
            AppSettingMgr.GetInstance();
            UIPosts.RunAtOnce();

            var hub = ObrinixDLKeyEvent.Instance;
            var done = new ManualResetEventSlim();
            ACKeyDLParamter parameters = null;
            DTCPKeyError? result = null;
            EventHandler<AsyncEventWithDataArgs<ACKeyDLParamter>> parametersBack = (s, e) => { parameters = e.Data; hub.DownlaodDTCPKey(); };
            EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> keyBack = (s, e) => { result = e.Data; done.Set(); };
            hub.DownloadACKeyParamterGetEvent += App.AnswerACKeyParamter;
            hub.DownloadDTCPKeyEvent += App.AnswerDTCPKeyDownload;
            hub.DownloadACKeyParamterGetBackEvent += parametersBack;
            hub.DownloadDTCPKeyCompleteEvent += keyBack;
            try
            {
                hub.GetDownloadACKeyParamter();

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no key download result");
                Assert.Null(parameters.ID);
                Assert.Null(parameters.Ver);
                Assert.Equal(DTCPKeyError.Fail, result);
            }
            finally
            {
                hub.DownloadACKeyParamterGetEvent -= App.AnswerACKeyParamter;
                hub.DownloadDTCPKeyEvent -= App.AnswerDTCPKeyDownload;
                hub.DownloadACKeyParamterGetBackEvent -= parametersBack;
                hub.DownloadDTCPKeyCompleteEvent -= keyBack;
            }
        }
    }
}
