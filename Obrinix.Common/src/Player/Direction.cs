namespace Obrinix.Common.Player
{
    /// <summary>
    /// マウスの移動方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// 上
        /// </summary>
        Up = 0,

        /// <summary>
        /// 右
        /// </summary>
        Right = 1,

        /// <summary>
        /// 左
        /// </summary>
        Left = 2,

        /// <summary>
        /// 下
        /// </summary>
        Down = 3
    }
}
