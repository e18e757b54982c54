/*
 * Holds the mini player's left and top position as nullable values that serialize through data
 * contracts. Both values default to null, and the copy constructor builds a new instance from the
 * source's two values.
 */
using System.Runtime.Serialization;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 迷你播放器の位置情報.
    /// </summary>
    [DataContract]
    public class MiniModelWindowPosition
    {
        /// <summary>
        /// 迷你播放器中的LEFT的数值.
        /// </summary>
        [DataMember]
        public double? Left { get; set; }

        /// <summary>
        /// 迷你播放器中的TOP的数值.
        /// </summary>
        [DataMember]
        public double? Top { get; set; }

        /// <summary>
        /// 初始化构造.
        /// </summary>
        /// <param name="left">初始化LEFT.</param>
        /// <param name="top">初始化TOP.</param>
        public MiniModelWindowPosition(double? left = null, double? top = null)
        {
            this.Left = left;
            this.Top = top;
        }

        /// <summary>
        /// 初始化构造.
        /// </summary>
        /// <param name="source">复制源.</param>
        public MiniModelWindowPosition(MiniModelWindowPosition source)
        {
            // A null source gives an object with both coordinates null, the same result as the
            // default constructor, instead of throwing.
            if (null == source)
            {
                this.Left = null;
                this.Top = null;
                return;
            }

            this.Left = source.Left;
            this.Top = source.Top;
        }
    }
}
