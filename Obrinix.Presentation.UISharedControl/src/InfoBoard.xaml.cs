/*
 * Shows short notification messages inside InfoGrid as ObrinixNotifyControl children built by
 * Show, sized by values from SetProperty and given the clear delegate from SetDelegate. After each
 * add, CheckListItemsNum drops the oldest child once two or more exist, so repeated calls keep
 * only the newest message on screen. Clicking a message raises OnOSDBoardMouseLeftButtonUpEvent.
 * The string constructor starts a storyboard that collapses InfoGrid after five seconds, and Show
 * cancels it so the grid becomes visible again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media;



namespace Obrinix.Presentation.UISharedControl
{
    public partial class InfoBoard : UserControl
    {
        #region private field

        private double _width; //for control
        private int _fontSize; //for control
        private double _lineHeight; //for control
        public event Action OnOSDBoardMouseLeftButtonUpEvent;
       private ClearLastOSDMsg _clearLastOSDMsg;
        #endregion

        #region constructor
        public InfoBoard()
        {
            this.InitializeComponent();

            //when not assigned background, mouse event will pass through
            this.Background = Brushes.Transparent;
        }

        public InfoBoard(string str)
        {
            this.InitializeComponent();

        
           
            InfoGridAnimatin();  //First Show
        }
        #endregion

        #region public interface
        /// <summary>
        /// A width of 0 makes Show keep the notify control's own width; font size and line height
        /// are always applied.
        /// </summary>
        public void SetProperty(double width = 0, int fontSize = 14, double lineHeight = 16) //Set before Show
        {
            _width = width;
            _fontSize = fontSize;
            _lineHeight = lineHeight;
        }

       public void SetDelegate(ClearLastOSDMsg clearLastOSDMsg)
       {
           _clearLastOSDMsg = clearLastOSDMsg;
       }

        /// <summary>
        /// Each call adds one control: autoClose and autoCloseMilliseconds go to its constructor,
        /// while underLineShow and the clear delegate go to its properties.
        /// </summary>
        public void Show(string str,bool underLineShow = false, bool autoClose = true, SolidColorBrush foreground = null, double autoCloseMilliseconds = 2000.0)
        {
            this.Visibility = Visibility.Visible;
            // Clearing all animations on InfoGrid's Visibility removes the Collapsed value held by
            // InfoGridAnimatin, which would otherwise keep every new message hidden.
            this.InfoGrid.BeginAnimation(UIElement.VisibilityProperty, null);

            ObrinixNotifyControl notifyControl = new ObrinixNotifyControl(autoClose, autoCloseMilliseconds);
            notifyControl.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            notifyControl.Message = str;
            if (foreground != null)
            {
                // Brushes are compared by reference, so only the shared Brushes.Red instance turns
                // the text red; any other brush, even another red one, keeps the default
                // foreground.
                if (foreground == Brushes.Red)    
                {
                    notifyControl.Foreground = Brushes.Red;
                }
            }
            if (0 != _width)
            {
                notifyControl.Width = _width;
            }
           notifyControl.FontSize = _fontSize;
           notifyControl.LineHeight = _lineHeight;
           notifyControl.Margin = new Thickness(0, 0, 0, 20);
           notifyControl.ClearLastOSDMsg = _clearLastOSDMsg;
           notifyControl.UnderLineShow = underLineShow;
            this.InfoGrid.Children.Add(notifyControl);

            CheckListItemsNum();
        }
        /// <summary>
        /// Relays a left button press on any message to the board's subscribers; it fires on button
        /// down, not on release.
        /// </summary>
        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (OnOSDBoardMouseLeftButtonUpEvent != null)
            {
                OnOSDBoardMouseLeftButtonUpEvent();
            }
        }




        public void ClearChildren()
        {
            this.InfoGrid.Children.Clear();
        }
        #endregion

        #region helper functions
        private void InfoGridAnimatin() //For the first time show OSD
        {
            //light type, hidden after five seconds
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
            DiscreteObjectKeyFrame discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
            //just like VisibilityTime            
            discreteObjectKeyFrame.KeyTime = TimeSpan.FromSeconds(5);            
            discreteObjectKeyFrame.Value = Visibility.Collapsed;

            // The storyboard's default HoldEnd fill keeps InfoGrid collapsed after the five-second
            // key frame until Show removes the animation. The target is resolved by name within
            // this control.
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(animation);
          
            animation.KeyFrames.Add(discreteObjectKeyFrame);
            Storyboard.SetTargetName(animation, this.InfoGrid.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.VisibilityProperty));
            storyboard.Begin(this);
        }

        private void CheckListItemsNum()
        {
            // With fewer than two children nothing is removed; otherwise exactly one child, the
            // first, is removed.
            if (2 > this.InfoGrid.Children.Count)
            { 
                return; 
            }

           // for multi-line, first (oldest) notifyControl should not be visible
            this.InfoGrid.Children.RemoveAt(0);
        }
        #endregion

    }
}
