/*
 * Describes a scan filter: the scan-event fields of ScanEventBase plus filter-only settings such
 * as accurate-mass mode, mass precision, mass resolution, locale name, meta filter bits,
 * compensation voltages and a validity flag per source fragmentation value. ScanEventToFilter
 * fills a filter from a ScanEvent, mostly copying fields but turning event values that mean off or
 * not valid into the matching Any value. Index accessors keep one bounds rule throughout: Get
 * returns a default on a bad index and Set returns false. A pair of private helpers packs and
 * unpacks energy-valid, activation and multiple-activation flags in one unsigned integer.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    public partial class ScanFilter : ScanEventBase, ICloneable
    {
        /// <summary>
        /// Numbering is explicit and not in declaration order: Off is 0 and On is 1, with Internal,
        /// External and Any at 2 to 4. ScanEventToFilter only ever assigns Internal, External or
        /// Any.
        /// </summary>
        public enum FilterAccurateMass
        {
            On = 1,	// The scan was acquired with internal lock masses
            Off = 0,  // The scan was acquired without lock masses
            Internal = 2,   // The scan was acquired with internal lock masses
            External = 3,   // The scan was acquired with external lock masses
            Any = 4         // The scan was acquired either with internal lock masses, external, or neither.
        } // end of enum FilterAccurateMass

        /// <summary>
        /// Used per source fragmentation value; ScanEventToFilter marks each copied value Energy,
        /// and GetSourceFragmentationInfoValid reports Any for an index outside the array.
        /// </summary>
        public enum SourceFragmentationInfoValidType
        {
            Energy = 0,
            Any = 1
        }

        private FilterAccurateMass accurateMass;
        private Int32 massPrecision;
        /// <summary>
        /// Holds the count last given to CompensationVoltageValues, which matches
        /// _compensationVoltages.Length after each set.
        /// </summary>
        private Int32 _compensationVoltageValues;
        private Double massResolution;
        private String localeName;
        private UInt32 metaFilters;
        private SourceFragmentationInfoValidType[] m_sourceFragmentationInfoValid;
        private Double[] _compensationVoltages;

        /// <summary>
        /// The clone gets its own copies of the source fragmentation valid array and the
        /// compensation voltage array, so a Set call on one object does not change the other.
        /// </summary>
        public override object Clone()
        {
            ScanFilter clone = (ScanFilter)base.Clone();
            // The null-conditional keeps a null array null in the clone instead of throwing.
            clone.m_sourceFragmentationInfoValid = (SourceFragmentationInfoValidType[])this.m_sourceFragmentationInfoValid?.Clone();
            clone._compensationVoltages = (Double[])this._compensationVoltages?.Clone();
            return clone;
        }

        public ScanFilter()
        {
            // Mass precision and scan type index start at -1, accurate mass at Any and the filter
            // mass resolution at 0.1. _compensationVoltages stays null until
            // CompensationVoltageValues is set, which is why its accessors check for null.
            massPrecision = -1;
            accurateMass = FilterAccurateMass.Any;
            ScanTypeIndex = -1;
            massResolution = 0.1;

            if (this.m_sourceFragmentationInfoValid == null)
            {
                this.m_sourceFragmentationInfoValid = new ScanFilter.SourceFragmentationInfoValidType[0];
            }
            else
            {
                Array.Resize(ref this.m_sourceFragmentationInfoValid, 0);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ScanEventToFilter(ScanEvent scanEvent)
        {
            // A null event leaves the filter unchanged and returns false; otherwise every step
            // below runs and the method returns true.
            if (scanEvent == null) return false;

            // Convert the from the event to the filter
            if (scanEvent.Dependent == DependencyType.NotValid)
            {
                // NotValid in the event becomes Any in the filter. The same pattern follows for
                // Wideband, Detector, TurboScan, Lock, Ultra, Enhanced and the electron-capture
                // and multiple-photon dissociation types, where Off or NotValid becomes Any and
                // any other value is copied.
                Dependent = DependencyType.Any;
            }
            else
            {
                Dependent = scanEvent.Dependent;
            }

            if (scanEvent.Wideband == WidebandType.Off)
            {
                Wideband = WidebandType.Any;
            }
            else
            {
                Wideband = scanEvent.Wideband;
            }

            // The switch has no default, so a value outside the three named members leaves
            // accurateMass at its previous value, which is Any for a new filter. Note that Off
            // maps to Any, not to FilterAccurateMass.Off.
            switch (scanEvent.AccurateMass)
            {
                case ScanEvent.EventAccurateMass.Internal:
                    accurateMass = FilterAccurateMass.Internal;
                    break;
                case ScanEvent.EventAccurateMass.External:
                    accurateMass = FilterAccurateMass.External;
                    break;
                case ScanEvent.EventAccurateMass.Off:
                    accurateMass = FilterAccurateMass.Any;
                    break;
            }

            ScanTypeIndex = scanEvent.ScanTypeIndex;
            Polarity = scanEvent.Polarity;
            IonizationMode = scanEvent.IonizationMode;
            Corona = scanEvent.Corona;
            if (scanEvent.Detector == DetectorType.NotValid)
            {
                Detector = DetectorType.Any;
            }
            else
            {
                Detector = scanEvent.Detector;
            }
            DetectorValue = scanEvent.DetectorValue;
            // Any event MSOrder that sorts above MSOrderType.Any is replaced by Any; values at or
            // below it are copied.
            MSOrder = (scanEvent.MSOrder > MSOrderType.Any) ? MSOrderType.Any : scanEvent.MSOrder;
            ScanMode = scanEvent.ScanMode;
            ScanData = scanEvent.ScanData;
            // Either condition alone sends the filter to Any, so an event with fragmentation on
            // but a count of zero is treated like fragmentation off.
            if (scanEvent.SourceFragmentation == SourceFragmentationOption.Off ||
                scanEvent.SourceFragmentationInfoCount <= 0)
            {
                // Source fragmentation off or there are no source frag info so set up for any source frag.
                this.SourceFragmentation = SourceFragmentationOption.Any;
                this.SourceFragmentationType = SourceFragmentationValueType.Any;
            }
            else
            {
                // Source fragmentation is on with one or more source fragmentation values.
                this.SourceFragmentation = scanEvent.SourceFragmentation;
                this.SourceFragmentationType = scanEvent.SourceFragmentationType;

                // The number of values copied depends on the type: none for Any or unlisted types,
                // one for SingleValue, two for Ramp, and the event's full count for SIM.
                // SetSourceFragmentationInfoValid stores nothing when its array is shorter than
                // the index, and its return value is not checked here.
                switch (scanEvent.SourceFragmentationType)
                {
                    case SourceFragmentationValueType.Any:
                    default:
                        // The count becomes zero even though SourceFragmentation and
                        // SourceFragmentationType were already copied from the event.
                        SourceFragmentationInfoCount = 0;
                        break;
                    case SourceFragmentationValueType.SingleValue:
                        this.SourceFragmentationInfoCount = 1;
                        this.SetSourceFragmentationInfo(0, scanEvent.GetSourceFragmentationInfo(0));
                        // Each copied value is marked Energy.
                        this.SetSourceFragmentationInfoValid(0, SourceFragmentationInfoValidType.Energy);
                        break;
                    case SourceFragmentationValueType.Ramp:
                        this.SourceFragmentationInfoCount = 2;
                        this.SetSourceFragmentationInfo(0, scanEvent.GetSourceFragmentationInfo(0));
                        this.SetSourceFragmentationInfoValid(0, SourceFragmentationInfoValidType.Energy);
                        this.SetSourceFragmentationInfo(1, scanEvent.GetSourceFragmentationInfo(1));
                        this.SetSourceFragmentationInfoValid(1, SourceFragmentationInfoValidType.Energy);
                        break;
                    case SourceFragmentationValueType.SIM:
                        this.SourceFragmentationInfoCount = scanEvent.SourceFragmentationInfoCount;
                        for (int j = 0; j < scanEvent.SourceFragmentationInfoCount; ++j)
                        {
                            this.SetSourceFragmentationInfo(j, scanEvent.GetSourceFragmentationInfo(j));
                            this.SetSourceFragmentationInfoValid(j, SourceFragmentationInfoValidType.Energy);
                        }
                        break;
                }
            }
            if (scanEvent.TurboScan == TurboScanType.Off)
            {
                TurboScan = TurboScanType.Any;
            }
            else
            {
                TurboScan = scanEvent.TurboScan;
            }

            // MassCount is assigned first and then bounds the loop, so the loop copies as many
            // entries as the filter reports after the assignment. Each mass carries its energy,
            // validity, activation, multiple-activation flag and precursor range fields.
            MassCount = scanEvent.MassCount;
            for (int j = 0; j < MassCount; ++j)
            {
                SetMass(j, scanEvent.GetMass(j));
                SetEnergy(j, scanEvent.GetEnergy(j));
                SetEnergyValid(j, scanEvent.GetEnergyValid(j));
                SetActivation(j, scanEvent.GetActivation(j));
                SetIsMultipleActivation(j, scanEvent.GetIsMultipleActivation(j));

                SetPrecursorRangeValidity(j, scanEvent.GetPrecursorRangeValidity(j));
                SetFirstPrecursorMass(j, scanEvent.GetFirstPrecursorMass(j));
                SetLastPrecursorMass(j, scanEvent.GetLastPrecursorMass(j));
            }

            // Mass ranges follow the same count-then-copy order, with the loop bounded by the
            // event's count.
            MassRangeCount = scanEvent.MassRangeCount;
            for (int j = 0; j < scanEvent.MassRangeCount; ++j)
            {
                Range range = scanEvent.GetMassRange(j);
                SetMassRange(j, range);
            }

            MassAnalyzer = scanEvent.MassAnalyzer;
            SectorScan = scanEvent.SectorScan;
            if (scanEvent.Lock == LockType.Off)
            {
                Lock = LockType.Any;
            }
            else
            {
                Lock = scanEvent.Lock;
            }
            FieldFreeRegion = scanEvent.FieldFreeRegion;
            if (scanEvent.Ultra == UltraType.Off)
            {
                Ultra = UltraType.Any;
            }
            else
            {
                Ultra = scanEvent.Ultra;
            }
            if (scanEvent.Enhanced == EnhancedType.Off)
            {
                Enhanced = EnhancedType.Any;
            }
            else
            {
                Enhanced = scanEvent.Enhanced;
            }

            if (scanEvent.ElectronCaptureDissociation == ElectronCaptureDissociationType.Off)
            {
                ElectronCaptureDissociation = ElectronCaptureDissociationType.Any;
            }
            else
            {
                ElectronCaptureDissociation = scanEvent.ElectronCaptureDissociation;
            }

            if (scanEvent.MultiplePhotonDissociation == MultiplePhotonDissociationType.Off)
            {
                MultiplePhotonDissociation = MultiplePhotonDissociationType.Any;
            }
            else
            {
                MultiplePhotonDissociation = scanEvent.MultiplePhotonDissociation;
            }
            // The numeric values for the dissociation modes and the fields below are copied
            // unchanged, even when the matching mode was just turned into Any.
            MultiplePhotonDissociationValue = scanEvent.MultiplePhotonDissociationValue;

            ElectronCaptureDissociationValue = scanEvent.ElectronCaptureDissociationValue;
            PhotoIonization = scanEvent.PhotoIonization;
            PulsedQDissociation = scanEvent.PulsedQDissociation;
            PulsedQDissociationValue = scanEvent.PulsedQDissociationValue;

            ElectronTransferDissociation = scanEvent.ElectronTransferDissociation;
            ElectronTransferDissociationValue = scanEvent.ElectronTransferDissociationValue;

            HigherEnergyCiD = scanEvent.HigherEnergyCiD;
            HigherEnergyCiDValue = scanEvent.HigherEnergyCiDValue;

            SfMultiplex = scanEvent.SfMultiplex;
            SfParam_A = scanEvent.SfParam_A;
            SfParam_B = scanEvent.SfParam_B;
            SfParam_F = scanEvent.SfParam_F;
            SfParam_R = scanEvent.SfParam_R;
            SfParam_V = scanEvent.SfParam_V;

            Name = scanEvent.Name;

            return true;
        }

        public static ScanFilter FromString(string from)
        {
            // Delegates to the two-argument overload, passing 10 as the second argument.
            return FromString(from, 10);
        }

        public FilterAccurateMass AccurateMass
        {
            get { return this.accurateMass; }
            set { this.accurateMass = value; }
        }

        public Int32 MassPrecision
        {
            get { return massPrecision; }
            set { massPrecision = value; }
        }

        public Int32 CompensationVoltageValues
        {
            get { return this._compensationVoltageValues; }
            set
            {
                this._compensationVoltageValues = value;
                // Each set replaces the array with a new zero-filled one of the given length and
                // discards voltages already stored, so set the count before calling
                // SetCompensationVoltage.
                this._compensationVoltages = new Double[value];
            }
        }

        public UInt32 MetaFilters
        {
            get { return this.metaFilters; }
            set { this.metaFilters = value; }
        }

        public SourceFragmentationInfoValidType[] SourceFragmentationInfoValid
        {
            // Returns and replaces the live array itself, not a copy, so writes through it are
            // seen by the index accessors.
            get => this.m_sourceFragmentationInfoValid;
            set => this.m_sourceFragmentationInfoValid = value;
        }

        //---------------------------------------------------
        // Index methods for local arrays
        //---------------------------------------------------

        //-----------------------------------------------------
        // Source Fragmentation Info Valid array methods
        //-----------------------------------------------------

        public SourceFragmentationInfoValidType GetSourceFragmentationInfoValid(int index)
        {
            // A bad index returns Any rather than throwing.
            if (index >= 0 && index < this.m_sourceFragmentationInfoValid.Length)
            {
                return this.m_sourceFragmentationInfoValid[index];
            }
            return SourceFragmentationInfoValidType.Any;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSourceFragmentationInfoValid(int index, SourceFragmentationInfoValidType value)
        {
            if (index >= 0 && index < this.SourceFragmentationInfoValid.Length)
            {
                this.SourceFragmentationInfoValid[index] = value;
                return (true);
            }
            return (false);
        }

        //---------------------------------------------------
        // Other data methods
        //---------------------------------------------------

        public Int32 UniqueMassCount
        {
            get
            {
                // Starts from MassCount and subtracts one for each mass flagged as multiple
                // activation. For example, flags false, true, false give 3 - 1 = 2.
                Int32 numPrecursorMasses = MassCount;
                for (Int32 i = 0; i < MassCount; ++i)
                {
                    if (GetIsMultipleActivation(i))
                    {
                        numPrecursorMasses--;
                    }
                }
                return (numPrecursorMasses);
            }
        }

        public Int32 IndexToMultipleActivationIndex(Int32 index)
        {
            // Maps a zero-based position among unflagged masses to its position in the full mass
            // list. uniqueIndex starts at -1 and rises on each unflagged mass, and the first i
            // where it reaches index is returned. For example, with flags false, true, false and
            // index 1, i = 0 gives 0, i = 1 stays 0, and i = 2 gives 1 and returns 2. If no
            // position qualifies, MassCount is returned.
            int uniqueIndex = -1;

            for (Int32 i = 0; i < MassCount; ++i)
            {
                if (!GetIsMultipleActivation(i))
                {
                    uniqueIndex++;
                }
                if (uniqueIndex >= index)
                {
                    return (i);
                }
            }
            return (MassCount);
        }

        public String LocaleName
        {
            get { return localeName; }
            set { localeName = value; }
        }

        public Double FilterMassResolution
        {
            get { return massResolution; }
            set { massResolution = value; }
        }

        public Double GetCompensationVoltage(Int32 index)
        {
            // Returns 0 when the array is still null or the index is out of range.
            if (this._compensationVoltages != null && index >= 0 && index < this._compensationVoltages.Length)
            {
                return (this._compensationVoltages[index]);
            }
            return 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetCompensationVoltage(Int32 index, Double value)
        {
            // Returns false without storing when the array is unset or the index is out of range.
            if (this._compensationVoltages != null && index >= 0 && index < this._compensationVoltages.Length)
            {
                this._compensationVoltages[index] = value;
                return (true);
            }
            return (false);
        }

        //---------------------------------------------------
        // Initialize methods
        //---------------------------------------------------
        protected override void OnInitializeMassArrays(int count)
        {
            // No local arrays at the moment
        }

        protected override void OnInitializeFragmentationInfoArrays(int count)
        {
            // Keeps m_sourceFragmentationInfoValid sized to the fragmentation info count passed in
            // by the base. Negative counts are ignored, and resizing keeps existing flags up to
            // the new length, with new slots holding Energy, the enum's zero value.
            if (count >= 0)
            {
                if (this.m_sourceFragmentationInfoValid == null)
                {
                    this.m_sourceFragmentationInfoValid = new SourceFragmentationInfoValidType[count];
                }
                else
                {
                    Array.Resize(ref this.m_sourceFragmentationInfoValid, count);
                }
            }
        }

        //---------------------------------------------------
        // Private methods
        //---------------------------------------------------
        private void ResizeLocalMassArrays(int size)
        {
            // No local arrays at the moment
        }

        private void ResizeLocalFragmentationArrays(int size)
        {
            // Applies the same non-negative resize as OnInitializeFragmentationInfoArrays.
            if (size >= 0)
            {
                if (this.m_sourceFragmentationInfoValid == null)
                {
                    this.m_sourceFragmentationInfoValid = new SourceFragmentationInfoValidType[size];
                }
                else
                {
                    Array.Resize(ref this.m_sourceFragmentationInfoValid, size);
                }
            }
        }

        private UInt32 EnergyFlagsToFileIOEnergyValidEx(EnergyType energyValid, ActivationType activation, [MarshalAs(UnmanagedType.U1)]bool isMultipleActivation)
        {
            // Packs energyValid into bit 0, activation into the bits above it, and 0x1000 when
            // isMultipleActivation is set; the 0xFFFE mask clears only bit 0 of the starting
            // value. For example, energy 1, activation 3 and multiple true give 0x1000 | 0x6 | 0x1
            // = 0x1007. Values only round-trip when energyValid is 0 or 1 and activation fits in
            // eight bits.
            uint energyValidEx = 0;

            energyValidEx = isMultipleActivation ? (uint)0x1000 : energyValidEx;
            return (energyValidEx & 0xFFFEu) |
              ((uint)activation << 1) |
              (uint)energyValid;
        }

        // Converts the energyValidEx to energyValid and activation.
        private void FileIOEnergyValidExToEnergyFlags(uint energyValidEx, ref EnergyType energyValid,
          ref ActivationType activation, ref bool isMultipleActivation)
        {
            // Any set bit at 12 or above makes isMultipleActivation true; bit 0 gives energyValid,
            // and bits 1 to 8 give activation. For example, 0x1007 yields true, 1 and 3, undoing
            // the packing above.
            isMultipleActivation = ((energyValidEx & 0xFFFFF000u) != 0);
            energyValid = (EnergyType)(energyValidEx & 1u);
            activation = (ActivationType)((energyValidEx >> 1) & 0xFFu);
        }
    }
}
