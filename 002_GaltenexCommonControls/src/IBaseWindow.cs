/*
 * Read-only view of a base window's button visibility, Caps Lock state and content brightness.
 */
using System.Windows;

namespace Galtenex.CommonControls
{
    public interface IBaseWindow
    {
        Visibility CloseButtonVisibility { get; }
        Visibility MinimizeButtonVisibility { get; }
        bool IsCapsLockOn { get; }
        bool HasBrightContent();
    }
}
