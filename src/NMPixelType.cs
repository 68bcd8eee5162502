/*
 * Lists pixel sample formats by byte width (one or two) and signedness, plus an unknown value.
 */
namespace SalivaryAnalysisCore
{
    internal enum NMPixelType
    {
        unsigned_single_byte,
        signed_single_byte,
        unsigned_double_byte,
        signed_double_byte,
        unknown
    }
}
