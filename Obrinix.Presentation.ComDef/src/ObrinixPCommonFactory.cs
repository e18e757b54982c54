/*
 * Holds one lazily created factory instance that hands out a single shared IDeviceManager, which
 * DateTimeMode uses to check connection state. GetPCommonFactoryInstance creates the factory on
 * its first call and returns that same object afterwards, and the private constructor leaves that
 * method as the only way to obtain it. The Devicemanager getter likewise creates a DeviceManager
 * on first read and keeps it, so later reads through the factory share one manager.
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
    /// ObrinixPCommonFactory
    /// </summary>
    public class ObrinixPCommonFactory
    {
        /// <summary>
        /// 인스턴스
        /// </summary>
        private static ObrinixPCommonFactory _insatance;

        /// <summary>
        /// Device Manager
        /// </summary>
        private IDeviceManager _devicemanager; 

        /// <summary>
        /// 생성자
        /// </summary>
        private ObrinixPCommonFactory()
        {

        }

        /// <summary>
        /// 인스턴스 가져오기
        /// </summary>
        /// <returns>인스턴스</returns>
        public static ObrinixPCommonFactory GetPCommonFactoryInstance()
        {
            if (_insatance == null)
            {
                _insatance = new ObrinixPCommonFactory();
            }

            return _insatance;
        }

        /// <summary>
        /// Device Manager
        /// </summary>
        public IDeviceManager Devicemanager
        {
            get 
            {
                if (_devicemanager == null)
                {
                    // The manager is created on first read, not when the factory is constructed.
                    _devicemanager = new DeviceManager();
                }

                return _devicemanager; 
            }
        }
    }   
}
