using System;
using System.Collections.Generic;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>The programme data (by date or by channel) of the guide is ready.</summary>
    public delegate void EPGDateCompleted();

    /// <summary>A reservation made from the guide came back with the recorder's error code.</summary>
    public delegate void ScheduleDateCompleted(int errorCode);

    /// <summary>Asks whether a manual refresh may start (false while one is running).</summary>
    public delegate bool DelegateForNoParameterHasReturnValue();

    /// <summary>Results of the extended search, by keyword.</summary>
    public delegate void CallBackExtendData(Dictionary<string, EPGSearchItem> data);

    /// <summary>Results (or the end) of the detail search.</summary>
    public delegate void GetCallBackDoSearchEPGData(List<EPGSearchItem> data);

    /// <summary>Sends an event to the other plugins through the plugin manager.</summary>
    public delegate VNTERRORCODE Delegete_SendMessage(PLUGINID pluginId, EVENTID eventId, object[] inVar, out object[] outVar);

    /// <summary>The top window's title bar is to follow the guide.</summary>
    public delegate void DelegateForChangeTopWindowTitleBar(PLUGINID plugin);

    /// <summary>The genre colour of a cell (EPGUIItem) or a search result (EPGSearchItem) is to be set.</summary>
    public delegate void DelegateForChangeGenerColor(object item);

    /// <summary>The broadcast kind shown changed; the data of the new kind is to be shown.</summary>
    public delegate void DelegateChangeGuideBroadcastingDataSource();

    /// <summary>The guide's popup windows are to close.</summary>
    public delegate void CloseWindows();

    /// <summary>Runs a search of the guide.</summary>
    public delegate List<EPGSearchItem> DoSearch(SearchCondition term, DetailSearchEventArgs keyObj);

    /// <summary>The refresh button of the guide was pressed.</summary>
    public delegate void DelegateForRefreData(object sender, EventArgs e);

    /// <summary>Reservations picked in the search results are to be made, one after another.</summary>
    public delegate void ScheduleDataCreatedMgr(List<ReservedInfoCreateRequest> requestList);
}
