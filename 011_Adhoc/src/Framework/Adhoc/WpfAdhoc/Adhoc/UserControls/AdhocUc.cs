/*
 * Declares the internal set of summary kinds, from SUM through MAX, plus NONE.
 */
namespace Weldemex.BI.Adhoc.UserControls
{
    internal enum SummaryType
    {
        SUM,
        AVG,
        COUNT,
        MIN,
        MAX,
        NONE
    }
}
