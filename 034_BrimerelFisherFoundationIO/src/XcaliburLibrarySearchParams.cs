using System;

namespace BrimerelFisher.Foundation.IO
{
    #region Raw File access support classes
    /// <summary>
    /// Xcalibur library search parameters. Defines how a query spectrum is searched against a library of mass spectra.
    /// </summary>
    public partial class XcaliburLibrarySearchParams : ICloneable
    {
        /// <summary>
        /// The libraries that are available to be searched.
        /// </summary>
        private XcaliburAvailableLibraryCollection m_AvailableLibraries;

        /// <summary>
        /// Seach the Einecs (European Inventory of Existing Commercial Chemical Substances) ID number in the library.
        /// </summary>
        private bool m_EINECS;

        /// <summary>
        /// A collection of list of element constraints.
        /// </summary>
        private XcaliburElementConstraintCollection m_ElementConstraints;

        /// <summary>
        /// Defines the type of element constraints.
        /// </summary>
        private XcaliburElementType m_ElementConstraintType;

        /// <summary>
        /// The string that lists the elements and their ranges in a compound 
        /// (e.g., H4X5X/4.8 limits the element X to a range of 4.8% to 8.0%, 
        /// whereas an X instead of X/4.8 limits the upper range only).
        /// </summary>
        private string m_ElementsInCompound;

        /// <summary>
        /// Search with respect to the average molecular weight of the compound.
        /// </summary>
        private bool m_EnabledSearchWithMolWeight;

        /// <summary>
        /// Enable element constraints.
        /// </summary>
        private bool m_EnableElementConstraints;

        /// <summary>
        /// Enable searching with an exact isotope mass,
        /// </summary>
        private bool m_EnableMassDefect;

        /// <summary>
        /// Enable mass spectral peak constrains.
        /// </summary>
        private bool m_EnableMassSpectralPeakConstraints;

        /// <summary>
        /// Enable the minimum and maximum mass range for a library search.
        /// </summary>
        private bool m_EnableMolWeightRange;

        /// <summary>
        /// Enable the compound name to search for a portion of its name.
        /// </summary>
        private bool m_EnableNameFragment;

        /// <summary>
        /// If TRUE, this option adds other established databases (e.g. NIST, Wiley, etc.) to the library search.
        /// </summary>
        private bool m_EnableOtherDatabases;

        /// <summary>
        /// Search the library in the reverse order
        /// (i.e., subtract the library spectrum from the sample spectrum).
        /// </summary>
        private bool m_EnableReverseSearch;

        /// <summary>
        /// Enable a user created spectral library.
        /// </summary>
        private bool m_EnableUserLibrary;

        /// <summary>
        /// Search the EPA number in the library.
        /// </summary>
        private bool m_EPA;

        /// <summary>
        /// If the flag is True, the library search is fine, else coarse.
        /// </summary>
        private bool m_Fine;

        /// <summary>
        /// Search the HODOC (Hazardous Substance Data Bank Number) in the library.
        /// </summary>
        private bool m_HODOC;

        /// <summary>
        /// Defined the type of search, e.g., EI (Electron Impact)
        /// </summary>
        private XcaliburIdentityType m_IdentityType;

        /// <summary>
        /// Search with Chemical Abstract Registry Number in the library.
        /// </summary>
        private bool m_IR;

        /// <summary>
        /// Controls the electron mass accuracy for exact isotope matching in milli mass units (mmu)
        /// </summary>
        private int m_MassDefect1;

        /// <summary>
        /// Controls the electron mass accuracy for exact isotope matching in milli mass units (mmu)
        /// </summary>
        private int m_MassDetect2;

        /// <summary>
        /// Mass paired with MassDefect1 for exact isotope matching; read-only here like every other
        /// setting, so it reflects whatever the native options held when this object was built.
        /// </summary>
        private double m_MassDefectMass1;

        /// <summary>
        /// Mass paired with MassDefect2. Kept as a separate field from the first mass so the two
        /// defect windows can be reported independently.
        /// </summary>
        private double m_MassDefectMass2;

        /// <summary>
        /// Represents the minimum quality match factor value. A compound is considered to be found
        /// if its quality match factor score is above the threshold value.
        /// </summary>
        private int m_MatchFactorThreshold;

        /// <summary>
        /// The maximum value of the molecular weight range to search.
        /// </summary>
        private int m_MaxMolWeight;

        /// <summary>
        /// Maximum number of hits to find - INFINITY means any number
        /// </summary>
        private double m_MaxNoHits;

        /// <summary>
        /// The minimum value of the molecular weight range to search.
        /// </summary>
        private int m_MinMolWeight;

        /// <summary>
        /// Name fragment upon which to search a library.
        /// </summary>
        private string m_NameFragment;

