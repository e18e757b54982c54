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
        /// before it writes, and ObrinixDLNsmKeyEvent to check and download the SeeQVault key, and
        /// waits for the answers; the program answers them.
        /// </summary>
        partial void AnswerKeyRequests()
        {
            ObrinixDLKeyEvent.Instance.DownloadACKeyParamterGetEvent += AnswerACKeyParamter;
            ObrinixDLKeyEvent.Instance.DownloadDTCPKeyEvent += AnswerDTCPKeyDownload;
            ObrinixDLNsmKeyEvent.Instance.CheckKeyEvent += AnswerNsmKeyCheck;
            ObrinixDLNsmKeyEvent.Instance.DownloadKeyEvent += AnswerNsmKeyDownload;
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
        /// Downloads the DTCP key through the player management and reports the result.
        /// </summary>
        internal static void AnswerDTCPKeyDownload(object sender, AsyncEventWithNoDataArgs e)
        {
            IPlayerManagementService players = BusinessFactoryGetter.Instance.PlayerManagement;
            EventHandler<AsyncEventWithNoDataArgs> completed = null;
            players.DownloadCompleted += completed = (s, result) =>
            {
                players.DownloadCompleted -= completed;
                ObrinixDLKeyEvent.Instance.DownloadDTCPKeyComplete(KeyError(result));
            };
            players.DownloadKeyAsync();
        }

        /// <summary>
        /// The SeeQVault key check: None where the player management holds the key, otherwise
        /// Fail, on which the write downloads it.
        /// </summary>
        internal static void AnswerNsmKeyCheck(object sender, AsyncEventWithNoDataArgs e)
        {
            ObrinixDLNsmKeyEvent.Instance.CheckKeyComplete(BusinessFactoryGetter.Instance.PlayerManagement.HasNsmKey ? DTCPKeyError.None : DTCPKeyError.Fail);
        }

        /// <summary>
        /// Downloads the SeeQVault key through the player management and reports the result.
        /// </summary>
        internal static void AnswerNsmKeyDownload(object sender, AsyncEventWithNoDataArgs e)
        {
            IPlayerManagementService players = BusinessFactoryGetter.Instance.PlayerManagement;
            EventHandler<AsyncEventWithNoDataArgs> completed = null;
            players.NsmDownloadCompleted += completed = (s, result) =>
            {
                players.NsmDownloadCompleted -= completed;
                ObrinixDLNsmKeyEvent.Instance.DownloadKeyComplete(KeyError(result));
            };
            players.DownloadNsmKeyAsync();
        }

        /// <summary>
        /// A key download's result: NoError, TimezoneError where the key server found the PC's
        /// time wrong, otherwise Fail.
        /// </summary>
        private static DTCPKeyError KeyError(AsyncEventWithNoDataArgs result)
        {
            if (result.Error is InvalidTimeZoneException)
            {
                return DTCPKeyError.TimezoneError;
            }
            return ((null != result.Error) || result.Cancelled) ? DTCPKeyError.Fail : DTCPKeyError.NoError;
        }
    }
}
