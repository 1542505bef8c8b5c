/*
 * Describes one scan event as a set of filter criteria. Each enum field takes an "Any" member in
 * the parameterless constructor, alongside a group of parallel per-mass arrays, a mass-range array
 * and a source-fragmentation array. The count setters resize the arrays and then call the abstract
 * hooks that subclasses implement, so a subclass learns each new size right after the base arrays
 * change. The indexed Get/Set pairs check bounds against their own array and return a default or
 * false instead of throwing. The array properties hand out and replace the live arrays, so callers
 * share state with the object.
 */
using System;
using BrimerelFisher.Foundation.IO.Utilities;

namespace BrimerelFisher.Foundation.IO
{
	[Serializable]
	public abstract class ScanEventBase : ICloneable
	{
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone and the original share every array.
		/// SetMass on one is visible in the other. A count setter that changes the length lets
		/// Array.Resize allocate a new array for that object only, and from then on the two no
		/// longer share it.
		/// </summary>
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		// Member variables
		private ScanDataType scanData;
		private PolarityType polarity;
		private MSOrderType msOrder;
		private DependencyType dependent;
		private SourceFragmentationOption sourceFragmentation;
		private SourceFragmentationValueType sourceFragmentationType;
		private ScanModeType scanMode;
		private TurboScanType turboScan;
		private IonizationModeType ionizationMode;
		private CoronaType corona;
		private DetectorType detector;
		private double detectorValue;
		/// <summary>
		/// Only the low 16 bits are exposed separately, through ScanTypeEvent. The full value is
		/// kept as given.
		/// </summary>
		private int scanTypeIndex;
		private WidebandType wideband;
		private MassAnalyzerType massAnalyzer;
		private SectorScanType sectorScan;
		private LockType @lock;
		private FieldFreeRegionType fieldFreeRegion;
		private UltraType ultra;
		private EnhancedType enhanced;
		private MultiplePhotonDissociationType multiPhotonDissociation;
		private double multiPhotonDissociationValue;
		private ElectronCaptureDissociationType electronCaptureDissociation;
		private double electronCaptureDissociationValue;
		private PhotoIonizationType photoIonization;
		private PulsedQDissociationType pulsedQDissociation;
		private double pulsedQDissociationValue;
		private ElectronTransferDissociationType electronTransferDissociation;
		private double electronTransferDissociationValue;
		private HigherEnergyCiDType higherEnergyCiD;
		private SupplementalActivationType supplementalActivation;
		private MultiStateActivationType multiStateActivation;
		private CompensationVoltageOption compensationVoltage;
		private CompensationVoltageType compensationVoltageType;
		private string _name;
		private SFMultiplexType _sfMultiplex;
		private SFParamAType _sfParamA;
		private SFParamBType _sfParamB;
		private SFParamFType _sfParamF;
		private SFParamKType _sfParamK;
		private SFParamRType _sfParamR;
		private SFParamVType _sfParamV;
		private double higherEnergyCiDValue;

		/// <summary>
		/// The body is empty, so the arrays start null and each enum field holds its zero member,
		/// not the Any member the other constructor sets. For example, ScanDataType 0 is Centroid.
		/// </summary>
		protected unsafe ScanEventBase(CScanEvent* scanEvent)
		{
		}

		/// <summary>
		/// Called by the MassCount setter after ResizeMassArrays, with the same count. The count is
		/// passed even when it is negative, although the resize skips negatives.
		/// </summary>
		protected abstract void OnInitializeMassArrays(int count);

		/// <summary>
		/// Called by the SourceFragmentationInfoCount setter after the resize. The call sits
		/// outside the value &gt;= 0 check, so negative counts reach it too.
		/// </summary>
		protected abstract void OnInitializeFragmentationInfoArrays(int count);