        /// <summary>
        /// Search the NIH (National Institutes of Health) number in the library.
        /// </summary>
        private bool m_NIH;

        /// <summary>
        /// Minimum tolerance for an unknown compound to be considered part of the same compound class.
        /// </summary>
        private int m_ProbabilityThreshold;

        /// <summary>
        /// Represents the minimum quality match factor value of the absolute values of the difference mass spectrum
        /// and a library mass spectrum. A compound is considered to be found if its quality match factor score
        /// is above the threshold value.
        /// </summary>
        private int m_ReverseMatchFactorThreshold;

        /// <summary>
        /// Search the RTECS (The Registry of Toxic Effects of Chemical Substances) number in the library.
        /// </summary>
        private bool m_RTECS;

        /// <summary>
        /// Search with respect to the molecular weight.
        /// </summary>
        private int m_SearchMolWeight;

        /// <summary>
        /// Search type:
        /// All Library -- which is also "Regular" search type.
        /// Fuzzy Specific Compound IDentification -- or FSCID - Search for a specific compound with a fuzzy factor.
        /// Fuzzy Compound Class IDentification -- or FCCID, Search for any compound of a class within a supplied
        ///     molecular formula or element ranges; useful when class type can be assumed from process.
        /// </summary>
        private XcaliburSearchType m_SearchType;

        /// <summary>
        /// The libraries selected for the search.
        /// </summary>
        private XcaliburSelectedLibraryCollection m_SelectedLibraries;

        /// <summary>
        /// Defines what the similarity search is to be used.
        /// </summary>
        private XcaliburSimilarityType m_SimilarityType;

        /// <summary>
        /// Mass list constraints applied when EnableMassSpectralPeakConstraints is set; how they
        /// are used depends on SpectralPeakConstraintsType. Clone gives each copy its own
        /// collection.
        /// </summary>
        private XcaliburSpectralPeakConstraintCollection m_SpectralPeakConstraints;

        /// <summary>
        /// Spectral peak constraint type.
        /// Filter specifies a collection of mass values with ranges that need to be in any search result.
        /// If IgnoreInSearch is true, then only those mass lists in the collection should be used in the search.
        /// </summary>
        private XcaliburConstraintType m_SpectralPeakConstraintsType;

        /// <summary>
        /// Search the TSCA (Toxic Susbstance Control Act) number in the library.
        /// </summary>
        private bool m_TSCA;

        /// <summary>
        /// Fully qualified filename of the user named library on which to search.
        /// </summary>
        private string m_UserLibrary;

        /// <summary>
        /// Search the USP number in the library.
        /// </summary>
        private bool m_USP;

        /// <summary>
        /// The libraries that are available to be searched.
        /// </summary>
        public XcaliburAvailableLibraryCollection AvailableLibraries
        {
            // Returns the stored reference, not a copy; callers that need an independent
            // collection should clone this object instead of mutating the result.
            get { return m_AvailableLibraries; }
        }

        /// <summary>
        /// Search the Einecs (European Inventory of Existing Commercial Chemical Substances) ID number in the library.
        /// </summary>
        public bool Einecs
        {
            get { return m_EINECS; }
        }

        /// <summary>
        /// A collection of list of element constraints.
        /// </summary>
        public XcaliburElementConstraintCollection ElementConstraints
        {
            get { return m_ElementConstraints; }
        }

        /// <summary>
        /// Defines the type of element constraints.
        /// </summary>
        public XcaliburElementType ElementConstraintType
        {
            get { return m_ElementConstraintType; }
        }

        /// <summary>
        /// The string that lists the elements and their ranges in a compound 
        /// (e.g., H4X5X/4.8 limits the element X to a range of 4.8% to 8.0%, 
        /// whereas an X instead of X/4.8 limits the upper range only).
        /// </summary>
        public string ElementsInCompound
        {
            get { return m_ElementsInCompound; }
        }

        /// <summary>
        /// Search with respect to the average molecular weight of the compound.
        /// </summary>
        public bool EnabledSearchWithMolWeight
        {
            get { return m_EnabledSearchWithMolWeight; }
        }

        /// <summary>
        /// Enable element constraints.
        /// </summary>
        public bool EnableElementConstraints
        {
            get { return m_EnableElementConstraints; }
        }

        /// <summary>
        /// Enable searching with an exact isotope mass,
        /// </summary>
        public bool EnableMassDefect
        {
            get { return m_EnableMassDefect; }
        }

        /// <summary>
        /// Enable mass spectral peak constrains.
        /// </summary>
        public bool EnableMassSpectralPeakConstraints
        {
            get { return m_EnableMassSpectralPeakConstraints; }
        }

        /// <summary>
        /// Enable the minimum and maximum mass range for a library search.
        /// </summary>
        public bool EnableMolWeightRange
        {
            get { return m_EnableMolWeightRange; }
        }

