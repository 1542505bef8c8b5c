// Stand-in for an autosampler's virtual device driver (a COM object on Windows), a host: the
// instrument stand-in with the autosampler's interfaces that 024's AutosamplerInfo asks. Its trays,
// vials and injection volume limits are the device's Settings, read when it is created:
// Trays (tray names, separated by ';'), Tray (the tray in use, else the first), VialsX and VialsY
// (vials across and down a tray), TrayShape, InjectionVolumeMin, InjectionVolumeMax and
// InjectionVolumeDefault (µL), and the subkey Barcodes (a value per labelled vial). A vial is
// "[tray:]n", the tray by name or number, n from 1 to VialsX × VialsY.
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Autosampler;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using Microsoft.Win32;

namespace InstrumentStandIn
{
    [ProgId("StandIn.Autosampler")]
    public class StandInAutosampler : StandInInstrument, IAutoSamplerConfigInterface, IAutoSamplerInfoInterface2, IASInjectionValidation
    {
        private readonly string[] _trays = new string[0];

        private readonly int _currentTray;

        private readonly int _vialsX;

        private readonly int _vialsY;

        private readonly TrayShape _trayShape = TrayShape.Rectangular;

        private readonly double _volumeMin;

        private readonly double _volumeMax;

        private readonly string[] _barcodes = new string[0];

        public StandInAutosampler()
        {
            using (RegistryKey settings = OpenSettings())
            {
                if (settings == null)
                {
                    return;
                }
                _trays = Convert.ToString(settings.GetValue("Trays", string.Empty), CultureInfo.InvariantCulture)
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                _currentTray = Math.Max(0, Array.FindIndex(_trays, tray => Same(tray, settings.GetValue("Tray") as string)));
                _vialsX = Convert.ToInt32(settings.GetValue("VialsX", 0), CultureInfo.InvariantCulture);
                _vialsY = Convert.ToInt32(settings.GetValue("VialsY", 0), CultureInfo.InvariantCulture);
                TrayShape trayShape;
                if (Enum.TryParse(settings.GetValue("TrayShape") as string, true, out trayShape))
                {
                    _trayShape = trayShape;
                }
                _volumeMin = Convert.ToDouble(settings.GetValue("InjectionVolumeMin", 0), CultureInfo.InvariantCulture);
                _volumeMax = Convert.ToDouble(settings.GetValue("InjectionVolumeMax", 0), CultureInfo.InvariantCulture);
                InjectionVolumeDefault = Convert.ToDouble(settings.GetValue("InjectionVolumeDefault", 0), CultureInfo.InvariantCulture);
                using (RegistryKey barcodes = settings.OpenSubKey("Barcodes"))
                {
                    _barcodes = barcodes?.GetValueNames().Select(vial => vial + "=" + barcodes.GetValue(vial)).ToArray() ?? _barcodes;
                }
            }
        }

        /// <summary>
        /// This autosampler has no tray dialog.
        /// </summary>
        public bool HasTrayDialog
        {
            get { return false; }
        }

        public double InjectionVolumeDefault { get; private set; }

        public bool GetTrays(ref Tray[] trays, ref int currentTray)
        {
            trays = _trays.Select(name => new Tray(name)).ToArray();
            currentTray = _currentTray;
            return trays.Length != 0;
        }

        public bool GetTrayInformation(string vial, ref string trayName, ref int vialsPerTrayX, ref int vialsPerTrayY, ref TrayShape trayShape)
        {
            int tray, position;
            if (Locate(vial, trayName, out tray, out position) == ValidationResult.InvalidTray)
            {
                return false;
            }
            trayName = _trays[tray];
            vialsPerTrayX = _vialsX;
            vialsPerTrayY = _vialsY;
            trayShape = _trayShape;
            return true;
        }

        public bool ConvertVialPosition(bool toIndexes, ref string trayName, ref string vial, ref int trayIndex, ref int vialIndex)
        {
            if (toIndexes)
            {
                int tray, position;
                if (Locate(vial, trayName, out tray, out position) != ValidationResult.Valid)
                {
                    return false;
                }
                trayName = _trays[tray];
                trayIndex = tray;
                vialIndex = position - 1;
                return true;
            }
            if (trayIndex < 0 || trayIndex >= _trays.Length || vialIndex < 0 || vialIndex >= _vialsX * _vialsY)
            {
                return false;
            }
            trayName = _trays[trayIndex];
            vial = (vialIndex + 1).ToString(CultureInfo.InvariantCulture);
            return true;
        }

