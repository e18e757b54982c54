/*
 * Exposes static entry points that forward each call, with its arguments and return code
 * unchanged, to the shared ImprovemtnFactory.Instance object. The public methods cover Initialize,
 * Finalize and event submission with two, three or four keys. The private setting helpers route
 * feature settings, including the version report, through the same object.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Improvement;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    public class ImprovementTools
    {
        public static int Initialize()
        {
            return ImprovemtnFactory.Instance.Initialize();
        }

        public static int Finalize()
        {
            return ImprovemtnFactory.Instance.Finalize();
        }

        public static int SubmitEventAsync(string key1, string key2, string key3, string key4)
        {
            return ImprovemtnFactory.Instance.SubmitEventAsync(key1, key2, key3, key4);
        }

        public static int SubmitEventAsync(string key1, string key2, string key3)
        {
            return ImprovemtnFactory.Instance.SubmitEventAsync(key1, key2, key3);
        }

        public static int SubmitEventAsync(string key1, string key2)
        {
            return ImprovemtnFactory.Instance.SubmitEventAsync(key1, key2);
        }

        /// <summary>
        /// 機能OFFの場合に使用
        /// </summary>
        /// <param name="value">ON:"0" OFF:"1" OR ユーザ入力</param>
        private static int SubmitSettingDiscreteAsync(string key1, string key2, string value, bool isOn = true)
        {
            return ImprovemtnFactory.Instance.SubmitSettingDiscreteAsync(key1, key2, value, isOn);
        }

        /// <summary>
        /// 機能ONの場合に使用
        /// </summary>
        private static int SubmitSettingConitnueAsync(string key1, string key2, int value)
        {
            return ImprovemtnFactory.Instance.SubmitSettingConitnueAsync(key1, key2, value);
        }

        /// <summary>
        /// 共通処理
        /// </summary>
        /// <param name="key1">機能名</param>
        private static int SubmitSettingAsync(string key1)
        {
            // Sends the program's version text as a discrete setting under the key "Version" for
            // the given feature name, with isOn left at its default of true.
            return SubmitSettingDiscreteAsync(key1, "Version", OBRINIXUtil.ObrinixVersionTxt);
        }
    }
}
