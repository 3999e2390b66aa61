/*
 * A button with a main text, a sub text and a data template for its image, combined with XAML
 * markup through InitializeComponent. The three dependency properties default to null, so a
 * template that shows them renders nothing until they are set. The static constructor points the
 * default style lookup at this type, so a theme style keyed by TwoLineImageButton supplies the
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galtenex.CommonControls
{
    public partial class TwoLineImageButton : Button
    {
        public static readonly DependencyProperty MainTextProperty = DependencyProperty.Register(nameof(MainText), typeof(string), typeof(TwoLineImageButton), new PropertyMetadata(null));

        public string MainText
        {
            get => (string)GetValue(MainTextProperty);
            set => SetValue(MainTextProperty, value);
        }

        public static readonly DependencyProperty SubTextProperty = DependencyProperty.Register(nameof(SubText), typeof(string), typeof(TwoLineImageButton), new PropertyMetadata(null));

        public string SubText
        {
            get => (string)GetValue(SubTextProperty);
            set => SetValue(SubTextProperty, value);
        }

        public static readonly DependencyProperty ImageDataTemplateProperty = DependencyProperty.Register(nameof(ImageDataTemplate), typeof(DataTemplate), typeof(TwoLineImageButton), new PropertyMetadata(null));

        public DataTemplate ImageDataTemplate
        {
            get => (DataTemplate)GetValue(ImageDataTemplateProperty);
            set => SetValue(ImageDataTemplateProperty, value);
        }

        static TwoLineImageButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TwoLineImageButton), new FrameworkPropertyMetadata(typeof(TwoLineImageButton)));
        }

        public TwoLineImageButton()
        {
            // Loads the XAML half of this partial class.
            InitializeComponent();
        }
    }
}
