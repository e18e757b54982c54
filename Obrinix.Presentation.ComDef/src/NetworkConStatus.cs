namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Values count up from 0x02, so they are in the same order as the comments; the disconnect
    /// states come after the connect states.
    /// </summary>
    public enum NetworkConStatus
    {
        /// <summary>
        /// 初期状态,未定义状态
        /// </summary>
        Network_None = 0x00,
        /// <summary>
        /// 网络未连接中
        /// </summary>
        Network_DisConnect,
        /// <summary>
        /// 通过调制解调器建立网络接续
        /// </summary>
        Network_Connect_By_Modem = 0x02,
        /// <summary>
        /// 通过LAN建立网络接续
        /// </summary>
        Network_Connect_By_Lan,
        /// <summary>
        /// 通过代理服务器建立网络接续
        /// </summary>
        Network_Connect_By_Proxy,
        /// <summary>
        /// 调制解调器断线(正常)
        /// </summary>
        Network_DisConnect_By_Modem,
        /// <summary>
        ///LAN断线(正常)
        /// </summary>
        Network_DisConnect_By_Lan,
        /// <summary>
        /// 代理服务器断线(正常)
        /// </summary>
        Network_DisConnect_By_Proxy,
        /// <summary>
        ///   调制解调器为通信动作最中(异常)  
        /// </summary>
        Network_DisConnect_By_Modem_Busy
    }
}
