/*
 * Keeps one device's recording schedules in a shared observable collection and forwards server
 * requests and responses through the device's recording schedule agent. On a refresh, every stored
 * schedule is first marked inactive and an Updated event with no data is raised. The agent's
 * Updated events then merge server data into the collection. When the agent reports completion,
 * success drops the schedules still inactive and saves the cache, while an error reactivates all
 * of them. The cache agent's Loaded event merges data the same way but with the cache flag set.
 * Age-restricted titles are masked in the collection and stored unmasked in the cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

using Obrinix.Data;
using System.IO;

namespace Obrinix.Business.DeviceManagement
{
#region Class RecordingScheduleService

	/// <summary>サーバから取得した録画予約の情報を提供するクラス</summary>
	internal sealed class RecordingScheduleService : EventRaiserBase, IRecordingScheduleService
	{
		/// <summary>ロガー（設定ファイルに定義したカテゴリ名を指定）</summary>
		private static ILogger logger = LoggerManager.Create( LoggerConfig.basicinfo );

		/// <summary>コンストラクタを呼ぶ</summary>
		/// <param name="iDevice"> Deviceインスタンス </param>
		/// <remarks> IDeviceの内部プロパティとして利用 </remarks>
		public RecordingScheduleService( IDevice iDevice )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] ctor({0})",
				iDevice.Properties.Name ) )
			{
				this.recordingSchedules = new ObservableCollection<RecordingSchedule>();
				this.iDevice = iDevice;
				this.agent = iDevice.RecordingScheduleAgent;
				// Handlers are attached only after the collection and agent fields are set,
				// because every handler reads the agent or writes to the collection.
				PrepareEventHandler();
				method.Result( "" );
			}
		}


	#region プロパティ

		/// <summary> 初期化処理を行っているかを示す値を取得する </summary>
		public bool IsInitialized
		{
			// Becomes true as soon as Initialize starts the cache load, not when the Loaded event
			// arrives.
			get { return this.isInitialized; }
		}

		/// <summary>キャッシュから複数の録画予約情報を復元する</summary>
		public void Initialize()
		{
			// Only the first call starts a cache load; later calls do nothing even while that load
			// is still running.
			if (IsInitialized == false)
			{
				this.isInitialized = true;
				LoadCacheAsync();
			}
		}

		/// <summary>キャッシュからの録画予約情報の復元情報へのイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<IList<RecordingSchedule>>> Loaded;

		/// <summary>サーバから取得した録画予約情報へのイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<IList<RecordingSchedule>>> Updated;

		/// <summary>録画予約情報取得の処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithNoDataArgs> Completed;

		/// <summary>録画予約情報削除の処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> Deleted;

		/// <summary>録画予約情報登録の処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;

		/// <summary>録画予約情報変更の処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> Modified;

		/// <summary>録画予約情報競合チェック登録の処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> ConflictRetrieved;

		/// <summary>録画予約情報ビットレートの処理完了のイベント</summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>> BitrateRetrieved;

		/// <summary> 更新中かどうかを示す値を取得する </summary>
		public bool IsUpdating
		{
			// Reports the agent's fetch state, so it reflects GetAsync calls the agent is still
			// running, not merges in this class.
			get	{ return this.agent.IsGetting; }
		}

		/// <summary> サーバから取得した録画予約情報を提供するプロパティ </summary>
		public ReadOnlyObservableCollection<RecordingSchedule> Items
		{
			get
			{
				// Copies the collection under the same lock the writers use, so callers get a
				// point-in-time snapshot; later adds or removals in the internal list do not show
				// up in the returned wrapper.
				ObservableCollection<RecordingSchedule> temp = null;
				lock( recordingSchedules )
				{
					temp = new ObservableCollection<RecordingSchedule>( recordingSchedules );
				}
				return new ReadOnlyObservableCollection<RecordingSchedule>( temp );
			}
		}

		/// <summary>録画予約情報の更新失敗数</summary>
		public int NumberOfUpdatingFailures
		{
			get { return this.numberOfUpdatingFailures; }
			set { this.numberOfUpdatingFailures = value; }
		}
		/// <summary>
		/// Starts at -1 before any result arrives; updateNumberOfUpdatingFailures treats any value
		/// below 1 as a fresh count, so the first counted error yields 1.
		/// </summary>
		private int numberOfUpdatingFailures = -1;

		/// <summary>録画予約情報の通知失敗の結果を示すプロパティ</summary>
		public bool? IsLoadedNotificationFailed
		{
			get { return this.isLoadedNotificationFailed; }
		}
		private bool? isLoadedNotificationFailed = null;

	#endregion

	#region メソッド

		/// <summary>録画予約情報を受信する前に受信中の処理を内部に設定して、受信処理を開始する</summary>
		public void UpdateAsync( bool forceUpdate = false )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] UpdateAsync()", iDevice.Properties.Name ) )
			{
				// Marks all stored schedules inactive and raises Updated with null data before the
				// request is sent, so the later completion handler can tell which schedules the
				// server returned again.
				PrepareUpdateRecordingSchedule();
				this.agent.GetAsync();
				method.Result( "" );
			}
		}

		/// <summary>録画予約情報を受信をキャンセルする</summary>
		public void CancelUpdateAsync()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CancelUpdateAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelGetAsync();
				method.Result( "" );
			}
		}

		/// <summary>サーバに録画予約情報の登録を要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理通知をキャンセルするのに必要なオブジェクト </returns>
		public object CreateAsync( ReservedInfoCreateRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CreateAsync({1})",
				iDevice.Properties.Name, request.title ) )
			{
				// The returned object is the agent's handle; pass it to CancelCreateAsync to stop
				// the Created notification for this request.
				var result = this.agent.CreateAsync( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約情報の登録通知をキャンセルする</summary>
		/// <param name="handle"> CreateAsyncメソッドから取得したオブジェクト </param>
		public void CancelCreateAsync( object handle )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CancelCreateAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelCreateAsync( handle );
				method.Result( "" );
			}
		}

		/// <summary>サーバに録画予約情報の削除を要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理通知をキャンセルするのに必要なオブジェクト </returns>
		public object DeleteAsync( ReservedInfoDeleteRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] DeleteAsync([{1}, {2})",
				iDevice.Properties.Name, request.id, request.forceFlag ) )
			{
				// As with CreateAsync, the handle returned here is what CancelDeleteAsync expects;
				// the result arrives through the Deleted event.
				var result = this.agent.DeleteAsync( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約情報の削除通知をキャンセルする</summary>
		/// <param name="handle"> DeleteAsyncメソッドから取得したオブジェクト </param>
		public void CancelDeleteAsync( object handle )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CancelDeleteAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelDeleteAsync( handle );
				method.Result( "" );
			}
		}

		/// <summary>サーバに録画予約情報の変更を要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理通知をキャンセルするのに必要なオブジェクト </returns>
		public object ModifyAsync( ReservedInfoUpdateRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] ModifyAsync({1})",
				iDevice.Properties.Name, request.id ) )
			{
				// The response arrives through the Modified event; the local collection changes
				// only when a later refresh merges it.
				var result = this.agent.ModifyAsync( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約情報の変更通知をキャンセルする</summary>
		/// <param name="handle"> modifyAsyncメソッドから取得したオブジェクト </param>
		public void CancelModifyAsync( object handle )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CancelModifyAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelModifyAsync( handle );
				method.Result( "" );
			}
		}

		/// <summary>サーバに録画予約情報の競合チェックを要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理通知をキャンセルするのに必要なオブジェクト </returns>
		public object GetConflictAsync( ConflictListGetRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetConflictAsync([{1}, {2}, {3}, {4}])",
				iDevice.Properties.Name, request.broadcastingType, request.serviceId, request.startDateTime, request.duration ) )
			{
				// The conflict list comes back through ConflictRetrieved; nothing in the stored
				// schedules is touched.
				var result = this.agent.GetConflictAsync( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約情報の競合チェック要求通知をキャンセルする</summary>
		/// <param name="handle"> GetConflictAsyncメソッドから取得したオブジェクト </param>
		public void CancelGetConflictAsync( object handle )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CancelGetConflictAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelGetConflictAsync( handle );
				method.Result( "" );
			}
		}

		/// <summary>録画予約の推定ビットレートを要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理通知をキャンセルするのに必要なオブジェクト </returns>
		public object GetBitrateAsync( ReservedInfoBitrateGetRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetBitrateAsync()", iDevice.Properties.Name ) )
			{
				// The response arrives through BitrateRetrieved; the ReservedInfoBitrate property
				// reads the agent's copy of it.
				var result = this.agent.GetBitrateAsync( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約の推定ビットレートの要求への応答通知をキャンセルする</summary>
		/// <param name="handle"> GetBitrateAsyncメソッドから取得したオブジェクト </param>
		public void CancelGetBitrateAsync( object handle )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetBitrateAsync()", iDevice.Properties.Name ) )
			{
				this.agent.CancelGetBitrateAsync( handle );
				method.Result( "" );
			}
		}

		/// <summary>録画予約の推定ビットレート通知の詳細情報を取得する</summary>
		public ReservedInfoBitrateGetResponse ReservedInfoBitrate
		{
			get { return this.agent.ReservedInfoBitrate; }
		}

		/// <summary>Webから録画予約情報の取得を要求する</summary>
		/// <remarks> Agent側で、エラー情報をWebに送信する処理を行っている </remarks>
		public AsyncEventWithDataArgs<IList<RecordingSchedule>> GetWebRecordingScheduleList()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetWebRecordingScheduleList()",
				iDevice.Properties.Name ) )
			{
				// Returns the agent's result directly and leaves the stored collection and cache
				// unchanged.
				var result = agent.GetWebRecordingScheduleList();
				method.Result( "" );
				return result;
			}
		}


		/// <summary>録画予約情報の削除を要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理結果情報 </returns>
		/// <remarks> Agent側で、エラー情報をWebに送信する処理を行っている </remarks>
		public AsyncEventWithDataArgs<ReservedInfoDeleteResponse> Delete( ReservedInfoDeleteRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] Delete([{1}, {2}])",
				iDevice.Properties.Name, request.id, request.forceFlag ) )
			{
				// Blocking counterpart of DeleteAsync; it raises no Deleted event here and does
				// not remove the item from the local collection.
				var result = agent.Delete( request );
				method.Result( "" );
				return result;
			}
		}

	#endregion

	#region メソッド（private）

		/// <summary>DeviceAgentの発行イベントに対する処理の割当を行う</summary>
		private void PrepareEventHandler()
		{
			// Each partial result updates the failure count, is merged as server data, and is then
			// reported as a fresh snapshot of Items with the agent's error attached.
			this.agent.Updated += ( s, e ) => {
				updateNumberOfUpdatingFailures( e.Error );
				UpdateRecordingSchedule( e.Data, false );
				OnRecordingScheduleUpdatedRaised( new AsyncEventWithDataArgs<IList<RecordingSchedule>>( Items, e.Error, false ) ); };
			// The failure count is updated again at completion, so a final error or success
			// overrides the count left by the last Updated.
			this.agent.Completed += ( s, e ) => {
				updateNumberOfUpdatingFailures( e.Error );
				if( e.Error == null )
				{
					// On success, schedules that were marked inactive in
					// PrepareUpdateRecordingSchedule and are still inactive are dropped before
					// listeners hear of completion.
					RemoveDisableRecordingSchedule();
					FireEvent( Completed, e );
					// Saving runs after Completed is raised, so the cache is written from the list
					// as it stands after the removal.
					SaveCacheAsync();
				}
				else
				{
					// On error nothing is removed: all schedules are made active again, so a
					// failed refresh keeps the previous list instead of emptying it.
					enableRecordingsSchedules();
					FireEvent( Completed, e ); } };
			this.agent.Created += ( s, e ) => {
				FireEvent( Created, e ); };
			this.agent.ConflictRetrieved += ( s, e ) => {
				FireEvent( ConflictRetrieved, e ); };
			this.agent.Modified += ( s, e ) => {
				FireEvent( Modified, e ); };
			this.agent.BitrateRetrieved += ( s, e ) => {
				FireEvent( BitrateRetrieved, e ); };
			this.agent.Deleted += ( s, e ) => {
				OnRecordingScheduleDeletionCompletedRaised( e ); };
			this.agent.CacheAgent.Loaded += ( s, e ) =>
				{
					// Cache data goes through the same merge with fromCache set, which takes the
					// original texts from the cached title fields and reapplies the age mask.
					UpdateRecordingSchedule( e.Data, true );
					// Drops any schedule still inactive at this point.
					RemoveDisableRecordingSchedule();
					// Loaded always carries a null error; only the merged snapshot of Items is
					// passed on.
					OnRecordingScheduleLoadedRaised( new AsyncEventWithDataArgs<IList<RecordingSchedule>>( Items, null, false ) );
				};
		}

		/// <summary>録画予約情報取得エラーの応答回数を更新する</summary>
		/// <param name="ex">
		/// Exception クラスのインスタンス
		/// <para>録画予約情報取得エラー発生の場合: StbScheduleException</para>
		/// <para>録画予約想取得エラー以外の場合: 他の例外</para>
		/// </param>
		private void updateNumberOfUpdatingFailures( Exception ex )
		{
			// 録画予約情報取得エラー以上のエラーメッセージのみ応答回数に含める
			// 録画サーバから録画寝予約情報取得に関するエラーメッセージが応答された場合は、応答回数を0に初期化する
			bool isGetRecordingScheduleError = false;
			// No error means a successful answer and resets the count to 0.
			if( ex != null )
			{
				// A schedule exception counts only when it reports no response; any other
				// exception type always counts.
				isGetRecordingScheduleError = ex is StbScheduleException ? ( ex as StbScheduleException ).IsNoResponseError : true;
			}
			// Example: -1 then an error gives 1, then another error gives 2; any uncounted result
			// sets it back to 0.
			NumberOfUpdatingFailures = isGetRecordingScheduleError ? ( NumberOfUpdatingFailures < 1 ? 1 : NumberOfUpdatingFailures + 1 ) : 0;	// [Fx.7.2.4.0-5B]
		}

		/// <summary>録画予約情報が更新されたイベントを発生させる</summary>
		/// <param name="e"> 非同期イベントアイテムに指定できるデータクラスのインスタンス </param>
		private void OnRecordingScheduleUpdatedRaised( AsyncEventWithDataArgs<IList<RecordingSchedule>> e )
		{
			FireEvent( this.Updated, e );
		}

		/// <summary>録画予約情報がキャッシュから復元されたイベントを発生させる</summary>
		/// <param name="e"> 非同期イベントアイテムに指定できるデータクラスのインスタンス </param>
		private void OnRecordingScheduleLoadedRaised( AsyncEventWithDataArgs<IList<RecordingSchedule>> e )
		{
			FireEvent( this.Loaded, e );
		}

		/// <summary>録画予約情報の更新が完了したイベントを発生させる</summary>
		/// <param name="e"> 非同期イベントアイテムに指定できるデータクラスのインスタンス </param>
		private void OnRecordingScheduleUpdatedCompletedRaised( AsyncEventWithNoDataArgs e )
		{
			FireEvent( this.Completed, e );
		}

		/// <summary>録画予約情報の登録が完了したイベントを発生させる</summary>
		/// <param name="e"> 非同期イベントアイテムに指定できるデータクラスのインスタンス </param>
		private void OnRecordingScheduleCreationCompletedRaised( AsyncEventWithDataArgs<ReservedInfoCreateResponse> e )
		{
			FireEvent( this.Created, e );
		}

		/// <summary>録画予約情報の削除が完了したイベントを発生させる</summary>
		/// <param name="e"> 非同期イベントアイテムに指定できるデータクラスのインスタンス </param>
		private void OnRecordingScheduleDeletionCompletedRaised( AsyncEventWithDataArgs<ReservedInfoDeleteResponse> e )
		{
			FireEvent( this.Deleted, e );
		}

		/// <summary>詳細仕様83(7)　更新処理の前の処理</summary>
		private void PrepareUpdateRecordingSchedule()
		{
			DisableRecordingsSchedules();
			// Listeners receive null data here, which marks the start of a refresh rather than a
			// list.
			OnRecordingScheduleUpdatedRaised( new AsyncEventWithDataArgs<IList<RecordingSchedule>>( null, null, false ) );
		}

		/// <summary>録画予約情報の参照可能状態を規定値にする</summary>
		private void enableRecordingsSchedules()
		{
			lock( recordingSchedules )
			{
				// Runs on every schedule under the collection lock; used when a refresh fails so
				// the items marked before it stay visible.
				recordingSchedules.ExecuteForEach( t => t.IsActive = true );
			}
		}

		/// <summary>録画予約情報の参照不可能状態にする</summary>
		private void DisableRecordingsSchedules()
		{
			lock( recordingSchedules )
			{
				recordingSchedules.ExecuteForEach( t => t.IsActive = false );
			}
		}

		/// <summary>録画予約情報の参照不可状態の情報を削除する</summary>
		private void RemoveDisableRecordingSchedule()
		{
			List<RecordingSchedule> invalidItems;
			lock( recordingSchedules )
			{
				// Matches are gathered first and removed afterwards, so the collection is not
				// changed while it is being searched.
				invalidItems = recordingSchedules.FindMatchedAll( item => item.IsActive == false );
				invalidItems.ForEach( ( invalidItem ) =>
					{
						recordingSchedules.Remove( invalidItem );
					} );
			}
		}

		/// <summary>サーバから該当録画予約情報を読み込み、録画予約情報を更新する</summary>
		/// <param name="newRecordingSchedules"> サーバから取得した複数件の録画予約情報 </param>
		private void UpdateRecordingSchedule( IList<RecordingSchedule> newRecordingSchedules, bool fromCache )
		{
			// A limit of 0 disables masking below, because the mask condition requires 0 <
			// limitAge.
			int limitAge = OBRINIXUtil.LimitAgeEnabled ? OBRINIXUtil.LimitAge : 0;
			DeviceService deviceService = null;
			foreach( RecordingSchedule item in newRecordingSchedules )
			{
				// Items with sync status 4 are skipped, and so are items whose id is the empty
				// string; a null id passes IsValidId.
				if( item.stbSyncStatus == 4 ||
					IsValidId( item.id ) == false )
				{
					continue;
				}

				// A channel number of 0 is filled in from the device's channel list. The device
				// lookup runs for each item that needs it until one is found in the call, and
				// matches that item's DeviceId. If none is found, deviceService is null and the
				// item keeps channel number 0.
				if( item.channelNumber == 0 )
				{
					if( deviceService==null )
					{
						deviceService = DeviceFinderService.Instance.Items.FindMatched( d => d.Properties != null && d.Properties.Id == item.DeviceId );
					}
					Channel channel = null;
					channel = deviceService?.ChannelService.Channels( ( BroadcastingType )item.broadcastingType ).FindMatched( c => c.serviceId == item.serviceId );
					if( channel!=null && channel.channelNumber!=0 )
					{
						// The channel number combines main and branch numbers, e.g. channel 4
						// branch 2 becomes 42; a matched channel with number 0 leaves the item
						// unchanged.
						item.channelNumber = channel.channelNumber * 10 + channel.branchNumber;
					}
				}

				// キャッシュファイルの復元でなければ、既存の録画予約情報から検索する

				// nullの可能性あり
				RecordingSchedule recordingSchedule = null;
				lock( recordingSchedules )
				{
					// The lock covers only the lookup; it is released before the item is changed,
					// so another thread may change the list between lookup and add.
					recordingSchedule = this.recordingSchedules.FindMatched( r => r.id == item.id );
				}

				// Cached entries hold the original texts in title and description, because
				// SaveCacheAsync writes the original texts into those fields.
				if( fromCache == true )
				{
					// 原題のフィールドを未加工状態で参照する
#pragma warning disable 0612, 1591
					item.orgTitle			= item.title;
					item.orgDescription		= item.description;
					item.orgDescriptionLong = item.descriptionLong;
#pragma warning restore 0612, 1591

				}
				else if( recordingSchedule != null )
				{
					// 原題のフィールドを更新する
#pragma warning disable 0612, 1591
					item.orgTitle			= recordingSchedule.orgTitle;
					item.orgDescription		= recordingSchedule.orgDescription;
					item.orgDescriptionLong = recordingSchedule.orgDescriptionLong;

					// 公共機関で追加された項目が上書きされないようにする
					if( iDevice.Properties.DeviceType == DeviceType.Public )
					{
						// For a device of type Public, these fields are kept from the stored
						// schedule instead of taken from the incoming data.
						item.genre			= recordingSchedule.genre;
						item.channelName	= recordingSchedule.channelName;
						item.captionInfo	= recordingSchedule.captionInfo;
						item.audioInfo		= recordingSchedule.audioInfo;
						item.componentType	= recordingSchedule.componentType;
					}
#pragma warning restore 0612, 1591
				}
				else
				{
					// 原題のフィールドを設定する
#pragma warning disable 0612, 1591
					item.orgTitle			= item.title;
					item.orgDescription		= item.description;
					item.orgDescriptionLong = item.descriptionLong;
#pragma warning restore 0612, 1591
				}

				// Example: with a limit of 12, a rating of 15 shows the fixed title and notice
				// with an empty long description, while a rating of 10 shows the original texts.
				if( 0 < limitAge && limitAge <= item.parentalRate )
				{
					item.title				= limitAgeTitle;
					item.description		= limitAgeDescription;
					item.descriptionLong	= "";
				}
				else
				{
					item.title				= item.orgTitle;
					item.description		= item.orgDescription;
					item.descriptionLong	= item.orgDescriptionLong;
				}

				// 検索して見つかった場合は内容を更新する
				if( recordingSchedule != null )
				{
					// For this broadcasting type an incoming null genre does not erase a genre the
					// stored schedule already has.
					if( item.broadcastingType == ( int )BroadcastingType.MPEG2TS_LOGO_DATA && item.genre == null && recordingSchedule.genre != null )
					{
						// 起動時の予約リスト取得において、持ち出しファイルの場合ジャンル等の情報を失っているためwebapiから取得した内容を正とする
						item.genre = recordingSchedule.genre;
					}

					// The existing object is updated in place, so it keeps its place in the
					// collection.
					recordingSchedule.Update( item );

				}
				else	// 見つからない場合は、末尾に追加する(最終的にソートが実行され適切な位置に移動する)
				{
					// New schedules go to the end of the list.
					lock( recordingSchedules )
					{
						this.recordingSchedules.Add( item );
					}
				}
				// Each processed item writes seven log lines with its fields, after masking, so
				// the logged title may be the restricted title.
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] title={2}", item.DeviceId, item.id, item.title ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] startDateTime={2}, duration={3}, recordingFlag={4}", item.DeviceId, item.id, item.startDateTime, item.duration, item.recordingFlag ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] broadcastingType={2}, serviceId={3}, eventId={4}", item.DeviceId, item.id, item.broadcastingType, item.serviceId, item.eventId ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] channelNumber={2}, channelName={3}", item.DeviceId, item.id, item.channelNumber, item.channelName ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] quality={2}, conditionId={3}, creatorId={4}", item.DeviceId, item.id, item.quality, item.conditionId, item.creatorId ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] mediaRemainAlertId={2}, conflictId={3}, priority={4}", item.DeviceId, item.id, item.mediaRemainAlertId, item.conflictId, item.priority ) );
				LogUtil.WriteInfo( string.Format( "[schedule][{0}][{1}] parentalRate={2}, stbSyncStatus={3}, stbSyncErrorReason={4}", item.DeviceId, item.id, item.parentalRate, item.stbSyncStatus, item.stbSyncErrorReason ) );
			}
#pragma warning restore 0612, 1591
		}

		/// <summary>指定したrecordingScheduleIdが有効なIDかどうか表します。</summary>
		/// <param name="id">recordingScheduleId</param>
		/// <returns>有効な場合はTrue</returns>
		private bool IsValidId( string id )
		{
			// Only the empty string is rejected; any other value, including null, counts as valid.
			if( id != string.Empty )
				return true;
			else
				return false;
		}


		/// <summary>キャッシュファイルを読み込む</summary>
		private void LoadCacheAsync()
		{
			// Returns at once; the result reaches this class through the cache agent's Loaded
			// handler set up in PrepareEventHandler.
			this.agent.CacheAgent.LoadAsync();
		}

		/// <summary>キャッシュファイルを保存する</summary>
		private void SaveCacheAsync()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] SaveCacheAsync()", iDevice.Properties.Name ) )
			{
				try
				{
					#region キャッシュ保存用の一時領域をデータ化

					// Copies are built from the Items snapshot so the cache data is separate from
					// the live objects and their masked texts.
					List<RecordingSchedule> recordingSchedules = new List<RecordingSchedule>();
					RecordingSchedule schedule = default(RecordingSchedule);
					foreach( RecordingSchedule item in this.Items )
					{
#pragma warning disable 0612, 1591
						schedule = new RecordingSchedule();
						schedule.Update( item );
						// The cache gets the original texts, so a later load can rebuild them and
						// apply the current age limit again.
						schedule.title					= item.orgTitle;
						schedule.description			= item.orgDescription;
						schedule.descriptionLong		= item.orgDescriptionLong;
#pragma warning restore 0612, 1591
						recordingSchedules.Add( schedule );
					}

					#endregion

					// Hands the copies to the cache agent; the write itself finishes there.
					this.agent.CacheAgent.SaveAsync( recordingSchedules );
				}
				catch( Exception e )
				{
					// Any failure while building or handing off the copies is logged and
					// swallowed; Result is still recorded after it.
					method.Error( e );
				}
				method.Result( "" );
			}
		}

		/// <summary>サーバに録画予約情報の競合チェックを要求する</summary>
		/// <param name="request"> リクエスト情報 </param>
		/// <returns> 処理結果情報 </returns>
		/// <remarks> Agent側で、エラー情報をWebに送信する処理を行っている </remarks>
		public AsyncEventWithDataArgs<ConflictListGetResponse> GetConflict( ConflictListGetRequest request )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetConflict([{1}, {2}, {3}, {4}])",
				iDevice.Properties.Name, request.broadcastingType, request.serviceId, request.startDateTime, request.duration ) )
			{
				// Blocking counterpart of GetConflictAsync; ConflictRetrieved is not raised for
				// it.
				var result = agent.GetConflict( request );
				method.Result( "" );
				return result;
			}
		}

		/// <summary>録画予約情報にアクセスするためのトークンを取得する</summary>
		/// <returns>トークン</returns>
		public string GetStbToken()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetStbToken()", iDevice.Properties.Name ) )
			{
				var token = agent.GetStbToken();
				method.Result( "" );
				return token;
			}
		}

		/// <summary>録画予約情報にアクセスするためのトークンを取得する</summary>
		/// <param name="macaddr">対象機器のmacaddr</param>
		/// <param name="bban">対象機器のbban</param>
		/// <param name="e_code">対象機器のe_code</param>
		/// <param name="token">トークン</param>
		/// <returns>処理結果のエラー番号</returns>
		public StbScheduleErrorNo GetStbToken( string macaddr, string bban, string e_code, out string token )
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] GetStbToken({1}, {2}, {3})",
				iDevice.Properties.Name, macaddr, bban, e_code ) )
			{
				// The token is set by the agent through the out parameter, and the returned error
				// number is also written to the method log.
				var ret = agent.GetStbToken( macaddr, bban, e_code, out token );
				method.Result( ret.ToString() );
				return ret;
			}
		}

		/// <summary>録画予約情報の同期確認をおこなう</summary>
		/// <returns>処理結果のエラー番号</returns>
		public StbScheduleErrorNo CheckStbLink()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] CheckStbLink()", iDevice.Properties.Name ) )
			{
				// The agent's error number is logged and then returned unchanged.
				var result = agent.CheckStbLink();
				method.Result( result.ToString() );
				return result;
			}
		}

		/// <summary>録画予約情報をを保存する</summary>
		public void SaveAsync()
		{
			using( var method = new MethodInOut( "[{0}][RecordingScheduleService] SaveAsync()", iDevice.Properties.Name ) )
			{
				// Public entry to the same save that runs after a successful refresh; it writes
				// whatever Items holds at the time, even during a refresh.
				SaveCacheAsync();
				method.Result( "" );
			}
		}

	#endregion

	#region フィールド（private）

		/// <summary>視聴年齢制限番組のタイトル</summary>
		internal const string limitAgeTitle = "視聴年齢制限番組";

		/// <summary>視聴年齢制限番組の説明</summary>
		private const string limitAgeDescription = "（表示が制限されています。制限を解除する場合は [アプリの設定]-[番組表] より設定を変更してください。）";

		/// <summary>Deviceインスタンス</summary>
		private IDevice iDevice;

		/// <summary>録画予約情報を扱うAgent</summary>
		private IRecordingScheduleAgent agent;

		/// <summary>recordingScheduleを蓄積する</summary>
		private ObservableCollection<RecordingSchedule> recordingSchedules;

		/// <summary>初期化を行っているかを示す値を持つフィールド</summary>
		private bool isInitialized;

	#endregion
	}

#endregion

}
