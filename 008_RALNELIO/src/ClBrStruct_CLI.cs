/*
 * Holds the nCl and nBr counts, several probability fields, and warning strings with their type
 * codes. Only the int constructor allocates Warnings and WarningTypes, both at length 8
 * (WARNING_NUM_CLI); the parameterless constructor leaves them null.
 */
using System;

namespace RALNELIO
{
    public class ClBrStruct_CLI
    {
        public const Int32 WARNING_NUM_CLI = 8;
        public const Int32 MAX_WARN_STR_CLI = 70;
        public const Int32 ERR_STR_LEN = 40;

        public Int32 nCl;
        public Int32 nBr;
        public Int32 nWarnings;
        public string[] Warnings;
        public string Error;

        public Int32[] WarningTypes;
        public Int32 prob;
        public Int32 prob_clbr;
        public Int32 any_cl;
        public Int32 any_br;

        public ClBrStruct_CLI(int dummy)
        {
            this.Warnings = new string[8];
            this.WarningTypes = new Int32[8];
        }
        public ClBrStruct_CLI()
        {
        }
    }
}
