/*
 * Extends TextBlock with a bool property that defaults to false and a string property that
 * defaults to empty, neither with a change callback. On every render-size change it builds a
 * Typeface from the current font settings and, if a GlyphTypeface is available and Text is not
 * empty, adds up each character's advance width scaled by FontSize into a local width.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixTextBlockWithToolTip:TextBlock
    {
        #region Dependency property 依存関係プロパティ
        /// <summary>
        /// Plain flag with no callback; it has no effect on layout by itself.
        /// </summary>
        public static readonly DependencyProperty AutoShowTooltipWhenEllipsedProperty =
            DependencyProperty.Register("AutoShowTooltipWhenEllipsed", typeof(bool), typeof(ObrinixTextBlockWithToolTip),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// スタイルによって共通ツールチップを可能に
        /// </summary>
        public bool AutoShowTooltipWhenEllipsed
        {
            get { return (bool)GetValue(AutoShowTooltipWhenEllipsedProperty); }
            set { SetValue(AutoShowTooltipWhenEllipsedProperty, value); }
        }

        /// <summary>
        /// スタイルによって共通ツールチップを可能に
        /// </summary>
        public static readonly DependencyProperty ToolTipWithSummaryProperty =
            DependencyProperty.Register("ToolTipWithSummary", typeof(string), typeof(ObrinixTextBlockWithToolTip),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// スタイルによって共通ツールチップを可能に
        /// </summary>
        public string ToolTipWithSummary
        {
            get { return (string)GetValue(ToolTipWithSummaryProperty); }
            set
            {
                SetValue(ToolTipWithSummaryProperty, value);
            }
        }
        #endregion
        public ObrinixTextBlockWithToolTip()
        {
        }

        /// <summary>
        /// The base call comes first so normal size handling runs before the measurement.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            string text = Text;
            var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            GlyphTypeface glyphTypeface;
            // If the typeface has no glyph typeface, glyphTypeface stays null and the loop is
            // skipped, leaving width at 0.
            typeface.TryGetGlyphTypeface(out glyphTypeface);

            double width = 0;
            if (!string.IsNullOrEmpty(text) && glyphTypeface != null)
            {
                int count = text.Length;
                for (int n = 0; n < count; n++)
                {
                    ushort glyphIndex;
                    // A character missing from the map leaves glyphIndex at 0, so the width of
                    // glyph 0 is used for it.
                    glyphTypeface.CharacterToGlyphMap.TryGetValue(text[n], out glyphIndex);
                    // Advance widths are in em units, so multiplying by FontSize gives
                    // device-independent pixels: an advance of 0.5 at size 14 adds 7.
                    double glyphWidth = glyphTypeface.AdvanceWidths[glyphIndex] * FontSize;
                    width += glyphWidth;
                }
            }
            
        }
    }
}