		protected ScanEventBase()
		{
			// At this point the arrays are still null, so each of the nine per-mass arrays gets a
			// fresh empty array. After that, MassCount and the Get/Set methods can read Length.
			ResizeMassArrays(0);
			// The mass-range and fragmentation arrays are sized apart from the per-mass group, so
			// they are made empty here on their own.
			if (m_sourceFragmentationInfo == null)
			{
				m_sourceFragmentationInfo = new double[0];
			}
			else
			{
				Array.Resize(ref m_sourceFragmentationInfo, 0);
			}
			if (m_massRanges == null)
			{
				m_massRanges = new Range[0];
			}
			else
			{
				Array.Resize(ref m_massRanges, 0);
			}
			// The numeric value of Any differs between enums: 2 here, 0 for MSOrderType, 4 for
			// SourceFragmentationValueType, 5 for ScanModeType, 10 for IonizationModeType. Compare
			// by member, never by a shared number.
			scanData = ScanDataType.Any;
			polarity = PolarityType.Any;
			msOrder = MSOrderType.Any;
			dependent = DependencyType.Any;
			sourceFragmentation = SourceFragmentationOption.Any;
			sourceFragmentationType = SourceFragmentationValueType.Any;
			scanMode = ScanModeType.Any;
			turboScan = TurboScanType.Any;
			ionizationMode = IonizationModeType.Any;
			corona = CoronaType.Any;
			detector = DetectorType.Any;
			wideband = WidebandType.Any;
			massAnalyzer = MassAnalyzerType.Any;
			sectorScan = SectorScanType.Any;
			@lock = LockType.Any;
			fieldFreeRegion = FieldFreeRegionType.Any;
			ultra = UltraType.Any;
			enhanced = EnhancedType.Any;
			multiPhotonDissociation = MultiplePhotonDissociationType.Any;
			electronCaptureDissociation = ElectronCaptureDissociationType.Any;
			photoIonization = PhotoIonizationType.Any;
			pulsedQDissociation = PulsedQDissociationType.Any;
			electronTransferDissociation = ElectronTransferDissociationType.Any;
			higherEnergyCiD = HigherEnergyCiDType.Any;
			supplementalActivation = SupplementalActivationType.Any;
			multiStateActivation = MultiStateActivationType.Any;
			compensationVoltage = CompensationVoltageOption.Any;
			compensationVoltageType = CompensationVoltageType.Any;
			// The name starts as an empty string, not null, so readers of Name get a string here.
			_name = string.Empty;
			// The SF enums have no member named Any. Their SFAcceptAny* members, each with value
			// 2, play that role.
			_sfMultiplex = SFMultiplexType.SFAcceptAnyMultiplex;
			_sfParamA = SFParamAType.SFAcceptAnyParam_A;
			_sfParamB = SFParamBType.SFAcceptAnyParam_B;
			_sfParamF = SFParamFType.SFAcceptAnyParam_F;
			_sfParamK = SFParamKType.SFAcceptAnyParam_K;
			_sfParamR = SFParamRType.SFAcceptAnyParam_R;
			_sfParamV = SFParamVType.SFAcceptAnyParam_V;
		}

		public ScanDataType ScanData
		{
			get
			{
				return scanData;
			}
			set
			{
				scanData = value;
			}
		}

		public PolarityType Polarity
		{
			get
			{
				return polarity;
			}
			set
			{
				polarity = value;
			}
		}

		public MSOrderType MSOrder
		{
			get
			{
				return msOrder;
			}
			set
			{
				msOrder = value;
			}
		}

		public DependencyType Dependent
		{
			get
			{
				return dependent;
			}
			set
			{
				dependent = value;
			}
		}

		public SourceFragmentationOption SourceFragmentation
		{
			get
			{
				return sourceFragmentation;
			}
			set
			{
				sourceFragmentation = value;
			}
		}

		public SourceFragmentationValueType SourceFragmentationType
		{
			get
			{
				return sourceFragmentationType;
			}
			set
			{
				sourceFragmentationType = value;
			}
		}

		public ScanModeType ScanMode
		{
			get
			{
				return scanMode;
			}
			set
			{
				scanMode = value;
			}
		}

		public TurboScanType TurboScan
		{
			get
			{
				return turboScan;
			}
			set
			{
				turboScan = value;
			}
		}

		public IonizationModeType IonizationMode
		{
			get
			{
				return ionizationMode;
			}
			set
			{
				ionizationMode = value;
			}
		}

		public CoronaType Corona
		{
			get
			{
				return corona;
			}
			set
			{
				corona = value;
			}
		}

		public DetectorType Detector
		{
			get
			{
				return detector;
			}
			set
			{
				detector = value;
			}
		}

		public double DetectorValue
		{
			get
			{
				return detectorValue;
			}
			set
			{
				detectorValue = value;
			}
		}

