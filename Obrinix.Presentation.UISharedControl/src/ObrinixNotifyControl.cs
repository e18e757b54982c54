/*
 * Shows one message in a wrapping text block, with Message, LineHeight and UnderLineShow passing
 * straight to that block. With autoClose, a dispatcher timer starts once the control is loaded;
 * its first tick stops the timer, takes the control out of a parent Panel and calls
 * ClearLastOSDMsg.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// One OSD message line of InfoBoard. With autoClose it takes itself out of its panel after
    /// autoCloseMilliseconds and then calls ClearLastOSDMsg.
    /// </summary>
    public class ObrinixNotifyControl : UserControl
    {
        private readonly TextBlock _text = new TextBlock();
        /// <summary>
        /// Null unless autoClose is true.
        /// </summary>
        private readonly DispatcherTimer _closeTimer;

        public ObrinixNotifyControl(bool autoClose, double autoCloseMilliseconds)
        {
            _text.TextWrapping = TextWrapping.Wrap;
            Content = _text;
            if (autoClose)
            {
                _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(autoCloseMilliseconds) };
                _closeTimer.Tick += OnCloseTimerTick;
                // The countdown starts when the control is loaded, not when it is built.
                Loaded += (sender, e) => _closeTimer.Start();
            }
        }

        public string Message
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        public double LineHeight
        {
            get { return _text.LineHeight; }
            set { _text.LineHeight = value; }
        }

        public bool UnderLineShow
        {
            get { return _text.TextDecorations == TextDecorations.Underline; }
            // Any decoration other than exactly Underline reads back as false.
            set { _text.TextDecorations = value ? TextDecorations.Underline : null; }
        }

        public ClearLastOSDMsg ClearLastOSDMsg { get; set; }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            // A DispatcherTimer repeats every interval, so stopping it first makes the close run
            // once.
            _closeTimer.Stop();
            // If the parent is not a Panel, the control stays where it is, but ClearLastOSDMsg
            // still runs.
            Panel parent = Parent as Panel;
            if (parent != null)
            {
                parent.Children.Remove(this);
            }
            if (ClearLastOSDMsg != null)
            {
                ClearLastOSDMsg();
            }
        }
    }
}
