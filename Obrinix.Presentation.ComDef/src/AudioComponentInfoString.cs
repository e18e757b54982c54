/*
 * Wraps an AudioComponentInfo model object and turns its ComponentTag into a fixed Japanese label
 * for the audio track. The label is worked out again on each read of InfoName, so it always
 * follows the tag of the wrapped item.
 */
using System.Windows;
using Obrinix.Common.Player;
using Obrinix.Common;



namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 音声成分記述子文字を格納できるクラス
    /// </summary>
    public class AudioComponentInfoString
    {

        /// <summary>
        /// The item is kept by reference and is not checked here, so if a null item is passed,
        /// InfoName throws when it is read.
        /// </summary>
        Obrinix.Common.Player.AudioComponentInfo _item;
        


        /// <summary>
        /// 音声成分記述子から表示用オブジェクトを作成する
        /// </summary>
        /// <param name="item"></param>
        public AudioComponentInfoString(AudioComponentInfo item)
        {
            _item = item; //for model data reference
        }

        /// <summary>
        ///  音声情報名称
        /// </summary>
        public string InfoName
        {
            get
            {
                string wk = null;
                // Tags 0x01 to 0x04 get numbered labels. Any other value falls to the default and
                // shows as 5.1ch surround, for example 0x00 or 0x05.
                switch (_item.ComponentTag)
                {
                    case 0x01:
                        wk = "音声1: 主音声";
                        break;
                    case 0x02:
                        wk = "音声2: 副音声";
                        break;
                    case 0x03:
                        wk = "音声3: 主＋副音声";
                        break;
                    case 0x04:
                        wk = "音声4: ステレオ";
                        break;
                    default:
                        wk = "5.1ch サラウンド";
                        break;
                }
                return wk;

            }
        }



    }


}