		public WidebandType Wideband
		{
			get
			{
				return wideband;
			}
			set
			{
				wideband = value;
			}
		}

		public MassAnalyzerType MassAnalyzer
		{
			get
			{
				return massAnalyzer;
			}
			set
			{
				massAnalyzer = value;
			}
		}

		public SectorScanType SectorScan
		{
			get
			{
				return sectorScan;
			}
			set
			{
				sectorScan = value;
			}
		}

		public LockType Lock
		{
			get
			{
				return @lock;
			}
			set
			{
				@lock = value;
			}
		}

		public FieldFreeRegionType FieldFreeRegion
		{
			get
			{
				return fieldFreeRegion;
			}
			set
			{
				fieldFreeRegion = value;
			}
		}

		public UltraType Ultra
		{
			get
			{
				return ultra;
			}
			set
			{
				ultra = value;
			}
		}

		public EnhancedType Enhanced
		{
			get
			{
				return enhanced;
			}
			set
			{
				enhanced = value;
			}
		}

		public MultiplePhotonDissociationType MultiplePhotonDissociation
		{
			get
			{
				return multiPhotonDissociation;
			}
			set
			{
				multiPhotonDissociation = value;
			}
		}

		public double MultiplePhotonDissociationValue
		{
			get
			{
				return multiPhotonDissociationValue;
			}
			set
			{
				multiPhotonDissociationValue = value;
			}
		}

		public ElectronCaptureDissociationType ElectronCaptureDissociation
		{
			get
			{
				return electronCaptureDissociation;
			}
			set
			{
				electronCaptureDissociation = value;
			}
		}

		public double ElectronCaptureDissociationValue
		{
			get
			{
				return electronCaptureDissociationValue;
			}
			set
			{
				electronCaptureDissociationValue = value;
			}
		}

		public PhotoIonizationType PhotoIonization
		{
			get
			{
				return photoIonization;
			}
			set
			{
				photoIonization = value;
			}
		}

		public PulsedQDissociationType PulsedQDissociation
		{
			get
			{
				return pulsedQDissociation;
			}
			set
			{
				pulsedQDissociation = value;
			}
		}

		public double PulsedQDissociationValue
		{
			get
			{
				return pulsedQDissociationValue;
			}
			set
			{
				pulsedQDissociationValue = value;
			}
		}

		public ElectronTransferDissociationType ElectronTransferDissociation
		{
			get
			{
				return electronTransferDissociation;
			}
			set
			{
				electronTransferDissociation = value;
			}
		}

		public double ElectronTransferDissociationValue
		{
			get
			{
				return electronTransferDissociationValue;
			}
			set
			{
				electronTransferDissociationValue = value;
			}
		}

		public HigherEnergyCiDType HigherEnergyCiD
		{
			get
			{
				return higherEnergyCiD;
			}
			set
			{
				higherEnergyCiD = value;
			}
		}

		public double HigherEnergyCiDValue
		{
			get
			{
				return higherEnergyCiDValue;
			}
			set
			{
				higherEnergyCiDValue = value;
			}
		}

		public SFMultiplexType SfMultiplex
		{
			get
			{
				return _sfMultiplex;
			}
			set
			{
				_sfMultiplex = value;
			}
		}

		public SFParamAType SfParam_A
		{
			get
			{
				return _sfParamA;
			}
			set
			{
				_sfParamA = value;
			}
		}

		public SFParamBType SfParam_B
		{
			get
			{
				return _sfParamB;
			}
			set
			{
				_sfParamB = value;
			}
		}

		public SFParamFType SfParam_F
		{
			get
			{
				return _sfParamF;
			}
			set
			{
				_sfParamF = value;
			}
		}

		public SFParamKType SfParam_K
		{
			get
			{
				return _sfParamK;
			}
			set
			{
				_sfParamK = value;
			}
		}

		public SFParamRType SfParam_R
		{
			get
			{
				return _sfParamR;
			}
			set
			{
				_sfParamR = value;
			}
		}

