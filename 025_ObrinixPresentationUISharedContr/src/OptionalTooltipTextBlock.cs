using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// ツールチップ自動表示TextBlock
    /// </summary>
    public class OptionalTooltipTextBlock : TextBlock
    {

        /// <summary>
        /// 表示文字列Width
        /// </summary>
        private Size _DesiredSize;

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The text's natural width is captured once at initialization with unbounded space, so
            // later changes to Text do not update it.
            this.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            _DesiredSize = this.DesiredSize;
        }

        /// <summary>
        /// 表示サイズ変更イベント
        /// </summary>
        /// <param name="sizeInfo">SizeChangedInfo</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // The tooltip is set only when the rendered width is smaller than the natural width,
            // and it is never cleared when the control grows wide again.
            if (this.ActualWidth < _DesiredSize.Width)
            {
                this.ToolTip = this.Text;
            }
        }
    }
}
