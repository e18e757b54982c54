/*
 * Holds one lazily created shared instance. Its constructor sets BHomeSwitch by calling
 * CheckRegEdit, and since that method assigns true unconditionally, the property always reads
 * true.
 */
using Microsoft.Win32;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 插件开启与关闭的状态获取
    /// </summary>
    public class CPluginSwitchSetting
    {
        private CPluginSwitchSetting()
        {
            _bHomeSwitch = false;
            CheckRegEdit();
        }

        public static CPluginSwitchSetting GetInstance()
        {
            if (_insatance == null)
            {
                _insatance = new CPluginSwitchSetting();
            }

            return _insatance;
        }

        private void CheckRegEdit()
        {
            _bHomeSwitch = true;
        }

        public bool BHomeSwitch 
        {
            get { return _bHomeSwitch; }
        }
        private bool _bHomeSwitch;
        /// <summary>
        /// Created on the first GetInstance call and returned on every call after that.
        /// </summary>
        private static CPluginSwitchSetting _insatance;
    }
}
