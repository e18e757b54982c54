using System;
using System.Collections.Generic;
using Obrinix.Common;

namespace Obrinix.Business
{
	/// <summary>
	/// EPGサービスのインタフェース
	/// </summary>
	public interface IEpgService
	{
		/// <summary>
		/// 完了時に発生するイベント
		/// </summary>
		event EventHandler<AsyncEventWithNoDataArgs> Completed;
		/// <summary>
		/// GetEitPfAsync 完了時に発生するイベント
		/// </summary>
		event EventHandler<AsyncEventWithDataArgs<object>> GetEitPfAsyncCompleted;
		/// <summary>
		/// クエリ実行完了時に発生するイベント
		/// </summary>
		event EventHandler<AsyncEventWithDataArgs<object>> ExecutedQuery;
		/// <summary>
		/// 更新中
		/// </summary>
		bool IsUpdating { get; }
		/// <summary>
		/// EPGの更新失敗の回数
		/// </summary>
		int NumberOfUpdatingFailures { get; set; }
		/// <summary>
		/// EPGを非同期に更新する
		/// </summary>
		void UpdateAsync();
		/// <summary>
		/// EPGの更新をキャンセルする
		/// </summary>
		void CancelUpdateAsync();
		/// <summary>
		/// EITpfを非同期に取得する
		/// </summary>
		/// <param name="channel"></param>
		/// <returns>処理を表すオブジェクト</returns>
		object GetEitPfAsync(Channel channel);
		/// <summary>
		/// GetEitPfAsyncで開始した処理を中止する
		/// </summary>
		/// <param name="handle">処理を表すオブジェクト</param>
		void CancelGetEitPfAsync(object handle);
		/// <summary>
		/// クエリを非同期に実行する
		/// </summary>
		/// <param name="query">実行するクエリ</param>
		/// <param name="func">指定クエリ時イベントを取得するための関数</param>
		/// <returns>処理を表すオブジェクト</returns>
		object ExecuteQueryAsync(string query, Func<IEnumerator<EpgEvent>, object> func);
		/// <summary>
		/// ExecuteQueryAsyncで開始した処理を中止する
		/// </summary>
		/// <param name="handle">処理を表すオブジェクト</param>
		void CancelExecuteQuery(object handle);
		/// <summary>
		/// Epgを未初期化の状態に戻す
		/// </summary>
		void Recover();
		/// <summary>
		/// EPGを差分更新する
		/// </summary>
		/// <param name="query">更新対象EPG</param>
		void Modify(string query);

		/// <summary>
		/// ラズパイ向けダミーEPGセット。EPGとスケジュールの差異化バグ対策
		/// </summary>
		void SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> channelList);

		/// <summary>
		/// ラズパイ向けEPG&スケジュールセット処理。EPGとスケジュールの差異化バグ対策
		/// </summary>
		Exception SetSTBEPGData(bool isAutoUpdate, List<Channel> channelList);

		/// <summary>
		/// EPGバージョン情報をリセットする
		/// </summary>
		void ResetEPGVersion();

		/// <summary>
		/// VnDBに接続中
		/// </summary>
		bool IsInitialized { get; }
		/// <summary>
		/// VnDBに接続する
		/// </summary>
		void Initialize();
		/// <summary>
		/// 【注意】このメソッドはすべてのデバイスが更新中の時だけ使用してよい
		/// ひとつでも更新中のデバイスがあると不正終了する危険性がある
		/// 同期的にクエリを実行する
		/// </summary>
		/// <param name="query">実行するクエリ</param>
		/// <returns>EPG</returns>
		IEnumerator<EpgEvent> ExecuteQuery(string query);
	}
}
