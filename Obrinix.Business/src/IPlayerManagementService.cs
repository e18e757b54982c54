using System;
using Obrinix.Common;

namespace Obrinix.Business
{
    /// <summary>
    /// プレイヤー管理サービスのインタフェース
    /// </summary>
    public interface IPlayerManagementService
    {
        /// <summary>
        /// キーのダウンロード完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> DownloadCompleted;
        
        /// <summary>
        /// プレイヤー鍵のダウンロードをしている
        /// </summary>
        bool IsDownloading { get; }
        
        /// <summary>
        /// プレイヤー鍵をもっているか
        /// </summary>
        bool HasKey { get; }
        
        /// <summary>
        /// プレイヤー鍵を非同期にダウンロードする
        /// </summary>
        void DownloadKeyAsync();
        
        /// <summary>
        /// プレイヤー鍵のダウンロードを非同期に開始する
        /// </summary>
        void CancelDownloadKeyAsync();
        
        /// <summary>
        /// プレイヤーを生成する
        /// </summary>
        /// <returns>プレイヤー</returns>
        IPlayerService CreatePlayer();
        
        /// <summary>
        /// Dmcプレイヤーを生成する
        /// </summary>
        /// <param name="dmsDeviceService">デバイスサービス(サーバ)</param>
        /// <param name="dmrDeviceServie">デバイスサービス(プレイヤー)</param>
        /// <returns>プレイヤー</returns>
        IPlayerService CreateDmcPlayer(DeviceService dmsDeviceService, DeviceService dmrDeviceServie);

        /// <summary>
        /// 鍵のダウンロード完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> NsmDownloadCompleted;

        /// <summary>
        /// プレイヤー鍵のダウンロードをしている
        /// </summary>
        bool IsNsmDownloading { get; }

        /// <summary>
        /// プレイヤー鍵をもっているか
        /// </summary>
        bool HasNsmKey { get; }

        /// <summary>
        /// プレイヤー鍵を非同期にダウンロードする
        /// </summary>
        void DownloadNsmKeyAsync();

        /// <summary>
        /// プレイヤー鍵のダウンロードを非同期に開始する
        /// </summary>
        void CancelDownloadNsmKeyAsync();

    }
}
