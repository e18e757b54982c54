/*
 * Plays open and close animations on a WPF element. The scale and fade animations are looked up
 * lazily from a theme resource dictionary that each instance loads. The element gets a fresh
 * centred ScaleTransform, and a plugin broadcast shows or hides a background layer.
 * WindowAnimation is the single entry point: when animation is enabled it subscribes one-shot
 * Completed handlers that reset opacity and scale on the last target and then raise OnshowEvent or
 * OncloseEvent; otherwise it raises those events at once. Whether to animate is read from app
 * settings on first use and cached per instance.
 */
namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// 窗口淡入淡出动画
    /// </summary>
    public class ObrinixWindowAnimation
    {
        #region 变量

        private System.Windows.Media.Animation.DoubleAnimation _dialogScaleInAnimation;

        /// <summary>
        /// 弹窗放大动画
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation DialogScaleInAnimation
        {
            get
            {
                // Only a non-null lookup is cached. If the key is missing or is not a
                // DoubleAnimation, the as-cast yields null and the lookup repeats on every access.
                // The other three animation properties follow the same pattern.
                if (null == _dialogScaleInAnimation)
                {
                    _dialogScaleInAnimation = _styeResource["DialogScaleInAnimation"] as System.Windows.Media.Animation.DoubleAnimation;
                }

                return _dialogScaleInAnimation;
            }
        }
        private System.Windows.Media.Animation.DoubleAnimation _dialogScaleOutAnimation;

        /// <summary>
        /// 弹窗缩小动画
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation DialogScaleOutAnimation
        {
            get
            {
                if (null == _dialogScaleOutAnimation)
                {
                    _dialogScaleOutAnimation = _styeResource["DialogScaleOutAnimation"] as System.Windows.Media.Animation.DoubleAnimation;
                }

                return _dialogScaleOutAnimation;
            }
        }
        private System.Windows.Media.Animation.DoubleAnimation _dialogFadeinAnimation;

        /// <summary>
        /// 弹窗淡入动画
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation DialogFadeinAnimation
        {
            get
            {
                if (null == _dialogFadeinAnimation)
                {
                    _dialogFadeinAnimation = _styeResource["DialogFadeinAnimation"] as System.Windows.Media.Animation.DoubleAnimation;
                }

                return _dialogFadeinAnimation;
            }
        }
        private System.Windows.Media.Animation.DoubleAnimation _dialogFadeoutAnimation;

        /// <summary>
        /// 弹窗淡出动画
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation DialogFadeoutAnimation
        {
            get
            {
                if (null == _dialogFadeoutAnimation)
                {
                    _dialogFadeoutAnimation = _styeResource["DialogFadeoutAnimation"] as System.Windows.Media.Animation.DoubleAnimation;
                }

                return _dialogFadeoutAnimation;
            }
        }
        /// <summary>
        /// 关闭窗口时发生的回调方法定义
        /// </summary>
        public delegate void AnimationHandler();

        /// <summary>
        /// 关闭窗口时发生的事件
        /// </summary>
        public event AnimationHandler OncloseEvent;

        /// <summary>
        /// 打开窗口时发生的事件
        /// </summary>
        public event AnimationHandler OnshowEvent;

        /// <summary>
        /// 弹窗动画资源
        /// </summary>
        private System.Windows.ResourceDictionary _styeResource = new System.Windows.ResourceDictionary();

        /// <summary>
        /// 弹窗动画资源路径
        /// </summary>
        private string _styleResourcePath = "pack://application:,,,/Obrinix.Presentation.UISharedControl;component/Themes/CommonResource.xaml";

        /// <summary>
        /// 动画目标控件
        /// </summary>
        private System.Windows.FrameworkElement _animationTarget;

        /// <summary>
        /// 是否动画特效
        /// </summary>
        private bool? _hasAnimation = null;

        #endregion

        #region 构造方法

        public ObrinixWindowAnimation()
        {
            // Setting Source loads the dictionary from the pack URI in this assembly. The lazy
            // animation getters read from it, so this must happen before any WindowAnimation call.
            _styeResource.Source = new System.Uri(_styleResourcePath, System.UriKind.RelativeOrAbsolute);
        }
        /// <summary>
        /// 动画效果
        /// </summary>
        /// <param name="action">弹窗打开关闭</param>
        /// <param name="type">打开关闭时产生的效果</param>
        /// <param name="obj"></param>
        public void WindowAnimation(WindowAction action, ActionType type, System.Windows.FrameworkElement obj)
        {
            // Only the latest target is kept. If a second call starts before the first animation
            // finishes, the completion handlers reset the newer element.
            _animationTarget = obj;
            object[] retVal = new object[0];
            // One-slot payload for the background broadcast. Slot 0 is overwritten with emShow or
            // emHide below, and the reply in retVal is not used.
            object[] eventParam = { 0 };

            Obrinix.Presentation.ComDef.IUIPluginMgr pluginMgr = Obrinix.UIPluginManager.PluginManager.Instance;

            //检验窗体是否有动画缩放对象
            CheckHasScaleTransform(obj);

            if (WindowAction.Show == action)
            {
                //打开窗口遮罩层
                eventParam[0] = (int)Obrinix.Presentation.ComDef.BACKEVENTPARAM.emShow;
                // Any type other than NoBackground requests the background layer on show.
                if (type != ActionType.NoBackground)
                {
                    pluginMgr.SendMassMessage(Obrinix.Presentation.ComDef.PLUGINID.PLUGIN_WINDOWMSG, eventParam, out retVal,
                        Obrinix.Presentation.ComDef.EVENTID.EVENT_BACKGROUND);
                }
                if (CheckHasAnimation())
                {
                    // Starting at opacity 0 keeps the element hidden until the fade-in raises it.
                    // The same DoubleAnimation instance drives both ScaleX and ScaleY, so the
                    // element grows uniformly.
                    obj.Opacity = 0.0;
                    // Non-null here, because CheckHasScaleTransform has just installed a
                    // TransformGroup whose first child is a ScaleTransform.
                    System.Windows.Media.ScaleTransform dialogScaleTransform = FindScaleTransform(obj);
                    //执行弹窗放大动画
                    dialogScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, DialogScaleInAnimation);
                    dialogScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, DialogScaleInAnimation);

                    // The handler is added on every animated show and removes itself when it runs,
                    // so each show yields one OnshowEvent after the fade completes.
                    DialogFadeinAnimation.Completed += new System.EventHandler(DialogFadeinAnimation_Completed);
                    //执行弹窗淡入动画
                    obj.BeginAnimation(System.Windows.FrameworkElement.OpacityProperty, DialogFadeinAnimation);
                }
                else
                {
                    // Without animation the show event fires before opacity is set to 1.
                    if (OnshowEvent != null)
                    {
                        OnshowEvent();
                    }
                    obj.Opacity = 1.0;
                }
            }
            else
            {
                //隐藏窗口遮罩层
                eventParam[0] = (int)Obrinix.Presentation.ComDef.BACKEVENTPARAM.emHide;
                // Hiding is narrower than showing: only Dfault sends emHide. A type that requested
                // the background on show but is not Dfault sends no hide message from this call.
                if (type == ActionType.Dfault)
                {
                    pluginMgr.SendMassMessage(Obrinix.Presentation.ComDef.PLUGINID.PLUGIN_WINDOWMSG, eventParam, out retVal,
                        Obrinix.Presentation.ComDef.EVENTID.EVENT_BACKGROUND);
                }

                if (CheckHasAnimation())
                {
                    // Opacity starts at full so the fade-out runs from a visible state.
                    obj.Opacity = 1.0;
                    System.Windows.Media.ScaleTransform dialogScaleTransform = FindScaleTransform(obj);
                    //执行弹窗放小动画
                    dialogScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleXProperty, DialogScaleOutAnimation);
                    dialogScaleTransform.BeginAnimation(System.Windows.Media.ScaleTransform.ScaleYProperty, DialogScaleOutAnimation);

                    // Same one-shot pattern as the show branch, so OncloseEvent fires once when
                    // the fade-out completes.
                    DialogFadeoutAnimation.Completed += new System.EventHandler(DialogFadeoutAnimation_Completed);
                    //执行弹窗淡出动画
                    obj.BeginAnimation(System.Windows.FrameworkElement.OpacityProperty, DialogFadeoutAnimation);
                }
                else
                {
                    // Without animation the close event fires at once, and opacity and scale are
                    // left as they are.
                    if (OncloseEvent != null)
                    {
                        OncloseEvent();
                    }
                }
            }
        }
        /// <summary>
        /// Dialog淡出动画结束
        /// </summary>
        private void DialogFadeoutAnimation_Completed(object sender, System.EventArgs e)
        {
            // Removing with a fresh delegate works because delegate equality compares target and
            // method, which makes the subscription one-shot.
            DialogFadeoutAnimation.Completed -= new System.EventHandler(DialogFadeoutAnimation_Completed);
            _animationTarget.Opacity = 0;

            System.Windows.Media.ScaleTransform dialogScaleTransform = FindScaleTransform(_animationTarget);
            // Leaves the shrunk transform at 0.7. Each WindowAnimation call installs a new
            // ScaleTransform, so this value only affects the current one.
            dialogScaleTransform.ScaleX = 0.7;
            dialogScaleTransform.ScaleY = 0.7;

            if (OncloseEvent != null)
            {
                OncloseEvent();
            }
        }
        /// <summary>
        /// Dialog淡入动画结束
        /// </summary>
        private void DialogFadeinAnimation_Completed(object sender, System.EventArgs e)
        {
            DialogFadeinAnimation.Completed -= new System.EventHandler(DialogFadeinAnimation_Completed);
            // Pins opacity and scale at their final shown values after the fade-in, then notifies
            // listeners.
            _animationTarget.Opacity = 1;

            System.Windows.Media.ScaleTransform dialogScaleTransform = FindScaleTransform(_animationTarget);
            dialogScaleTransform.ScaleX = 1.0;
            dialogScaleTransform.ScaleY = 1.0;

            if (OnshowEvent != null)
            {
                OnshowEvent();
            }
        }
        /// <summary>
        /// 查找放大缩小对象
        /// </summary>
        private System.Windows.Media.ScaleTransform FindScaleTransform(System.Windows.FrameworkElement obj)
        {
            // Returns null when RenderTransform is not a TransformGroup, when the group is empty,
            // or when its first child is not a ScaleTransform. Callers here rely on
            // CheckHasScaleTransform having run first.
            System.Windows.Media.ScaleTransform dialogScaleTransform = null;
            System.Windows.Media.TransformGroup dialogTransformGroup = obj.RenderTransform as System.Windows.Media.TransformGroup;
            if (null != dialogTransformGroup && 0 < dialogTransformGroup.Children.Count)
            {
                dialogScaleTransform = dialogTransformGroup.Children[0] as System.Windows.Media.ScaleTransform;
            }

            return dialogScaleTransform;
        }
        /// <summary>
        /// 检验窗体是否有动画缩放对象
        /// </summary>
        private void CheckHasScaleTransform(System.Windows.FrameworkElement obj)
        {
            // A centre origin of (0.5, 0.5) makes scaling happen about the middle of the element.
            // Any existing RenderTransform is replaced rather than extended, and the new
            // ScaleTransform starts at scale 1.
            obj.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            System.Windows.Media.TransformGroup tg = new System.Windows.Media.TransformGroup();
            System.Windows.Media.ScaleTransform Scale = new System.Windows.Media.ScaleTransform();
            tg.Children.Add(Scale);

            obj.RenderTransform = tg;
        }
        /// <summary>
        /// 是否有动画特效
        /// </summary>
        private bool CheckHasAnimation()
        {
            //如果是第一次的话看有没有界面配置信息，如果有按配置来得话来选出该特效
            if (!_hasAnimation.HasValue)
            {
                // Evaluated only on the first call per instance, so later changes to
                // Is3DBackGroundAnimation are not seen by this object. A null settings instance
                // counts as no animation.
                if ((null != Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance())
                    && Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
                {
                    _hasAnimation = true;
                }
                else
                {
                    _hasAnimation = false;
                }
            }

            return _hasAnimation.Value;
        }
        #endregion
    }
}
