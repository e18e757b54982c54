/*
 * Lists the three outcomes a move can report, going by the member names: success, failure and
 * cancellation.
 */
using Obrinix.Presentation.ComDef;
using System.Windows;
using Obrinix.Common.Utility;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Resources;



#pragma warning disable 1591

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    /// Move result type
    /// </summary>
    public enum MoveProgressviewMoveResult
    {
        HDD_MOVE_SUCCESS,
        HDD_MOVE_FAIL,
        HDD_MOVE_CANCELED
    };
}
