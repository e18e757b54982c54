/*
 * Defines the numeric IDs for setting items and setting-menu sheets, and the contract every
 * setting sheet implements. A sheet supplies its category id, display name, root flag and
 * UserControl. It shares a DeviceOperator and owner window set from outside, reports edits and
 * saves through two events, and names the sheet types nested beneath it. Load and Save move values
 * between the device and the screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.DeviceSettingPlugin
{
    // 设定的项目的ID
    public enum SettingCategoryId
    {
        /// <summary>
        /// With no explicit values these count up from 0 in declaration order.
        /// </summary>
        DeviceBody_DeviceName,
        DeviceBody_NetWorkInfoSet_IP,
        DeviceBody_NetWorkInfoSet_SubNetMark,
        DeviceBody_NetWorkInfoSet_Gateway,
        DeviceBody_NetWorkInfoSet_PrimaryDNS,
        DeviceBody_NetWorkInfoSet_SecondaryDNS,
        DeviceBody_NetWorkInfoSet_ProxyAddr,     //ss1.5
        DeviceBody_NetWorkInfoSet_Port,     //ss1.5
    }

    // 设定的菜单ID
    public enum SheetCategoryId
     {
        //v1.2
        General_Body,
        General_Name,
        General_HDDInfo,
        General_Update,
        General_Initialize,
        General_BcasCard,
        //vs1.3
        Communicate_Body,
        Communicate_NetInfo,
        Communicate_DMS,
        //Epg&Boradcast Setting
        EpgBroadcast_Body = 20,
        EpgBroadcast_Channel,
        EpgBroadcast_BsPower,
        EpgBroadcast_DownloadingPermission,
        EpgBroadcast_EventRelayinfo,
        EpgBroadcast_Permission,
        EpgBroadcast_ParentalReating,
        EpgBroadcast_CsBoard,
        EpgBroadcast_Mail,
        //Message
        Message_Body,
        Message_Mail,
        Message_CsBodard,
    }

    //设定项目的接口
    public interface ISettingSheet
    {
        //获取分类ID
        int Id { get; }

        //获取名称
        string Name { get; }

        //获取是不是根节点
        bool IsRoot { get; }

        //取得UserControl
        UserControl Control { get; }

        /// <summary>
        /// Device access object shared by a sheet and its children; MailSheet's requests and
        /// response events go through this operator.
        /// </summary>
        DeviceOperator SettingViewModel { get; set; }

        Window OwnerWnd { get; set; }

        //当设定值被变更时删除
        event EventHandler<AsyncEventWithNoDataArgs> ValueModified;

        //设定作为单位存储操作
        event EventHandler<AsyncEventWithDataArgs<bool>> ValueSaved;

        /// <summary>
        /// Returns the types of the sheets listed under this one, for example MailSheet and
        /// CsBoardSheet under MessageBodySheet.
        /// </summary>
        Type[] GetChildTypes();

        /// <summary>
        //ok 默认设定值显示，现在的设定值读取(isReload:是否重读设定)
        /// </summary>
        void Load(bool isReload = false);


        //保存设定值
        void Save(bool isSave = true);
    }
}
