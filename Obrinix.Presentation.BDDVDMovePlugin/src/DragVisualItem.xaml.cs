using System.Diagnostics.CodeAnalysis;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// 拖拽框视图
    /// </summary>
    public partial class DragVisualItem
    {
        /// <summary>
        /// 拖拽框视图
        /// </summary>
        public DragVisualItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 拖拽框视图
        /// </summary>
        /// <param name="brush">brush</param>
        /// <param name="count">count</param>
        /// <param name="height">height</param>
        /// <param name="width">width</param>
        public DragVisualItem(System.Windows.Media.Brush brush, int count, double height, double width) 
            : this()  
        { 
            // this() has already run InitializeComponent, so the named rectangle exists here. Only
            // the rectangle gets the brush and size; the caller sizes the control itself.
            var dragVisualItem = this.DragVisualItemRectangle;

            dragVisualItem.Fill = brush;
            dragVisualItem.Height = height;
            dragVisualItem.Width = width;
        }
    }
}
