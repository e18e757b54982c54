#region

using System.Collections.Generic;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// デバイス発見サービスのインタフェース
    /// </summary>
    public interface IDeviceFinderService : IService<DeviceService>
    {
        /// <summary>
        /// ネットワークデバイスを探すNICのIPアドレス
        /// </summary>
        string NicIpAddress { get; }

        /// <summary>
        /// デバイスを更新する
        /// </summary>
        /// <param name="nicIpAddress">ネットワークデバイスを探すNICのIPアドレス、"0.0.0.0"はすべてのNIC</param>
        void UpdateAsync(string nicIpAddress);

        /// <summary>
        /// 全てのNICでデバイスを更新する
        /// </summary>
        void UpdateAsyncForAllNic();

        /// <summary>
        /// PXが検出したネットワークデバイスの数
        /// </summary>
        int NumberOfDetectedNetworkDeviceByPx { get; }

        /// <summary>
        /// 登録済みのデバイスをロードする
        /// mDtplayerの登録一覧がPCからNASへ移行することがある。
        /// 新mDtplayerでは正しく見れないため、新旧で2回ロードする。
        /// </summary>
        /// <returns>登録済みの一覧</returns>
        List<DeviceService> LoadRegisteredDevices(string mainDeviceId, List<string> registeredDeviceIds);

        /// <summary>
        /// ローカル機器を作成する
        /// </summary>
        /// <returns>ローカルデバイス</returns>
        DeviceService CreateLocalDevice();
    }
}
