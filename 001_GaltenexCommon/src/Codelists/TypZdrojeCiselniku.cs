/*
 * Lists two source kinds, Csv and Xls, with underlying values zero and one.
 */
namespace Galtenex.Common.Codelists
{
    public enum TypZdrojeCiselniku
    {
        Csv,
        Xls
    }
}
