/*
 * Converts scan data from the _fi_ layout to the _oap_ layout by raw pointer arithmetic at fixed
 * byte offsets. ConvertPeakRecords copies peaks between arrays of different strides and remaps
 * flag bits, and FillScanHeader sets bits in four header bytes from a scan event. Both write in
 * place into caller buffers, which must cover the offsets and counts used.
 */
using BrimerelFisher.Foundation.FConvert;

internal partial class Module1
{
	/// <summary>
	/// The two layouts have different peak strides and flag offsets, so each pointer advances by
	/// its own size.
	/// </summary>
	private const int OapPeakSize = 24;

	private const int OapPeakFlagsOffset = 20;

	private const int FiPeakSize = 32;

	private const int FiPeakFlagsOffset = 24;

	private const int ScanTypeOffset = 92;

	private const int ScanModeOffset = 93;

	private const int HigherIonBitsOffset = 96;

	private const int HigherOrderBitsOffset = 97;

	internal static unsafe void ConvertPeakRecords(OConvevw* converter, _oap_data_peak* pOapDataPeak, _fi_data_peak* pDataPeak, int nElements)
	{
		if (0 < nElements)
		{
			byte* target = (byte*)pOapDataPeak;
			byte* source = (byte*)pDataPeak;
			int remaining = nElements;
			do
			{
				*(double*)target = *(double*)source;
				*(double*)(target + 8) = *(double*)(source + 8);
				sbyte sourceFlags = *(sbyte*)(source + FiPeakFlagsOffset);
				sbyte flags = *(sbyte*)(target + OapPeakFlagsOffset);
				// Each ((a ^ b) & m) ^ b step copies the masked bits of a into b and keeps the
				// rest, so bits 0, 1, 2 and 4 pass straight across and target bits 6 and 7 keep
				// their values.
				flags = (sbyte)(((sourceFlags ^ flags) & 1) ^ flags);
				flags = (sbyte)(((flags ^ sourceFlags) & 2) ^ flags);
				flags = (sbyte)(((flags ^ sourceFlags) & 4) ^ flags);
				flags = (sbyte)(((flags ^ sourceFlags) & 16) ^ flags);
				// Source bit 3 goes to target bit 5 and source bit 5 goes to target bit 3;
				// sourceFlags itself never changes. For example, source 0x08 on target 0x00 gives
				// 0x20.
				flags = (sbyte)((((sourceFlags << 2) ^ flags) & 32) ^ flags);
				flags = (sbyte)((((sourceFlags >> 2) ^ flags) & 8) ^ flags);
				*(sbyte*)(target + OapPeakFlagsOffset) = flags;
				source += FiPeakSize;
				target += OapPeakSize;
				remaining--;
			}
			while (remaining > 0);
		}
	}

	internal static unsafe void FillScanHeader(OConvevw* converter, _oap_scan_header* pOAPScanHeader, CScanEvent* pScanEvent)
	{
		byte* header = (byte*)pOAPScanHeader;
		// Only OR is used, so bits the caller already set in these bytes are kept.
		header[ScanTypeOffset] |= 1;
		if (ScanEventScanData(pScanEvent) == SFScanData.SFCSD_ProfileData)
		{
			header[ScanTypeOffset] |= 0x40;
		}
		else
		{
			header[ScanTypeOffset] |= 0x10;
		}
		if (ScanEventPolarity(pScanEvent) == SFPolarityType.SFCPT_Positive)
		{
			header[ScanModeOffset] |= 2;
		}
		else
		{
			header[ScanModeOffset] |= 1;
		}
		if (ScanEventScanType(pScanEvent) != SFScanType.SFCST_MSChrom)
		{
			if (ScanEventMSOrder(pScanEvent) == SFMSOrder.SFCMO_MS2)
			{
				header[HigherOrderBitsOffset] |= 4;
			}
			else
			{
				header[HigherOrderBitsOffset] |= 0x10;
			}
		}
		else
		{
			header[ScanModeOffset] |= 0x10;
		}
		// These bits add to those set above. For example, a UVPDA scan that is not MSChrom gets
		// 0x10 and then 0x20, so byte 97 ends up as 0x30.
		switch (ScanEventMSOrder(pScanEvent))
		{
		case SFMSOrder.SFCMO_UVPDA:
			header[HigherOrderBitsOffset] |= 0x20;
			break;
		case SFMSOrder.SFCMO_PDA:
			header[HigherOrderBitsOffset] |= 0x40;
			break;
		case SFMSOrder.SFCMO_NotValid:
			header[HigherOrderBitsOffset] |= 2;
			break;
		}
		// APCI is written to byte 97 rather than byte 96, and unlisted modes set no bit.
		switch (ScanEventIonizationMode(pScanEvent))
		{
		case SFIonizationMode.SFCIM_EI:
			header[HigherIonBitsOffset] |= 1;
			break;
		case SFIonizationMode.SFCIM_CI:
			header[HigherIonBitsOffset] |= 2;
			break;
		case SFIonizationMode.SFCIM_FAB:
			header[HigherIonBitsOffset] |= 0x20;
			break;
		case SFIonizationMode.SFCIM_ESI:
		case SFIonizationMode.SFCIM_NSI:
			header[HigherIonBitsOffset] |= 0x80;
			break;
		case SFIonizationMode.SFCIM_APCI:
			header[HigherOrderBitsOffset] |= 1;
			break;
		case SFIonizationMode.SFCIM_TSP:
			header[HigherIonBitsOffset] |= 0x40;
			break;
		case SFIonizationMode.SFCIM_FD:
			header[HigherIonBitsOffset] |= 0x10;
			break;
		}
		ScanEventSourceCID(pScanEvent);
		ScanEventSourceCIDType(pScanEvent);
	}
}
