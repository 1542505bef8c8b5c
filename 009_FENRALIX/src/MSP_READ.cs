using FENRALIX;
using System;

namespace FENRALIX
{


	public partial class MSP_READ
	{


		/* the filename of the MSP file */
		private string MSP_Pathname;
		/* the filename of the associated .PTR file */
		private string PtrPathname;
		private string Ptr;
		private int iqLong;   /* number of spectra in the library */
 

		private int num_found_spectra;
		private int error_code;
		/* ordered list of spectrum names */
		private System.ValueType[] SpecInfoList;
		private int nSpecInfoListLen;
		private int nSpecInfoListStart;
		public SearchCallBack callback;
		private NISTMS_callback nistms_callback;
		private char[] CallbackMsg;  /* error messages for DLL users */
		/* return the name of the ordnum-th spectrum in the ordered spec_id list */
		public string GetSpecName(int ordnum)
		{
			// ordnum is relative to nSpecInfoListStart, e.g. a start of 100 and ordnum 103 read
			// index 3.
			int index = ordnum - nSpecInfoListStart;
			// Any earlier error makes every lookup return null.
			if (error_code == 0)
			{
				ValueType x;
				if (SpecInfoList != null && index < SpecInfoList.GetLength(0) && index >= 0)
				{
					if (index < nSpecInfoListLen)
					{
						if ( ((MSP_ONE_SPEC_INFO) SpecInfoList[index]).SpecName != null)
						{
							x = SpecInfoList[index];
							// The name is returned only when the stored SpecOffset is at least the
							// index; otherwise the result is null.
							if ( ((MSP_ONE_SPEC_INFO) x).SpecOffset >= index)
								return ((MSP_ONE_SPEC_INFO) x).SpecName;
						}
					}
				}
			}
			return null;
		}
		/*
		   Reads a spectrum from the library.
		   ordnum is the ordered spectrum number in the SpecInfoList list.
		 */
		public int GetSpectrum(int ordnum, MASS_SPECTRUM sms, AUX_DATA saux)
		{
			// Same as the four-argument overload with a null last argument.
			return GetSpectrum(ordnum, sms, saux, null);
		}
	}

}