        /// <summary>
        /// Enable the compound name to search for a portion of its name.
        /// </summary>
        public bool EnableNameFragment
        {
            get { return m_EnableNameFragment; }
        }

        /// <summary>
        /// If TRUE, this option adds other established databases (e.g. NIST, Wiley, etc.) to the library search.
        /// </summary>
        public bool EnableOtherDatabases
        {
            get { return m_EnableOtherDatabases; }
        }

        /// <summary>
        /// Search the library in the reverse order
        /// (i.e., subtract the library spectrum from the sample spectrum).
        /// </summary>
        public bool EnableReverseSearch
        {
            get { return m_EnableReverseSearch; }
        }

        /// <summary>
        /// Enable a user created spectral library.
        /// </summary>
        public bool EnableUserLibrary
        {
            get { return m_EnableUserLibrary; }
        }

        /// <summary>
        /// Search the EPA number in the library.
        /// </summary>
        public bool Epa
        {
            get { return m_EPA; }
        }

        /// <summary>
        /// If the flag is True, the library search is fine, else coarse.
        /// </summary>
        public bool Fine
        {
            get { return m_Fine; }
        }

        /// <summary>
        /// Search the HODOC (Hazardous Substance Data Bank Number) in the library.
        /// </summary>
        public bool Hodoc
        {
            get { return m_HODOC; }
        }

        /// <summary>
        /// Defined the type of search, e.g., EI (Electron Impact)
        /// </summary>
        public XcaliburIdentityType IdentityType
        {
            get { return m_IdentityType; }
        }

        /// <summary>
        /// Search with Chemical Abstract Registry Number in the library.
        /// </summary>
        public bool IR
        {
            get { return m_IR; }
        }

        /// <summary>
        /// Controls the electron mass accuracy for exact isotope matching in milli mass units (mmu)
        /// </summary>
        public int MassDefect1
        {
            get { return m_MassDefect1; }
        }

        /// <summary>
        /// Controls the electron mass accuracy for exact isotope matching in milli mass units (mmu)
        /// </summary>
        public int MassDefect2
        {
            get { return m_MassDetect2; }
        }

        /// <summary>
        /// The first mass used with the exact isotope search, returned unchanged from the native
        /// options.
        /// </summary>
        public double MassDefectMass1
        {
            get { return m_MassDefectMass1; }
        }

        /// <summary>
        /// The second mass used with the exact isotope search, returned unchanged from the native
        /// options.
        /// </summary>
        public double MassDefectMass2
        {
            get { return m_MassDefectMass2; }
        }

        /// <summary>
        /// Represents the minimum quality match factor value. A compound is considered to be found
        /// if its quality match factor score is above the threshold value.
        /// </summary>
        public int MatchFactorThreshold
        {
            get { return m_MatchFactorThreshold; }
        }

        /// <summary>
        /// The maximum value of the molecular weight range to search.
        /// </summary>
        public int MaxMolWeight
        {
            get { return m_MaxMolWeight; }
        }

        /// <summary>
        /// Maximum number of hits to find - INFINITY means any number
        /// </summary>
        public double MaxNoHits
        {
            // A double rather than an int so that infinity can stand for an unlimited number of
            // hits; compare with double.IsPositiveInfinity rather than casting to an integer,
            // which would give an undefined large value.
            get { return m_MaxNoHits; }
        }

        /// <summary>
        /// The minimum value of the molecular weight range to search.
        /// </summary>
        public int MinMolWeight
        {
            get { return m_MinMolWeight; }
        }

        /// <summary>
        /// Name fragment upon which to search a library.
        /// </summary>
        public string NameFragment
        {
            get { return m_NameFragment; }
        }

        /// <summary>
        /// Search the NIH (National Institutes of Health) number in the library.
        /// </summary>
        public bool Nih
        {
            get { return m_NIH; }
        }

        /// <summary>
        /// Minimum tolerance for an unknown compound to be considered part of the same compound class.
        /// </summary>
        public int ProbabilityThreshold
        {
            get { return m_ProbabilityThreshold; }
        }

        /// <summary>
        /// Represents the minimum quality match factor value of the absolute values of the difference mass spectrum
        /// and a library mass spectrum. A compound is considered to be found if its quality match factor score
        /// is above the threshold value.
        /// </summary>
        public int ReverseMatchFactorThreshold
        {
            get { return m_ReverseMatchFactorThreshold; }
        }

        /// <summary>
        /// Search the RTECS (The Registry of Toxic Effects of Chemical Substances) number in the library.
        /// </summary>
        public bool Rtecs
        {
            get { return m_RTECS; }
        }

