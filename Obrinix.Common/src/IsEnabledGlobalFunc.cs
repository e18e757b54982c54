/*
 * Holds the on/off state of each global navigation entry, which kinds of device are present, and
 * which broadcast types are offered. GetDefault seeds the flags for one device type. Callers then
 * adjust flags and must call ResetBctTbl, because bctTbl is rebuilt only by that call and not by
 * the flag setters. Copy and the copy constructor move every flag and rebuild the list on the
 * target; IsSame compares the flags only.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrinix.Common
{
    #region メニューの有効／無効
    /// <summary>
    ///  グローバルナビ有効化フラグ
    /// </summary>
    public class IsEnabledGlobalFunc
    {
        /// <summary>
        /// Private list that goes stale whenever a bct flag changes without a following
        /// ResetBctTbl; callers only ever see a copy of it.
        /// </summary>
        private List<BroadcastingType> _bctTbl = new List<BroadcastingType>();

        /// <summary>
        /// All flags start false and the table starts empty.
        /// </summary>
        public IsEnabledGlobalFunc()
        { }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        public IsEnabledGlobalFunc(IsEnabledGlobalFunc func)
        {
            // A null func throws NullReferenceException inside Copy.
            Copy(func, this);
        }

        /// <summary>
        /// Compares all seventeen flags but not the table, so two objects with equal flags count as
        /// the same even if one table is stale.
        /// </summary>
        public bool IsSame(IsEnabledGlobalFunc func)
        {
            return home == func.home
                && video == func.video
                && guide == func.guide
                && schedule == func.schedule
                && failRecord == func.failRecord
                && tv == func.tv
                && autoSchedule == func.autoSchedule
                && existsNvr == func.existsNvr
                && existsBdr == func.existsBdr
                && existsSTB == func.existsSTB
                && existsNonSupportBdr == func.existsNonSupportBdr
                && existsNonSupportNetworkDms == func.existsNonSupportNetworkDms
                && bctTd == func.bctTd
                && bctBs == func.bctBs
                && bctCs == func.bctCs
                && bctCs12x == func.bctCs12x
                && bctTalleLix == func.bctTalleLix;
        }

        /// <summary>
        /// 機器追加／削除時に放送種別テーブルを作り直す
        /// </summary>
        public void ResetBctTbl()
        {
            // The table follows a fixed order (TD, BS, CS, CS12x, TalleLix) whatever order the
            // flags were set in.
            _bctTbl.Clear();

            // Example: with bctTd and bctCs set, the table becomes [TD, CS].
            if (bctTd)
            {
                _bctTbl.Add(BroadcastingType.TD);
            }
            if (bctBs)
            {
                _bctTbl.Add(BroadcastingType.BS);
            }
            if (bctCs)
            {
                _bctTbl.Add(BroadcastingType.CS);
            }
            if (bctCs12x)
            {
                _bctTbl.Add(BroadcastingType.CS12x);
            }
            if (bctTalleLix)
            {
                _bctTbl.Add(BroadcastingType.TalleLix);
            }
        }

        /// <summary>
        /// 機器の種類に合わせて、初期状態を作成します
        /// </summary>
        public static IsEnabledGlobalFunc GetDefault(DeviceType deviceType)
        {
            // The result's table is still empty here, because this method never calls ResetBctTbl;
            // the DeviceInformation getter does that after its overrides.
            IsEnabledGlobalFunc func = new IsEnabledGlobalFunc();

            // video is on for every type, including types that match no case below.
            func.video = true;

            switch (deviceType)
            {
                case DeviceType.Nvr:
                    func.home = true;
                    func.guide = true;
                    func.schedule = true;
                    func.failRecord = true;
                    func.tv = true;
                    func.bctTd = true;
                    func.bctBs = true;
                    func.bctCs = true;
                    func.existsNvr = true;
                    break;
                // Bdr turns on autoSchedule but leaves guide, tv and failRecord off.
                case DeviceType.Bdr:
                    func.home = true;
                    func.schedule = true;
                    func.autoSchedule = true;
                    func.bctTd = true;
                    func.bctBs = true;
                    func.bctCs = true;
                    func.existsBdr = true;
                    break;
                // STB offers TalleLix in place of CS.
                case DeviceType.STB:
                    func.home = true;
                    func.guide = true;
                    func.schedule = true;
                    func.failRecord = true;
                    func.tv = true;
                    func.bctTd = true;
                    func.bctBs = true;
                    func.bctTalleLix = true;
                    func.existsSTB = true;
                    break;

                // The two NonSupport types get only video and their own exists flag.
                case DeviceType.NonSupportBdr:
                    func.existsNonSupportBdr = true;
                    break;

                case DeviceType.NonSupportNetworkDms:
                    func.existsNonSupportNetworkDms = true;
                    break;

            }

            return func;
        }

        public bool home { get; set; }
        public bool video { get; set; }
        public bool guide { get; set; }
        public bool schedule { get; set; }
        public bool failRecord { get; set; }
        public bool tv { get; set; }
        public bool autoSchedule { get; set; }
        public bool bctTd { get; set; }
        public bool bctBs { get; set; }
        public bool bctCs { get; set; }
        public bool bctCs12x { get; set; }
        public bool bctTalleLix { get; set; }
        /// <summary>
        /// Returns a new copy on each read, so editing the returned list does not change the table.
        /// </summary>
        public List<BroadcastingType> bctTbl
        {
            get
            {
                return new List<BroadcastingType>(_bctTbl);
            }
        }

        /// <summary>
        /// Example: existsSTB and existsNvr both true gives false; existsSTB alone gives true.
        /// </summary>
        public bool IsOnlySTB { get { return existsSTB && !existsNvr && !existsBdr && !existsNonSupportBdr && !existsNonSupportNetworkDms; } }

        /// <summary>
        /// True when at least one NonSupport kind is present and no Nvr, Bdr or STB is.
        /// </summary>
        public bool IsOnlySemiSupportedDevice { get { return (existsNonSupportBdr || existsNonSupportNetworkDms) && !existsSTB && !existsNvr && !existsBdr; } }

        // 存在するか true:存在する
        public bool existsNvr { get; set; }
        public bool existsBdr { get; set; }
        public bool existsNonSupportBdr { get; set; }
        public bool existsNonSupportNetworkDms { get; set; }
        public bool existsSTB { get; set; }

        /// <summary>
        /// The source table is not copied. It is rebuilt from the copied flags, so the target's
        /// bctTbl matches the source's flags even if the source's table was stale.
        /// </summary>
        public static void Copy(IsEnabledGlobalFunc from, IsEnabledGlobalFunc to)
        {
            to.home = from.home;
            to.video = from.video;
            to.guide = from.guide;
            to.schedule = from.schedule;
            to.failRecord = from.failRecord;
            to.tv = from.tv;
            to.autoSchedule = from.autoSchedule;
            to.existsNvr = from.existsNvr;
            to.existsBdr = from.existsBdr;
            to.existsSTB = from.existsSTB;
            to.existsNonSupportBdr = from.existsNonSupportBdr;
            to.existsNonSupportNetworkDms = from.existsNonSupportNetworkDms;
            to.bctTd = from.bctTd;
            to.bctBs = from.bctBs;
            to.bctCs = from.bctCs;
            to.bctCs12x = from.bctCs12x;
            to.bctTalleLix = from.bctTalleLix;

            to.ResetBctTbl();
        }
    }
    #endregion
}
