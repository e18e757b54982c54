/*
 * Wraps a set of pass-through request agents to read, create, change and delete one device's
 * recording schedules, fetch conflict lists and bitrate tables, and manage a stored STB login
 * token. Listing and deleting call the get and delete agents synchronously inside Task.Run, then
 * raise Updated/Completed or Deleted through Task.Factory.ExecuteOnUIContext. Create, modify,
 * conflict and bitrate requests go out through the agents' ProcessAsync and come back through the
 * Completed handlers wired in Setup. Most operations first check device.IsScheduleSupport and,
 * when it is false, report an empty list or a NotSupportedException instead of sending a request;
 * bitrate fetching is keyed on the DIXIM_NET device type instead. getHandle marks a listing in
 * progress, and the token file and the one-time link check are each guarded by their own lock.
 */
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
	/// <summary>
	/// Web I/Fによる予約録画現在情報取得機能
	/// </summary>
	internal sealed class WebRecordingScheduleAgent : Obrinix.Common.Utility.EventRaiserBase, IRecordingScheduleAgent, IAgent<IList<RecordingSchedule>>
	{
		#region Constructor
		/// <summary>
		/// Stores the device, its access object, six pass-through agents, the cache agent and the
		/// UDN as given. Only the create, modify, conflict and bitrate agents get Completed
		/// handlers; the get and delete agents are driven synchronously through Process.
		/// </summary>
		public WebRecordingScheduleAgent(
			IDevice iDevice,
            IPxDevice device, 
			IPassThroughAccess getAgent,
			IPassThroughAccess createAgent,
			IPassThroughAccess deleteAgent,
			IPassThroughAccess modifyAgent,
			IPassThroughAccess conflictAgent,
			IPassThroughAccess bitrateAgent,
			ICacheAgent<RecordingSchedule> cacheAgent, 
			string deviceUdn)
		{
			this.iDevice = iDevice;
			this.device = device;
			this.getAgent = getAgent;
			this.createAgent = createAgent;
			this.deleteAgent = deleteAgent;
			this.modifyAgent = modifyAgent;
			this.conflictAgent = conflictAgent;
			this.bitrateAgent = bitrateAgent;
			this.cacheAgent = cacheAgent;
			this.deviceUdn = deviceUdn;

			// For every device type except DIXIM_NET the bitrate table is set to an empty response
			// here, so the backing field is non-null and GetAsync never fetches one. For DIXIM_NET
			// the field stays null until the first GetAsync fills it.
			if (this.device.ObrinixDeviceType != DeviceType.DIXIM_NET)
			{
				bitrateTable = new ReservedInfoBitrateGetResponse();
			}
			// Setup must follow the assignments above, since it dereferences the four agents to
			// subscribe to their Completed events.
			this.Setup();
		}

		#endregion

		#region Fields
		/// <summary>
		/// Name of the stored token file, joined under the device's data directory by
		/// tokenFilePath.
		/// </summary>
		private const string tokenFileName = "t.dat";

		/// <summary>
		/// デバイスのインスタンス
		/// </summary>
		private IDevice iDevice;

		/// <summary>
		/// デバイスアクセスのインスタンス
		/// </summary>
		private IPxDevice device;

		/// <summary>
		/// 取得
		/// </summary>
		private IPassThroughAccess getAgent;

		/// <summary>
		/// 作成
		/// </summary>
		private IPassThroughAccess createAgent;

		/// <summary>
		/// 削除
		/// </summary>
		private IPassThroughAccess deleteAgent;

		/// <summary>
		/// 変更
		/// </summary>
		private IPassThroughAccess modifyAgent;

		/// <summary>
		/// コンフリクト 
		/// </summary>
		private IPassThroughAccess conflictAgent;

		/// <summary>
		/// ビットレート
		/// </summary>
		private IPassThroughAccess bitrateAgent;

		/// <summary>
		/// 取得キャンセル用
		/// </summary>
		private object getHandle;

		/// <summary>
		/// キャッシュリスト
		/// </summary>
		private ICacheAgent<RecordingSchedule> cacheAgent;

		/// <summary>
		/// Gets the cache agent.
		/// </summary>
		public ICacheAgent<RecordingSchedule> CacheAgent
		{
			get
			{
				return this.cacheAgent;
			}
		}

		/// <summary>
		/// デバイスのUDN
		/// コンストラクタにより渡される
		/// </summary>
		private string deviceUdn;

		/// <summary>
		/// Ws予約のトークン保存ファイルのロックオブジェクト
		/// </summary>
		private object tokenFileLockObj = new object();

		/// <summary>
		/// ビットレート情報テーブル管理
		/// </summary>
		private ReservedInfoBitrateGetResponse _bitrateTable;

		/// <summary>
		/// ビットレート情報テーブル管理
		/// </summary>
		private ReservedInfoBitrateGetResponse bitrateTable
		{
			get
			{
				// A null backing field yields a new empty response on every read, so callers such
				// as CalculateEstimatedSize and GetBitrateAsync never receive null, but two reads
				// of an empty table are two different objects. GetAsync tests _bitrateTable
				// directly to know whether a DIXIM_NET table has been fetched.
				return this._bitrateTable ?? new ReservedInfoBitrateGetResponse();
			}
			set
			{
				this._bitrateTable = value;
			}
		}

		/// <summary>
		/// Ws予約の「接続チェック」を行ったか
		/// </summary>
		private bool checkedStbLink = false;

		/// <summary>
		/// Ws予約の「接続チェック」同期用のロックオブジェクト
		/// </summary>
		private object syncCheckStbLink = new object();

		#endregion

		#region EventHandlers

		/// <summary>
		/// Raised when a recording schedule update operation has been completed.
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<IList<RecordingSchedule>>> Updated;

		/// <summary>
		/// Raised when an update operation has been completed.
		/// </summary>
		public event EventHandler<AsyncEventWithNoDataArgs> Completed;

		/// <summary>
		/// 予約削除完了時の発生イベント
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoDeleteResponse>> Deleted;

		/// <summary>
		/// 予約作成完了時の発生イベント
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> Created;

		/// <summary>
		/// 予約変更完了時の発生イベント
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> Modified;

		/// <summary>
		/// コンフリクト一覧取得の完了時の発生イベント
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> ConflictRetrieved;

		/// <summary>
		/// ビットレート情報取得
		/// </summary>
		public event EventHandler<AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>> BitrateRetrieved;

		#endregion

		#region Properties

		public ReservedInfoBitrateGetResponse ReservedInfoBitrate
		{
			get
			{
				// Returns the same table used for size estimates, which for DIXIM_NET is empty
				// until GetAsync has loaded it.
				return this.bitrateTable;
			}
		}

		/// <summary>
		/// 処理中かどうか
		/// </summary>
		public bool IsGetting
		{
			get
			{
                // Without schedule support nothing is reported as in progress, whatever getHandle
                // holds.
                if (!device.IsScheduleSupport)
                {
                    return false;
                }
				// getHandle is non-null from the moment GetAsync starts a listing until the
				// UI-context callback, an exception, or CancelGetAsync clears it.
				return !(this.getHandle == null);
			}
		}

		#endregion

		#region Method

		/// <summary>
		/// Getの非同期処理
		/// 完了通知はEventにて登録されたもの全てに通知する。MainThread尚。
		/// </summary>
		public void GetAsync()
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetAsync()", device.FriendlyName))
			{
                if (device.IsScheduleSupport)
				{
					// A second call while a listing is running returns at once without raising any
					// event, so callers hear only from the first call's Completed.
					if (this.IsGetting)
					{
						__trace.Info("skip (IsGetting)");
						__trace.Result();
						return;
					}

					// Set before Task.Run so IsGetting is already true when this method returns,
					// which is what lets the guard above reject overlapping calls.
					this.getHandle = new CancellationTokenSource();
					try
					{
						Task.Run(() =>
						{
							using (var ___trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetAsync() - Run", device.FriendlyName))
							{
								OBRINIXUtil.SetCurrentThreadCultureInfo();
								try
								{
									// Web予約ガイド情報取得
									if (device.ObrinixDeviceType == DeviceType.DIXIM_NET && _bitrateTable == null)
									{
										// Runs only while the field is null; if the request fails
										// or Data is not a ReservedInfoBitrateGetResponse, the
										// field stays null and the next GetAsync tries again.
										var e = getAgent.Process(new ReservedInfoBitrateGetRequest(), null) as AsyncEventWithDataArgs<object>;
										if (e.Error == null && e.Data != null)
										{
											this.bitrateTable = (e.Data as ReservedInfoBitrateGetResponse);
										}
									}

									// 予約情報取得
									AsyncEventWithDataArgs<IList<RecordingSchedule>> eRs = this.getWebRecordingScheduleList();
									// Events are raised through the UI context at Background
									// dispatcher priority rather than on the pool thread that did
									// the request.
									Task.Factory.ExecuteOnUIContext(() =>
									{
										using (var ____trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetAsync() - UIContext", device.FriendlyName))
										{
											try
											{
												// Updated is skipped on error, even though the list
												// may hold items, as it does when an STB error code
												// is reported; Completed always follows, carrying
												// the error, the cancelled flag and the user state.
												if (eRs.Error == null)
												{
													this.FireEvent(this.Updated, eRs);
												}
												this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs(eRs.Error, eRs.Cancelled, eRs.UserState));
											}
											finally
											{
												// Cleared in finally, after the events, so a handler
												// that throws still lets the next GetAsync run.
												getHandle = null;
											}
											____trace.Result();
										}
									}, System.Windows.Threading.DispatcherPriority.Background);
								}
								catch (Exception er)
								{
									// An exception here is thrown before the UI callback is
									// queued, so getHandle is cleared but neither Updated nor
									// Completed is raised.
									___trace.Error(er);
									getHandle = null;
								}
								___trace.Result();
							}
						});
					}
					catch (Exception er)
					{
						// Reached only if scheduling the task itself throws; the flag is cleared
						// so a later call can retry.
						__trace.Error(er);
						getHandle = null;
					}
				}
				else
				{
					// Unsupported devices get an empty list and an error-free Completed, so
					// listeners handle them like a device with no schedules.
					Task.Factory.ExecuteOnUIContext(() =>
					{
						this.FireEvent(this.Updated, new AsyncEventWithDataArgs<IList<RecordingSchedule>>(new List<RecordingSchedule>()));
						this.FireEvent(this.Completed, new AsyncEventWithNoDataArgs());
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
			}
		}

		/// <summary>
		/// Getのキャンセル
		/// </summary>
		public void CancelGetAsync()
		{
			if (this.device.IsScheduleSupport)
			{
				if (this.IsGetting)
				{
					// Passes the CancellationTokenSource kept in getHandle to the get agent and
					// clears the flag at once, so IsGetting turns false before the background task
					// finishes; a UI callback that still arrives later raises its events and
					// clears getHandle again.
					this.getAgent.Cancel(this.getHandle);
					this.getHandle = null;
				}
			}
		}


		/// <summary>
		/// Deleteの非同期処理
		/// 完了通知はEventにて登録されたもの全てに通知する。MainThread尚。
		/// </summary>
		public object DeleteAsync(ReservedInfoDeleteRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] DeleteAsync()", device.FriendlyName))
			{
				// The CancellationTokenSource returned at the end is the caller's handle for this
				// call; the result always arrives through Deleted, on the UI context.
				var handle = new CancellationTokenSource();
                if (this.device.IsScheduleSupport)
				{
					handle = new CancellationTokenSource();
					Task.Run(() =>
					{
						using (var ___trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] DeleteAsync() - Run", device.FriendlyName))
						{
							OBRINIXUtil.SetCurrentThreadCultureInfo();
							// Web予約が使えた場合は予約情報削除処理
							AsyncEventWithDataArgs<ReservedInfoDeleteResponse> e = this.deleteSync(request);
							// deleteSync catches its own exceptions, so Deleted is raised for both
							// success and failure, with failures reported in Error.
							Task.Factory.ExecuteOnUIContext(() =>
							{
								// 取得完了通知Event呼び出し
								using (var ____trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] DeleteAsync() - UIContext", device.FriendlyName))
								{
									this.FireEvent(this.Deleted, e);
									____trace.Result();
								}
							}, System.Windows.Threading.DispatcherPriority.Background);
							___trace.Result();
						}
					});
				}
				else
				{
					handle = new CancellationTokenSource();
					Task.Factory.ExecuteOnUIContext(() =>
					{
						// Unsupported devices still get a Deleted event, carrying
						// NotSupportedException and no data.
						this.FireEvent(this.Deleted, new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(null, new NotSupportedException()));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
				return handle;
			}
		}

		/// <summary>
		/// Deleteのキャンセル
		/// </summary>
		/// <param name="handle">キャンセル対象のHandle</param>
		public void CancelDeleteAsync(object handle)
		{
            // On a device without schedule support no request was sent, so there is nothing to
            // cancel.
            if (this.device.IsScheduleSupport)
			{
				this.deleteAgent.Cancel(handle);
			}
		}

		/// <summary>
		/// Createの非同期処理
		/// </summary>
		public object CreateAsync(ReservedInfoCreateRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] CreateAsync()", device.FriendlyName))
			{
				object handle = null;
                if (this.device.IsScheduleSupport)
				{
                    if (device.ObrinixDeviceType == DeviceType.DIXIM_NET)
					{
						// The OR sets bit 0x20000 on the caller's request object and leaves its
						// other bits unchanged, so sending the same request twice sets the bit
						// only once.
						request.creatorId |= 0x20000;
					}
					// The result comes back through createAgent.Completed, which Setup routes to
					// ProcessReservedInfoCreateResponse and on to Created.
					handle = this.createAgent.ProcessAsync(request, null);
				}
				else
				{
					// Without support, the new CancellationTokenSource serves only as a handle,
					// and Created reports NotSupportedException.
					handle = new CancellationTokenSource();
					Task.Factory.ExecuteOnUIContext(() =>
					{
						this.FireEvent(this.Created, new AsyncEventWithDataArgs<ReservedInfoCreateResponse>(null, new NotSupportedException()));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
				return handle;
			}
		}

		/// <summary>
		/// Createのキャンセル
		/// </summary>
		/// <param name="handle">キャンセル対象のHandle</param>
		public void CancelCreateAsync(object handle)
		{
            if (this.device.IsScheduleSupport)
			{
				this.createAgent.Cancel(handle);
			}
		}

		/// <summary>
		/// Modifyの非同期処理
		/// </summary>
		public object ModifyAsync(ReservedInfoUpdateRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] ModifyAsync()", device.FriendlyName))
			{
				object handle = null;
                if (this.device.IsScheduleSupport)
				{
					// request.id goes as the second argument; ProcessReservedInfoUpdateResponse
					// reads it back from e.AppData into the response id.
					handle = this.modifyAgent.ProcessAsync(request, request.id);
				}
				else
				{
					handle = new CancellationTokenSource();
					Task.Factory.ExecuteOnUIContext(() =>
					{
						this.FireEvent(this.Modified, new AsyncEventWithDataArgs<ReservedInfoUpdateResponse>(null, new NotSupportedException()));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
				return handle;
			}
		}

		/// <summary>
		/// Modifyのキャンセル
		/// </summary>
		/// <param name="handle">キャンセル対象のHandle</param>
		public void CancelModifyAsync(object handle)
		{
            if (this.device.IsScheduleSupport)
			{
				this.modifyAgent.Cancel(handle);
			}
		}

		/// <summary>
		/// コンフリクト情報の非同期取得
		/// </summary>
		public object GetConflictAsync(ConflictListGetRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetConflictAsync()", device.FriendlyName))
			{
				object handle = null;
                if (this.device.IsScheduleSupport)
				{
					// Answered through conflictAgent.Completed and ProcessConflictListGetResponse
					// as ConflictRetrieved.
					handle = this.conflictAgent.ProcessAsync(request, null);
				}
				else
				{
					handle = new CancellationTokenSource();
					Task.Factory.ExecuteOnUIContext(() =>
					{
						this.FireEvent(this.ConflictRetrieved, new AsyncEventWithDataArgs<ConflictListGetResponse>(null, new NotSupportedException()));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
				return handle;
			}
		}

		/// <summary>
		/// コンフリクト情報取得のキャンセル
		/// </summary>
		/// <param name="handle">キャンセル対象のHandle</param>
		public void CancelGetConflictAsync(object handle)
		{
            if (this.device.IsScheduleSupport)
			{
				this.conflictAgent.Cancel(handle);
			}
		}

		/// <summary>
		/// ビットレート情報の非同期取得
		/// </summary>
		public object GetBitrateAsync(ReservedInfoBitrateGetRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetBitrateAsync()", device.FriendlyName))
			{
				object handle = null;
                // Bitrate requests depend on device type rather than schedule support: only
                // DIXIM_NET asks the device, and its answer is passed on through BitrateRetrieved
                // without being stored in the table used for size estimates.
                if (this.device.ObrinixDeviceType == DeviceType.DIXIM_NET)
				{
					handle = this.bitrateAgent.ProcessAsync(request, null);
				}
				else
				{
					handle = new CancellationTokenSource();
					Task.Factory.ExecuteOnUIContext(() =>
					{
						// Other device types receive the local table, which the constructor set to
						// an empty response.
						this.FireEvent(this.BitrateRetrieved, new AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>(bitrateTable));
					}, System.Windows.Threading.DispatcherPriority.Background);
				}
				__trace.Result();
				return handle;
			}
		}

		/// <summary>
		/// ビットレート情報の非同期取得のキャンセル
		/// </summary>
		/// <param name="handle">キャンセル対象のHandle</param>
		public void CancelGetBitrateAsync(object handle)
		{
            // Mirrors GetBitrateAsync: only DIXIM_NET handles belong to bitrateAgent.
            if (this.device.ObrinixDeviceType == DeviceType.DIXIM_NET)
			{
				this.bitrateAgent.Cancel(handle);
			}
		}

		/// <summary>
		/// 予約録画一覧取得
		/// </summary>
		/// <returns></returns>
		public AsyncEventWithDataArgs<IList<RecordingSchedule>> GetWebRecordingScheduleList()
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetWebRecordingScheduleList()", this.device.FriendlyName))
			{
				// Runs the listing on the caller's thread, without the IsScheduleSupport check or
				// the getHandle tracking that GetAsync applies.
				var e = this.getWebRecordingScheduleList();
				__trace.Result();
				return e;
			}
		}

		/// <summary>
		/// Web予約の削除処理
		/// </summary>
		public AsyncEventWithDataArgs<ReservedInfoDeleteResponse> Delete(ReservedInfoDeleteRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] Delete()", device.FriendlyName))
			{
				// Synchronous counterpart of DeleteAsync, also without the IsScheduleSupport
				// check; errors come back in Error instead of being thrown.
				var e = this.deleteSync(request);
				__trace.Result();
				return e;
			}
		}

		/// <summary>
		/// 新規インスタンス生成処理
		/// </summary>
		private void Setup()
		{
			// Each handler forwards the agent's untyped result to a Process*Response method, which
			// casts it and raises the typed event; these subscriptions are made once, from the
			// constructor, and are not removed anywhere in this class.
			this.createAgent.Completed += (s, e) =>
			{
				this.ProcessReservedInfoCreateResponse(e);
			};
			this.modifyAgent.Completed += (s, e) =>
			{
				this.ProcessReservedInfoUpdateResponse(e);
			};
			this.conflictAgent.Completed += (s, e) =>
			{
				this.ProcessConflictListGetResponse(e);
			};
			this.bitrateAgent.Completed += (s, e) =>
			{
				this.ProcessReservedInfoBitrateGetResponse(e);
			};
		}

		/// <summary>
		/// 予約情報削除処理
		/// </summary>
		/// <param name="request">Web予約情報削除リクエスト</param>
		/// <returns>Web予約情報削除レスポンス</returns>
		private AsyncEventWithDataArgs<ReservedInfoDeleteResponse> deleteSync(ReservedInfoDeleteRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] deleteSync()", device.FriendlyName))
			{
				ReservedInfoDeleteResponse resp = null;
				System.Exception err = null;
				Object obj = null;
				object userState = null;
				try
				{
					// request.id is passed along and read back from AppData to fill resp.id, so
					// the response names the schedule that was deleted.
					AsyncEventWithDataArgs<object> eObj = deleteAgent.Process(request, request.id) as AsyncEventWithDataArgs<object>;

					// Error, user state and AppData are copied even on failure, so the returned
					// result still carries them.
					err = eObj.Error;
					userState = eObj.UserState;
					obj = eObj.AppData;
					if (eObj.Error == null && eObj.Data != null)
					{
						resp = eObj.Data as ReservedInfoDeleteResponse;
						resp.id = (string)eObj.AppData;
						LogUtil.WriteInfo("ReservedInfoDeleteResponse : errorcode = " + resp.errorcode.ToString());
					}
				}
				catch (Exception ex)
				{
					// Any exception, including one caused by a result that is not
					// AsyncEventWithDataArgs<object>, ends here and is returned as Error rather
					// than thrown.
					__trace.Error(ex);
					err = ex;
				}
				__trace.Result();
				// Cancelled is always false in the result.
				return new AsyncEventWithDataArgs<ReservedInfoDeleteResponse>(resp, err, false, userState, obj);
			}
		}

		/// <summary>
		/// The returned list is never null; it stays empty when the request throws or the response
		/// holds no items.
		/// </summary>
		private AsyncEventWithDataArgs<IList<RecordingSchedule>> getWebRecordingScheduleList()
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] getWebRecordingScheduleList()", iDevice.Properties.Name))
			{
				System.Exception error = null;
				object userState = null;
				object appData = null;
				List<RecordingSchedule> list = new List<RecordingSchedule>();
				try
				{
					var token = default(string);
					// Only OBRINIX_STB sends the stored token. Other devices send null. If the
					// token file is missing, the STB request goes out with a null token too.
					if (iDevice.Properties.DeviceType == DeviceType.OBRINIX_STB)
					{
						// 取得実行前にトークン取得
						token = this.getToken();
					}

					// 取得実行
					var e = this.getAgent.Process(new ReservedListGetRequest(0, 0, 0, 0, 0, 1, 0, token), null) as AsyncEventWithDataArgs<object>;

					// Transport error, user state and AppData pass through unchanged; a missing or
					// differently typed Data leaves resp null and the list empty.
					error = e.Error;
					userState = e.UserState;
					appData = e.AppData;
					var resp = e.Data as ReservedListGetResponse;

					// For OBRINIX_STB only, a response error code other than Succeeded replaces
					// the transport result with a StbScheduleException carrying that code; the
					// items below are still copied into the list.
					if (resp != null && resp.errorcode != (uint)StbScheduleErrorNo.Succeeded && iDevice.Properties.DeviceType == DeviceType.OBRINIX_STB)
					{
						error = new StbScheduleException(resp.errorcode);
					}

					if (resp != null && resp.item != null && 0 < resp.item.Length)
					{
						// 値未設定項目のアイコンなどを埋める
						resp.item.ExecuteForEach((rs) =>
						{
							// Each item is marked active and stamped with this agent's UDN, the
							// device type and a size estimate from the current bitrate table.
							rs.IsActive = true;
							rs.DeviceId = deviceUdn;
							rs.deviceType = device.ObrinixDeviceType;
							rs.estimatedSize = this.CalculateEstimatedSize(device.ObrinixDeviceType, rs);
						});
						list.AddRange(resp.item);
					}
				}
				catch (Exception e)
				{
					__trace.Error(e);
					// The exception is returned as Error instead of being thrown, so GetAsync
					// still raises Completed.
					error = e;
				}

				__trace.Result();
				return new AsyncEventWithDataArgs<IList<RecordingSchedule>>(list, error, false, userState, appData);
			}
		}

		/// <summary>
		/// ビットレート情報取得時のイベント処理
		/// </summary>
		/// <param name="e"></param>
		private void ProcessReservedInfoBitrateGetResponse(AsyncEventWithDataArgs<object> e)
		{
			// Only a result whose Data is exactly ReservedInfoBitrateGetResponse, not a subclass,
			// raises BitrateRetrieved with data; an error raises it with null data; a result with
			// neither raises no event at all. FireEvent is called directly here, without the
			// UI-context dispatch used by GetAsync and DeleteAsync.
			if (e.Error == null)
			{
				if (e.Data != null && e.Data.GetType() == typeof(ReservedInfoBitrateGetResponse))
				{
					LogUtil.WriteInfo("ReservedInfoUpdateResponse : errorcode = " + (e.Data as ReservedInfoBitrateGetResponse).errorcode.ToString());
					this.FireEvent(this.BitrateRetrieved, new AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>(e.Data as ReservedInfoBitrateGetResponse, null, false, e.UserState));
				}
				else
				{
					// エラーもレスポンスもない場合は何もしない
				}
			}
			else
			{
				this.FireEvent(this.BitrateRetrieved, new AsyncEventWithDataArgs<ReservedInfoBitrateGetResponse>(null, e.Error, false, e.UserState));
			}
		}

		/// <summary>
		/// コンフリクト一覧取得時のイベント処理
		/// </summary>
		/// <param name="e"></param>
		private void ProcessConflictListGetResponse(AsyncEventWithDataArgs<object> e)
		{
			// Same three-way handling as the bitrate response: typed data, error with null data,
			// or no event at all.
			if (e.Error == null)
			{
				if (e.Data != null && e.Data.GetType() == typeof(ConflictListGetResponse))
				{
					LogUtil.WriteInfo("ReservedInfoUpdateResponse : errorcode = " + (e.Data as ConflictListGetResponse).errorcode.ToString());
					this.FireEvent(this.ConflictRetrieved, new AsyncEventWithDataArgs<ConflictListGetResponse>(e.Data as ConflictListGetResponse, null, false, e.UserState));
				}
				else
				{
					// エラーもレスポンスもない場合は何もしない
				}
			}
			else
			{
				this.FireEvent(this.ConflictRetrieved, new AsyncEventWithDataArgs<ConflictListGetResponse>(null, e.Error, false, e.UserState));
			}
		}

		/// <summary>
		/// 予約情報更新時のイベント処理
		/// </summary>
		/// <param name="e"></param>
		private void ProcessReservedInfoUpdateResponse(AsyncEventWithDataArgs<object> e)
		{
			if (e.Error == null)
			{
				if (e.Data != null && e.Data.GetType() == typeof(ReservedInfoUpdateResponse))
				{
					var resp = e.Data as ReservedInfoUpdateResponse;
					// Restores the id sent as the second argument of ModifyAsync; the cast throws
					// if AppData holds a non-string object.
					resp.id = (string)e.AppData;
					LogUtil.WriteInfo("ReservedInfoUpdateResponse : errorcode = " + resp.errorcode.ToString());
					this.FireEvent(this.Modified, new AsyncEventWithDataArgs<ReservedInfoUpdateResponse>(resp, null, false, e.UserState));
				}
				else
				{
					// エラーもレスポンスもない場合は何もしない
				}
			}
			else
			{
				this.FireEvent(this.Modified, new AsyncEventWithDataArgs<ReservedInfoUpdateResponse>(null, e.Error, false, e.UserState));
			}
		}

		/// <summary>
		/// 予約情報作成時のイベント処理
		/// </summary>
		/// <param name="e"></param>
		private void ProcessReservedInfoCreateResponse(AsyncEventWithDataArgs<object> e)
		{
			if (e.Error == null)
			{
				// Create responses keep the id the device returned; nothing is copied from
				// AppData, since CreateAsync passes null.
				if (e.Data != null && e.Data.GetType() == typeof(ReservedInfoCreateResponse))
				{
					LogUtil.WriteInfo("ReservedInfoCreateResponse : id = " + (e.Data as ReservedInfoCreateResponse).id);
					this.FireEvent(this.Created, new AsyncEventWithDataArgs<ReservedInfoCreateResponse>(e.Data as ReservedInfoCreateResponse, null, false, e.UserState));
				}
				else
				{
					// エラーもレスポンスもない場合は何もしない
				}
			}
			else
			{
				this.FireEvent(this.Created, new AsyncEventWithDataArgs<ReservedInfoCreateResponse>(null, e.Error, false, e.UserState));
			}
		}

		private int CalculateEstimatedSize(DeviceType deviceType, RecordingSchedule item)
		{
			// The bitrate that SpecifyBitrate picks from the table by broadcasting type, component
			// type and quality is multiplied by the duration; for example, a rate of 100 and a
			// duration of 60 give 6000.
			return OBRINIXUtil.SpecifyBitrate(deviceType, this.bitrateTable, (BroadcastingType)item.broadcastingType, item.componentType, item.quality) * item.duration;
		}

		/// <summary>
		/// コンフリクト情報の非同期取得
		/// </summary>
		public AsyncEventWithDataArgs<ConflictListGetResponse> GetConflict(ConflictListGetRequest request)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] GetConflict()", device.FriendlyName))
			{
				AsyncEventWithDataArgs<ConflictListGetResponse> e = null;
                if (this.device.IsScheduleSupport)
				{
					// Blocks on conflictAgent.Process; Data that is not a ConflictListGetResponse
					// gives null data, while the transport error passes through unchanged.
					var eObj = this.conflictAgent.Process(request, null) as AsyncEventWithDataArgs<object>;
					var resp = eObj.Data as ConflictListGetResponse;
					e = new AsyncEventWithDataArgs<ConflictListGetResponse>(resp, eObj.Error, eObj.Cancelled, eObj.UserState, eObj.AppData);
				}
				else
				{
					e = new AsyncEventWithDataArgs<ConflictListGetResponse>(null, new NotSupportedException());
				}
				__trace.Result();
				return e;
			}
		}

		/// <summary>
		/// (Hybrid STB) 予約・録画用トークンを取得します
		/// </summary>
		public string GetStbToken()
		{
			using (var __trace = new MethodInOut("[{0}][RecordingScheduleService] GetStbToken()", iDevice.Properties.Name))
			{
				string token = this.getToken();
				// The token is masked in the trace unless it is null or empty, in which case that
				// value is logged as is.
				__trace.Result(string.IsNullOrEmpty(token) ? token : "***");
				return token;
			}
		}

		/// <summary>
		/// STBのWs予約トークンを取得します
		/// </summary>
		/// <param name="macaddr">NetMAU004 (12桁、半角英数大文字) / MACアドレス</param>
		/// <param name="bban">BBAN#BSL001 (10桁、半角英数大文字) チューナーの個体識別子。</param>
		/// <param name="e_code">6桁の半角数字。EPGダウンロード時に受信する。</param>
		/// <param name="token">32桁で固定の半角数字小文字どチューナーで、予約、録画を実行する際にパラメータとして格納する情報になります。</param>
		/// <returns>エラーコード</returns>
		public StbScheduleErrorNo GetStbToken(string macaddr, string bban, string e_code, out string token)
		{
			using (var __trace = new MethodInOut("[{0}][RecordingScheduleService] GetStbToken({1}, {2}, {3})", iDevice.Properties.Name, macaddr, bban, e_code))
			{
				var __ret = StbScheduleErrorNo.Unknown;
				token = null;
				// A fresh pass-through agent from iDevice sends the login request; on a transport
				// error the response is never read, and the method returns Unknown with a null
				// token.
				var c = iDevice.CreatePassThroughAgent().Process(new ReservedInfoLoginStbRequest(bban, e_code, macaddr), null) as AsyncEventWithDataArgs<object>;
				if (c.Error == null)
				{
					var response = (ReservedInfoLoginStbResponse)c.Data;

					if (response.errorcode == 0)
					{
						// A zero error code with a token that is missing or not exactly 32
						// characters counts as Unknown, and nothing is saved.
						if (response.token != null && response.token.Length == 32)
						{
							token = response.token;
							// saveToken logs and swallows write failures, so Succeeded is returned
							// even if the file was not written.
							this.saveToken(token);   // ファイルへ保存
							__ret = StbScheduleErrorNo.Succeeded;
						}
						else
						{
							__ret = StbScheduleErrorNo.Unknown;
						}
					}
					else
					{
						try
						{
							// A nonzero code is returned as the matching StbScheduleErrorNo value.
							__ret = (StbScheduleErrorNo)response.errorcode;
						}
						catch (Exception e)
						{
							__trace.Error(e, string.Format("response.errorcode={0}", response.errorcode));
						}
					}
				}

				__trace.Result();
				return __ret;
			}
		}

		/// <summary>
		/// Ws予約のトークン保存ファイルのパス
		/// </summary>
		private string tokenFilePath
		{
			get
			{
				// Built by concatenation with backslashes: data directory, Devices, the device's
				// Udn, then t.dat; this uses device.Udn rather than the deviceUdn passed to the
				// constructor.
				return ApplicationInformation.DataDirectoryPath + @"\Devices\" + device.Udn + @"\" + tokenFileName;
			}
		}

		/// <summary>
		/// Ws予約のトークンファイルを読み込む
		/// </summary>
		/// <returns>トークン(なければnull)</returns>
		private string getToken()
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] getToken()", device.FriendlyName))
			{
				string value = null;
				// The lock keeps reads on this instance from overlapping saveToken writes.
				lock (this.tokenFileLockObj)
				{
					try
					{
						// Only the first line is used; a missing file or directory, or any read
						// error, is logged and gives null, and so does an empty file.
						var text = File.ReadAllLines(this.tokenFilePath);
						if (text != null && 0 < text.Length)
						{
							value = text[0];
						}
					}
					catch (Exception e)
					{
						__trace.Error(e);
					}
				}
				__trace.Result();
				return value;
			}
		}

		/// <summary>
		/// Ws予約のトークンファイルに保存する
		/// </summary>
		/// <param name="token">トークン</param>
		private void saveToken(string token)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] saveToken({1})", device.FriendlyName, "***"))
			{
				lock (this.tokenFileLockObj)
				{
					try
					{
						// Overwrites the whole file with the token; a missing Devices directory
						// for this UDN makes this throw, and the exception is logged and
						// swallowed.
						File.WriteAllText(this.tokenFilePath, token, Encoding.UTF8);
					}
					catch (Exception e)
					{
						__trace.Error(e);
					}
				}
				__trace.Result();
			}
		}

		/// <summary>
		/// Ws予約の「接続チェック」API
		/// </summary>
		/// <returns></returns>
		public StbScheduleErrorNo CheckStbLink()
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] CheckStbLink()", device.FriendlyName))
			{
				// Without a stored token no request is sent, and NoToken is returned.
				var __ret = StbScheduleErrorNo.NoToken;
				string token = this.getToken();
				if (string.IsNullOrEmpty(token))
				{
					__trace.Info("skip! (no token)");
				}
				else
				{
					__ret = this.checkStbLink(token);
				}

				__trace.Result(__ret.ToString());
				return __ret;
			}
		}

		/// <summary>
		/// Ws予約の「接続チェック」API
		/// </summary>
		/// <param name="token">トークン</param>
		/// <returns></returns>
		private StbScheduleErrorNo checkStbLink(string token)
		{
			using (var __trace = new MethodInOut("[{0}][WebRecordingScheduleAgent] checkStbLink({1})", device.FriendlyName, "***"))
			{
				var __ret = StbScheduleErrorNo.Succeeded;
				// The lock serializes callers, so at most one link check request is outstanding
				// per instance, and a caller that waited sees checkedStbLink already set by the
				// first success.
				lock (this.syncCheckStbLink)
				{
					// After one success every later call returns Succeeded without contacting the
					// device; the flag is not reset anywhere in this class.
					if (this.checkedStbLink)
					{
						__trace.Info("skip! (already checked)");
					}
					else
					{
						var c = iDevice.CreatePassThroughAgent().Process(new ReservedInfoCheckLinkStbRequest(token), null) as AsyncEventWithDataArgs<object>;
						if (c.Error == null)
						{
							var response = (ReservedInfoCheckLinkStbResponse)c.Data;
							if (response.errorcode == 0)
							{
								this.checkedStbLink = true;
								__ret = StbScheduleErrorNo.Succeeded;
							}
							else
							{
								try
								{
									// A nonzero code is returned as its StbScheduleErrorNo value,
									// and the flag stays false, so the next call checks again.
									__ret = (StbScheduleErrorNo)response.errorcode;
								}
								catch (Exception e)
								{
									__trace.Error(e, string.Format("response.errorcode={0}", response.errorcode));
								}
							}
						}
					}
				}
				__trace.Result(__ret.ToString());
				return __ret;
			}
		}

		#endregion
	}
}
