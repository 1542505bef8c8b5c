/*
 * Maps an ordinal spectrum number onto an in-memory list of boxed spectrum-info entries to look up
 * a name. The three-argument GetSpectrum forwards to the overload that takes a fourth argument,
 * passing null.
 */
using System;

namespace RALNELIO
{
    public partial class MSP_READ
    {
        private string MSP_Pathname;
        private string PtrPathname;
        private string Ptr;
        private Int32 iqLong;
        private Int32 num_found_spectra;
        private Int32 error_code;
        private ValueType[] SpecInfoList;
        private Int32 nSpecInfoListLen;
        private Int32 nSpecInfoListStart;

        public SearchCallBack callback;
        private NISTMS_callback nistms_callback;
        private char[] CallbackMsg;
        /// <summary>
        /// The list begins at ordinal nSpecInfoListStart, so ordnum 105 with a start of 100 reads
        /// index 5. The method returns null when error_code is nonzero, when the index lies outside
        /// the array or nSpecInfoListLen, when the name is null, or when SpecOffset is smaller than
        /// the index.
        /// </summary>
        public string GetSpecName(Int32 ordnum)
        {
            Int32 num = ordnum - this.nSpecInfoListStart;
            if (this.error_code == 0)
            {
                Array specInfoList = this.SpecInfoList;
                if (specInfoList != null && num < specInfoList.GetLength(0) && 0 <= num && num < this.nSpecInfoListLen && ((MSP_ONE_SPEC_INFO)this.SpecInfoList[num]).SpecName != null)
                {
                    ValueType valueType = this.SpecInfoList[num];
                    if (((MSP_ONE_SPEC_INFO)valueType).SpecOffset >= num)
                    {
                        return ((MSP_ONE_SPEC_INFO)valueType).SpecName;
                    }
                }
            }
            return null;
        }

        public Int32 GetSpectrum(Int32 ordnum, MASS_SPECTRUM sms, AUX_DATA saux)
        {
            return this.GetSpectrum(ordnum, sms, saux, null);
        }

    }
}
