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
            // The text's natural width is captured at initialization with unbounded space, and
            // captured again whenever Text changes.
            this.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            _DesiredSize = this.DesiredSize;
        }

        /// <summary>
        /// Text変更時の処理を登録する
        /// </summary>
        static OptionalTooltipTextBlock()
        {
            TextProperty.OverrideMetadata(typeof(OptionalTooltipTextBlock), new FrameworkPropertyMetadata(OnTextChanged));
        }

        /// <summary>
        /// Text変更処理
        /// </summary>
        /// <param name="d">OptionalTooltipTextBlock</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OptionalTooltipTextBlock block = (OptionalTooltipTextBlock)d;
            if (block.IsInitialized)
            {
                block.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                block._DesiredSize = block.DesiredSize;
                block.InvalidateMeasure();
                if (block.IsLoaded && block.ActualWidth < block._DesiredSize.Width)
                {
                    block.ToolTip = block.Text;
                }
            }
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