        /// <summary>
        /// Search with respect to the molecular weight.
        /// </summary>
        public int SearchMolWeight
        {
            get { return m_SearchMolWeight; }
        }

        /// <summary>
        /// Search type:
        /// All Library -- which is also "Regular" search type.
        /// Fuzzy Specific Compound IDentification -- or FSCID - Search for a specific compound with a fuzzy factor.
        /// Fuzzy Compound Class IDentification -- or FCCID, Search for any compound of a class within a supplied
        ///     molecular formula or element ranges; useful when class type can be assumed from process.
        /// </summary>
        public XcaliburSearchType SearchType
        {
            get { return m_SearchType; }
        }

        /// <summary>
        /// The libraries selected for the search.
        /// </summary>
        public XcaliburSelectedLibraryCollection SelectedLibraries
        {
            // Returns the shared collection reference; it is only replaced by a fresh copy inside
            // Clone.
            get { return m_SelectedLibraries; }
        }

        /// <summary>
        /// Defines what the similarity search is to be used.
        /// </summary>
        public XcaliburSimilarityType SimilarityType
        {
            get { return m_SimilarityType; }
        }

        /// <summary>
        /// Peak constraint list; may be null, in which case Clone leaves the copy's field null as
        /// well.
        /// </summary>
        public XcaliburSpectralPeakConstraintCollection SpectralPeakConstraints
        {
            get { return m_SpectralPeakConstraints; }
        }

        /// <summary>
        /// Spectral peak constraint type.
        /// Filter specifies a collection of mass values with ranges that need to be in any search result.
        /// If IgnoreInSearch is true, then only those mass lists in the collection should be used in the search.
        /// </summary>
        public XcaliburConstraintType SpectralPeakConstraintsType
        {
            get { return m_SpectralPeakConstraintsType; }
        }

        /// <summary>
        /// Search the TSCA (Toxic Susbstance Control Act) number in the library.
        /// </summary>
        public bool Tsca
        {
            get { return m_TSCA; }
        }

        /// <summary>
        /// Fully qualified filename of the user named library on which to search.
        /// </summary>
        public string UserLibrary
        {
            get { return m_UserLibrary; }
        }

        /// <summary>
        /// Search the USP number in the library.
        /// </summary>
        public bool Usp
        {
            get { return m_USP; }
        }

        /// <summary>
        /// Creates a copy of this <see cref="XcaliburLibrarySearchParams"/> object.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // MemberwiseClone copies every value field and string reference; strings are immutable
            // so sharing them is harmless, but the four collection fields would still point at
            // this instance's collections until replaced below.
            XcaliburLibrarySearchParams librarySearchParams =
                (XcaliburLibrarySearchParams) this.MemberwiseClone();

            // Each collection is cloned only when present, so a null collection stays null in the
            // copy instead of throwing. Any collection field added later must get the same
            // treatment here or the copies will share it.
            XcaliburAvailableLibraryCollection collection = m_AvailableLibraries;
            if (collection != null)
                librarySearchParams.m_AvailableLibraries = (XcaliburAvailableLibraryCollection)collection.Clone();

            XcaliburElementConstraintCollection collection2 = m_ElementConstraints;
            if (collection2 != null)
                librarySearchParams.m_ElementConstraints = (XcaliburElementConstraintCollection)collection2.Clone();

            XcaliburSelectedLibraryCollection collection3 = m_SelectedLibraries;
            if (collection3 != null)
                librarySearchParams.m_SelectedLibraries = (XcaliburSelectedLibraryCollection)collection3.Clone();

            XcaliburSpectralPeakConstraintCollection collection4 = m_SpectralPeakConstraints;
            if (collection4 != null)
                librarySearchParams.m_SpectralPeakConstraints = (XcaliburSpectralPeakConstraintCollection)collection4.Clone();

            // The result shares no collection with this instance, but anything the collections'
            // own Clone shares is shared here too.
            return librarySearchParams;
        }


        /// <summary>
        /// Initializes a new instance of the XcaliburLibrarySearchParams class from a native CLibrarySearchOptions structure.
        /// </summary>
        /// <param name="librarySearchOptions"> The x cal library search options. </param>
        /// <param name="pConstraints"> The x cal constraints. </param>
        ///
        /// <returns>
        ///     The new <see cref="BrimerelFisher.Foundation.IO.XcaliburLibrarySearchParams"/>.
        /// </returns>
        internal unsafe static XcaliburLibrarySearchParams FromXcaliburLibrarySearchParams(CLibrarySearchOptions* librarySearchOptions, CConstraints* pConstraints)
        {
            // The pointers are only read during construction; the returned object keeps no native
            // reference, so the native structures may be freed afterwards.
            return new XcaliburLibrarySearchParams(librarySearchOptions, pConstraints);
        }
    }
    #endregion
}
