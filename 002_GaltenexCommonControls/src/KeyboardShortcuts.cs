/*
 * Holds fixed function-key assignments, F2 to F5, for shared commands. A second class reads font
 * sizes by key from the shared font size dictionary, which is loaded once.
 */
using System.Windows;
using System.Windows.Input;

namespace Galtenex.CommonControls
{
    public static class KeyboardShortcuts
    {
        public static readonly Key ShowConfigKey = Key.F2;
        public static readonly Key ShowUpozorneniPanelKey = Key.F3;
        public static readonly Key ShowPatientContextKey = Key.F4;
        public static readonly Key ReloadKey = Key.F5;
    }

    public static class FontSizesResourcer
    {
        private static readonly ResourceDictionary resourceDictionary = new ResourceDictionary
        {
            Source = new System.Uri("/Galtenex.CommonControls;component/Styles/FontSizes.xaml", System.UriKind.Relative)
        };

        /// <summary>
        /// Each key must exist and hold a double, otherwise the unboxing cast throws.
        /// </summary>
        public static double FontSize11 => (double)resourceDictionary["FontSize11"];
        public static double FontSize14 => (double)resourceDictionary["FontSize14"];
        public static double FontSize20 => (double)resourceDictionary["FontSize20"];
    }
}
