namespace FENRALIX
{
	public class SPEC_IMPORT_PARMS
	{
		public int nNumPrecursorMzDigits;  /* the number of precursor mz digits */
		public int nNumProductPeakMzDigits;			/* number of product ion peak mz digits */
		public int nNumAccurateMs1PeakMzDigits;		/* number of MS1 peak mz digits */
		public bool bAccurateMs1ProdPeakMz;  /* is the MS1 peak list as accurate as the production spectrum peaks */
		/// <summary>
		/// The mz is changed as dMz * dMzMult + dMzAdd; the constructor sets both to 0.
		/// </summary>
		public double dMzMult;   /* apply this mz multiplier (dMz * dMultiplier + dAdd) */
		public double dMzAdd;	/* apply this mz offset (dMz * dMultiplier + dAdd) */
		public double dIntensityThresholdPercent;
		public double dIntensityThresholdAbs;
		public bool bGetSynonyms;
		public SPEC_IMPORT_PARMS(int k)
		{
			// The int argument only selects these defaults; -1 digit counts mark the values as
			// unset.
			nNumPrecursorMzDigits = -1;
			nNumProductPeakMzDigits = -1;
			nNumAccurateMs1PeakMzDigits = -1;
			bAccurateMs1ProdPeakMz = false;
			dMzMult = 0;
			dMzAdd = 0;
			dIntensityThresholdPercent = 0;
			dIntensityThresholdAbs = 0;
			bGetSynonyms = true;
		}
		public SPEC_IMPORT_PARMS()
		{
		}
	}


}
