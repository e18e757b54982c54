/*
 * Base window for dialogs that animate in and out through ObrinixWindowAnimation and report how
 * long they were open to telemetry. The parameterless constructor only starts timing, hooks the
 * lifecycle events and applies the style. The ActionType constructor chains to it and then also
 * wires the show animation, the Alt-key filter and Alt+F4, Esc and Backspace bindings. Each of
 * those keys runs CloseDialog, which plays the close animation; the animation's completion
 * callback calls Close, and the Closed event then sends the telemetry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixAnimationDialogBase : Window
    {
        private EventHandler _animationCompletedhandler;
        /// <summary>
        /// Custom accessors update the delegate field without a lock. Delegates are immutable, so
        /// each change builds a new combined delegate and swaps it in only if nobody changed the
        /// field meanwhile.
        /// </summary>
        public event EventHandler ShowAnimationCompleted
        {
            add
            {
                EventHandler handler = _animationCompletedhandler;
                EventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    var newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                    // CompareExchange returns the value that was actually in the field. If it
                    // differs from prevHandler, another thread won the race, nothing was written,
                    // and the loop retries against the newer value.
                    handler = System.Threading.Interlocked.CompareExchange(ref _animationCompletedhandler, newHandler, prevHandler);
                } while (handler != prevHandler);
            }
            remove
            {
                EventHandler handler = _animationCompletedhandler;
                EventHandler prevHandler;
                do
                {
                    prevHandler = handler;
                    // Delegate.Remove yields null once the last handler is gone, which the null
                    // check before raising relies on.
                    var newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _animationCompletedhandler, newHandler, prevHandler);
                } while (handler != prevHandler);
            }
        }

        #region Fields's definition
        private Grid _dialogContent;
        private RoutedUICommand _exitCommand = new RoutedUICommand();
        private RoutedUICommand _escCommand = new RoutedUICommand();
        private RoutedUICommand _backspaceCommand = new RoutedUICommand();


        /// <summary>
        /// Used as the direction argument of the show animation and set only by the ActionType
        /// constructor.
        /// </summary>
        protected ActionType _enumOpenType;
        /// <summary>
        /// Only read here, by CloseDialogInternal. Derived classes may set it; otherwise it keeps
        /// ActionType's default value.
        /// </summary>
        protected ActionType _enumCloseType;

        /// <summary>
        /// Runs from construction until Loaded.
        /// </summary>
        private Stopwatch _stopwatchStartup = new Stopwatch();
        /// <summary>
        /// Runs from Loaded until the first Unloaded or Closed.
        /// </summary>
        private Stopwatch _stopwatchStayPage = new Stopwatch();
        #endregion

        /// <summary>
        /// Loaded from the pack URI in the constructor and read only for its ScrollBarStyle entry.
        /// </summary>
        private ResourceDictionary _styeResource = new ResourceDictionary();
        private string _styleResourcePath = "pack://application:,,,/Obrinix.Presentation.UISharedControl;component/ScrollBarStyle.xaml";

        #region Propertys's definition
        /// <summary>
        /// AnimationがShowする時にしたいか
        /// </summary>
        protected bool _isAnimationOnShow = true;
        #endregion


        #region Contructor(2)
        static ObrinixAnimationDialogBase()
        {
            // Points the default style key at this type, so theme style lookup matches this class
            // rather than Window.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrinixAnimationDialogBase), new FrameworkPropertyMetadata(typeof(ObrinixAnimationDialogBase)));
        }

        public ObrinixAnimationDialogBase()
        {
            // Started before anything else, so the measured startup time includes the rest of
            // construction.
            _stopwatchStartup.Start();

            Loaded += ObrinixAnimationDialogBase_Loaded;
            Closed += ObrinixAnimationDialogBase_Closed;
            Unloaded += ObrinixAnimationDialogBase_Unloaded;

            // Assigning Source loads the XAML dictionary immediately.
            _styeResource.Source = new Uri(_styleResourcePath, UriKind.RelativeOrAbsolute);
            // FindResource throws if the key is not found; the as cast gives null if the resource
            // is not a Style.
            this.Style = this.FindResource("ObrinixAnimationDialogBaseStyle") as Style;
        }

        /// <summary>
        /// Both Closed and Unloaded call this, but the first call stops the stopwatch, so the
        /// IsRunning guard reports only once. For example, Loaded 0.4 s after construction and
        /// closing 12.5 s later sends a startup of 0.4 s and a PageDuration of 12.5. A window never
        /// loaded sends nothing.
        /// </summary>
        private void TelemetryTrackPageView()
        {
            if (_stopwatchStayPage.IsRunning)
            {
                _stopwatchStayPage.Stop();
                var telemetry = Telemetry.CreateTelemetry();
                telemetry.TrackPageView(this.GetType().Name, _stopwatchStartup.Elapsed, "PageDuration", _stopwatchStayPage.Elapsed.TotalSeconds, null, null, null, null, null, null);
            }
        }

        private void ObrinixAnimationDialogBase_Unloaded(object sender, RoutedEventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void ObrinixAnimationDialogBase_Closed(object sender, EventArgs e)
        {
            TelemetryTrackPageView();
        }

        private void ObrinixAnimationDialogBase_Loaded(object sender, RoutedEventArgs e)
        {
            _stopwatchStartup.Stop();
            _stopwatchStayPage.Start();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObrinixAnimationDialogBase(ActionType type):this()
        {
            // this() has already run, so Loaded now has two handlers, and the timing handler runs
            // before the animation handler.
            this._enumOpenType = type;

            //loadedイベント
            Loaded += OnObrinixAnimationDialogBaseLoaded;

            // window keyboard event预设
            PreviewKeyDown += OnObrinixAnimationDialogBasePreviewKeyDown;

            //Command预设
            InitialCommandBindings();
        }
        #endregion

      
        #region コマンド定義
        /// <summary>
        /// Called only from the ActionType constructor, so dialogs built with the parameterless
        /// constructor get none of these key bindings.
        /// </summary>
        private void InitialCommandBindings()
        {
            //アプリ終了
            this.CommandBindings.Add(new CommandBinding(_exitCommand, ExitApp_Executed, ExitApp_CanExecute));
            //自画面を閉じる
            this.CommandBindings.Add(new CommandBinding(_escCommand, ESCExit_Executed, ESCExit_CanExecute));

            // All three bindings end in CloseDialog unless a subclass overrides the virtual
            // Executed handler.
            this.CommandBindings.Add(new CommandBinding(_backspaceCommand, Backspace_Executed, Backspace_CanExecuted));


            //InputBinding（Click）
            KeyGesture exitKeyGesture = new KeyGesture(Key.F4, ModifierKeys.Alt);
            KeyBinding exitKeyBinding = new KeyBinding(_exitCommand, exitKeyGesture);
            this.InputBindings.Add(exitKeyBinding);

            KeyGesture escKeyGesture = new KeyGesture(Key.Escape);
            KeyBinding escKeyBinding = new KeyBinding(_escCommand, escKeyGesture);
            this.InputBindings.Add(escKeyBinding);

            KeyGesture backspaceKeyGesture = new KeyGesture(Key.Back);
            KeyBinding backspaceKeyBinding = new KeyBinding(_backspaceCommand, backspaceKeyGesture);
            this.InputBindings.Add(backspaceKeyBinding);
        }
        #endregion

        /// <summary>
        /// While Alt is held, WPF reports the key as Key.System and the real key in SystemKey. This
        /// blocks every Alt combination except Alt+F4, which still reaches the exit binding. The
        /// exact equality means combinations with more modifiers, such as Ctrl+Alt, are not
        /// blocked.
        /// </summary>
        private void OnObrinixAnimationDialogBasePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey != Key.F4)
            {
                e.Handled = true;
            }
        }

        protected virtual void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
            // Animation
            _dialogContent = this.GetTemplateChild("PART_DialogContent") as Grid;
            if (_dialogContent != null)
            {
                _dialogContent.MouseLeftButtonDown += OnDialogContentMouseLeftButtonDown;
                
            }

            // When this is false, ShowAnimationCompleted is never raised.
            if (_isAnimationOnShow)
            {
                var animation = new ObrinixWindowAnimation();
                animation.OnshowEvent += () => {
                    if (_animationCompletedhandler != null)
                    {
                        // Raised with this dialog as the sender once the show animation reports it
                        // has finished.
                        _animationCompletedhandler(this, new EventArgs());
                    }
                };
                animation.WindowAnimation(WindowAction.ShowWindow, _enumOpenType, this);
            }
            ScrollViewer scroll = this.GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            List<ScrollBar> scrollBars = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(scroll);


            // Overrides each scrollbar's style with the ScrollBarStyle entry from _styeResource.
            foreach (ScrollBar scrollBar in scrollBars)
            {
                scrollBar.Style = (Style)_styeResource["ScrollBarStyle"];
            }
        }

        /// <summary>
        /// Close runs only when the animation fires OncloseEvent, so the window stays open while
        /// the close animation plays.
        /// </summary>
        private void CloseDialogInternal()
        {
            var animation = new ObrinixWindowAnimation();
            animation.OncloseEvent += () => {
                Close();
            };
            animation.WindowAnimation(WindowAction.CloseWindow, _enumCloseType, this);
        }

        public virtual void CloseDialog()
        {
            CloseDialogInternal();
        }

        private void OnDialogContentMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single click starts a drag, so double-clicks are not turned into window
            // moves.
            if (e.ClickCount == 1)
            {
                this.DragMove();
            }
        }

        #region Event handlers
        /// <summary>
        /// Always true, so the exit binding is active whenever the window has focus.
        /// </summary>
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        protected virtual void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseDialog();
        }

        private void ESCExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected virtual void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseDialog();
        }

        protected void Backspace_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected virtual void Backspace_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CloseDialog();
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // The base-class processing of this feedback runs only when IsPlayFlickControl is set;
            // otherwise it is skipped.
            if(AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnGiveFeedback(e);
            }
        }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Same gate, applied to touch manipulation boundary feedback.
            if (AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnManipulationBoundaryFeedback(e);
            }
        }

        protected override void OnPreviewGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Same gate, applied to the tunnelling feedback event.
            if (AppSettingMgr.GetInstance().IsPlayFlickControl)
            {
                base.OnPreviewGiveFeedback(e);
            }
        }
        #endregion
    }
}
