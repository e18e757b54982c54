/*
 * Two small value types, each wrapping a single field: an integer guide broadcasting type and a
 * BroadcastingType value for the home view. Their constructors only copy the argument into the
 * field. Because they are structs, default instances hold 0 and the default value of
 * BroadcastingType.
 */
using System.Windows.Controls;
using System.Windows;
using System.Management;
using System.Xml.Schema;

using Microsoft.Win32;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Business;

using Obrinix.Presentation.ComDef.Utility;
using System.Windows.Threading;
using Obrinix.Presentation;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// EPGCurrentGuideBroadcastingType
    /// </summary>
    public struct EPGCurrentGuideBroadcastingType
    {
        public int guideBroadcastingType;

        public EPGCurrentGuideBroadcastingType(int guideBroadcastType)
        {
            guideBroadcastingType = guideBroadcastType;
        }
    }

    public struct HomeCurrentBroadcastingType
    {
        public BroadcastingType broadcastingType;

        public HomeCurrentBroadcastingType(BroadcastingType broadcastType)
        {
            broadcastingType = broadcastType;
        }
    }
}
