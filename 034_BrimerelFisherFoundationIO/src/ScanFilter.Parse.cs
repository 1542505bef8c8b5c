using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrimerelFisher.Foundation.IO
{
    public partial class ScanFilter
    {
        private static readonly Dictionary<string, MassAnalyzerType> Analyzers = new Dictionary<string, MassAnalyzerType>(StringComparer.OrdinalIgnoreCase)
        {
            { "ITMS", MassAnalyzerType.MassAnalyzerITMS }, { "TQMS", MassAnalyzerType.MassAnalyzerTQMS }, { "SQMS", MassAnalyzerType.MassAnalyzerSQMS },
            { "TOFMS", MassAnalyzerType.MassAnalyzerTOFMS }, { "FTMS", MassAnalyzerType.MassAnalyzerFTMS }, { "Sector", MassAnalyzerType.MassAnalyzerSector },
        };

        private static readonly Dictionary<string, IonizationModeType> Ionizations = new Dictionary<string, IonizationModeType>
        {
            { "EI", IonizationModeType.ElectronImpact }, { "CI", IonizationModeType.ChemicalIonization }, { "FAB", IonizationModeType.FastAtomBombardment },
            { "ESI", IonizationModeType.ElectroSpray }, { "APCI", IonizationModeType.AtmosphericPressureChemicalIonization }, { "NSI", IonizationModeType.NanoSpray },
            { "TSP", IonizationModeType.BrimerelSpray }, { "FD", IonizationModeType.FieldDesorption }, { "MALDI", IonizationModeType.MatrixAssistedLaserDesorptionIonization },
            { "GD", IonizationModeType.GlowDischarge },
        };

        private static readonly Dictionary<string, ScanModeType> ScanModes = new Dictionary<string, ScanModeType>
        {
            { "Full", ScanModeType.Full }, { "Z", ScanModeType.Zoom }, { "SIM", ScanModeType.SIM }, { "SRM", ScanModeType.SRM },
            { "CRM", ScanModeType.CRM }, { "Q1MS", ScanModeType.Q1MS }, { "Q3MS", ScanModeType.Q3MS },
        };

        private static readonly Dictionary<string, MSOrderType> Orders = new Dictionary<string, MSOrderType>
        {
            { "ms", MSOrderType.MS }, { "pr", MSOrderType.Par }, { "cnl", MSOrderType.Nl }, { "cng", MSOrderType.Ng },
        };

        private static readonly Dictionary<string, ActivationType> Activations = new Dictionary<string, ActivationType>
        {
            { "cid", ActivationType.CID }, { "mpd", ActivationType.MPD }, { "ecd", ActivationType.ECD }, { "pqd", ActivationType.PQD },
            { "etd", ActivationType.ETD }, { "hcd", ActivationType.HCD }, { "sa", ActivationType.SAactivation }, { "ptr", ActivationType.PTRactivation },
            { "netd", ActivationType.NETDactivation }, { "nptr", ActivationType.NPTRactivation },
        };

        private struct Precursor
        {
            public double Mass;
            public double Energy;
            public ActivationType Activation;
            public bool HasEnergy;
            public bool Multiple;
        }

        /// <summary>
        /// Reads a scan filter such as "FTMS + p ESI d Full ms2 500.30@cid35.00 [135.00-1510.00]": mass
        /// analyzer, polarity, data type, ionization, the on/off flags (d, t, w, u, E, sid, det, corona,
        /// lock; "!" turns one off), scan mode, MS order, precursors with their activation and energy, and
        /// the mass ranges in brackets. What the text leaves out stays Any. massPrecision is the number of
        /// decimals masses are compared with. Text with a part it does not know gives null.
        /// </summary>
        public static ScanFilter FromString(string from, int massPrecision)
        {
            if (from == null)
            {
                return null;
            }
            ScanFilter filter = new ScanFilter();
            filter.MassPrecision = massPrecision;
            string text = from.Trim();
            int bracket = text.IndexOf('[');
            if (bracket >= 0)
            {
                if (!text.EndsWith("]", StringComparison.Ordinal) || !filter.ReadMassRanges(text.Substring(bracket + 1, text.Length - bracket - 2)))
                {
                    return null;
                }
                text = text.Substring(0, bracket);
            }
            List<Precursor> precursors = new List<Precursor>();
            foreach (string token in text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!filter.ReadToken(token, precursors))
                {
                    return null;
                }
            }
            filter.MassCount = precursors.Count;
            for (int i = 0; i < precursors.Count; i++)
            {
                filter.SetMass(i, precursors[i].Mass);
                filter.SetEnergy(i, precursors[i].Energy);
                filter.SetEnergyValid(i, precursors[i].HasEnergy ? EnergyType.Valid : EnergyType.Any);
                filter.SetActivation(i, precursors[i].Activation);
                filter.SetIsMultipleActivation(i, precursors[i].Multiple);
            }
            return filter;
        }

        private bool ReadMassRanges(string text)
        {
            string[] ranges = text.Split(',');
            MassRangeCount = ranges.Length;
            for (int i = 0; i < ranges.Length; i++)
            {
                string[] ends = ranges[i].Split('-');
                double low, high;
                if (ends.Length > 2 || !Number(ends[0], out low))
                {
                    return false;
                }
                high = low;
                if (ends.Length == 2 && !Number(ends[1], out high))
                {
                    return false;
                }
                SetMassRange(i, new Range(low, high));
            }
            return true;
        }

        private bool ReadToken(string token, List<Precursor> precursors)
        {
            bool on = !token.StartsWith("!", StringComparison.Ordinal);
            string flag = on ? token : token.Substring(1);
            string value = null;
            int equals = flag.IndexOf('=');
            if (equals > 0)
            {
                value = flag.Substring(equals + 1);
                flag = flag.Substring(0, equals);
            }
            double number = 0;
            if (value != null && (!on || !Number(value, out number)))
            {
                return false;
            }
            switch (flag)
            {
                case "+": Polarity = PolarityType.Positive; return on;
                case "-": Polarity = PolarityType.Negative; return on;
                case "c": ScanData = ScanDataType.Centroid; return on;
                case "p": ScanData = ScanDataType.Profile; return on;
                case "d": Dependent = on ? DependencyType.On : DependencyType.Off; return true;
                case "t": TurboScan = on ? TurboScanType.On : TurboScanType.Off; return true;
                case "w": Wideband = on ? WidebandType.On : WidebandType.Off; return true;
                case "u": Ultra = on ? UltraType.On : UltraType.Off; return true;
                case "E": Enhanced = on ? EnhancedType.On : EnhancedType.Off; return true;
                case "corona": Corona = on ? CoronaType.On : CoronaType.Off; return true;
                case "lock": Lock = on ? LockType.On : LockType.Off; return true;
                case "det":
                    Detector = on ? DetectorType.Valid : DetectorType.NotValid;
                    DetectorValue = number;
                    return true;
                case "sid":
                    SourceFragmentation = on ? SourceFragmentationOption.On : SourceFragmentationOption.Off;
                    if (value != null)
                    {
                        SourceFragmentationType = SourceFragmentationValueType.SingleValue;
                        SourceFragmentationInfoCount = 1;
                        SetSourceFragmentationInfo(0, number);
                    }
                    return true;
            }
            if (!on || value != null)
            {
                return false;
            }
            MassAnalyzerType analyzer;
            IonizationModeType ionization;
            ScanModeType mode;
            MSOrderType order;
            int stage;
            if (Analyzers.TryGetValue(token, out analyzer))
            {
                MassAnalyzer = analyzer;
            }
            else if (Ionizations.TryGetValue(token, out ionization))
            {
                IonizationMode = ionization;
            }
            else if (ScanModes.TryGetValue(token, out mode))
            {
                ScanMode = mode;
            }
            else if (Orders.TryGetValue(token, out order))
            {
                MSOrder = order;
            }
            else if (token.StartsWith("ms", StringComparison.Ordinal) && int.TryParse(token.Substring(2), NumberStyles.None, CultureInfo.InvariantCulture, out stage) && stage >= 2 && stage <= 10)
            {
                MSOrder = (MSOrderType)stage;
            }
            else
            {
                return ReadPrecursor(token, precursors);
            }
            return true;
        }

        // "500.30" or "500.30@cid35.00", further "@hcd20.00" parts activating the same precursor again.
        private static bool ReadPrecursor(string token, List<Precursor> precursors)
        {
            string[] parts = token.Split('@');
            Precursor precursor = new Precursor();
            if (!Number(parts[0], out precursor.Mass))
            {
                return false;
            }
            if (parts.Length == 1)
            {
                precursor.Activation = ActivationType.Any;
                precursors.Add(precursor);
                return true;
            }
            for (int i = 1; i < parts.Length; i++)
            {
                int digits = 0;
                while (digits < parts[i].Length && char.IsLetter(parts[i][digits]))
                {
                    digits++;
                }
                if (!Activations.TryGetValue(parts[i].Substring(0, digits), out precursor.Activation))
                {
                    return false;
                }
                precursor.HasEnergy = digits < parts[i].Length;
                precursor.Energy = 0;
                if (precursor.HasEnergy && !Number(parts[i].Substring(digits), out precursor.Energy))
                {
                    return false;
                }
                precursor.Multiple = i > 1;
                precursors.Add(precursor);
            }
            return true;
        }

        private static bool Number(string text, out double value)
        {
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
