/*
 * Converts native instrument records into the converter's own structures by reading and writing
 * raw byte offsets. OAPPeakToDataPeak widens an array of 24-byte peaks into 32-byte ones. The two
 * trailer routines read the same trailer: one fills a scan index block directly, the other fills a
 * scan event through Module1 setter calls. Both take the low and high mass from the trailer floats
 * at 8 and 12. CustomSafeCopy is a bounded string copy that reports -1 on unusable arguments.
 */
using System;

namespace BrimerelFisher.Foundation.FConvert
{
    public class CommonCode
    {
        private CommonCode()
        {
        }

        /// <summary>
        /// Copies nElements peaks, and does nothing when nElements is zero or negative. Per record:
        /// source bytes 0-15 go to destination 0-15, destination 16-19 become float zero, the
        /// source int at 16 goes to destination 20, and the source flag byte at 20 is merged into
        /// destination byte 24. Destination bytes 25-31 are not written.
        /// </summary>
        public unsafe static void OAPPeakToDataPeak(_fi_data_peak* pDataPeak, _oap_data_peak* pOapDataPeak, int nElements)
        {
            if (0 < nElements)
            {
                // Both cursors point at the current record's flag byte, so every other field is
                // reached by a negative offset from it.
                byte* source = ((byte*) pOapDataPeak) + 20;
                byte* destination = ((byte*) pDataPeak) + 24;
                int remaining = nElements;
                do
                {
                    *((double*) (destination - 24)) = *((double*) (source - 20));
                    *((double*) (destination - 16)) = *((double*) (source - 12));
                    *((float*) (destination - 8)) = 0;
                    *((int*) (destination - 4)) = *((int*) (source - 4));
                    // Source flag bits 0, 1, 2 and 4 are copied to the same bits, while source
                    // bits 3 and 5 land in destination bits 5 and 3. Destination bits 6 and 7 keep
                    // their prior contents. Example: source 0x08 sets destination bit 5 (0x20).
                    sbyte flags = (sbyte) (((*((sbyte*) destination) ^ *((sbyte*) source)) & 1) ^ *((sbyte*) destination));
                    *((sbyte*) destination) = flags;
                    flags = (sbyte) (((flags ^ *((sbyte*) source)) & 2) ^ flags);
                    *((sbyte*) destination) = flags;
                    flags = (sbyte) ((((*((sbyte*) source) << 2) ^ flags) & 0x20) ^ flags);
                    *((sbyte*) destination) = flags;
                    flags = (sbyte) (((flags ^ *((sbyte*) source)) & 0x10) ^ flags);
                    *((sbyte*) destination) = flags;
                    flags = (sbyte) ((((*((sbyte*) source) >> 2) ^ flags) & 8) ^ flags);
                    *((sbyte*) destination) = flags;
                    *((sbyte*) destination) = (sbyte) (((flags ^ *((sbyte*) source)) & 4) ^ flags);
                    source += 24;
                    destination += 32;
                }
                while ((--remaining) > 0);
            }
        }

        /// <summary>
        /// Offset 4 is always -1. The trailer int at 280 is zero-extended into the 64-bit field at
        /// 72, so -1 there becomes 4294967295. The int at 32 is likewise read as unsigned before it
        /// is widened to a double.
        /// </summary>
        public unsafe static void LCQTrailerToScanIndex(_fi_trailer* pTr, CVirtualMS* pVirMS, _fi_scan_index* ScanIndex, double starttime, _oap_scan_header* pOapScanHeader)
        {
            *((ulong*) (((byte*) ScanIndex) + 72)) = (uint) (*((int*) (((byte*) pTr) + 280)));
            *((int*) (((byte*) ScanIndex) + 4)) = -1;
            // Segment (byte 47) and event (byte 46) must both be nonzero to be packed zero-based,
            // event in the high 16 bits and segment in the low 16. Example: segment 3 and event 2
            // give (1 << 16) | 2 = 65538; if either is zero the result is -1.
            byte segmentNumber = *(((byte*) pTr) + 47);
            byte eventNumber;
            if (segmentNumber != 0 && (eventNumber = *(((byte*) pTr) + 46)) != 0)
            {
                *((int*) (((byte*) ScanIndex) + 8)) = ((ushort) (eventNumber - 1) << 16) | (ushort) (segmentNumber - 1);
            }
            else
            {
                *((int*) (((byte*) ScanIndex) + 8)) = -1;
            }
            *((int*) (((byte*) ScanIndex) + 12)) = Module1.RunHeaderQueryInt(Module1.GetVirtualRunHeader((CVirtualData*) pVirMS)) + 1;
            *((int*) (((byte*) ScanIndex) + 20)) = *((int*) (((byte*) pTr) + 284));
            *((double*) (((byte*) ScanIndex) + 24)) = starttime;
            *((double*) (((byte*) ScanIndex) + 32)) = *((double*) pTr);
            *((double*) (((byte*) ScanIndex) + 40)) = (uint) (*((int*) (((byte*) pTr) + 32)));
            *((double*) (((byte*) ScanIndex) + 48)) = *((float*) (((byte*) pTr) + 36));
            *((double*) (((byte*) ScanIndex) + 56)) = *((float*) (((byte*) pTr) + 8));
            *((double*) (((byte*) ScanIndex) + 64)) = *((float*) (((byte*) pTr) + 12));
        }

