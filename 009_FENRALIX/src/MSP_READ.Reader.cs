using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

// The other half of MSP_READ: opening an MSP library file and reading its spectra. Built into both
// FENRALIX and RALNELIO (whose project defines RALNELIO), which carry the same MSP_READ.
#if RALNELIO
namespace RALNELIO
#else
namespace FENRALIX
#endif
{
	public partial class MSP_READ
	{
		private const int ERR_NO_FILE = -1;
		private const int ERR_NO_SPECTRUM = -2;
		private static readonly char[] PeakSeparators = { ' ', '\t', ',', ';', ':', '(', ')', '[', ']', '{', '}' };

		/* indexes the spectra of an MSP file: each "Name:" line starts one, in file order */
		public MSP_READ(string msp_pathname)
		{
			MSP_Pathname = msp_pathname;
			List<ValueType> list = new List<ValueType>();
			try
			{
				using (FileStream fs = File.OpenRead(msp_pathname))
				{
					long offset;
					string line;
					while ((line = ReadLine(fs, out offset)) != null)
					{
						string value;
						if (Field(line, "Name", out value))
						{
							MSP_ONE_SPEC_INFO info;
							info.SpecName = value;
							info.SpecOffset = (int)offset;
							list.Add(info);
						}
					}
				}
			}
			catch (IOException)
			{
				error_code = ERR_NO_FILE;
			}
			catch (UnauthorizedAccessException)
			{
				error_code = ERR_NO_FILE;
			}
			SpecInfoList = list.ToArray();
			nSpecInfoListLen = SpecInfoList.Length;
			nSpecInfoListStart = 0;
			iqLong = num_found_spectra = nSpecInfoListLen;
		}

		/*
		   Reads the ordnum-th spectrum into sms (peaks, precursor) and saux (name, formula, MW, CAS number,
		   synonyms as zero-separated text, location); either may be null. parms may be null for the defaults.
		   Returns 0, or a negative error code.
		 */
		public int GetSpectrum(int ordnum, MASS_SPECTRUM sms, AUX_DATA saux, SPEC_IMPORT_PARMS parms)
		{
			if (error_code != 0)
				return error_code;
			int index = ordnum - nSpecInfoListStart;
			if (index < 0 || index >= nSpecInfoListLen)
				return ERR_NO_SPECTRUM;
			MSP_ONE_SPEC_INFO info = (MSP_ONE_SPEC_INFO)SpecInfoList[index];
			if (parms == null)
				parms = new SPEC_IMPORT_PARMS(0);
			List<double> mz = new List<double>();
			List<double> abund = new List<double>();
			List<string> synonyms = new List<string>();
			string name = null, formula = null;
			double mw = 0, precursor = 0;
			int casno = 0, numPeaks = -1;
			try
			{
				using (FileStream fs = File.OpenRead(MSP_Pathname))
				{
					fs.Position = info.SpecOffset;
					long offset;
					string line;
					while ((line = ReadLine(fs, out offset)) != null)
					{
						string value;
						if (numPeaks >= 0)
						{
							if (line.Trim().Length == 0 || mz.Count >= numPeaks)
								break;
							ReadPeaks(line, mz, abund);
						}
						else if (Field(line, "Name", out value))
						{
							if (name != null)
								break;
							name = value;
						}
						else if (Field(line, "Formula", out value))
							formula = value;
						else if (Field(line, "MW", out value))
							double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out mw);
						else if (Field(line, "CAS#", out value))
							int.TryParse(value.Split(' ', ';')[0].Replace("-", ""), out casno);
						else if (Field(line, "PrecursorMZ", out value))
							double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out precursor);
						else if (Field(line, "Synon", out value))
							synonyms.Add(value);
						else if (Field(line, "Num Peaks", out value))
							int.TryParse(value, out numPeaks);
					}
				}
			}
			catch (IOException)
			{
				return ERR_NO_FILE;
			}
			if (sms != null)
			{
				double max = 0;
				foreach (double a in abund)
					max = Math.Max(max, a);
				if (sms.mass == null)
					sms.mass = new uint[MASS_SPECTRUM.MAXPEAKS];
				if (sms.abund == null)
					sms.abund = new uint[MASS_SPECTRUM.MAXPEAKS];
				uint n = 0;
				for (int i = 0; i < mz.Count && n < sms.mass.Length && n < sms.abund.Length; i++)
				{
					if (abund[i] < parms.dIntensityThresholdAbs || abund[i] * 100.0 < max * parms.dIntensityThresholdPercent)
						continue;
					sms.mass[n] = (uint)Math.Round(ImportMz(mz[i], parms) * 100.0);
					sms.abund[n] = (uint)Math.Round(abund[i]);
					n++;
				}
				sms.num_peaks = n;
				sms.precursor_ion_100mz = precursor > 0 ? (uint)Math.Round(ImportMz(precursor, parms) * 100.0) : 0;
			}
			if (saux != null)
			{
				saux.name = name;
				saux.formula = formula;
				saux.mw = (uint)Math.Round(mw);
				saux.casno = casno;
				saux.spec_loc = SEARCH_IO.LIB_RECLOC(info.SpecOffset, 0, 0);
				saux.num_synonyms = parms.bGetSynonyms ? synonyms.Count : 0;
				saux.synonyms = parms.bGetSynonyms ? string.Join("\0", synonyms) : null;
			}
			return 0;
		}

		/* 0 as the multiplier leaves the m/z unchanged */
		private static double ImportMz(double mz, SPEC_IMPORT_PARMS parms)
		{
			return parms.dMzMult != 0 ? mz * parms.dMzMult + parms.dMzAdd : mz;
		}

		/* peak pairs "mz intensity", separated by blanks or punctuation; quoted annotations are skipped */
		private static void ReadPeaks(string line, List<double> mz, List<double> abund)
		{
			string[] parts = line.Split('"');
			StringBuilder unquoted = new StringBuilder();
			for (int i = 0; i < parts.Length; i += 2)
				unquoted.Append(parts[i]).Append(' ');
			string[] tokens = unquoted.ToString().Split(PeakSeparators, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i + 1 < tokens.Length; i += 2)
			{
				double m, a;
				if (double.TryParse(tokens[i], NumberStyles.Float, CultureInfo.InvariantCulture, out m)
					&& double.TryParse(tokens[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out a))
				{
					mz.Add(m);
					abund.Add(a);
				}
			}
		}

		private static bool Field(string line, string key, out string value)
		{
			value = null;
			if (line.Length <= key.Length || line[key.Length] != ':' || string.Compare(line, 0, key, 0, key.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			value = line.Substring(key.Length + 1).Trim();
			return true;
		}

		/* one line of ANSI text and the byte offset it starts at; null at the end of the file */
		private static string ReadLine(Stream s, out long offset)
		{
			offset = s.Position;
			List<byte> bytes = new List<byte>();
			int b;
			while ((b = s.ReadByte()) >= 0 && b != '\n')
				if (b != '\r')
					bytes.Add((byte)b);
			if (b < 0 && bytes.Count == 0)
				return null;
			return Encoding.Default.GetString(bytes.ToArray());
		}
	}
}
