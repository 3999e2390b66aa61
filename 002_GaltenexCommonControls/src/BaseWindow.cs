/*
 * A WPF window base that takes its look from a control template and wires optional named template
 * parts to close, minimize and drag behavior. The constructor points Style at a resource keyed by
 * this type and merges the window style dictionary into the window's own resources, so that key
 * can be found there. After the template is applied, each part that is found gets its handler, and
 * missing parts are skipped. Caps Lock state is re-read on activation and on Caps Lock key
 * presses, and is exposed through IsCapsLockOn to templates and callers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Galtenex.CommonControls
{
    public class BaseWindow : Window, IBaseWindow
    {
        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.Register(nameof(AllowDrag), typeof(bool), typeof(BaseWindow),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to square corners, with all four radii zero.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius), typeof(CornerRadius), typeof(BaseWindow),
            new PropertyMetadata(new CornerRadius(0, 0, 0, 0)));

        /// <summary>
        /// Both button visibilities default to Visible; IBaseWindow exposes them read-only.
        /// </summary>
        public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register(
            nameof(CloseButtonVisibility), typeof(Visibility), typeof(BaseWindow),
            new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MinimizeButtonVisibilityProperty = DependencyProperty.Register(
            nameof(MinimizeButtonVisibility), typeof(Visibility), typeof(BaseWindow),
            new PropertyMetadata(Visibility.Visible));

        public bool AllowDrag
        {
            get => (bool)GetValue(AllowDragProperty);
            set => SetValue(AllowDragProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Visibility CloseButtonVisibility
        {
            get => (Visibility)GetValue(CloseButtonVisibilityProperty);
            set => SetValue(CloseButtonVisibilityProperty, value);
        }

        public Visibility MinimizeButtonVisibility
        {
            get => (Visibility)GetValue(MinimizeButtonVisibilityProperty);
            set => SetValue(MinimizeButtonVisibilityProperty, value);
        }


        /// <summary>
        /// Defaults to true until the first activation or Caps Lock key press replaces it with the
        /// real keyboard state.
        /// </summary>
        public static readonly DependencyProperty IsCapsLockOnProperty = DependencyProperty.Register(
            nameof(IsCapsLockOn), typeof(bool), typeof(BaseWindow),
            new PropertyMetadata(true));

        public BaseWindow()
        {
            // A dynamic resource reference keyed by the type, so the style is resolved once the
            // merged dictionary below supplies it instead of having to exist at this point.
            SetResourceReference(StyleProperty, typeof(BaseWindow));

            var source = new Uri("/Galtenex.CommonControls;component/Styles/WindowStyles.xaml", UriKind.Relative);
            // A new dictionary is created and merged for each window instance, so every BaseWindow
            // carries its own copy of the window styles.
            Resources.MergedDictionaries.Add(new ResourceDictionary {Source = source});
        }

        static BaseWindow()
        {
            // Makes the theme style lookup use BaseWindow as the default key, for this type and
            // for subclasses that don't override the metadata again.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow),
                new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        /// <summary>
        /// Names the template must give its elements for the lookups in OnApplyTemplate.
        /// </summary>
        private readonly string PART_DragBorder = "PART_DragBorder";
        private readonly string PART_CloseButton = "PART_CloseButton";
        private readonly string PART_MinimizeButton = "PART_MinimizeButton";

        private Border dragBorder;
        private Button closeButton;
        private Button minimizeButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is fetched with as, so a template that lacks a part or uses another
            // element type leaves that behavior off instead of throwing.
            dragBorder = GetTemplateChild(PART_DragBorder) as Border;
            if (dragBorder != null)
            {
                dragBorder.MouseDown += DragBorder_MouseDown;
            }

            closeButton = GetTemplateChild(PART_CloseButton) as Button;
            if (closeButton != null)
            {
                closeButton.Click += CloseButton_Click;
            }

            minimizeButton = GetTemplateChild(PART_MinimizeButton) as Button;
            if (minimizeButton != null)
            {
                minimizeButton.Click += MinimizeButton_Click;
            }
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        void DragBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so presses of other buttons on
            // the border are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Key.Capital is the Caps Lock key; it is handled in the preview pass, before child
            // controls get the key.
            if(e.Key == Key.Capital)
            {
                SetIsCapsLockOn();
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            // Caps Lock may have been toggled while another window had focus, so the state is
            // re-read whenever this window becomes active.
            SetIsCapsLockOn();

            base.OnActivated(e);
        }

        private void SetIsCapsLockOn()
        {
            // Tests the toggle bit, not the pressed bit: a state of Down|Toggled yields true, Down
            // alone yields false.
            IsCapsLockOn = (Keyboard.GetKeyStates(Key.Capital) & KeyStates.Toggled) == KeyStates.Toggled;
        }


        public bool IsCapsLockOn
        {
            get => (bool)GetValue(IsCapsLockOnProperty);
            // Only this class and subclasses can set it; other code reads it, as through
            // IBaseWindow.
            protected set => SetValue(IsCapsLockOnProperty, value);
        }

        /// <summary>
        /// Defaults to true; subclasses override it to report otherwise.
        /// </summary>
        public virtual bool HasBrightContent()
        {
            return true;
        }
    }
}
