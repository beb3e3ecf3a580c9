// Stands in for the LZMA SDK's SevenZip.CoderPropID and ICodeProgress, as KSevenZip names them.
namespace SevenZip
{
    public enum CoderPropID
    {
        DictionarySize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        Algorithm,
        EndMarker
    }

    // KSevenZip passes no progress listener (null).
    public interface ICodeProgress
    {
    }
}
