/*
 * Keeps a device's fail records in step with what its agent fetches and what its cache stores, and
 * shows them through a read-only collection plus events. The constructor hooks handlers onto the
 * agent and cache-agent events; Initialize starts a single cache load, whose Loaded handler merges
 * entries into the list. UpdateAsync marks every entry inactive and starts a fetch. Each Updated
 * batch merges entries back as active and saves the cache when it has no error, and Completed
 * either drops entries still inactive or reactivates them all. Titles at or above the parental age
 * limit are masked, and the unmasked text is kept in orgTitle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
	internal sealed class FailRecordingService : EventRaiserBase, IFailRecordingService
	{
		private static ILogger logger = LoggerManager.Create(LoggerConfig.BusinessDeviceManagement);

		private IDevice iDevice;
		private IFailRecordingAgent agent;
		private ObservableCollection<FailRecord> titles;
		private ReadOnlyObservableCollection<FailRecord> readOnlyTitles;

		/// <summary>
		/// Set on the first Initialize call, so the cache load starts only once, even if that load
		/// later fails.
		/// </summary>
		private bool isInitialized;

		public FailRecordingService(IDevice iDevice)
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] ctor({0})", 
                                                    iDevice.Properties.Name))
			{
				this.iDevice = iDevice;
				this.agent = iDevice.FailRecordingAgent;

				titles = new ObservableCollection<FailRecord>();
				// Wraps the same titles instance, so holders of Items see every add, remove and
				// in-place update made here.
				readOnlyTitles = new ReadOnlyObservableCollection<FailRecord>(titles);

				PrepareEventHandler();

				m.Result("");
			}
		}

		public bool IsInitialized
		{
			get { return isInitialized; }
		}

		public void Initialize()
		{
			if (!IsInitialized)
			{
				isInitialized = true;
				LoadCacheAsync();
			}
		}

		public event EventHandler<AsyncEventWithDataArgs<IList<FailRecord>>> Loaded;
		public event EventHandler<AsyncEventWithDataArgs<IList<FailRecord>>> Updated;
		public event EventHandler<AsyncEventWithNoDataArgs> Completed;
		public event EventHandler<AsyncEventWithDataArgs<RecNgListDeleteResponse>> Deleted;

		public bool IsUpdating
		{
			// Reads the agent's fetch state directly; nothing is tracked in this class.
			get { return agent.IsGetting; }
		}

		public ReadOnlyObservableCollection<FailRecord> Items
		{
			get { return readOnlyTitles; }
		}

		public void UpdateAsync(bool forceUpdate = false)
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] UpdateAsync()", 
                                                    iDevice.Properties.Name))
			{
				// キャッシュに関係なく更新する
				PrepareUpdateTitle();
				// Runs after PrepareUpdateTitle, so entries are already inactive and listeners
				// have had the reset event before any fetched batch arrives.
				agent.GetAsync();

				m.Result("");
			}
		}

		public void CancelUpdateAsync()
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] CancelUpdateAsync()",
                                                    iDevice.Properties.Name))
			{
				agent.CancelGetAsync();

				m.Result("");
			}
		}

		public object DeleteAsync(RecNgListDeleteRequest request)
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] DeleteAsync({1})",
                                                    iDevice.Properties.Name, request.id))
			{
				// The returned handle is what CancelDeleteAsync needs to cancel this request.
				object ret = agent.DeleteAsync(request);

				m.Result("");

				return ret;
			}
		}

		public void CancelDeleteAsync(object handle)
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] CancelDeleteAsync()", iDevice.Properties.Name))
			{
				agent.CancelDeleteAsync(handle);

				m.Result("");
			}
		}


		#region 制約のあるメソッド（呼び出してはいけないメソッド）

		/* EventHandler */
		private void PrepareEventHandler()
		{
			agent.Updated += (s, e) =>
			{
				// Merges as a fetch rather than a cache load, so ids already in the list keep
				// their stored orgTitle.
				IList<FailRecord> updatedTitles = this.Update(e.Data, false);
				this.OnUpdatedRaised(new AsyncEventWithDataArgs<IList<FailRecord>>(updatedTitles, e.Error, e.Cancelled, e.UserState));

				// Only Error is checked, so a batch that is flagged Cancelled but has no error is
				// still saved.
				if (e.Error == null)
				{
					// キャッシュに保存
					SaveCacheAsync();
				}
			};

			agent.Completed += (s, e) =>
			{
				if (e.Error == null && !e.Cancelled)
				{
					this.RemoveDisableTitles();
				}
				else
				{
					// On error or cancel all entries are restored to active, so nothing is lost and
					// no entry stays marked stale.
					this.enableTitles();
				}
				// Raised after removal or reactivation, so Completed listeners see the final list.
				this.OnUpdatedCompletedRaised(e);
			};

			agent.Deleted += (s, e) =>
			{
				this.OnTitleDeletedRaised(e);
			};

			{
				agent.CacheAgent.Loaded += (s, e) =>
				{
					// Cache entries were saved with their unmasked title, so here orgTitle is
					// taken from the incoming title.
					IList<FailRecord> updatedTitles = this.Update(e.Data, true);
					this.OnLoadedRaised(new AsyncEventWithDataArgs<IList<FailRecord>>(updatedTitles, e.Error, e.Cancelled, e.UserState));
				};
				// 保存完了通知にて何もしていら
				agent.CacheAgent.Saved += (s, e) =>
				{
				};
			}
		}

		/* この関数は、UpdateTitleAsyncでのみ呼ばれる */
		private void PrepareUpdateTitle()
		{
			// Marks every entry stale; entries the device still reports are made active again in
			// Update, and the rest are dropped when the fetch completes without error or cancel.
			this.DisableTitles();

			// An Updated event with null data marks the start of a refresh, ahead of any real
			// batch.
			OnUpdatedRaised(new AsyncEventWithDataArgs<IList<FailRecord>>(null));
		}

		private void OnUpdatedRaised(AsyncEventWithDataArgs<IList<FailRecord>> e)
		{
			FireEvent(Updated, e);
		}

		/* この関数は、event EventHandlerの中でのみ呼ばれる */
		private void OnLoadedRaised(AsyncEventWithDataArgs<IList<FailRecord>> e)
		{
			FireEvent(Loaded, e);
		}

		/* この関数は、event EventHandlerの中でのみ呼ばれる */
		private void OnUpdatedCompletedRaised(AsyncEventWithNoDataArgs e)
		{
			FireEvent(Completed, e);
		}

		/* この関数は、event EventHandlerの中でのみ呼ばれる */
		private void OnTitleDeletedRaised(AsyncEventWithDataArgs<RecNgListDeleteResponse> e)
		{
			FireEvent(Deleted, e);
		}

		/* この関数は、event EventHandlerのupdated以外で呼ばれる */
		private void enableTitles()
		{
			titles.ExecuteForEach(t => t.IsActive = true);
		}

		/* この関数は、UpdateTitle以外で呼ばれる */
		private void DisableTitles()
		{
			titles.ExecuteForEach(t => t.IsActive = false);
		}

		private void RemoveDisableTitles()
		{
			// Entries still inactive are those the finished fetch did not report again.
			IEnumerable<FailRecord> disableTitles = titles.FindMatchedAll(r => !r.IsActive);
			disableTitles.ExecuteForEach(r => titles.Remove(r));
		}

		#endregion 制約のあるメソッド（呼び出してはいけないメソッド）


		/* キャッシュに保存するために新規リストを作成して返す。
		   titlesを更新して返す。 */
		private IList<FailRecord> Update(IList<FailRecord> newTitles, bool fromCache)
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] Update({1}, {2})", iDevice.Properties.Name,
			                                       newTitles == null ? "null" : string.Format("newTitles.Count={0}", newTitles.Count),
			                                       fromCache))
			{
				//キャッシュに保存するために新規リストを作成する。（持っているリストをそのまま渡すと保存完了前に解放される可能性があるため）
				int limitAge = OBRINIXUtil.LimitAgeEnabled ? OBRINIXUtil.LimitAge : 0;
				m.Info("limitAge={0}", limitAge);
				List<FailRecord> updatedTitles = new List<FailRecord>();
				if (newTitles != null)
				{
					foreach (var newItem in newTitles)
					{
						newItem.IsActive = true;
						m.Info("[{0}] ngID={1}, parentalRate={2}, {3}", newItem.id, newItem.ngID, newItem.parentalRate, newItem.title);
						// Matches by id. A known entry is updated in place, so references to it
						// stay valid, and an unknown id is appended.
						FailRecord rlt = titles.FindMatched(t => t.id == newItem.id);
						if (fromCache)
						{
							newItem.orgTitle = newItem.title;
						}
						else
						{
							// From a fetch, a known id keeps its earlier orgTitle and a new id
							// takes the incoming title as its original.
							newItem.orgTitle = (rlt != null) ? rlt.orgTitle : newItem.title;
						}
						if (0 < limitAge && limitAge <= newItem.parentalRate)
						{
							newItem.title = "視聴年齢制限番組";
						}
						else
						{
							newItem.title = newItem.orgTitle;
						}
						if (rlt != null)
						{
							// The returned list holds the collection's own instance, not the
							// incoming one.
							rlt.Update(newItem);
							updatedTitles.Add(rlt);
						}
						else
						{
							titles.Add(newItem);
							updatedTitles.Add(newItem);
						}
					}
				}
				m.Result(string.Format("updatedTitles.Count={0}", updatedTitles.Count));
				return updatedTitles;
			}
		}

		#region 制約のあるメソッド (updateの中で呼ばれるメソッド)

		/* 読込開始 */
		private void LoadCacheAsync()
		{
			agent.CacheAgent.LoadAsync();
		}

		/* 保存開始 */
		private void SaveCacheAsync()
		{
			using (MethodInOut m = new MethodInOut("[{0}][FailRecordingService] SaveCacheAsync()", iDevice.Properties.Name))
			{
				try
				{
					List<FailRecord> updatedTitles = new List<FailRecord>();
					FailRecord tTitle;
					// Copies each item and writes orgTitle back into title, so the cache stores
					// unmasked titles in a list separate from the live collection.
					foreach (var item in Items)
					{
						tTitle = new FailRecord();
						tTitle.Update(item);
						tTitle.title = item.orgTitle;
						updatedTitles.Add(tTitle);
					}
					agent.CacheAgent.SaveAsync(updatedTitles);
				}
				catch (System.Exception ex)
				{
					// Errors are only logged and are not rethrown to the event handler that called
					// this.
					m.Error(ex, null);
				}
				m.Result("");
			}
		}
		#endregion 制約のあるメソッド (updateの中で呼ばれるメソッド)
	}
}
