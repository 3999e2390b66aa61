/*
 * Gives code access to named brushes from the shared colors dictionary, which is loaded once, when
 * the class is first used. Each property looks up the brush stored under its own name and returns
 * a clone. A caller can therefore change the result without touching the shared resource or the
 * brushes other callers hold.
 */
using System.Windows;
using System.Windows.Media;

namespace Galtenex.CommonControls
{
    public static class ColorsResourcer
    {
        private static readonly ResourceDictionary resourceDictionary = new ResourceDictionary
        {
            Source = new System.Uri("/Galtenex.CommonControls;component/Styles/Colors.xaml", System.UriKind.Relative)
        };

        private static SolidColorBrush GetColor(string colorName)
        {
            // A missing key yields null, and the ?. then returns null, while a value that isn't a
            // SolidColorBrush makes the cast throw. Every call produces a fresh copy.
            return ((SolidColorBrush)resourceDictionary[colorName])?.Clone();
        }

        public static SolidColorBrush DarkBlue           => GetColor(nameof(DarkBlue));
        public static SolidColorBrush Gray400            => GetColor(nameof(Gray400));
        public static SolidColorBrush Gray900            => GetColor(nameof(Gray900));
        public static SolidColorBrush PastelGreen        => GetColor(nameof(PastelGreen));
        public static SolidColorBrush PastelBlue         => GetColor(nameof(PastelBlue));
        public static SolidColorBrush PastelPurple       => GetColor(nameof(PastelPurple));
        public static SolidColorBrush PastelPink         => GetColor(nameof(PastelPink));
        public static SolidColorBrush PastelRed          => GetColor(nameof(PastelRed));
        public static SolidColorBrush PastelOrange       => GetColor(nameof(PastelOrange));
        public static SolidColorBrush PastelYellow       => GetColor(nameof(PastelYellow));
        public static SolidColorBrush PastelLightGreen   => GetColor(nameof(PastelLightGreen));
        public static SolidColorBrush Orange             => GetColor(nameof(Orange));
    }
}
