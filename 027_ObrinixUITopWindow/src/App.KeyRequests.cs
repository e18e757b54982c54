using System;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.UITopWindow
{
    public partial class App
    {
        /// <summary>
        /// The BD/DVD write asks ObrinixDLKeyEvent for the licence parameters and the DTCP key
        /// before it writes, and waits for the answers; the program answers them.
        /// </summary>
        partial void AnswerKeyRequests()
        {
            ObrinixDLKeyEvent.Instance.DownloadACKeyParamterGetEvent += AnswerACKeyParamter;
            ObrinixDLKeyEvent.Instance.DownloadDTCPKeyEvent += AnswerDTCPKeyDownload;
        }

        /// <summary>
        /// Answers with the licence id and version the program holds (DiscMoveInterface's; none
        /// until something sets them).
        /// </summary>
        internal static void AnswerACKeyParamter(object sender, AsyncEventWithNoDataArgs e)
        {
            ObrinixDLKeyEvent.Instance.GetDownloadACKeyParamterBack(new ACKeyDLParamter(DiscMoveInterface.LicencseId, DiscMoveInterface.Version));
        }

        /// <summary>
        /// Downloads the DTCP key through the player management and reports the result: NoError,
        /// TimezoneError where the key server found the PC's time wrong, otherwise Fail.
        /// </summary>
        internal static void AnswerDTCPKeyDownload(object sender, AsyncEventWithNoDataArgs e)
        {
            IPlayerManagementService players = BusinessFactoryGetter.Instance.PlayerManagement;
            EventHandler<AsyncEventWithNoDataArgs> completed = null;
            players.DownloadCompleted += completed = (s, result) =>
            {
                players.DownloadCompleted -= completed;
                DTCPKeyError error = DTCPKeyError.NoError;
                if (result.Error is InvalidTimeZoneException)
                {
                    error = DTCPKeyError.TimezoneError;
                }
                else if ((null != result.Error) || result.Cancelled)
                {
                    error = DTCPKeyError.Fail;
                }
                ObrinixDLKeyEvent.Instance.DownloadDTCPKeyComplete(error);
            };
            players.DownloadKeyAsync();
        }
    }
}