		public SFParamVType SfParam_V
		{
			get
			{
				return _sfParamV;
			}
			set
			{
				_sfParamV = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public SupplementalActivationType SupplementalActivation
		{
			get
			{
				return supplementalActivation;
			}
			set
			{
				supplementalActivation = value;
			}
		}

		public MultiStateActivationType MultiStateActivation
		{
			get
			{
				return multiStateActivation;
			}
			set
			{
				multiStateActivation = value;
			}
		}

		public CompensationVoltageOption CompensationVoltage
		{
			get
			{
				return compensationVoltage;
			}
			set
			{
				compensationVoltage = value;
			}
		}

		public CompensationVoltageType CompensationVoltType
		{
			get
			{
				return compensationVoltageType;
			}
			set
			{
				compensationVoltageType = value;
			}
		}

		public int ScanTypeIndex
		{
			get
			{
				return scanTypeIndex;
			}
			set
			{
				scanTypeIndex = value;
			}
		}

		/// <summary>
		/// Masks scanTypeIndex to its low 16 bits. For example, 0x00030005 (196613) gives 5, and -1
		/// gives 65535.
		/// </summary>
		public int ScanTypeEvent
		{
			get
			{
				return scanTypeIndex & 0xFFFF;
			}
		}

		/// <summary>
		/// The getter reports only the length of m_masses. If a sibling array was replaced through
		/// its property with another length, the count no longer describes that array.
		/// </summary>
		public int MassCount
		{
			get
			{
				return m_masses.Length;
			}
			set
			{
				// The resize runs before the hook so that the subclass sees base arrays that
				// already have the new length.
				ResizeMassArrays(value);
				OnInitializeMassArrays(value);
			}
		}

		/// <summary>
		/// An index outside the array returns 0.0, which cannot be told apart from a stored mass of
		/// zero. Use MassCount to tell the two apart.
		/// </summary>
		public double GetMass(int index)
		{
			if (index >= 0 && index < m_masses.Length)
			{
				return m_masses[index];
			}
			return 0.0;
		}

		/// <summary>
		/// Returns false and leaves the array unchanged when the index is out of range. The array
		/// never grows on demand, so MassCount must be set first.
		/// </summary>
		public bool SetMass(int index, double value)
		{
			if (index >= 0 && index < m_masses.Length)
			{
				m_masses[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The bounds are checked against m_energies alone. Because the arrays are public and
		/// replaceable, this can accept an index that GetMass rejects.
		/// </summary>
		public double GetEnergy(int index)
		{
			if (index >= 0 && index < m_energies.Length)
			{
				return m_energies[index];
			}
			return 0.0;
		}

		public bool SetEnergy(int index, double value)
		{
			if (index >= 0 && index < m_energies.Length)
			{
				m_energies[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false both for a stored false and for an out-of-range index.
		/// </summary>
		public bool GetPrecursorRangeValidity(int index)
		{
			if (index >= 0 && index < _precursorRangeValidities.Length)
			{
				return _precursorRangeValidities[index];
			}
			return false;
		}

		public bool SetPrecursorRangeValidity(int index, bool value)
		{
			if (index >= 0 && index < _precursorRangeValidities.Length)
			{
				_precursorRangeValidities[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The first and last precursor arrays are indexed by mass position like the other per-mass
		/// arrays. Each has its own bounds check.
		/// </summary>
		public double GetFirstPrecursorMass(int index)
		{
			if (index >= 0 && index < _firstPrecursorMasses.Length)
			{
				return _firstPrecursorMasses[index];
			}
			return 0.0;
		}

		public bool SetFirstPrecursorMass(int index, double value)
		{
			if (index >= 0 && index < _firstPrecursorMasses.Length)
			{
				_firstPrecursorMasses[index] = value;
				return true;
			}
			return false;
		}

		public double GetLastPrecursorMass(int index)
		{
			if (index >= 0 && index < _lastPrecursorMasses.Length)
			{
				return _lastPrecursorMasses[index];
			}
			return 0.0;
		}

		public bool SetLastPrecursorMass(int index, double value)
		{
			if (index >= 0 && index < _lastPrecursorMasses.Length)
			{
				_lastPrecursorMasses[index] = value;
				return true;
			}
			return false;
		}

		public double GetIsolationWidthOffset(int index)
		{
			if (index >= 0 && index < _IsolationWidthOffset.Length)
			{
				return _IsolationWidthOffset[index];
			}
			return 0.0;
		}

		public bool SetIsolationWidthOffset(int index, double value)
		{
			if (index >= 0 && index < _IsolationWidthOffset.Length)
			{
				_IsolationWidthOffset[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Out of range gives Any, but slots added by a resize hold Valid, because that member is
		/// 0. For example, after MassCount = 3, GetEnergyValid(0) is Valid and GetEnergyValid(5) is
		/// Any.
		/// </summary>
		public EnergyType GetEnergyValid(int index)
		{
			if (index >= 0 && index < m_energiesValid.Length)
			{
				return m_energiesValid[index];
			}
			return EnergyType.Any;
		}

		public bool SetEnergyValid(int index, EnergyType value)
		{
			if (index >= 0 && index < m_energiesValid.Length)
			{
				m_energiesValid[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// New slots after a resize hold CID, the 0 member, while an out-of-range index yields Any
		/// (6).
		/// </summary>
		public ActivationType GetActivation(int index)
		{
			if (index >= 0 && index < m_activations.Length)
			{
				return m_activations[index];
			}
			return ActivationType.Any;
		}

		public bool SetActivation(int index, ActivationType value)
		{
			if (index >= 0 && index < m_activations.Length)
			{
				m_activations[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false for both an unset slot and an out-of-range index.
		/// </summary>
		public bool GetIsMultipleActivation(int index)
		{
			if (index >= 0 && index < m_multipleActivations.Length)
			{
				return m_multipleActivations[index];
			}
			return false;
		}

		public bool SetIsMultipleActivation(int index, bool value)
		{
			if (index >= 0 && index < m_multipleActivations.Length)
			{
				m_multipleActivations[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// This array is resized apart from the per-mass group, and no hook is called. A negative
		/// value is ignored, so the array keeps its length.
		/// </summary>
		public int MassRangeCount
		{
			get
			{
				return m_massRanges.Length;
			}
			set
			{
				if (value >= 0)
				{
					if (m_massRanges == null)
					{
						// This branch is reached only when the array is null, as after the pointer
						// constructor.
						m_massRanges = new Range[value];
					}
					else
					{
						Array.Resize(ref m_massRanges, value);
					}
				}
			}
		}

		/// <summary>
		/// An out-of-range index returns a new Range built from two zeros, not a shared instance.
		/// </summary>
		public Range GetMassRange(int index)
		{
			if (index >= 0 && index < m_massRanges.Length)
			{
				return m_massRanges[index];
			}
			return new Range(0.0, 0.0);
		}

		public bool SetMassRange(int index, Range value)
		{
			if (index >= 0 && index < m_massRanges.Length)
			{
				m_massRanges[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Resizes only the fragmentation array. Existing values up to the new length are kept and
		/// new slots are 0.0.
		/// </summary>
		public int SourceFragmentationInfoCount
		{
			get
			{
				return m_sourceFragmentationInfo.Length;
			}
			set
			{
				if (value >= 0)
				{
					if (m_sourceFragmentationInfo == null)
					{
						m_sourceFragmentationInfo = new double[value];
					}
					else
					{
						Array.Resize(ref m_sourceFragmentationInfo, value);
					}
				}
				// Runs even when value is negative and the array was left as it was.
				OnInitializeFragmentationInfoArrays(value);
			}
		}

		public double GetSourceFragmentationInfo(int index)
		{
			if (index >= 0 && index < m_sourceFragmentationInfo.Length)
			{
				return m_sourceFragmentationInfo[index];
			}
			return 0.0;
		}

		public bool SetSourceFragmentationInfo(int index, double value)
		{
			if (index >= 0 && index < m_sourceFragmentationInfo.Length)
			{
				m_sourceFragmentationInfo[index] = value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps the nine per-mass arrays the same length, so index i means the same entry in each.
		/// Array.Resize keeps the first min(old, new) elements and fills new slots with defaults.
		/// For example, masses [100, 200, 300] resized to 2 give [100, 200], and then resized to 4
		/// give [100, 200, 0, 0].
		/// </summary>
		private void ResizeMassArrays(int size)
		{
			// Array.Resize throws ArgumentOutOfRangeException for a negative size. This guard
			// turns a negative request into a silent no-op for every array in the group.
			if (size >= 0)
			{
				// Each array is null-checked separately, so one null array gets a fresh array of
				// the requested size while the others are resized.
				if (m_masses == null)
				{
					m_masses = new double[size];
				}
				else
				{
					Array.Resize(ref m_masses, size);
				}
				if (m_energies == null)
				{
					m_energies = new double[size];
				}
				else
				{
					Array.Resize(ref m_energies, size);
				}
				if (m_energiesValid == null)
				{
					m_energiesValid = new EnergyType[size];
				}
				else
				{
					Array.Resize(ref m_energiesValid, size);
				}
				if (m_activations == null)
				{
					m_activations = new ActivationType[size];
				}
				else
				{
					Array.Resize(ref m_activations, size);
				}
				if (m_multipleActivations == null)
				{
					m_multipleActivations = new bool[size];
				}
				else
				{
					Array.Resize(ref m_multipleActivations, size);
				}
				if (_precursorRangeValidities == null)
				{
					_precursorRangeValidities = new bool[size];
				}
				else
				{
					Array.Resize(ref _precursorRangeValidities, size);
				}
				if (_firstPrecursorMasses == null)
				{
					_firstPrecursorMasses = new double[size];
				}
				else
				{
					Array.Resize(ref _firstPrecursorMasses, size);
				}
				if (_lastPrecursorMasses == null)
				{
					_lastPrecursorMasses = new double[size];
				}
				else
				{
					Array.Resize(ref _lastPrecursorMasses, size);
				}
				if (_IsolationWidthOffset == null)
				{
					_IsolationWidthOffset = new double[size];
				}
				else
				{
					Array.Resize(ref _IsolationWidthOffset, size);
				}
			}
		}

		/// <summary>
		/// Same rule as the per-mass resize, but it touches only the fragmentation array and skips
		/// negative sizes.
		/// </summary>
		private void ResizeFragmentationInfoArrays(int size)
		{
			if (size >= 0)
			{
				if (m_sourceFragmentationInfo == null)
				{
					m_sourceFragmentationInfo = new double[size];
				}
				else
				{
					Array.Resize(ref m_sourceFragmentationInfo, size);
				}
			}
		}

		/// <summary>
		/// The getter returns the live array, not a copy, so writes into it change this object. The
		/// setter stores the reference with no length check against the sibling arrays, and
		/// MassCount follows only this one.
		/// </summary>
		public double[] Masses
		{
			get
			{
				return m_masses;
			}
			set
			{
				m_masses = value;
			}
		}

		/// <summary>
		/// Replacing this array does not resize m_energiesValid, so the two can differ in length
		/// afterward.
		/// </summary>
		public double[] Energies
		{
			get
			{
				return m_energies;
			}
			set
			{
				m_energies = value;
			}
		}

		/// <summary>
		/// Like the other per-mass setters, this swaps the reference only. The next MassCount
		/// change resizes it back into step with m_masses.
		/// </summary>
		public bool[] PrecursorRangeValidities
		{
			get
			{
				return _precursorRangeValidities;
			}
			set
			{
				_precursorRangeValidities = value;
			}
		}

		public double[] FirstPrecursorMasses
		{
			get
			{
				return _firstPrecursorMasses;
			}
			set
			{
				_firstPrecursorMasses = value;
			}
		}

		public double[] LastPrecursorMasses
		{
			get
			{
				return _lastPrecursorMasses;
			}
			set
			{
				_lastPrecursorMasses = value;
			}
		}

		public double[] IsolationWidthOffset
		{
			get
			{
				return _IsolationWidthOffset;
			}
			set
			{
				_IsolationWidthOffset = value;
			}
		}

		public EnergyType[] EnergiesValid
		{
			get
			{
				return m_energiesValid;
			}
			set
			{
				m_energiesValid = value;
			}
		}

		public ActivationType[] Activations
		{
			get
			{
				return m_activations;
			}
			set
			{
				m_activations = value;
			}
		}

		public bool[] MultipleActivations
		{
			get
			{
				return m_multipleActivations;
			}
			set
			{
				m_multipleActivations = value;
			}
		}

		/// <summary>
		/// The setter bypasses the value &gt;= 0 rule of MassRangeCount and stores whatever
		/// reference it is given.
		/// </summary>
		public Range[] MassRanges
		{
			get
			{
				return m_massRanges;
			}
			set
			{
				m_massRanges = value;
			}
		}

		/// <summary>
		/// Setting this does not call OnInitializeFragmentationInfoArrays. Only the
		/// SourceFragmentationInfoCount setter does.
		/// </summary>
		public double[] SourceFragmentationInfo
		{
			get
			{
				return m_sourceFragmentationInfo;
			}
			set
			{
				m_sourceFragmentationInfo = value;
			}
		}

		// Enums
		public enum ScanDataType
		{
			/// <summary>
			/// Centroid is 0, so a ScanDataType field left at its default reads as Centroid, not
			/// Any.
			/// </summary>
			Centroid = 0,
			Profile = 1,
			Any = 2
		}

		public enum PolarityType
		{
			Negative = 0,
			Positive = 1,
			Any = 2
		}

		public enum MSOrderType
		{
			/// <summary>
			/// The negative members sit below Any (0). MS to MS10 equal their order number, so
			/// (int)MSOrderType.MS3 is 3.
			/// </summary>
			Ng = -3,
			Par = -1,
			Nl = -2,
			Any = 0,
			MS = 1,
			MS2 = 2,
			MS3 = 3,
			MS4 = 4,
			MS5 = 5,
			MS6 = 6,
			MS7 = 7,
			MS8 = 8,
			MS9 = 9,
			MS10 = 10
		}

		public enum DependencyType
		{
			/// <summary>
			/// Here Off is 0 and On is 1. Several enums below use On = 0 and Off = 1 instead, so
			/// never cast between these enums by number.
			/// </summary>
			Off = 0,
			On = 1,
			Any = 2,
			NotValid = 3
		}

		public enum SourceFragmentationOption
		{
			/// <summary>
			/// On is 0 in this enum, the reverse of DependencyType.
			/// </summary>
			On = 0,
			Off = 1,
			Any = 2
		}
		public enum SourceFragmentationValueType
		{
			/// <summary>
			/// The same member set and values as CompensationVoltageType, but a distinct type.
			/// </summary>
			NoValue = 0,
			SingleValue = 1,
			Ramp = 2,
			SIM = 3,
			Any = 4
		}

		public enum SourceCIDValid
		{
			/// <summary>
			/// In this enum Any is 1, in the middle, and CompensationVoltageEnergy follows it at 2.
			/// </summary>
			Energy = 0,
			Any = 1,
			CompensationVoltageEnergy = 2
		}
		public enum ScanModeType
		{
			/// <summary>
			/// Any is 5, with Q1MS and Q3MS numbered after it at 6 and 7.
			/// </summary>
			Full = 0,
			Zoom = 1,
			SIM = 2,
			SRM = 3,
			CRM = 4,
			Any = 5,
			Q1MS = 6,
			Q3MS = 7
		}

		public enum TurboScanType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum IonizationModeType
		{
			/// <summary>
			/// Any is 10, after every named ionization mode.
			/// </summary>
			ElectronImpact = 0,
			ChemicalIonization = 1,
			FastAtomBombardment = 2,
			ElectroSpray = 3,
			AtmosphericPressureChemicalIonization = 4,
			NanoSpray = 5,
			BrimerelSpray = 6,
			FieldDesorption = 7,
			MatrixAssistedLaserDesorptionIonization = 8,
			GlowDischarge = 9,
			Any = 10
		}

		public enum CoronaType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum DetectorType
		{
			/// <summary>
			/// Valid is the 0 member, so a DetectorType left at default reads as Valid.
			/// </summary>
			Valid = 0,
			Any = 1,
			NotValid = 2
		}

		public enum WidebandType
		{
			Off = 0,
			On = 1,
			Any = 2
		}

		public enum MassAnalyzerType
		{
			/// <summary>
			/// Any is 6, just after the sector analyzer.
			/// </summary>
			MassAnalyzerITMS = 0,
			MassAnalyzerTQMS = 1,
			MassAnalyzerSQMS = 2,
			MassAnalyzerTOFMS = 3,
			MassAnalyzerFTMS = 4,
			MassAnalyzerSector = 5,
			Any = 6
		}

		public enum SectorScanType
		{
			SectorBSCAN = 0,
			SectorESCAN = 1,
			Any = 2
		}

		public enum LockType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum FieldFreeRegionType
		{
			FieldFreeRegion1 = 0,
			FieldFreeRegion2 = 1,
			Any = 2
		}

		public enum UltraType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum EnhancedType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum MultiplePhotonDissociationType
		{
			/// <summary>
			/// Any is 1 here and Off is 2, unlike most On/Off/Any enums in this class.
			/// </summary>
			On = 0,
			Any = 1,
			Off = 2
		}

		public enum ElectronCaptureDissociationType
		{
			/// <summary>
			/// The same layout as MultiplePhotonDissociationType: Any at 1 and Off at 2.
			/// </summary>
			On = 0,
			Any = 1,
			Off = 2
		}

		public enum PhotoIonizationType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum PulsedQDissociationType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum ElectronTransferDissociationType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum HigherEnergyCiDType
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum SupplementalActivationType
		{
			/// <summary>
			/// Off is 0 here, so a default value reads as Off.
			/// </summary>
			Off = 0,
			On = 1,
			Any = 2
		}

		public enum MultiStateActivationType
		{
			Off = 0,
			On = 1,
			Any = 2
		}

		public enum CompensationVoltageOption
		{
			On = 0,
			Off = 1,
			Any = 2
		}

		public enum SFMultiplexType
		{
			SFMultiplexOff = 0,
			SFMultiplexOn = 1,
			SFAcceptAnyMultiplex = 2
		}

		public enum SFParamAType
		{
			SFParam_A_Off = 0,
			SFParam_A_On = 1,
			SFAcceptAnyParam_A = 2
		}

		public enum SFParamBType
		{
			SFParam_B_Off = 0,
			SFParam_B_On = 1,
			SFAcceptAnyParam_B = 2
		}

		public enum SFParamFType
		{
			SFParam_F_Off = 0,
			SFParam_F_On = 1,
			SFAcceptAnyParam_F = 2
		}

		public enum SFParamKType
		{
			/// <summary>
			/// The implicit values are 0, 1 and 2, matching the explicit numbering of the sibling
			/// SF enums.
			/// </summary>
			SFParam_K_Off,
			SFParam_K_On,
			SFAcceptAnyParam_K
		}

		public enum SFParamRType
		{
			SFParam_R_Off = 0,
			SFParam_R_On = 1,
			SFAcceptAnyParam_R = 2
		}

		public enum SFParamVType
		{
			SFParam_V_Off = 0,
			SFParam_V_On = 1,
			SFAcceptAnyParam_V = 2
		}

		public enum CompensationVoltageType
		{
			NoValue = 0,
			SingleValue = 1,
			Ramp = 2,
			SIM = 3,
			Any = 4
		}
		public enum ActivationType
		{
			/// <summary>
			/// Any is 6, and four more activation types follow it at 7 through 10, so Any is not
			/// the largest value.
			/// </summary>
			CID = 0,
			MPD = 1,
			ECD = 2,
			PQD = 3,
			ETD = 4,
			HCD = 5,
			Any = 6,
			SAactivation = 7,
			PTRactivation = 8,
			NETDactivation = 9,
			NPTRactivation = 10
		}

		public enum EnergyType
		{
			/// <summary>
			/// Valid is 0, which is why new slots in m_energiesValid read as Valid, not Any.
			/// </summary>
			Valid = 0,
			Any = 1
		}

		// Member arrays
		double[] m_masses;

		/// <summary>
		/// Part of the per-mass group that ResizeMassArrays sizes together with m_masses.
		/// </summary>
		double[] m_energies;

		EnergyType[] m_energiesValid;

		ActivationType[] m_activations;

		bool[] m_multipleActivations;

		/// <summary>
		/// Sized only through MassRangeCount or the MassRanges setter, never by ResizeMassArrays.
		/// </summary>
		Range[] m_massRanges;

		/// <summary>
		/// Sized by SourceFragmentationInfoCount and ResizeFragmentationInfoArrays, apart from the
		/// mass count.
		/// </summary>
		double[] m_sourceFragmentationInfo;

		// Extra arrays
		bool[] _precursorRangeValidities;
		/// <summary>
		/// The first and last precursor masses are kept in step by ResizeMassArrays, so entry i of
		/// each belongs to mass i.
		/// </summary>
		double[] _firstPrecursorMasses;
		double[] _lastPrecursorMasses;
		/// <summary>
		/// Resized with the per-mass group. Out-of-range reads through GetIsolationWidthOffset give
		/// 0.0.
		/// </summary>
		double[] _IsolationWidthOffset;
	}
}
