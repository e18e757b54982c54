/*
 * Sends validity-period renewals and near-expiry queries to the title service of the first local
 * device in the shared device manager. One instance, created on the first GetInstance call, raises
 * the title service's completion again as its own UpdateValidPeriodAsyncCompleted event. If the
 * device manager, a local device or its title service is missing, the update methods still raise
 * that event with null arguments, and the query returns an empty collection. Callers therefore get
 * an answer on every path without checking that chain themselves.
 */
using System;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 有効期限更新のマネージャクラス
    /// </summary>
    public class ObrinixValidPeridManager
    {
        /// <summary>
        /// ObrinixValidPeriodManagerのインスタンス
        /// </summary>
        private static ObrinixValidPeridManager _Instance;

        /// <summary>
        /// ObrinixValidPeriodManagerのインスタンスを取得する
        /// </summary>
        public static ObrinixValidPeridManager GetInstance()
        {
            // Created on the first call, and later calls return the same object, so every
            // subscriber to UpdateValidPeriodAsyncCompleted listens on one shared instance.
            if (_Instance == null)
                _Instance = new ObrinixValidPeridManager();
            return _Instance;
        }
        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private ObrinixValidPeridManager()
        {

        }

        /// <summary>
        /// 有効期限更新完了イベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Record>> UpdateValidPeriodAsyncCompleted;

        /// <summary>
        /// 有効期限を更新する
        /// </summary>
        public void UpdateValidPeriod(Record record)
        {
            // The conditional expression reads record.title only when record is non-null, so
            // logging cannot fail before the null check below.
            using var method_in = new MethodInOut(
                "[223507][ObrinixValidPeriodManager] UpdateValidPeriod({0})",
                    null == record ? "null" : record.title);
            // A null record ends the call at once, but subscribers are still told, with null event
            // arguments, so a handler must accept a null e.
            if (null == record)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                method_in.Result("root (null == record)");
                return;
            }
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == dm)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                method_in.Result("root (null == dm)");
                return;
            }

            DeviceService ds = null;
            // Only records on a local device are renewed. For any other device type, or when no
            // local device is registered, ds stays null and the next branch reports completion
            // with null arguments. Count is tested first because First throws on an empty
            // sequence.
            if (record.deviceType == DeviceType.LocalDevice && 0 < dm.LocalDeviceCollection.Count)
            {
                ds = dm.LocalDeviceCollection.First();
            }
            if (null == ds)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                method_in.Result("root (null == ds)");
                return;
            }
            var ts = ds.TitleService;
            if (null == ts)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                method_in.Result("root (null == TitleService)");
                return;
            }

            // Declared as null before it is assigned, so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler<AsyncEventWithDataArgs<Record>> handle = null;
            handle = (s, e) =>
            {
                using var method_in1 = new MethodInOut("[223507][ObrinixValidPeriodManager] UpdateValidPeriod({0}) - ts.UpdateValidPeriodAsyncCompleted",
                    record.title);
                // The handler removes itself on the first completion it receives, so each call
                // forwards one completion and handlers do not build up on the title service over
                // repeated calls.
                ts.UpdateValidPeriodAsyncCompleted -= handle;
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in1.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, e);
                }
                method_in1.Result("");
            };
            // Subscribed before the request starts, so a completion raised while
            // UpdateValidPeriodAsync is still running is not missed.
            ts.UpdateValidPeriodAsyncCompleted += handle;
            method_in.Info("exec ts.UpdateValidPeriodAsync({0})", record.title);
            ts.UpdateValidPeriodAsync(record);
            method_in.Result("");
        }

        /// <summary>
        /// 有効期限を更新する
        /// </summary>
        public void UpdateValidPeriod(object obj)
        {
            using var method_in = new MethodInOut(
                "[223507][ObrinixValidPeriodManager] UpdateValidPeriod({0})",
                    null == obj ? "null" : "obj");
            if (null == obj)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                return;
            }
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == dm)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                return;
            }

            // Unlike the Record overload, there is no device-type check here. FirstOrDefault
            // yields null on an empty collection, and the next branch reports that as completion
            // with null arguments.
            var ds = dm.LocalDeviceCollection.FirstOrDefault();
            if (null == ds)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                return;
            }
            var ts = ds.TitleService;
            if (null == ts)
            {
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, null);
                }
                return;
            }

            EventHandler<AsyncEventWithDataArgs<Record>> handle = null;
            handle = (s, e) =>
            {
                using var method_in1 = new MethodInOut("[223507][ObrinixValidPeriodManager] UpdateValidPeriod(obj) - ts.UpdateValidPeriodAsyncCompleted");
                ts.UpdateValidPeriodAsyncCompleted -= handle;
                if (null != UpdateValidPeriodAsyncCompleted)
                {
                    method_in1.Info("fire UpdateValidPeriodAsyncCompleted");
                    UpdateValidPeriodAsyncCompleted(this, e);
                }
                method_in1.Result("");
            };
            ts.UpdateValidPeriodAsyncCompleted += handle;
            method_in.Info("exec ts.UpdateValidPeriodAsync(obj)");
            // The argument goes to the title service unchanged, and the log line above does not
            // record its content.
            ts.UpdateValidPeriodAsync(obj);
            method_in.Result("");
        }

        /// <summary>
        /// Returns an empty collection, never null, when the device manager, a local device or its
        /// title service is missing, so callers can enumerate the result directly. Otherwise life
        /// goes to the title service, which builds the list.
        /// </summary>
        public System.Collections.ObjectModel.Collection<object> GetNearEexpirationContents(TimeSpan life)
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == dm)
                return new System.Collections.ObjectModel.Collection<object>();

            var ds = dm.LocalDeviceCollection.FirstOrDefault();
            if (null == ds)
                return new System.Collections.ObjectModel.Collection<object>();
            var ts = ds.TitleService;
            if (null == ts)
                return new System.Collections.ObjectModel.Collection<object>();
            return ts.GetNearEexpirationContents(life);
        }
    }
}
