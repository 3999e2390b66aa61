/*
 * Declares a settable Language string and a read-only SlovnikyFolder string.
 */
namespace Galtenex.Common
{
    public interface ILocalizationSettings
    {
        string Language { get; set; }
        string SlovnikyFolder { get; }
    }
}
