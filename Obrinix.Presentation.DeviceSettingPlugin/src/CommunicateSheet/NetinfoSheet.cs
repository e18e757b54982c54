/*
 * Drives a settings page that shows and edits a device's network configuration: IP address, subnet
 * mask, gateway, DNS servers, DHCP mode and proxy. Load asks the settings view model for the
 * current values through a one-shot NetWorkInfoGetUpdate handler. It fills both the displayed
 * properties and a matching "OfOrgin" copy that marks the last known device state. User edits in
 * NetInfoUC are compared against those copies to raise FireValueModified. Save confirms with the
 * user, reads the edited values back from the control and sends them through NetWorkInfoSet. On a
 * successful response it records them as the new originals and restarts the application;
 * Save(false) instead puts the originals back on screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    public class NetInfoSheet : SettingSheetBase
    {
        #region Private member

        /// <summary>
        /// Keyed by setting category; nothing in this class reads or writes it after construction.
        /// </summary>
        private Dictionary<SettingCategoryId, object> _modifyDataList = new Dictionary<SettingCategoryId, object>();

        private string _gateway = string.Empty;
        /// <summary>
        /// Each displayed field pairs with an "OfOrgin" field holding the value last read from or
        /// saved to the device. Change detection and Save(false) compare against or restore from
        /// these copies.
        /// </summary>
        private string _gatewayOfOrgin = string.Empty;
        
        private string _ipv4Addr = string.Empty;
        private string _ipv4AddrOfOrgin = string.Empty;

        private string _macAddr = string.Empty;
        private string _macAddrOfOrgin = string.Empty;

        private string _primaryDNS = string.Empty;
        private string _primaryDNSOfOrgin = string.Empty;

        private string _secondaryDNS = string.Empty;
        private string _secondaryDNSOfOrgin = string.Empty;

        private string _subnetMask = string.Empty;
        private string _subnetMaskOfOrgin = string.Empty;

        /// <summary>
        /// Both DHCP flags start true, so a fresh page treats automatic addressing as the unchanged
        /// baseline until Load reports otherwise.
        /// </summary>
        private bool _isEnableDHCP = true;
        private bool _isEnableDHCPOfOrgin = true;

        private bool _isuseProxy = true;
        private bool _isuseProxyOfOrgin = true;

        private string _proxyaddr = string.Empty;
        private string _proxyaddroforgin = string.Empty;

        private string _proxyport = string.Empty;
        private string _proxyportoforgin = string.Empty;

        /// <summary>
        /// Created lazily by the Control getter; most UI-touching members check it for null and
        /// silently skip their UI work until it exists.
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// Backing field for IsNotUseProxy, kept as the inverse of _isuseProxy by the IsUseProxy
        /// setter.
        /// </summary>
        private bool _isnotuseProxy = false;

        #endregion

        #region public member

        /// <summary>
        /// Identifies this page to the settings framework by its sheet category value.
        /// </summary>
        public override int Id
        {
            get
            {
                return (int)SheetCategoryId.Communicate_NetInfo;
            }
        }

        /// <summary>
        /// The display title is looked up from the resource dictionary by key on every read, so it
        /// follows the current resource language.
        /// </summary>
        public override string Name
        {
            get
            {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_08");
            }
        }

        /// <summary>
        /// Marks this sheet as a child page rather than a top-level entry.
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the NetInfoUC on first access and returns the same instance afterwards.
        /// </summary>
        public override UserControl Control
        {
            get
            {
                if (null == _control)
                {
                    var uc = new NetInfoUC();
                    uc.UserChanged += UC_UserChanged;
                    uc.IPAutoUseChanged += UC_IPAutoUseChanged;
                    // _control is assigned before IsEnableDHCP is set, because that setter only
                    // greys out the five address fields when it can cast _control to NetInfoUC.
                    // Setting the flag earlier would leave those fields enabled.
                    _control = uc; 
                    IsEnableDHCP = true;
                    // DataContext is set last, so bindings to this sheet see the DHCP-derived
                    // flags already updated.
                    _control.DataContext = this;
                }
                return _control;
            }
            
        }

        /// <summary>
        /// Raised by the control when its automatic-IP check box changes. Routing it through
        /// IsEnableDHCP re-applies field enabling and may raise FireValueModified.
        /// </summary>
        private void UC_IPAutoUseChanged(object sender, AsyncEventWithDataArgs<bool> e)
        {
            IsEnableDHCP = e.Data;
        }

        private void UC_UserChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<SettingCategoryId, string>> e)
        {
            bool flag = true;
            var data = e.Data;
            switch (data.Key)
            {
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_IP:
                    flag = _ipv4AddrOfOrgin.Equals(e.Data.Value);
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_SubNetMark:
                    flag = _subnetMaskOfOrgin.Equals(e.Data.Value);
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_Gateway:
                    flag = _gatewayOfOrgin.Equals(e.Data.Value);
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_PrimaryDNS:
                    flag = _primaryDNSOfOrgin.Equals(e.Data.Value);
                    break;
                case SettingCategoryId.DeviceBody_NetWorkInfoSet_SecondaryDNS:
                    flag = _secondaryDNSOfOrgin.Equals(e.Data.Value);
                    break;
            }
            if (!flag)
            {
                FireValueModified(this, null);
            }
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="isSave">保存设置，还是恢复原值标志</param>
        public override void Save(bool isSave = true)
        {
            // The confirmation text is a resource string with a line break substituted for its
            // placeholder. Any answer other than YES abandons the save without touching device
            // state.
            if (isSave)
            {
                if (SettingMsgBoxResult.YES != SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_03_01"), "\r\n"), string.Empty, SettingMsgBoxBtn.YesNo, SettingMsgBoxImg.Question, _ownerWnd))
                {
                    return;
                }
                // Without the control there is nothing to read edited values from, so the save is
                // skipped.
                var uc = this._control as NetInfoUC;
                if (null == uc)
                {
                    return;
                }
                #region 获取设置值
                string ipv4Addr = string.Empty;
                string subnetmask = string.Empty;
                string gateway = string.Empty;
                string primaryDNS = string.Empty;
                string secondaryDNS = string.Empty;
                string proxyAddr = string.Empty;
                string proxyProt = string.Empty;
                // The proxy flag comes from the sheet's own field, while every address value below
                // is read straight from the control. A value typed but not yet pushed into a
                // property is still picked up.
                int userproxyflag = _isuseProxy ? 1 : 0;
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_IP, ref ipv4Addr);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_SubNetMark, ref subnetmask);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_Gateway, ref gateway);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_PrimaryDNS, ref primaryDNS);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_SecondaryDNS, ref secondaryDNS);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_ProxyAddr, ref proxyAddr);
                uc.GetUIValue(SettingCategoryId.DeviceBody_NetWorkInfoSet_Port, ref proxyProt);

                // Declared as null first so the lambda can refer to itself and unsubscribe. Each
                // Save call therefore handles exactly one NetWorkInfoSetUpdate event.
                EventHandler<AsyncEventWithDataArgs<object>> netinfosetHandler = null;
                netinfosetHandler = (s, e) =>
                {
                    _settingViewModel.NetWorkInfoSetUpdate -= netinfosetHandler;
                    // The as cast yields null when the event carries another type or no data; the
                    // handler then returns without reporting success or failure.
                    var netinfoSetResponse = e.Data as Common.Setting.WebApi.NetworkIfInfoSetResponse;

                    //通讯数据为空
                    if (null == netinfoSetResponse)
                    {                        
                        return;
                    }

                    //网络错误 or 数据返回错误
                    if (null != e.Error || 0 != netinfoSetResponse.errorcode)
                    {
                        NetInfoSetError(netinfoSetResponse.errorcode, e.Error);
                        FireValueSaved(this, null, false);
                        return;
                    }

                    //最新数据保存到原始节点
                    UpdateRealData(gateway, ipv4Addr, primaryDNS, secondaryDNS, subnetmask);

                    FireValueSaved(this, null);

                    //重启应用
                    RestartApp();
                };
                // The handler is attached before NetWorkInfoSet is called, so a response raised
                // during that call is still caught.
                _settingViewModel.NetWorkInfoSetUpdate += netinfosetHandler;


                int iEnabledDHCPFlag = _isEnableDHCP ? 1 : 0;
                string proxy = (userproxyflag == 1) ? (proxyAddr + ":" + proxyProt) : null;
                // With DHCP on, all address and DNS arguments are sent as null and only the DHCP
                // and proxy settings go to the device. With DHCP off, the five typed values are
                // sent in the order IP, mask, primary DNS, secondary DNS, gateway.
                if (iEnabledDHCPFlag == 1)
                {
                    _settingViewModel.NetWorkInfoSet(iEnabledDHCPFlag, null, null, null, null, null, userproxyflag, proxy);
                }
                else
                {
                    _settingViewModel.NetWorkInfoSet(iEnabledDHCPFlag,
                        ipv4Addr, subnetmask, primaryDNS, secondaryDNS, gateway, userproxyflag, proxy);
                }
                #endregion
            }
            else
            {
                #region 恢复界面默认值，恢复到最新的保存值
                // Save(false) is the discard path: the screen reverts to the originals and the
                // framework is told the page is saved, without contacting the device.
                RecoveryUIData();
                FireValueSaved(this, null);
                #endregion
            }
        }

        /// <summary>
        /// Queued on the calling thread's dispatcher with BeginInvoke, so the work runs after the
        /// current response handler has returned rather than inside it.
        /// </summary>
        private void RestartApp()
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                //关闭设置界面
                CloseDeviceSettingWnd();
                //先启动Guider
                OBRINIXTool.RestartApp();
                CloseCurrentApp();
            }));
        }

        /// <summary>
        /// 关闭当前应用
        /// </summary>
        private void CloseCurrentApp()
        {
            // CloseMainWindow sends a close request to the main window rather than terminating the
            // process, so normal window-closing handling still runs.
            Process.GetCurrentProcess().CloseMainWindow();
        }

        //关闭设置界面
        private void CloseDeviceSettingWnd()
        {
            // _ownerWnd may be null when the sheet was not given an owner window, in which case
            // there is nothing to close.
            if (null != _ownerWnd)
            {
                _ownerWnd.Close();
            }
        }

        /// <summary>
        /// Only the five address values arrive as arguments. The MAC address, DHCP flag and proxy
        /// address are taken from the sheet's current properties; IsEnableDHCP reads the control's
        /// check box once the control exists.
        /// </summary>
        private void UpdateRealData(string gateway, string ipv4Addr, string primaryDNS, string secondaryDNS, string subnetmask)
        {
            _gatewayOfOrgin = gateway;
            _ipv4AddrOfOrgin = ipv4Addr;
            _macAddrOfOrgin = MacAddr;
            _primaryDNSOfOrgin = primaryDNS;
            _secondaryDNSOfOrgin = secondaryDNS;
            _subnetMaskOfOrgin = subnetmask;
            _isEnableDHCPOfOrgin = IsEnableDHCP;
            _proxyaddroforgin = ProxyAddr;
            _proxyport = ProxyPort;
        }

        /// <summary>
        /// The text properties are restored first; their setters push each value into the control
        /// through OnPropertyChangedEx.
        /// </summary>
        private void RecoveryUIData()
        {
            Gateway = _gatewayOfOrgin;
            Ipv4Addr = _ipv4AddrOfOrgin;
            MacAddr = _macAddrOfOrgin;
            PrimaryDNS = _primaryDNSOfOrgin;
            SecondaryDNS = _secondaryDNSOfOrgin;
            SubnetMask = _subnetMaskOfOrgin;

            var uc = this._control as NetInfoUC;
            // When the control was never built, the method stops after the text fields, leaving
            // the DHCP flag and the proxy settings unrestored.
            if (null == uc)
            {
                return;
            }
            // Setting the check box, rather than the property, restores DHCP state. The control's
            // IPAutoUseChanged event then routes the value back into IsEnableDHCP.
            uc.IsIPAutoCheck = _isEnableDHCPOfOrgin;
            IsUseProxy = _isuseProxyOfOrgin;
            ProxyAddr = _proxyaddroforgin;
            ProxyPort = _proxyportoforgin;
        }

        /// <summary>
        /// 读取界面上的值
        /// </summary>
        /// <param name="isReload">重新读取标志</param>
        public override void Load(bool isReload = false)
        {
            // Once loaded, repeat calls do nothing unless isReload is true, so the device is
            // queried at most once per page unless a reload is requested.
            if (_isLoaded && !isReload)
            {
                return;
            }

            // One-shot handler, like the one in Save: it unsubscribes itself so each Load call
            // consumes a single NetWorkInfoGetUpdate response.
            EventHandler<AsyncEventWithDataArgs<object>> netinfogetHandler = null;
            netinfogetHandler = (s, e) =>
            {
                _settingViewModel.NetWorkInfoGetUpdate -= netinfogetHandler;

                var netInfoGetResponse = e.Data as Common.Setting.WebApi.NetworkIfInfoGetResponse;

                if (null == netInfoGetResponse)
                {
                    _log.Err("NetworkIfInfoGetResponse .Data as NetworkIfInfoGetResponse equals null!",this);
                    return;
                }

                if (null != e.Error || 0 != netInfoGetResponse.errorcode)
                {
                    ErrorOrErrorcodeLog(e.Error, netInfoGetResponse.errorcode, "NetworkIfInfoGetResponse");
                    // On a failed first load, DHCP is forced on both on screen and as the
                    // original, so the page opens in automatic mode. A failed reload leaves the
                    // previous values untouched.
                    if (!isReload)
                    {
                        var uc = this._control as NetInfoUC;
                        if (null == uc)
                        {
                            _log.Info("_control as NetInfoUC Fail!",this);
                            return;
                        }
                        // The chained assignment sets _isEnableDHCPOfOrgin to true and then the
                        // check box to that same value.
                        uc.IsIPAutoCheck = this._isEnableDHCPOfOrgin = true;
                        this.IsEnableDHCP = uc.IsIPAutoCheck;
                    }
                }
                else
                {
                    // Every received field is logged, including null ones, before any of them is
                    // applied.
                    string strLogdata = "NetworkIfInfoGetResponse:gateway=" + netInfoGetResponse.gateway + 
                        " ipv4Addr=" + netInfoGetResponse.ipv4Addr+
                        " macAddr=" + netInfoGetResponse.macAddr +
                        " primaryDNS=" + netInfoGetResponse.primaryDNS + 
                        " proxy=" + netInfoGetResponse.proxy +
                        " secondaryDNS=" + netInfoGetResponse.secondaryDNS +
                        " subnetMask=" + netInfoGetResponse.subnetMask + 
                        " useProxyFlag="+ netInfoGetResponse.useProxyFlag +
                        " enableDHCPFlag=" + netInfoGetResponse.enableDHCPFlag;

                    _log.Info(strLogdata,this);
                    // Each non-null field sets both the displayed property and its original. A
                    // null field keeps whatever the page held before, so a partial response does
                    // not blank the screen.
                    if (null != netInfoGetResponse.gateway)
                    {
                        Gateway = _gatewayOfOrgin = netInfoGetResponse.gateway;
                    }
                    if (null != netInfoGetResponse.ipv4Addr)
                    {
                        Ipv4Addr = _ipv4AddrOfOrgin = netInfoGetResponse.ipv4Addr;
                    }
                    if (null != netInfoGetResponse.macAddr)
                    {
                        MacAddr = _macAddrOfOrgin = netInfoGetResponse.macAddr;
                    }
                    if (null != netInfoGetResponse.primaryDNS)
                    {
                        PrimaryDNS = _primaryDNSOfOrgin = netInfoGetResponse.primaryDNS;
                    }
                    if (null != netInfoGetResponse.proxy)
                    {
                        if (netInfoGetResponse.proxy.Length > 0)
                        {
                            int iPos = netInfoGetResponse.proxy.IndexOf(":");
                            ProxyAddr = _proxyaddroforgin = netInfoGetResponse.proxy.Substring(0, iPos);
                            ProxyPort = _proxyportoforgin = netInfoGetResponse.proxy.Substring(iPos + 1, netInfoGetResponse.proxy.Length - iPos - 1);
                        }
                    }
                    if (null != netInfoGetResponse.secondaryDNS)
                    {
                        SecondaryDNS = _secondaryDNSOfOrgin = netInfoGetResponse.secondaryDNS;
                    }
                    if (null != netInfoGetResponse.subnetMask)
                    {
                        SubnetMask = _subnetMaskOfOrgin = netInfoGetResponse.subnetMask;
                    }
                    // Only a flag of exactly 1 means the proxy is used; any other number maps to
                    // false.
                    this.IsUseProxy = this._isuseProxyOfOrgin = (1 == netInfoGetResponse.useProxyFlag) ? true : false;
                    // The proxy state is applied before this check, but DHCP state and
                    // FireValueSaved both need the control. Without it the handler ends here and
                    // the framework is not notified.
                    var uc = this._control as NetInfoUC;
                    if (null == uc)
                    {
                        return;
                    }
                    // The check box is set from the device flag, and IsEnableDHCP is then set from
                    // the check box so field enabling and the derived DNS flags follow the loaded
                    // value.
                    uc.IsIPAutoCheck = this._isEnableDHCPOfOrgin = (1 == netInfoGetResponse.enableDHCPFlag) ? true : false;
                    this.IsEnableDHCP = uc.IsIPAutoCheck;

                    // FireValueSaved tells the framework the page now matches the device, clearing
                    // any pending-modification state for this sheet.
                    FireValueSaved(this, null);
                }
            };
            _settingViewModel.NetWorkInfoGetUpdate += netinfogetHandler;

            _settingViewModel.NetWorkInfoGet();

            // _isLoaded is set as soon as the request is sent, not when the response arrives. A
            // second Load before the reply therefore returns early.
            _isLoaded = true;
        }

        /// <summary>
        /// 获取网络参数信息时，提示错误
        /// </summary>
        /// <param name="errorcode"></param>
        private void NetInfoGetError(int errorcode)
        {
            string strErrMsg = string.Empty;
            switch (errorcode)
            {
                case 301:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                    break;
                case 302:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                    break;
                case 303:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                    break;
                case 304:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                    break;
                case 309:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                    break;
                case 998:
                case 999:
                    strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    SettingMsgBox.Show(strErrMsg, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Error, _ownerWnd);
                    return;
                default:
                    break;
            }
           
            SettingMsgBox.Show(strErrMsg, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.None, _ownerWnd);
        }

        /// <summary>
        /// 设置网络信息时，提示错误
        /// </summary>
        /// <param name="errorcode"></param>
        private void NetInfoSetError(int errorcode, Exception e)
        {
            string strErrMsg = string.Empty;
            SettingMsgBoxImg imgType = SettingMsgBoxImg.None;
            if (null != e)
            {                
                strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                // Known codes map to their own resource messages, some with a line break
                // substituted into the text. Example: 306 shows EAS_ERR_031 with no icon.
                switch (errorcode)
                {
                    case 302:
                        strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case 303:
                        strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case 304:
                        strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case 306:
                        strErrMsg = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case 307:
                        strErrMsg = GetString.GetResourceFromResourceDictionary("EAS_ERR_032");
                        break;
                    case 308:
                        strErrMsg = GetString.GetResourceFromResourceDictionary("EAS_ERR_033");
                        break;
                    case 309:
                        strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break; 
                    case 314:
                        strErrMsg = GetString.GetResourceFromResourceDictionary("EAS_ERR_314");
                        break;
                    // These listed codes share the default branch: the numeric code is formatted
                    // into the generic message and the error icon is used. Example: errorcode 451
                    // shows EAS_ERR_008 with "451" substituted.
                    case 305:
                    case 310:
                    case 311:
                    case 312:
                    case 313:
                    case 451:
                    default:
                        strErrMsg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        imgType = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(strErrMsg, string.Empty, SettingMsgBoxBtn.OK, imgType, _ownerWnd);
        }

        /// <summary>
        /// Setters for the editable text fields push the new value into the control by category id
        /// instead of raising PropertyChanged. Setting one before the control exists only updates
        /// the field.
        /// </summary>
        public string Gateway
        {
            get
            {
                return _gateway;
            }
            set
            {
                _gateway = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_Gateway, _gateway);
            }
        }

        public string Ipv4Addr
        {
            get
            {
                return _ipv4Addr;
            }
            set
            {
                _ipv4Addr = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_IP, _ipv4Addr);
            }
        }

        /// <summary>
        /// The MAC address is the only text field that raises a standard PropertyChanged
        /// notification; it is not pushed through SetUIValue.
        /// </summary>
        public string MacAddr
        {
            get
            {
                return this._macAddr;
            }

            set
            {
                this._macAddr = value;
                OnPropertyChanged("MacAddr");
            }
        }

        public string PrimaryDNS
        {
            get
            {
                return this._primaryDNS;
            }
            set
            {
                this._primaryDNS = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_PrimaryDNS, _primaryDNS);
            }
        }

        public string SecondaryDNS
        {
            get
            {
                return this._secondaryDNS;
            }

            set
            {
                this._secondaryDNS = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_SecondaryDNS, _secondaryDNS);
            }
        }

        public string SubnetMask
        {
            get
            {
                return this._subnetMask;
            }

            set
            {
                this._subnetMask = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_SubNetMark, _subnetMask);
            }
        }

        /// <summary>
        /// Once the control exists, its check box is the source of truth and _isEnableDHCP is only
        /// a fallback. The getter may therefore differ from the backing field.
        /// </summary>
        public bool IsEnableDHCP
        {
            get
            {
                var uc = this._control as NetInfoUC;
                if (null == uc)
                {
                    return this._isEnableDHCP;
                }
                return uc.IsIPAutoCheck;
            }

            set
            {
                // Whether true or false, the field is stored first, and every later step reads the
                // field rather than the incoming value.
                this._isEnableDHCP = value;

                // DHCP on disables the IP, mask, gateway and both DNS inputs and fades their
                // labels to half opacity. DHCP off re-enables them at full opacity.
                if (_isEnableDHCP)
                {
                    var uc = this._control as NetInfoUC;
                    if (null != uc)
                    {
                        uc.Ipv4AddrTB.IsEnabled = false;
                        uc.Ipv4AddrText.Opacity = 0.5;
                        uc.SubnetMaskTB.IsEnabled = false;
                        uc.SubnetMaskText.Opacity = 0.5;
                        uc.GatewayTB.IsEnabled = false;
                        uc.GatewayText.Opacity = 0.5;
                        uc.PrimaryDNSTB.IsEnabled = false;
                        uc.PrimaryDNSText.Opacity = 0.5;
                        uc.SecondaryDNSTB.IsEnabled = false;
                        uc.SecondaryDNSText.Opacity = 0.5;
                    }
                }
                else
                {
                    var uc = this._control as NetInfoUC;
                    if (null != uc)
                    {
                        uc.Ipv4AddrTB.IsEnabled = true;
                        uc.Ipv4AddrText.Opacity = 1.0;
                        uc.SubnetMaskTB.IsEnabled = true;
                        uc.SubnetMaskText.Opacity = 1.0;
                        uc.GatewayTB.IsEnabled = true;
                        uc.GatewayText.Opacity = 1.0;
                        uc.PrimaryDNSTB.IsEnabled = true;
                        uc.PrimaryDNSText.Opacity = 1.0;
                        uc.SecondaryDNSTB.IsEnabled = true;
                        uc.SecondaryDNSText.Opacity = 1.0;
                    }
                }
                // These setters only raise change notifications down the chain IsEnableAutoDNS,
                // IsUnEnableAutoDNS, IsEnabledDNS, IsEnabledSetDNS. Their getters all derive from
                // _isEnableDHCP, so bindings re-read the new state.
                this.IsEnableAutoDNS = this._isEnableDHCP;
                this.IsUnEnableAutoDNS = !this._isEnableDHCP;

                // The page is marked modified only when the new flag differs from the loaded
                // original; switching back to the original raises nothing.
                if (this._isEnableDHCP != this._isEnableDHCPOfOrgin)
                {
                    FireValueModified(this, null);
                }

            }
        }

        /// <summary>
        /// The inverse view of _isEnableDHCP; writing it stores the negated value directly and
        /// notifies only this property.
        /// </summary>
        public bool IsUnEnableDHCP
        {
            get
            {
                return !this._isEnableDHCP;
            }

            set
            {
                this._isEnableDHCP = !value;
                this.OnPropertyChanged("IsUnEnableDHCP");
            }
        }

        /// <summary>
        /// The getter mirrors !_isEnableDHCP, and the setter ignores its argument and only raises
        /// the notification.
        /// </summary>
        public bool IsUnEnableAutoDNS
        {
            get
            {
                return !this._isEnableDHCP;
            }

            set
            {
                this.OnPropertyChanged("IsUnEnableAutoDNS");
            }
        }
        /// <summary>
        /// The setter raises its own notification and cascades to IsUnEnableAutoDNS and
        /// IsEnabledDNS. Each getter reads _isEnableDHCP, so the values passed along do not change
        /// what bindings see.
        /// </summary>
        public bool IsEnableAutoDNS
        {
            get
            {
                return this._isEnableDHCP;
            }

            set
            {
                this.OnPropertyChanged("IsEnableAutoDNS");
                this.IsUnEnableAutoDNS = !value;
                this.IsEnabledDNS = value;
            }
        }
        

        /// <summary>
        /// The setter forwards a notification to IsEnabledSetDNS, whose getter returns the inverse
        /// of the DHCP flag.
        /// </summary>
        public bool IsEnabledDNS
        {
            get
            {
                return this._isEnableDHCP;
            }

            set
            {
                this.OnPropertyChanged("IsEnabledDNS");
                this.IsEnabledSetDNS = !value;
            }
        }
        /// <summary>
        /// Reports whether manual DNS entry applies, which is true exactly when DHCP is off.
        /// </summary>
        public bool IsEnabledSetDNS
        {
            get
            {
                return !this._isEnableDHCP;
            }

            set
            {
                this.OnPropertyChanged("IsEnabledSetDNS");
            }
        }

        /// <summary>
        /// Disabling the proxy greys out the address and port boxes; enabling it restores them.
        /// IsNotUseProxy is kept as the inverse for bindings.
        /// </summary>
        public bool IsUseProxy
        {
            get
            {
                return this._isuseProxy;
            }

            set
            {
                this._isuseProxy = value;
                this.OnPropertyChanged("IsUseProxy");

                if (!this._isuseProxy)
                {
                    var uc = this._control as NetInfoUC;
                    if (null != uc)
                    {
                        uc.ProxyAddrTB.IsEnabled = false;
                        uc.ProxyProtTB.IsEnabled = false;
                    }
                }
                else
                {
                    var uc = this._control as NetInfoUC;
                    if (null != uc)
                    {
                        uc.ProxyAddrTB.IsEnabled = true;
                        uc.ProxyProtTB.IsEnabled = true;
                    }
                }

                this.IsNotUseProxy = !this._isuseProxy;

                // As with DHCP, FireValueModified fires only when the flag differs from the value
                // loaded from the device.
                if (this._isuseProxy != this._isuseProxyOfOrgin)
                {
                    FireValueModified(this, null);
                }
            }
        }


        public bool IsNotUseProxy
        {
            get
            {
                return this._isnotuseProxy;
            }

            set
            {
                this._isnotuseProxy = value;
                this.OnPropertyChanged("IsNotUseProxy");
            }
        }


        /// <summary>
        /// Proxy address and port push into the control like the other text fields. Their edits are
        /// not compared in UC_UserChanged, so typing in them does not mark the page modified.
        /// </summary>
        public string ProxyAddr
        {
            get
            {
                return this._proxyaddr;
            }

            set
            {
                this._proxyaddr = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_ProxyAddr, _proxyaddr);
            }
        }

        public string ProxyPort
        {
            get
            {
                return this._proxyport;
            }

            set
            {
                this._proxyport = value;
                OnPropertyChangedEx(SettingCategoryId.DeviceBody_NetWorkInfoSet_Port, _proxyport);
            }
        }

        /// <summary>
        /// Central path for writing a value into NetInfoUC by category id. It does nothing while
        /// the control is unbuilt or is not a NetInfoUC, so values set earlier appear only when
        /// later pushed again.
        /// </summary>
        private void OnPropertyChangedEx(SettingCategoryId id, string text)
        {
            if (null != _control)
            {
                var uc = _control as NetInfoUC;
                if (null != uc)
                {
                    uc.SetUIValue(id, text);
                }
            }
        }

        #endregion
    }
}
