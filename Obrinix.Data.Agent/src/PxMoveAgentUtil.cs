/*
 * Classifies a drive letter by its drive type and readiness, and logs each result. Removable
 * drives report whether media is inserted, and any other drive type reports connected or
 * disconnected. If an exception is thrown, the result falls back to disconnected.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    class PxMoveAgentUtil
    {
        public enum DriveState
        {
            /// <summary>
            /// 存在しない
            /// </summary>
            DriveDisconnected = 0,
            /// <summary>
            /// HDD (ローカルディスク, ネットワーク)
            /// </summary>
            DriveConnected = 1,
            /// <summary>
            /// メディアなし
            /// </summary>
            MediaNotInserted = 2,
            /// <summary>
            /// メディアあり
            /// </summary>
            MediaInserted = 3,
        }

        public static DriveState GetDriveState(string driveLetter)
        {
            // This default is returned when the DriveInfo constructor or a property read throws,
            // for example for a malformed letter.
            DriveState state = DriveState.DriveDisconnected;
            DriveInfo drvInfo = null;

            try
            {
                drvInfo = new DriveInfo(driveLetter);

                if (drvInfo != null)
                {
                    // For a removable drive, not being ready means the media is missing, not the
                    // drive.
                    if (drvInfo.DriveType == DriveType.Removable)
                    {
                        state = (drvInfo.IsReady) ? DriveState.MediaInserted : DriveState.MediaNotInserted;
                    }
                    else
                    {
                        state = (drvInfo.IsReady) ? DriveState.DriveConnected : DriveState.DriveDisconnected;
                    }
                }
            } catch (Exception) {}

            // The result is logged on every call, including after an exception was caught.
            LogUtil.WriteInfo(string.Format("[PxMoveAgentUtil] GetDriveState({0}) : {1}", driveLetter, state));

            return state;
        }
    }
}
