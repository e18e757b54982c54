/*
 * Holds two shared integer tag settings, both starting at -1. Each one pairs the value configured
 * at application run time with a current value that callers may change on its own.
 */
namespace Obrinix.Data.Agent
{
    internal class PxPlayerSettings
    {
        /// <summary>
        /// 字幕タグ設定値: 番組蓄積精査で使用します.
        /// </summary>
        public static PxPlayerSetting<int> SubtitleTag = new PxPlayerSetting<int>(-1);
        /// <summary>
        /// テロップスーパータグ設定値: 番組蓄積精査で使用します.
        /// </summary>
        public static PxPlayerSetting<int> TextSuperTag = new PxPlayerSetting<int>(-1);


        public class PxPlayerSetting<T> where T : new()
        {
            #region member
            private T appSettingVal;
            #endregion

            #region Constructor
            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="initVal">初期値</param>
            public PxPlayerSetting(T initVal)
            {
                this.appSettingVal = initVal;
                this.CurrentVal = initVal;
            }
            #endregion

            #region Property
            /// <summary>
            /// アプリ実行時の設定値
            /// </summary>
            public T AppSettingVal
            {
                get { return this.appSettingVal; }
                set
                {
                    // CurrentVal follows the app value only when the app value actually changes.
                    // For example, starting from -1 with CurrentVal set to 5, assigning -1 again
                    // leaves CurrentVal at 5, while assigning 3 sets both to 3.
                    if (!this.appSettingVal.Equals(value))
                    {
                        this.CurrentVal = value;
                    }
                    this.appSettingVal = value;
                }
            }
            /// <summary>
            /// 現在の設定値
            /// </summary>
            public T CurrentVal { get; set; }
            #endregion
        }
    }
}
