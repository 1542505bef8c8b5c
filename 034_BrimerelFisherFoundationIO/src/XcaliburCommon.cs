/*
 * Converts between Xcaliburxxx-prefixed enumerations or integer codes and the library's own trace,
 * event, device, spectrum and tolerance types. Every method is static and the class has no fields,
 * so calls may come in any order. Each conversion is a switch that falls back for unlisted input:
 * Xtic for trace types, XTimedStartThreshold for opcodes, NoDevice or XNoDevice for detectors, -1
 * or XInvalidSpectrumType for spectrum types, and AMU or XUnitsAmu for tolerance units. A packed
 * packet type integer is read as separate fields: the low byte selects the spectrum type and bits
 * 16 to 23 hold the SI scan data.
 */
namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// Static methods and properties useful when handling Brimerel Scientific Xcalibur files
    /// and associated objects.
    /// </summary>
    public sealed class XcaliburCommon
    {
        /// <summary>
        /// Converts the specified trace type to an <see cref="XcaliburTraceType"/> object.
        /// </summary>
        /// 
        /// <param name="traceType">
        /// The <em>ChroTraceTypes</em> value to convert.
        /// </param>
        /// 
        /// <returns>
        /// The <see cref="XcaliburTraceType"/> object derived from <em>traceType</em>.
        /// </returns>
        public static XcaliburTraceType GetTraceType(ChroTraceTypes traceType)
        {
            XcaliburTraceType xcaliburTraceType;

            // The mapping goes by case, not by name, so adding a member to either enumeration
            // needs a matching case here or it silently becomes Xtic.
            switch (traceType)
            {
                case ChroTraceTypes.ctMasses:
                    xcaliburTraceType = XcaliburTraceType.XMassRange;
                    break;
                case ChroTraceTypes.ctTIC:
                    xcaliburTraceType = XcaliburTraceType.Xtic;
                    break;
                case ChroTraceTypes.ctBasePeak:
                    xcaliburTraceType = XcaliburTraceType.XBasePeak;
                    break;
                case ChroTraceTypes.ctAnalog1:
                    xcaliburTraceType = XcaliburTraceType.XAnalog1;
                    break;
                case ChroTraceTypes.ctAnalog2:
                    xcaliburTraceType = XcaliburTraceType.XAnalog2;
                    break;
                case ChroTraceTypes.ctAnalog3:
                    xcaliburTraceType = XcaliburTraceType.XAnalog3;
                    break;
                case ChroTraceTypes.ctAnalog4:
                    xcaliburTraceType = XcaliburTraceType.XAnalog4;
                    break;
                case ChroTraceTypes.ctWavelength:
                    xcaliburTraceType = XcaliburTraceType.XWavelengthRange;
                    break;
                // Here the names do not line up: ctAbsorbance yields XTotalScan, and ctMaxPlot
                // below yields XSpectrumMaxim.
                case ChroTraceTypes.ctAbsorbance:
                    xcaliburTraceType = XcaliburTraceType.XTotalScan;
                    break;
                case ChroTraceTypes.ctMaxPlot:
                    xcaliburTraceType = XcaliburTraceType.XSpectrumMaxim;
                    break;
                case ChroTraceTypes.ctChannelA:
                    xcaliburTraceType = XcaliburTraceType.XChannelA;
                    break;
                case ChroTraceTypes.ctChannelB:
                    xcaliburTraceType = XcaliburTraceType.XChannelB;
                    break;
                case ChroTraceTypes.ctChannelC:
                    xcaliburTraceType = XcaliburTraceType.XChannelC;
                    break;
                case ChroTraceTypes.ctChannelD:
                    xcaliburTraceType = XcaliburTraceType.XChannelD;
                    break;
                // The numbered channels 1 to 4 map to the XadCardCh values, while the lettered
                // channels A to D above map to XChannelA to XChannelD; the two groups are kept
                // apart.
                case ChroTraceTypes.ctChannel1:
                    xcaliburTraceType = XcaliburTraceType.XadCardCh1;
                    break;
                case ChroTraceTypes.ctChannel2:
                    xcaliburTraceType = XcaliburTraceType.XadCardCh2;
                    break;
                case ChroTraceTypes.ctChannel3:
                    xcaliburTraceType = XcaliburTraceType.XadCardCh3;
                    break;

                case ChroTraceTypes.ctChannel4:
                    xcaliburTraceType = XcaliburTraceType.XadCardCh4;
                    break;
                default:
                    // Any trace type without a case, including future members, comes back as a TIC
                    // trace, so callers cannot tell unknown input from a real ctTIC.
                    xcaliburTraceType = XcaliburTraceType.Xtic;
                    break;
            }

            return xcaliburTraceType;
        }

        /// <summary>
        /// Converts the supplied ApexTrack opcode value to a corresponding
        /// <see cref="XcaliburAvalonEventOpcode"/>. Unrecognized and unsupported 
        /// opcodes are converted to the <em>XTimedStartThreshold</em> value.
        /// </summary>
        /// 
        /// <param name="opcode">
        /// The ApexTrack opcode value to convert.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="XcaliburAvalonEventOpcode"/> corresponding to the supplied 
        /// <em>opcode</em> value.
        /// </returns>
        public static XcaliburAvalonEventOpcode GetAvalonEventOpcode(int opcode)
        {
            XcaliburAvalonEventOpcode avalonEventOpcode;

            // Opcode numbers have gaps: 4, 9, 13, 14, 19, 20, 24, anything below 1 and anything
            // above 28 have no case and fall to the default. For example, opcode 4 returns
            // XTimedStartThreshold, exactly like opcode 1.
            switch (opcode)
            {
                // Timed opcodes sit in 1 to 12 and their initial counterparts are 20 higher. So 1
                // and 21 are start threshold, 2 and 22 end, 3 and 23 area, 5 and 25 PP, 6 and 26
                // negative peaks, 7 and 27 bunch factor, and 8 and 28 tension.
                case 1:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedStartThreshold;
                    break;
                case 2:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedEndThreshold;
                    break;
                case 3:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedAreaThreshold;
                    break;
                case 5:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedPPThreshold;
                    break;
                case 6:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedNegativePeaks;
                    break;
                case 7:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedBunchFactor;
                    break;
                case 8:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedTension;
                    break;
                // Tangent skim and the shoulder opcodes (10 to 12) and the cluster opcodes (15 to
                // 18) have no initial counterpart in the 21 to 28 range.
                case 10:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedTangentSkim;
                    break;
                case 11:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedShouldersOn;
                    break;
                case 12:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedShouldersOff;
                    break;
                case 15:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedForceClusterOn;
                    break;
                case 16:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedForceClusterOff;
                    break;
                case 17:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XDisableClusterOn;
                    break;
                case 18:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XDisableClusterOff;
                    break;
                case 21:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialStartThreshold;
                    break;
                case 22:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialEndThreshold;
                    break;
                case 23:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialAreaThreshold;
                    break;
                case 25:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialPPThreshold;
                    break;
                case 26:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialNegativePeaks;
                    break;
                case 27:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialBunchFactor;
                    break;
                case 28:
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XInitialTension;
                    break;
                default:
                    // An unsupported opcode gives the same result as a genuine opcode 1, so the
                    // output alone cannot show whether the input was recognized.
                    avalonEventOpcode = XcaliburAvalonEventOpcode.XTimedStartThreshold;
                    break;
            }

            return avalonEventOpcode;
        }

        /// <summary>
        /// Gets the VirtualDevice type value corresponding to the specified
        /// XCalibur detector type.
        /// </summary>
        /// 
        /// <param name="detectorType">An XCalibur detector type to be converted.</param>
        /// 
        /// <returns>A VirtualDevice type value.</returns>
        internal static VirtualDeviceType GetXcaliburDetectorValue(XcaliburDetectorType detectorType)
        {
            // The initializer stands in for a default branch: any detector type without a case
            // returns NoDevice without entering the switch body.
            VirtualDeviceType virtualDeviceValue = VirtualDeviceType.NoDevice;

            // This is the reverse of GetXcaliburDetectorType for the eight listed members.
            // Converting one of them there and back returns the starting value; a change to one
            // switch needs the same change to the other.
            switch (detectorType)
            {
                case XcaliburDetectorType.XNoDevice:
                    virtualDeviceValue = VirtualDeviceType.NoDevice;
                    break;
                case XcaliburDetectorType.XmsDevice:
                    virtualDeviceValue = VirtualDeviceType.Ms;
                    break;
                case XcaliburDetectorType.XmsAnalogDevice:
                    virtualDeviceValue = VirtualDeviceType.MsAnalog;
                    break;
                case XcaliburDetectorType.XAnalogDevice:
                    virtualDeviceValue = VirtualDeviceType.Analog;
                    break;
                case XcaliburDetectorType.XpdaDevice:
                    virtualDeviceValue = VirtualDeviceType.Pda;
                    break;
                case XcaliburDetectorType.XuvDevice:
                    virtualDeviceValue = VirtualDeviceType.Uv;
                    break;
                case XcaliburDetectorType.XStatusDevice:
                    virtualDeviceValue = VirtualDeviceType.Status;
                    break;
                case XcaliburDetectorType.XEndDevice:
                    virtualDeviceValue = VirtualDeviceType.End;
                    break;
            }

            return virtualDeviceValue;
        }

        /// <summary>
        /// Gets the detector type corresponding to the supplied <see cref="VirtualDeviceType"/>.
        /// </summary>
        /// 
        /// <param name="virtualDeviceType">
        /// The <em>VirtualDeviceType</em> value of interest.
        /// </param>
        /// 
        /// <returns>
        /// A <see cref="XcaliburDetectorType"/> value corresponding to the supplied 
        /// device type.
        /// </returns>
        internal static XcaliburDetectorType GetXcaliburDetectorType(VirtualDeviceType virtualDeviceType)
        {
            XcaliburDetectorType detectorType;
            switch (virtualDeviceType)
            {
                case VirtualDeviceType.NoDevice:
                    detectorType = XcaliburDetectorType.XNoDevice;
                    break;
                case VirtualDeviceType.Ms:
                    detectorType = XcaliburDetectorType.XmsDevice;
                    break;
                case VirtualDeviceType.MsAnalog:
                    detectorType = XcaliburDetectorType.XmsAnalogDevice;
                    break;
                case VirtualDeviceType.Analog:
                    detectorType = XcaliburDetectorType.XAnalogDevice;
                    break;
                case VirtualDeviceType.Pda:
                    detectorType = XcaliburDetectorType.XpdaDevice;
                    break;
                case VirtualDeviceType.Uv:
                    detectorType = XcaliburDetectorType.XuvDevice;
                    break;
                case VirtualDeviceType.Status:
                    detectorType = XcaliburDetectorType.XStatusDevice;
                    break;
                case VirtualDeviceType.End:
                    detectorType = XcaliburDetectorType.XEndDevice;
                    break;
                default:
                    // Unlisted device types become XNoDevice, matching the NoDevice fallback of
                    // the reverse conversion.
                    detectorType = XcaliburDetectorType.XNoDevice;
                    break;
            }

            return detectorType;
        }

        /// <summary>
        /// This is the inverse of GetSpectrumType for codes 0 to 24. For example, XFtCentType gives
        /// 20 here, and GetSpectrumType with a low byte of 20 gives XFtCentType back.
        /// </summary>
        internal static int GetSpectrumTypeValue(XcaliburSpectrumPacketType spectrumPacketType)
        {
            // -1 is returned for any member without a case, including XInvalidSpectrumType, so
            // callers can check for a negative result.
            int spectrumTypeValue = -1;

            switch (spectrumPacketType)
            {
                case XcaliburSpectrumPacketType.XProfSpType:
                    spectrumTypeValue = 0;
                    break;
                case XcaliburSpectrumPacketType.XLrSpType:
                    spectrumTypeValue = 1;
                    break;
                case XcaliburSpectrumPacketType.XHRSpType:
                    spectrumTypeValue = 2;
                    break;
                case XcaliburSpectrumPacketType.XProfIndexType:
                    spectrumTypeValue = 3;
                    break;
                case XcaliburSpectrumPacketType.XCompAccSpType:
                    spectrumTypeValue = 4;
                    break;
                case XcaliburSpectrumPacketType.XStdAccSpType:
                    spectrumTypeValue = 5;
                    break;
                case XcaliburSpectrumPacketType.XStdUncalSpType:
                    spectrumTypeValue = 6;
                    break;
                case XcaliburSpectrumPacketType.XAccMassProfSpType:
                    spectrumTypeValue = 7;
                    break;
                case XcaliburSpectrumPacketType.XDgXAqrType:
                    spectrumTypeValue = 8;
                    break;
                case XcaliburSpectrumPacketType.XDgXAqrIndexType:
                    spectrumTypeValue = 9;
                    break;
                case XcaliburSpectrumPacketType.XDgXAsrType:
                    spectrumTypeValue = 10;
                    break;
                case XcaliburSpectrumPacketType.XDgXAsrIndexType:
                    spectrumTypeValue = 11;
                    break;
                case XcaliburSpectrumPacketType.XChannelUVType:
                    spectrumTypeValue = 12;
                    break;
                case XcaliburSpectrumPacketType.XMsAnalogType:
                    spectrumTypeValue = 13;
                    break;
                case XcaliburSpectrumPacketType.XProfSpType2:
                    spectrumTypeValue = 14;
                    break;
                case XcaliburSpectrumPacketType.XLrSpType2:
                    spectrumTypeValue = 15;
                    break;
                case XcaliburSpectrumPacketType.XProfSpType3:
                    spectrumTypeValue = 16;
                    break;
                case XcaliburSpectrumPacketType.XLrSpType3:
                    spectrumTypeValue = 17;
                    break;
                case XcaliburSpectrumPacketType.XLtCentType:
                    spectrumTypeValue = 18;
                    break;
                case XcaliburSpectrumPacketType.XLtProfType:
                    spectrumTypeValue = 19;
                    break;
                case XcaliburSpectrumPacketType.XFtCentType:
                    spectrumTypeValue = 20;
                    break;
                case XcaliburSpectrumPacketType.XFtProfType:
                    spectrumTypeValue = 21;
                    break;
                case XcaliburSpectrumPacketType.XHrCompProf:
                    spectrumTypeValue = 22;
                    break;
                case XcaliburSpectrumPacketType.XLrCompProf:
                    spectrumTypeValue = 23;
                    break;
                case XcaliburSpectrumPacketType.XLrSpType4:
                    spectrumTypeValue = 24;
                    break;
            }

            return spectrumTypeValue;
        }

        /// <summary>
        /// Gets the SI scan data from the packet type.
        /// </summary>
        /// 
        /// <param name="packetType">Packet type of the spectrum.</param>
        /// 
        /// <returns>SIscandata information contained in the packet.</returns>
        internal static XcaliburSIScanData GetSiScanData(int packetType)
        {
            // Shifting right by 16 and masking with 0xFF keeps bits 16 to 23 only. For example,
            // 0x00030014 shifts to 0x0003 and masks to 3. The enum cast does no range check, so
            // any byte value from 0 to 255 is returned as an XcaliburSIScanData.
            return (XcaliburSIScanData) ((packetType >> 16) & 0xFF);
        }

        /// <summary>
        /// This decodes the low byte of the same packed integer that GetSiScanData reads. The two
        /// fields are independent: the spectrum type ignores bits 16 to 23, and neither method
        /// reads bits 8 to 15 or 24 to 31.
        /// </summary>
        internal static XcaliburSpectrumPacketType GetSpectrumType(int packetType)
        {
            XcaliburSpectrumPacketType spectrumPacketType;

            // The 0xFF mask drops every higher bit. For example, 0x00030014 becomes 0x14, which is
            // 20, and selects XFtCentType whatever the SI scan data bits hold.
            switch (packetType & 0xFF)
            {
                case 0:
                    spectrumPacketType = XcaliburSpectrumPacketType.XProfSpType;
                    break;
                case 1:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLrSpType;
                    break;
                case 2:
                    spectrumPacketType = XcaliburSpectrumPacketType.XHRSpType;
                    break;
                case 3:
                    spectrumPacketType = XcaliburSpectrumPacketType.XProfIndexType;
                    break;
                case 4:
                    spectrumPacketType = XcaliburSpectrumPacketType.XCompAccSpType;
                    break;
                case 5:
                    spectrumPacketType = XcaliburSpectrumPacketType.XStdAccSpType;
                    break;
                case 6:
                    spectrumPacketType = XcaliburSpectrumPacketType.XStdUncalSpType;
                    break;
                case 7:
                    spectrumPacketType = XcaliburSpectrumPacketType.XAccMassProfSpType;
                    break;
                case 8:
                    spectrumPacketType = XcaliburSpectrumPacketType.XDgXAqrType;
                    break;
                case 9:
                    spectrumPacketType = XcaliburSpectrumPacketType.XDgXAqrIndexType;
                    break;
                case 10:
                    spectrumPacketType = XcaliburSpectrumPacketType.XDgXAsrType;
                    break;
                case 11:
                    spectrumPacketType = XcaliburSpectrumPacketType.XDgXAsrIndexType;
                    break;
                case 12:
                    spectrumPacketType = XcaliburSpectrumPacketType.XChannelUVType;
                    break;
                case 13:
                    spectrumPacketType = XcaliburSpectrumPacketType.XMsAnalogType;
                    break;
                case 14:
                    spectrumPacketType = XcaliburSpectrumPacketType.XProfSpType2;
                    break;
                case 15:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLrSpType2;
                    break;
                case 16:
                    spectrumPacketType = XcaliburSpectrumPacketType.XProfSpType3;
                    break;
                case 17:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLrSpType3;
                    break;
                case 18:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLtCentType;
                    break;
                case 19:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLtProfType;
                    break;
                case 20:
                    spectrumPacketType = XcaliburSpectrumPacketType.XFtCentType;
                    break;
                case 21:
                    spectrumPacketType = XcaliburSpectrumPacketType.XFtProfType;
                    break;
                case 22:
                    spectrumPacketType = XcaliburSpectrumPacketType.XHrCompProf;
                    break;
                case 23:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLrCompProf;
                    break;
                case 24:
                    spectrumPacketType = XcaliburSpectrumPacketType.XLrSpType4;
                    break;
                default:
                    // Low byte values 25 to 255 have no case and are reported as
                    // XInvalidSpectrumType rather than causing an exception.
                    spectrumPacketType = XcaliburSpectrumPacketType.XInvalidSpectrumType;
                    break;
            }

            return spectrumPacketType;
        }

        internal static ToleranceUnit GetToleranceUnit(XcaliburToleranceUnit UnitType)
        {
            ToleranceUnit toleranceUnit;

            // The three units map one to one. Any other XcaliburToleranceUnit value is treated as
            // AMU, matching the default of GetXcaliburToleranceUnit.
            switch (UnitType)
            {
                case XcaliburToleranceUnit.XUnitsAmu:
                    toleranceUnit = ToleranceUnit.AMU;
                    break;
                case XcaliburToleranceUnit.XUnitsMmu:
                    toleranceUnit = ToleranceUnit.MMU;
                    break;
                case XcaliburToleranceUnit.XUnitsPpm:
                    toleranceUnit = ToleranceUnit.PPM;
                    break;
                default:
                    toleranceUnit = ToleranceUnit.AMU;
                    break;
            }

            return toleranceUnit;
        }

        /// <summary>
        /// Gets the XCalibur tolerance unit corresponding to the specified Brimerel tolerance unit.
        /// </summary>
        /// 
        /// <param name="toleranceUnit">A tolerance unit type.</param>
        /// 
        /// <returns>An XCalibur tolerance unit.</returns>
        internal static XcaliburToleranceUnit GetXcaliburToleranceUnit(ToleranceUnit toleranceUnit)
        {
            XcaliburToleranceUnit xcaliburToleranceUnit;
            // AMU has no case of its own and reaches XUnitsAmu through the default, along with any
            // unlisted unit. So AMU, MMU and PPM convert both ways through GetToleranceUnit
            // unchanged.
            switch (toleranceUnit)
            {
                case ToleranceUnit.MMU:
                    xcaliburToleranceUnit = XcaliburToleranceUnit.XUnitsMmu;
                    break;
                case ToleranceUnit.PPM:
                    xcaliburToleranceUnit = XcaliburToleranceUnit.XUnitsPpm;
                    break;
                default:
                    xcaliburToleranceUnit = XcaliburToleranceUnit.XUnitsAmu;
                    break;
            }

            return xcaliburToleranceUnit;
        }
    }
}
