/*
 * Answers which file formats convert to which, using a static 9 by 9 matrix that the static
 * constructor fills in. Row r belongs to source format r. An entry equal to r means no conversion,
 * and every other entry names a destination. FConvertGetDestinationFormat reads one row, and
 * FConvertIsSourceFormat builds on it. FConvertDoConversion hands a record to a new instance,
 * whose fields hold per-conversion file names, messages and native converter pointers.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.FConvert
{
    public partial class FConvertClass
    {
        private static ConvertFileFormat[,] ConvertMatrix;
        private static int[] ArrayULAttr;
        private static int[] ArrayULAttr1;

        private unsafe OConvevw* objConvevw;

        private unsafe OConvert* objConvert;

        private string m_sError;
        private string fileIOError;
        private string fileIOWarning;
        private string m_szString;
        private string fullSourceFileName;
        private string fullDestinationFileName;
        private string destinationLogFile;
        private string temporaryDesinationtFileName;
        private string ultimateDestinationName;
        private string temporarySourceFileName;
        private string originalSourceFile;
        private string temporaryRawFileName;
        private FConvertRecord objectConvertRecord;
        private bool conversionWarning;
        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        private static int nUnlinkError;

        public FConvertClass()
        {
        }

        /// <summary>
        /// Text is the highest value (8), so this returns 9.
        /// </summary>
        public static unsafe int FConvertGetNumberOfFormats()
        {
            return (Convert.ToInt32(ConvertFileFormat.enumFormatText, CultureInfo.CurrentCulture) + 1);
        }

        /// <summary>
        /// Fills the array with the destinations of sourceFormat and returns 1. It returns -1 for
        /// an invalid format, a null array, or no destinations. Entries are taken in column order,
        /// skipping any equal to the source, until arraySize slots are used; the remaining slots
        /// are padded with sourceFormat. Example: LCQ's row yields ICIS, ANDI and Text, and with
        /// arraySize 9 the other six slots hold LCQ. Text's row lists only itself, so it returns
        /// -1, and an arraySize of 0 or less also gives -1.
        /// </summary>
        public static unsafe int FConvertGetDestinationFormat(ConvertFileFormat sourceFormat, ConvertFileFormat[] arrayDestinationFormats, int arraySize)
        {
            if (!FConvertClass.FConvertIsValidFormat(sourceFormat))
            {
                return -1;
            }
            int lastIndex = -1;
            if (arrayDestinationFormats == null)
            {
                return -1;
            }
            int column = 0;
            do
            {
                // The row is the source's integer value; the second test keeps lastIndex below
                // arraySize.
                if (FConvertClass.ConvertMatrix[Convert.ToInt32(sourceFormat, CultureInfo.CurrentCulture), column] != sourceFormat && lastIndex < (arraySize - 1))
                {
                    lastIndex += 1;
                    arrayDestinationFormats[lastIndex] = FConvertClass.ConvertMatrix[Convert.ToInt32(sourceFormat, CultureInfo.CurrentCulture), column];
                }
                column += 1;
            }
            while (column < 9);
            if (lastIndex == -1)
            {
                return -1;
            }
            int index = lastIndex + 1;
            if (index < arraySize)
            {
                do
                {
                    arrayDestinationFormats[index] = sourceFormat;
                    index += 1;
                }
                while (index < arraySize);
            }
            return 1;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FConvertIsValidFormat(ConvertFileFormat objectFileFormat)
        {
            // Valid means the integer value lies from 0 to 8, so (ConvertFileFormat)9 or -1 is
            // rejected.
            if (Convert.ToInt32(objectFileFormat, CultureInfo.CurrentCulture) >= Convert.ToInt32(ConvertFileFormat.enumFormatLCQ, CultureInfo.CurrentCulture))
            {
                int formatCount = (Convert.ToInt32(ConvertFileFormat.enumFormatText, CultureInfo.CurrentCulture) + 1);
                if (Convert.ToInt32(objectFileFormat, CultureInfo.CurrentCulture) < formatCount)
                {
                    return true;
                }
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool FConvertIsSourceFormat(ConvertFileFormat sourceFormat)
        {
            bool flag = false;
            // Nine slots hold a full row, so the result depends only on whether the row names
            // another format: true for 0 to 7, false for Text.
            ConvertFileFormat[] arrayDestinationFormats = new ConvertFileFormat[9];
            if (1 == FConvertClass.FConvertGetDestinationFormat(sourceFormat, arrayDestinationFormats, 9))
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Returns 1 whenever DoConversion returns, whatever the conversion's outcome; an exception
        /// from it propagates.
        /// </summary>
        public static unsafe int FConvertDoConversion(FConvertRecord convertRecordObject)
        {
            new FConvertClass(convertRecordObject).DoConversion();
            return 1;
        }

        static FConvertClass()
        {
            // Every row except LCQ's and Text's names LCQ once (Magnum's in column 3, the others
            // in column 0) and its own format elsewhere, so those formats convert only to LCQ.
            // LCQ's row names ICIS, ANDI and Text.
            ConvertMatrix = new ConvertFileFormat[9, 9];
            ConvertMatrix[0, 0] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[0, 1] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[0, 2] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[0, 3] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[0, 4] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[0, 5] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[0, 6] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[0, 7] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[0, 8] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[1, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[1, 1] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 2] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 3] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 4] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 5] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 6] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 7] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[1, 8] = ConvertFileFormat.enumFormatICIS;
            ConvertMatrix[2, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[2, 1] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 2] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 3] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 4] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 5] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 6] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 7] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[2, 8] = ConvertFileFormat.enumFormatGCQ;
            ConvertMatrix[3, 0] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 1] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 2] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 3] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[3, 4] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 5] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 6] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 7] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[3, 8] = ConvertFileFormat.enumFormatMagnum;
            ConvertMatrix[4, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[4, 1] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 2] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 3] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 4] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 5] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 6] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 7] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[4, 8] = ConvertFileFormat.enumFormatANDI;
            ConvertMatrix[5, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[5, 1] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 2] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 3] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 4] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 5] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 6] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 7] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[5, 8] = ConvertFileFormat.enumFormatAutomass;
            ConvertMatrix[6, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[6, 1] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 2] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 3] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 4] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 5] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 6] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 7] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[6, 8] = ConvertFileFormat.enumFormatMassLab2;
            ConvertMatrix[7, 0] = ConvertFileFormat.enumFormatLCQ;
            ConvertMatrix[7, 1] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 2] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 3] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 4] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 5] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 6] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 7] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[7, 8] = ConvertFileFormat.enumFormatLaserMAT;
            ConvertMatrix[8, 0] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 1] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 2] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 3] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 4] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 5] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 6] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 7] = ConvertFileFormat.enumFormatText;
            ConvertMatrix[8, 8] = ConvertFileFormat.enumFormatText;
            // Both attribute tables hold 0x40000000 at every index except 6, which is 0x60000000
            // here and 0x70000000 in the second table.
            int[] attributes = new int[9];
            attributes[0] = 0x40000000;
            attributes[1] = 0x40000000;
            attributes[2] = 0x40000000;
            attributes[3] = 0x40000000;
            attributes[4] = 0x40000000;
            attributes[5] = 0x40000000;
            attributes[6] = 0x60000000;
            attributes[7] = 0x40000000;
            attributes[8] = 0x40000000;
            ArrayULAttr = attributes;
            int[] alternateAttributes = new int[9];
            alternateAttributes[0] = 0x40000000;
            alternateAttributes[1] = 0x40000000;
            alternateAttributes[2] = 0x40000000;
            alternateAttributes[3] = 0x40000000;
            alternateAttributes[4] = 0x40000000;
            alternateAttributes[5] = 0x40000000;
            alternateAttributes[6] = 0x70000000;
            alternateAttributes[7] = 0x40000000;
            alternateAttributes[8] = 0x40000000;
            ArrayULAttr1 = alternateAttributes;
        }
    }
}