        public bool GetNextVial(ref string nextVial, string currentVial, string trayName)
        {
            nextVial = string.Empty;
            int tray, position = 0;
            if (!string.IsNullOrEmpty(currentVial) && Locate(currentVial, trayName, out tray, out position) != ValidationResult.Valid ||
                position >= _vialsX * _vialsY)
            {
                return false;
            }
            int colon = string.IsNullOrEmpty(currentVial) ? -1 : currentVial.LastIndexOf(':');
            nextVial = (colon < 0 ? string.Empty : currentVial.Substring(0, colon + 1)) + (position + 1).ToString(CultureInfo.InvariantCulture);
            return true;
        }

        public ValidationResult ValidateVial(string vial, string trayName, bool isAcquisition)
        {
            int tray, position;
            return Locate(vial, trayName, out tray, out position);
        }

        public bool GetInjectionVolumeLimits(ref double lowerLimit, ref double upperLimit)
        {
            lowerLimit = _volumeMin;
            upperLimit = _volumeMax;
            return true;
        }

        public bool ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName, ref string refusalReasonText)
        {
            if (_volumeMin <= injectionVolume && injectionVolume <= _volumeMax)
            {
                return true;
            }
            refusalReasonText = string.Format(CultureInfo.InvariantCulture, "The injection volume {0} µL is outside {1} to {2} µL", injectionVolume, _volumeMin, _volumeMax);
            return false;
        }

        /// <summary>
        /// Refuses a run from a vial it cannot reach or with a volume it cannot inject.
        /// </summary>
        public override bool PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName, int sampleRowNumber,
            StartMode startMode, string vial, double injectionVolume, RunOptions runOptions)
        {
            string refusal = string.Empty;
            ValidationResult vialResult = ValidateVial(vial, null, true);
            if (vialResult != ValidationResult.Valid)
            {
                return Refuse("PrepareForRun: " + vialResult + " " + vial);
            }
            if (!ValidateInjectionVolume(injectionVolume, methodFileName, ref refusal))
            {
                return Refuse("PrepareForRun: " + refusal);
            }
            return base.PrepareForRun(rawFileName, methodFileName, sequenceFileName, sampleRowNumber, startMode, vial, injectionVolume, runOptions);
        }

        /// <summary>
        /// The vial's label from the Barcodes settings, also given to the message sinks.
        /// </summary>
        public override BarcodeStatus ReadBarcode(string vial, ref string barcode)
        {
            string label = _barcodes.FirstOrDefault(entry => entry.StartsWith(vial + "=", StringComparison.OrdinalIgnoreCase));
            if (label == null)
            {
                return base.ReadBarcode(vial, ref barcode);
            }
            barcode = label.Substring(label.IndexOf('=') + 1);
            SendBarcode(barcode, BarcodeStatus.Ok);
            return BarcodeStatus.Ok;
        }

        /// <summary>
        /// The tray (its index) and position (from 1) of a vial; without a tray in the vial, the
        /// named tray or the one in use.
        /// </summary>
        private ValidationResult Locate(string vial, string trayName, out int tray, out int position)
        {
            position = 0;
            vial = vial ?? string.Empty;
            int colon = vial.LastIndexOf(':');
            string trayPart = colon < 0 ? trayName : vial.Substring(0, colon);
            int number;
            tray = string.IsNullOrEmpty(trayPart) ? _currentTray : Array.FindIndex(_trays, name => Same(name, trayPart));
            if (tray < 0 && int.TryParse(trayPart, NumberStyles.None, CultureInfo.InvariantCulture, out number))
            {
                tray = number - 1;
            }
            if (tray < 0 || tray >= _trays.Length)
            {
                return ValidationResult.InvalidTray;
            }
            return int.TryParse(vial.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out position) &&
                   0 < position && position <= _vialsX * _vialsY
                ? ValidationResult.Valid
                : ValidationResult.InvalidVial;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