        /// <summary>
        /// Each property is decided on its own. Where no branch matches, the event keeps its
        /// existing value; this applies to the scan type, the dependent flag and, when there is no
        /// header, the scan data.
        /// </summary>
        public unsafe static void LCQTrailerToScanEvent(_fi_trailer* pTr, CScanEvent* rScanEvent, _oap_scan_header* pOapScanHeader)
        {
            SFPolarity polarity = (SFPolarity) (*(((byte*) pTr) + 53) & 1);
            Module1.ScanEventPolarity(rScanEvent, polarity);
            byte scanFlags = *(((byte*) pTr) + 52);
            byte zoomFlag = (byte) (scanFlags & 16);
            bool scanDataSet = false;
            // Profile is chosen here only when bit 64 is set together with either the zoom bit
            // (16) or header byte 40 equal to 1, a header exists, and header byte 95 lacks bit 64.
            // Otherwise control falls through; for example, zoom plus bit 64 with no header ends
            // up as Centroid.
            if (((zoomFlag != 0) && ((byte) (scanFlags & 64) != 0))
                || ((pOapScanHeader != null) && (*((sbyte*) (((byte*) pOapScanHeader) + 40)) == 1) && ((byte) (scanFlags & 64) != 0)))
            {
                if ((pOapScanHeader != null) && ((sbyte) (*((sbyte*) (((byte*) pOapScanHeader) + 95)) & 64) == 0))
                {
                    Module1.ScanEventScanData(rScanEvent, SFScanData.Profile);
                    scanDataSet = true;
                }
            }
            if (!scanDataSet)
            {
                // With bit 64 set and no zoom, header byte 95 bit 64 chooses Centroid if set and
                // Profile if clear, and nothing is set when there is no header.
                if (((byte) (scanFlags & 64) != 0) && (zoomFlag == 0))
                {
                    if (pOapScanHeader != null)
                    {
                        if ((sbyte) (*((sbyte*) (((byte*) pOapScanHeader) + 95)) & 64) != 0)
                        {
                            Module1.ScanEventScanData(rScanEvent, SFScanData.Centroid);
                        }
                        else
                        {
                            Module1.ScanEventScanData(rScanEvent, SFScanData.Profile);
                        }
                    }
                }
                else
                {
                    Module1.ScanEventScanData(rScanEvent, SFScanData.Centroid);
                }
            }
            float sourceCidVoltage = *((float*) (((byte*) pTr) + 48));
            SFSourceCID sourceCid;
            // Magnitude decides, so -0.0005 reads as off and -0.01 reads as on.
            if ((float) Math.Abs((double) sourceCidVoltage) > 0.001)
            {
                sourceCid = SFSourceCID.On;
            }
            else
            {
                sourceCid = SFSourceCID.Off;
            }
            Module1.ScanEventSourceCID(rScanEvent, sourceCid);
            SFTurboScan turboScan;
            if (*(((byte*) pTr) + 45) != 3)
            {
                turboScan = SFTurboScan.Off;
            }
            else
            {
                turboScan = SFTurboScan.On;
            }
            Module1.ScanEventTurboScan(rScanEvent, turboScan);
            byte scanMode = *(((byte*) pTr) + 44);
            // Mode 10 to 19 sets the flag off and 0 to 9 sets it on; 20 and above leave it
            // unchanged.
            if ((scanMode >= 10) && (scanMode <= 19))
            {
                Module1.ScanEventSetDependent(rScanEvent, DependentScanFlag.Off);
            }
            else if (scanMode <= 9)
            {
                Module1.ScanEventSetDependent(rScanEvent, DependentScanFlag.On);
            }
            // Modes 1, 10, 11, 12 and 14 are Full, mode 2 depends on the int at 84, and modes 3,
            // 15 and 16 are Zoom. Any other mode, including 0, sets no scan type.
            switch (scanMode - 1)
            {
                case 0:
                case 9:
                case 10:
                case 11:
                case 13:
                    Module1.ScanEventScanType(rScanEvent, SFScanType.Full);
                    break;
                case 1:
                {
                    int msOrder = *((int*) (((byte*) pTr) + 84));
                    if (msOrder == 1)
                    {
                        Module1.ScanEventScanType(rScanEvent, SFScanType.SIM);
                    }
                    else if (msOrder == 2)
                    {
                        Module1.ScanEventScanType(rScanEvent, SFScanType.SRM);
                    }
                    else if (msOrder > 2)
                    {
                        Module1.ScanEventScanType(rScanEvent, SFScanType.CRM);
                    }
                    break;
                }
                case 2:
                case 14:
                case 15:
                    Module1.ScanEventScanType(rScanEvent, SFScanType.Zoom);
                    break;
            }
            // Byte 57 bits 2, 32 and 64 are tested in that order. Only when none of them is set is
            // the int at 84 passed unchanged as the SFMSOrder value.
            byte msOrderFlags = *(((byte*) pTr) + 57);
            if ((byte) (msOrderFlags & 2) != 0)
            {
                Module1.ScanEventMSOrder(rScanEvent, SFMSOrder.Parent);
            }
            else if ((byte) (msOrderFlags & 32) != 0)
            {
                Module1.ScanEventMSOrder(rScanEvent, SFMSOrder.NeutralGain);
            }
            else if ((byte) (msOrderFlags & 64) != 0)
            {
                Module1.ScanEventMSOrder(rScanEvent, SFMSOrder.NeutralLoss);
            }
            else
            {
                Module1.ScanEventMSOrder(rScanEvent, (SFMSOrder) (*((int*) (((byte*) pTr) + 84))));
            }
            // The trailer holds precursor masses at offset 88 and values at offset 128: ten slots of each.
            const int maxReactions = (128 - 88) / sizeof(float);
            // Order minus one, clamped to 0..10: order 3 gives 2 reactions and order 15 gives 10.
            // int.MinValue wraps to int.MaxValue on decrement and is also clamped to 10.
            int reactionCount = *((int*) (((byte*) pTr) + 84)) - 1;
            if (reactionCount < 0)
            {
                reactionCount = 0;
            }
            else if (reactionCount > maxReactions)
            {
                reactionCount = maxReactions;
            }
            Module1.ScanEventIntB(rScanEvent, reactionCount);
            int reactionIndex = 0;
            if (0 < reactionCount)
            {
                byte* precursor = ((byte*) pTr) + 128;
                do
                {
                    CMSReaction* reaction = Module1.ScanEventGetReaction(rScanEvent, reactionIndex);
                    // Reaction i reads the floats at 88+4i and 128+4i with a fixed 2.0 between
                    // them; for i = 2 these are offsets 96 and 136.
                    Module1.ReactionValueA(reaction, (double) (*((float*) (precursor - 40))));
                    Module1.ReactionValueB(reaction, 2d);
                    Module1.ReactionValueC(reaction, (double) (*((float*) precursor)));
                    reactionIndex += 1;
                    precursor += 4;
                }
                while (reactionIndex < reactionCount);
            }
            // The first match wins: byte 56 bits 1, 2, 32 and 128, then byte 57 bit 1, then byte
            // 56 bits 64 and 16, otherwise Any. Example: byte 56 = 0x81 gives ElectronImpact, not
            // Electrospray.
            byte ionizationFlags = *(((byte*) pTr) + 56);
            if ((byte) (ionizationFlags & 1) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.ElectronImpact);
            }
            else if ((byte) (ionizationFlags & 2) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.SFCIM_CI);
            }
            else if ((byte) (ionizationFlags & 32) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.FastAtomBombardment);
            }
            else if ((byte) (ionizationFlags & 128) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.Electrospray);
            }
            else if ((byte) (*(((byte*) pTr) + 57) & 1) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.AtmosphericPressureChemicalIonization);
            }
            else if ((byte) (ionizationFlags & 64) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.Thermospray);
            }
            else if ((byte) (ionizationFlags & 16) != 0)
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.FieldDesorption);
            }
            else
            {
                Module1.ScanEventIonizationMode(rScanEvent, SFIonizationMode.Any);
            }
            // One mass range is set up. IntC is set to 1 before range 0 is fetched, and IntA is
            // set to 1 after that range's bounds are written.
            Module1.ScanEventSetIntC(rScanEvent, 1);
            CMassRange* massRange = Module1.ScanEventGetMassRange(rScanEvent, 0);
            Module1.SetMassRangeLow(massRange, *((float*) (((byte*) pTr) + 8)));
            Module1.SetMassRangeHigh(massRange, *((float*) (((byte*) pTr) + 12)));
            Module1.ScanEventSetIntA(rScanEvent, 1);
        }

        /// <summary>
        /// Returns -1 without touching the destination if either pointer is null or either size is
        /// zero; otherwise it returns what Module1.strncpy_s returns. When the destination is
        /// larger than the count, the count passes through unchanged: size 32 and count 10 copy at
        /// most 10.
        /// </summary>
        public unsafe static int CustomSafeCopy(sbyte* _Dst, uint _SizeInBytes, sbyte* _Src, uint _MaxCount)
        {
            int result = -1;
            uint count = _MaxCount;
            if ((_Dst != null) && (_Src != null) && (_SizeInBytes > 0) && (_MaxCount > 0))
            {
                // When the destination is not larger than the requested count, one byte is held back
                // for the terminator. Example: size 8, count 20 copies at most 7.
                if (_SizeInBytes <= _MaxCount)
                {
                    count = (_SizeInBytes - 1);
                }
                result = Module1.strncpy_s(_Dst, _SizeInBytes, _Src, count);
            }
            return result;
        }
    }
}
