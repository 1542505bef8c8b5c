/*
 * Numbers the nine formats from LCQ (0) to Text (8). FConvertClass uses these values as matrix
 * rows and as its validity range.
 */
namespace BrimerelFisher.Foundation.FConvert
{
    public enum ConvertFileFormat
    {
        enumFormatText = 8,
        enumFormatLaserMAT = 7,
        enumFormatMassLab2 = 6,
        enumFormatAutomass = 5,
        enumFormatANDI = 4,
        enumFormatMagnum = 3,
        enumFormatGCQ = 2,
        enumFormatICIS = 1,
        enumFormatLCQ = 0
    }
}
