#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace BrimerelFisher.Foundation.IO {
/// <summary>
    /// Container for a library search result item found.
    /// </summary>
public partial class XcaliburLibrarySearchResult : System.ICloneable {

    // ***********************************************************************************************
    //  Locals
    // ***********************************************************************************************
    #region Locals(12)
    internal string                 m_CASNo;
    internal string                 m_ChemicalFormula;
    internal string                 m_CompoundName;
    internal string                 m_HitComment;
    internal int                    m_HitProbability;
    internal int                    m_LibraryIdentificationNumber;
    internal string                 m_LibraryName;
    internal int                    m_MolWeight;
    internal int                    m_OtherDatabases;
    internal int                    m_ReverseSimilarityNumber;
    internal int                    m_SimilarityNumber;
    internal List<MIPair>           m_Spectrum;
    internal string                 m_SpectrumComment;
    internal string[]               m_SynonymArray;
    internal List<StructureInfo>    m_Structure;
    #endregion

    /// <summary>
    /// Gets the CAS number of the spectral match.
    /// </summary>
    public string CASNo                                         { get { return m_CASNo; }}
    /// <summary>
    /// Gets the chemical formula of the spectral match.
    /// </summary>
    public string ChemicalFormula                               { get { return m_ChemicalFormula; }}
    /// <summary>
    /// Gets the chemical name or description of the spectral match.
    /// </summary>
    public string CompoundName                                  { get { return m_CompoundName; }}
    /// <summary>
    /// Gets the general comment, if any, written for the spectral match.
    /// </summary>
    public string HitComment                                    { get { return m_HitComment; }}
    /// <summary>
    /// Gets the hit probability of this match result (proportion between 0 to 100 of probability it is the same compound.)
    /// </summary>
    public int HitProbability                                   { get { return m_HitProbability; }}
    /// <summary>
    /// Gets the index number of this library entry in the library search results.
    /// </summary>
    public int LibraryIdentificationNumber                      { get { return m_LibraryIdentificationNumber; }}
    /// <summary>
    /// Gets the name of the mass spectral library that contained this match.
    /// </summary>
    public string LibraryName                                   { get { return m_LibraryName; }}
    /// <summary>
    /// Gets the neutral molecular weight of the spectral match.
    /// </summary>
    public int MolWeight                                        { get { return m_MolWeight; }}
    /// <summary>
    /// Gets the number of similar compounds identified.
    /// </summary>
    public int OtherDatabases                                   { get { return m_OtherDatabases; }}
    /// <summary>
    /// Gets the reverse Similarity Search number.
    /// </summary>
    public int ReverseSimilarityNumber                          { get { return m_ReverseSimilarityNumber; }}
    /// <summary>
    /// Gets the  Similarity Search number.
    /// </summary>
    public int SimilarityNumber                                 { get { return m_SimilarityNumber; }}
    /// <summary>
    /// Gets the mass spectrum of this item (a list of mass, intensity pairs).
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
    public List<MIPair> Spectrum
    {
        get
        {
            return m_Spectrum;
        }
    }
    
          /// <summary>
          /// Converts from .C array to a MIPps array
          /// </summary>
          /// <param name="hitData"></param>
          /// <returns></returns>
          [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
public static unsafe List<MIPair> SpectrumMethod(CHitData* hitData) {
      {
         int               nSpectrumIndex;
         MIPair            mipair;
         List<MIPair>      lstSpectrum = new List<MIPair>();

         // Only the first cABundle entries are read from the native mass and intensity arrays. The
         // two arrays are read at the same index, so each pair keeps its mass and intensity
         // together.
         for (nSpectrumIndex = 0; nSpectrumIndex < ((*(CHitData__CHwHit*)(((CHitData__CHwHit_*)(hitData)))).cABundle); nSpectrumIndex++) {
            mipair              = new MIPair();
            // Intensity is read before mass, but both come from the same index, so the order of
            // these two reads does not matter.
            mipair.MipairIntensity = (*(((*(CHitData__CHwHit*)(((CHitData__CHwHit_*)(hitData))))).cSpectrum.Intensity[nSpectrumIndex]));
            mipair.MipairMass   = (*(((*(CHitData__CHwHit*)(((CHitData__CHwHit_*)(hitData))))).cSpectrum.Mass[nSpectrumIndex]));
            lstSpectrum.Add(mipair);
         }
            return lstSpectrum;
      }
}

    /// <summary>
    /// Gets the mass spectrum comment entered for this item.
    /// </summary>
    public string SpectrumComment                               { get { return m_SpectrumComment; }}
    /// <summary>
    /// Gets the synonym list of the chemical of this match, if any is available.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public string[] Synonym                         { get { return m_SynonymArray; }}
    
      
          /// <summary>
          /// converts from .C array to mipps arrray
          /// </summary>
          /// <param name="hitData"></param>
          /// <returns></returns>
public static unsafe string[] SynonymMethod(CHitData* hitData) {
      {
         int               nSynonymCount;
         int               nIndex;
         string[]          arrSynonym;

         // The array is sized from lSynonyms, so a count of zero gives an empty array rather than
         // null.
         nSynonymCount                     = (*(((CHitData__CHwHit_*)(hitData)))).lSynonyms;
         arrSynonym                      = new string[nSynonymCount];
         for (nIndex = 0; nIndex < nSynonymCount; nIndex++) {
            // Each synonym is copied into a managed string from its native name buffer, so the
            // result does not depend on the native hit data after this returns.
            string val = new string(((CHitData__CHwHit__ID__chwSynonym*)&((*((*((CHitData__CHwHit_*)(hitData))).pSynonym[nIndex])).switch_))->uName); 
            arrSynonym.SetValue(val, nIndex);
         }
            return arrSynonym;
      }
}

    /// <summary>
    /// Gets a list of the graphical structure representations available for this match.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
    public List<StructureInfo> Structure                    { get { return m_Structure; }}
    /// <summary>
    /// Clones this item for safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // MemberwiseClone copies the fields one by one, so reference fields such as the spectrum
        // list are shared with the original.
        return MemberwiseClone();
    }//End: Clone method of the Library class
      /// <summary>
      /// mehtod to convert from an Old Object created in cpp using slave to a .Net Object.
      /// </summary>
      /// <param name="hitData"></param>
      /// <returns></returns>
internal static unsafe XcaliburLibrarySearchResult FromXcaliburLibrarySearchResult(CHitData* hitData) {
  return new XcaliburLibrarySearchResult(hitData);
}
/// <summary>
/// Helper method to convert a long number to a CAS string
/// </summary>
/// <param name="lCASNumber">long representation of a CAS number</param>
/// <returns>string representation of a CAS number</returns>
private static string ConvertCASNumberToString(int lCASNumber) {
    string sCASString, sTmpString;
	// The invariant culture keeps the digits free of locale-specific formatting, so the dash
	// positions stay where they are expected.
	CultureInfo cultureInfo = CultureInfo.InvariantCulture;
    if (lCASNumber > 0) {
        // Five digits or more are split into the usual three-part CAS form: the last digit becomes
        // the check digit, the two digits before it form the middle group, and everything else
        // forms the leading group. For example, 50000 becomes "50-00-0".
        if (lCASNumber > 999) {  // Format to normal CAS string.
            sTmpString = Convert.ToString(Convert.ToInt32(lCASNumber), cultureInfo);
            // The two dashes are placed by counting from the end, so the leading group can hold
            // any number of digits.
            int idx = sTmpString.Length - 3;
            sCASString = Convert.ToString(sTmpString.Substring(0, idx), cultureInfo) + Convert.ToString("-", cultureInfo) +
                   Convert.ToString(sTmpString.Substring(idx, 2), cultureInfo) + Convert.ToString("-", cultureInfo) +
                   Convert.ToString(sTmpString.Substring(sTmpString.Length - 1, 1), cultureInfo);
        } else {
            // Values from 1 to 999 are too short to split, so they are written as plain digits
            // without dashes.
            sCASString = Convert.ToString(Convert.ToInt32(lCASNumber), cultureInfo);
        }
    } else {
        // Zero and negative values both mean there is no CAS number.
        sCASString = "NA";  // CAS Not available.
    }
    return sCASString;
}
    
}//End: Libary class


/// <summary>
/// Container for a collection of library search result items returned from a library search
/// </summary>
public class XcaliburLibrarySearchResultCollection : System.ICloneable, IEnumerable<XcaliburLibrarySearchResult> {

#region Locals(1)
    private List<XcaliburLibrarySearchResult> m_LibSearchResult;
#endregion
    
    private unsafe XcaliburLibrarySearchResultCollection(
            CPeak*    peak ) {

                m_LibSearchResult     = new List<XcaliburLibrarySearchResult>();
                
                CHitData*  hitData;
                int        i=0;
            
                // The loop runs peak->peakExt.cHitData times, so a count of zero leaves the
                // collection empty but never null.
                for( i = 0; 
                        i <  peak->peakExt.cHitData;
                        i+=1 ) {
                    // Hits are added in the same order as the native pHitData array, so index i
                    // here matches hit i in the peak.
                    hitData = peak->pHitData[i];
                    m_LibSearchResult.Add(XcaliburLibrarySearchResult.FromXcaliburLibrarySearchResult(hitData));                  
                }   
                    
                
                    }

    
        /// <summary>
        /// Gets an item in this collection by its index number.
        /// </summary>
        /// <param name="index">Zero-based item index</param>
        /// <returns>The item at the index specified</returns>
        [IndexerName("Items")]
        public XcaliburLibrarySearchResult this[int index] {
        get { return m_LibSearchResult[index]; }
          // The setter replaces an entry in place and cannot add one, so the index must already be
          // less than Count.
          set { m_LibSearchResult[index] = value; }
    }//End: [] operator
    /// <summary>
    /// Gets how many items exist in this collection.
    /// </summary>
    public int Count {
        get {
            // If the list was never created, this throws. Callers rely on the constructor always
            // creating it.
            return m_LibSearchResult.Count;
        }
    }//End: Count property
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator<XcaliburLibrarySearchResult> GetEnumerator() {
        return m_LibSearchResult.GetEnumerator();
    }//End: GetEnumerator method
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator() {
        return m_LibSearchResult.GetEnumerator();
    }//End: IEnumerable_GetEnumerator method
    /// <summary>
    /// The non-generic interface is routed through the virtual method, so a subclass that overrides
    /// it changes both enumerators.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
        return IEnumerable_GetEnumerator();
    }//End: IEnumerable.GetEnumerator method
    /// <summary>
    /// Gets the item as .NET requires.
    /// </summary>
    /// <param name="index">Which item</param>
    /// <returns>The item at the index specified</returns>
    public XcaliburLibrarySearchResult Item(int index) {
        return m_LibSearchResult[index];
    }//End: Item method
    
    /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {
        // MemberwiseClone copies the list reference, so a new list is built below; otherwise
        // changes to the clone's items would show up in the original.
        XcaliburLibrarySearchResultCollection dupObject     = (XcaliburLibrarySearchResultCollection)MemberwiseClone();
        List<XcaliburLibrarySearchResult>     objLocalItems;
        List<XcaliburLibrarySearchResult>     objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_LibSearchResult;
        if(objLocalItems!=null) {
            dupObject.m_LibSearchResult = new  List<XcaliburLibrarySearchResult>();
            objDupItems           = objLocalItems;
            foreach(XcaliburLibrarySearchResult item in objDupItems)
                dupObject.m_LibSearchResult.Add((XcaliburLibrarySearchResult)item.Clone());
        }
        return dupObject;
    }//End: Clone method
    
    /// <summary>
      /// method to convert from an Old Object createdin cpp using slave to a .Net Object.
      /// </summary>
      /// <param name="peak"></param>
      /// <returns></returns>
internal static unsafe XcaliburLibrarySearchResultCollection FromXcaliburLibrarySearchResultCollection(CPeak   *peak) {
  return new XcaliburLibrarySearchResultCollection(peak);
}
}//End: Library Collection class

/// <summary>
/// Container for a Library browser peak (search result)and derived from Xcalibur Detected quantitative peak.
/// </summary>
public class XcaliburDetectedQualPeak : XcaliburDetectedQuanPeak, System.ICloneable {
    
    #region Locals(1)
        private XcaliburLibrarySearchResultCollection m_LibrarySearchResults;
    #endregion
           
    /// <summary>
   /// Protected constructor from qualitative workflow
   /// </summary>
   /// <param name="results">pointer to the .C object</param>
   /// <param name="peak">pointer to the .C peak object</param>
private unsafe XcaliburDetectedQualPeak(
        CRsltFile*             results,
        CPeak*    peak ) : 
       base( results, peak ) {

        //Setting LibrarySearchResults properties
        m_LibrarySearchResults          = XcaliburLibrarySearchResultCollection.FromXcaliburLibrarySearchResultCollection(peak);
        
    }//End: Constructor

        /// <summary>
        /// Gets the library search results if they exist.
        /// </summary>
        public XcaliburLibrarySearchResultCollection LibrarySearchResults      { get {return m_LibrarySearchResults;}}
        /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {

        // MemberwiseClone shares the search-result collection with the original, so it is replaced
        // below with a cloned collection.
        XcaliburDetectedQualPeak dupObject     = (XcaliburDetectedQualPeak)this.MemberwiseClone();
        XcaliburLibrarySearchResultCollection objLocalItems;
        XcaliburLibrarySearchResultCollection objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_LibrarySearchResults;
        if(objLocalItems!=null) {
            // A null collection is left as null in the copy.
            dupObject.m_LibrarySearchResults    = (XcaliburLibrarySearchResultCollection)objLocalItems.Clone();
        }
        return dupObject;
    }//End: Clone method
    
    /// <summary>
      /// mehtod to convert from an Old Object createdin cpp using slave to a .Net Object.
      /// </summary>
      /// <param name="results"></param>
      /// <param name="peak"></param>
      /// <returns></returns>
internal static unsafe XcaliburDetectedQualPeak FromXcaliburDetectedQualPeak(
        CRsltFile  *results,
        CPeak      *peak) {
  return new XcaliburDetectedQualPeak(results, peak);
}
}//End: XcaliburDetectedQualPeak class

/// <summary>
/// Container for a collection of qual peak items detected as a result of qualitative analysis
/// </summary>
public partial class XcaliburDetectedQualPeakCollection : System.ICloneable, IEnumerable<XcaliburDetectedQualPeak> {

    #region Locals(1)
        private List<XcaliburDetectedQualPeak> m_DetectedQualPeak;
    #endregion
           
    /// <summary>
    /// Gets an item in this collection by its index number.
    /// </summary>
    /// <param name="index">Zero-based item index</param>
    /// <returns>The item at the index specified</returns>
    [IndexerName("Items")]
    public XcaliburDetectedQualPeak this[int index] {
        get { return m_DetectedQualPeak[index]; }
        set { m_DetectedQualPeak[index] = value; }
    }//End: [] operator
    /// <summary>
    /// Gets how many items exist in this collection.
    /// </summary>
    public int Count {
        get {
            return m_DetectedQualPeak.Count;
        }
    }//End: Count property
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator<XcaliburDetectedQualPeak> GetEnumerator() {
        return m_DetectedQualPeak.GetEnumerator();
    }//End: GetEnumerator method
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator() {
        return m_DetectedQualPeak.GetEnumerator();
    }//End: IEnumerable_GetEnumerator method
    IEnumerator IEnumerable.GetEnumerator() {
        return IEnumerable_GetEnumerator();
    }//End: IEnumerable.GetEnumerator method
    /// <summary>
    /// Gets the item as .NET requires.
    /// </summary>
    /// <param name="index">Which item</param>
    /// <returns>The item at the index specified</returns>
    public XcaliburDetectedQualPeak Item(int index) {
        return m_DetectedQualPeak[index];
    }//End: Item method
    
    /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {
        // A new list is built for the copy, so adding or replacing items in the clone leaves the
        // original list unchanged.
        XcaliburDetectedQualPeakCollection dupObject     = (XcaliburDetectedQualPeakCollection)MemberwiseClone();
        List<XcaliburDetectedQualPeak> objLocalItems;
        List<XcaliburDetectedQualPeak> objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_DetectedQualPeak;
        if(objLocalItems!=null) {
            dupObject.m_DetectedQualPeak = new  List<XcaliburDetectedQualPeak>();
            objDupItems           = objLocalItems;
            foreach(XcaliburDetectedQualPeak item in objDupItems)
                dupObject.m_DetectedQualPeak.Add((XcaliburDetectedQualPeak)item.Clone());
        }
        return dupObject;
    }//End: Clone method
    
    /// <summary>
      /// mehtod to convert from an Old Object createdin cpp using slave to a .Net Object.
      /// </summary>
      /// <param name="objectResultFile"></param>
      /// <returns></returns>
internal static unsafe XcaliburDetectedQualPeakCollection FromXcaliburDetectedQualPeakCollection(CRsltFile   *objectResultFile) {
  return new XcaliburDetectedQualPeakCollection(objectResultFile);
}
}//End: Detected Qual Peak Collection class

/// <summary>
/// Container for a Sequence Replicate Row item.
/// </summary>
public partial class XcaliburReplicateRow : System.ICloneable {

    // ***********************************************************************************************
    //  Locals
    // ***********************************************************************************************
    #region Locals(6)
        internal double    m_Amount;
        internal double    m_AreaRatio;
        internal bool      m_ExcludeFromCalibration;
        internal double    m_HeightRatio;
        internal string    m_LevelName;
        internal string    m_ResultFileName;
    #endregion
    // ***********************************************************************************************
    //  Instance Properties
    // ***********************************************************************************************
    /// <summary>
    /// Gets the amount data for this component row in this level
    /// </summary>
    public double Amount                                        { get { return m_Amount; }}
    /// <summary>
    /// Gets the ratio of the component to the ISTD peak area 
    /// </summary>
    public double AreaRatio                                     { get { return m_AreaRatio; }}
    /// <summary>
    /// Gets a value indicating whether or not this component is excluded or included
    /// from the final calibration (some extreamly common contaminents may so benefit).
    /// </summary>
    public bool ExcludeFromCalibration                          { get { return m_ExcludeFromCalibration; }}
    /// <summary>
    /// Gets the ratio of the component to the ISTD peak height 
    /// </summary>
    public double HeightRatio                                   { get { return m_HeightRatio; }}
    /// <summary>
    /// Gets the name of this level
    /// </summary>
    public string LevelName                                     { get { return m_LevelName; }}
    /// <summary>
    /// Gets the name of the file an instrument produced to represent this level.
    /// (used by MSQuant to quant the data and create reports etc... )
    /// </summary>
    public string ResultFileName                                { get { return m_ResultFileName; }}
    /// <summary>
    /// Clones this item fr safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // Every field here is a value type or a string, so a field-by-field copy is enough.
        return MemberwiseClone();
    }//End: Clone method of the Sample class
     /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="oldObject">the cpp DLL object to convert</param>
    /// <param name="nameOfLevel">the name of the level</param>
    /// <returns>the new object based on the old one passed in</returns>
internal static unsafe XcaliburReplicateRow FromXcaliburReplicateRow(CReplicate    *oldObject, string nameOfLevel) {
  return new XcaliburReplicateRow(oldObject, nameOfLevel);
}
}//End: XcaliburReplicateRow class

/// <summary>
/// Container for a collection of Replicate Row result items.
/// </summary>
public partial class XcaliburReplicateRowCollection : IEnumerable<XcaliburReplicateRow>, System.ICloneable {

    #region Locals(1)
        private List<XcaliburReplicateRow> m_ReplicateRows;
        /// <summary>
        /// Gets an item in this collection by its index number.
        /// </summary>
        /// <param name="index">Zero-based item index</param>
        /// <returns>The item at the index specified</returns>
        [IndexerName("Items")]
        public XcaliburReplicateRow this[int index] {
        get { return m_ReplicateRows[index]; }
          set { m_ReplicateRows[index] = value; }
    }//End: [] operator

    #endregion
    /// <summary>
    /// Gets how many items exist in this collection.
    /// </summary>
    public int Count {
        get {
            return m_ReplicateRows.Count;
        }
    }//End: Count property

    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator<XcaliburReplicateRow> GetEnumerator() {
        return m_ReplicateRows.GetEnumerator();
    }//End: GetEnumerator method
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator() {
        return m_ReplicateRows.GetEnumerator();
    }//End: IEnumerable_GetEnumerator method
    IEnumerator IEnumerable.GetEnumerator() {
        return IEnumerable_GetEnumerator();
    }//End: IEnumerable.GetEnumerator method
    /// <summary>
    /// Gets the item as .NET requires.
    /// </summary>
    /// <param name="index">Which item</param>
    /// <returns>The item at the index specified</returns>
    public XcaliburReplicateRow Item(int index) {
        return m_ReplicateRows[index];
    }//End: Item method
    
    /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {
        // A new list of cloned rows is built below, so the copy does not share its row list with
        // the original.
        XcaliburReplicateRowCollection dupObject     = (XcaliburReplicateRowCollection)MemberwiseClone();
        List<XcaliburReplicateRow>    objLocalItems;
        List<XcaliburReplicateRow>    objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_ReplicateRows;
        if(objLocalItems!=null) {
            dupObject.m_ReplicateRows = new  List<XcaliburReplicateRow>();
            objDupItems           = objLocalItems;
            foreach(XcaliburReplicateRow item in objDupItems)
                dupObject.m_ReplicateRows.Add((XcaliburReplicateRow)item.Clone());
        }
        return dupObject;
    }//End: Clone method
    
    /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="objComponentIO">the cpp DLL object to convert</param>
    /// <returns>the new object based on the old one passed in</returns>
    internal static unsafe XcaliburReplicateRowCollection FromXcaliburReplicateRowCollection(CComponentIO* objComponentIO) {
        return new XcaliburReplicateRowCollection(objComponentIO);
      }
}//End: Replicate Row Collection class

/// <summary>
/// Container for a quantitative calibration curve result from
/// MSQuant.
/// </summary>
public class XcaliburCalibrationCurveData : System.ICloneable {

    // ***********************************************************************************************
    //  Locals
    // ***********************************************************************************************
    #region Locals(1)
        internal XcaliburReplicateRowCollection m_ReplicateRows;
    #endregion
    /// <summary>
    /// Constructor from the cpp DLL object
    /// </summary>
    /// <param name="objectComponentIO">the cpp DLL object to convert</param>
    private unsafe XcaliburCalibrationCurveData(CComponentIO* objectComponentIO) {
        // The rows are built straight from the native component when the object is created, so no
        // native pointer is kept afterwards.
        m_ReplicateRows = XcaliburReplicateRowCollection.FromXcaliburReplicateRowCollection(objectComponentIO);
    }//End: Constructor
    // ***********************************************************************************************
    //  Instance Properties
    // ***********************************************************************************************
    /// <summary>
    /// Gets all the levels used to create the calibration, and meta data about such.
    /// </summary>
    public XcaliburReplicateRowCollection ReplicateRows     { get { return m_ReplicateRows; }}
    /// <summary>
    /// Clones this item fr safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // The replicate-row collection is cloned separately, because MemberwiseClone would share
        // it with the original.
        XcaliburCalibrationCurveData dupObject  = (XcaliburCalibrationCurveData)MemberwiseClone();
        XcaliburReplicateRowCollection objLocalItems;
        // Unhook from the original object
        objLocalItems   = m_ReplicateRows;
        if(objLocalItems!=null)
            dupObject.m_ReplicateRows               = (XcaliburReplicateRowCollection)objLocalItems.Clone();
        return dupObject;
    }//End: Clone method of the Sample class
     /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="objComponentIO">the cpp DLL object to convert</param>
    /// <returns>the new object based on the old one passed in</returns>
    internal static unsafe XcaliburCalibrationCurveData FromXcaliburCalibrationCurveData(CComponentIO* objComponentIO) {
        return new XcaliburCalibrationCurveData(objComponentIO);
  }
}//End: CalibrationCurveData class

/// <summary>
/// Container for a (piece of a) quantitative analysis report for a single component.
/// </summary>
public partial class XcaliburQuanComponent : System.ICloneable {

    // ***********************************************************************************************
    //  Locals
    // ***********************************************************************************************
    #region Locals(5)
    private XcaliburCalibrationCurveData    m_CalibrationCurveData;
    private XcaliburComponent                m_Component;
    private XcaliburDetectedQuanPeak            m_DetectedQuanPeak;
    private bool                            m_DoesDetectedQuanPeakExist;
    private XcaliburIntegrationType            m_IntegrationType;
    private int                             m_nPeakType;
    #endregion
    // ***********************************************************************************************
    //  Instance Properties
    // ***********************************************************************************************
    /// <summary>
    /// Gets the 'all-levels' at once, calibration curve information.
    /// </summary>
    public XcaliburCalibrationCurveData CalibrationCurveData {
        get { return m_CalibrationCurveData; }
    }
    /// <summary>
    /// Gets the list of components that were used in this quantitative report.
    /// </summary>
    public XcaliburComponent Component {
        get { return m_Component; }
    }
    /// <summary>
    /// Gets the particular peak that was chosen for quantitation.
    /// </summary>
    public XcaliburDetectedQuanPeak DetectedQuanPeak {
        get { return m_DetectedQuanPeak; }
    }
    /// <summary>
    /// Gets a value indicating whether or not a peak was found for this component (all nulls returned if not).
    /// </summary>
    public bool DoesDetectedQuanPeakExist {
        get { return m_DoesDetectedQuanPeakExist; }
    }
    /// <summary>
    /// Gets information about the integration results, closed peak, auto or manual integration process.
    /// </summary>
    public XcaliburIntegrationType IntegrationType {
        get { return m_IntegrationType; }
    }
    /// <summary>
    /// Clones this item fr safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // Each reference field is cloned separately below. Fields that are null, such as the peak
        // when no peak was found, stay null in the copy.
        XcaliburQuanComponent dupObject = (XcaliburQuanComponent)MemberwiseClone();
        XcaliburCalibrationCurveData objLocalItems1    = m_CalibrationCurveData;
        if(objLocalItems1!=null)
            dupObject.m_CalibrationCurveData    = (XcaliburCalibrationCurveData)objLocalItems1.Clone();
        XcaliburComponent objLocalItems2    = m_Component;
        if(objLocalItems2!=null)
            dupObject.m_Component               = (XcaliburComponent)objLocalItems2.Clone();
        XcaliburDetectedQuanPeak objLocalItems3    = m_DetectedQuanPeak;
        if(objLocalItems3!=null)
            dupObject.m_DetectedQuanPeak        = (XcaliburDetectedQuanPeak)objLocalItems3.Clone();
        return dupObject;
    }//End: Clone method of the Sample class
     /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="pQuanComponent">the cpp DLL object to convert</param>
    /// <param name="nPeakType"></param>
    /// <param name="nSeqRowIndex"></param>
    /// <returns>the new object based on the old one passed in</returns>
    internal static unsafe XcaliburQuanComponent FromobjectQuanComponent(CQuanComponent* pQuanComponent, int nPeakType, int nSeqRowIndex) {
        return new XcaliburQuanComponent(pQuanComponent, nPeakType, nSeqRowIndex);
  }
}//End: XcaliburQuanComponent class

/// <summary>
/// Container for a collection of XcaliburQuanComponent result items
/// </summary>
public partial class XcaliburQuanComponentCollection : System.ICloneable, IEnumerable<XcaliburQuanComponent> {

    #region Locals(1)
        private List<XcaliburQuanComponent> m_QuanComponent;
    #endregion
           
    /// <summary>
    /// Gets an item in this collection by its index number.
    /// </summary>
    /// <param name="index">Zero-based item index</param>
    /// <returns>The item at the index specified</returns>
    [IndexerName("Items")]
    public XcaliburQuanComponent this[int index] {
        get { return m_QuanComponent[index]; }
        set { m_QuanComponent[index] = value; }
    }//End: [] operator
    /// <summary>
    /// Gets how many items exist in this collection.
    /// </summary>
    public int Count {
        get {
            return m_QuanComponent.Count;
        }
    }//End: Count property
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator<XcaliburQuanComponent> GetEnumerator() {
        return m_QuanComponent.GetEnumerator();
    }//End: GetEnumerator method
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator() {
        return m_QuanComponent.GetEnumerator();
    }//End: IEnumerable_GetEnumerator method
    IEnumerator IEnumerable.GetEnumerator() {
        return IEnumerable_GetEnumerator();
    }//End: IEnumerable.GetEnumerator method
    /// <summary>
    /// Gets the item as .NET requires.
    /// </summary>
    /// <param name="index">Which item</param>
    /// <returns>The item at the index specified</returns>
    public XcaliburQuanComponent Item(int index) {
        return m_QuanComponent[index];
    }//End: Item method
    
    /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {
        // A new list of cloned components is built below, so the copy and the original can be
        // changed independently.
        XcaliburQuanComponentCollection dupObject     = (XcaliburQuanComponentCollection)MemberwiseClone();
        List<XcaliburQuanComponent> objLocalItems;
        List<XcaliburQuanComponent> objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_QuanComponent;
        if(objLocalItems!=null) {
            dupObject.m_QuanComponent = new  List<XcaliburQuanComponent>();
            objDupItems           = objLocalItems;
            foreach(XcaliburQuanComponent item in objDupItems)
                dupObject.m_QuanComponent.Add((XcaliburQuanComponent)item.Clone());
        }
        return dupObject;
    }//End: Clone method
    
    /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="nQuanComponents"></param>
    /// <param name="pLCQuanFile"></param>
    /// <param name="nPeakType"></param>
    /// <param name="nSeqRowIndex"></param>
    /// <returns>the new object based on the old one passed in</returns>
    internal static unsafe XcaliburQuanComponentCollection FromXcaliburQuanComponentCollection(
            int            nQuanComponents,
            CQuanFile*                                pLCQuanFile,
            int                                nPeakType,
            int                                  nSeqRowIndex) {
        return new XcaliburQuanComponentCollection(nQuanComponents, pLCQuanFile, nPeakType, nSeqRowIndex);
  }
}//End: Quan Component Collection class
        
/// <summary>
/// Container for a collection of quant peak items detected as a result of quantitative analysis
/// </summary>
public partial class XcaliburDetectedQuanPeakCollection : System.ICloneable, IEnumerable<XcaliburDetectedQuanPeak> {

    #region Locals(1)
        private List<XcaliburDetectedQuanPeak> m_DetectedQuanPeak;
    #endregion
           
    /// <summary>
    /// Gets an item in this collection by its index number.
    /// </summary>
    /// <param name="index">Zero-based item index</param>
    /// <returns>The item at the index specified</returns>
    [IndexerName("Items")]
    public XcaliburDetectedQuanPeak this[int index] {
        get { return m_DetectedQuanPeak[index]; }
        set { m_DetectedQuanPeak[index] = value; }
    }//End: [] operator
    /// <summary>
    /// Gets how many items exist in this collection.
    /// </summary>
    public int Count {
        get {
            return m_DetectedQuanPeak.Count;
        }
    }//End: Count property
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator<XcaliburDetectedQuanPeak> GetEnumerator() {
        return m_DetectedQuanPeak.GetEnumerator();
    }//End: GetEnumerator method
    /// <summary>
    /// .NET Enumerator support
    /// </summary>
    /// <returns>Returns the enumerator.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator() {
        return m_DetectedQuanPeak.GetEnumerator();
    }//End: IEnumerable_GetEnumerator method
    IEnumerator IEnumerable.GetEnumerator() {
        return IEnumerable_GetEnumerator();
    }//End: IEnumerable.GetEnumerator method
    /// <summary>
    /// Gets the item as .NET requires.
    /// </summary>
    /// <param name="index">Which item</param>
    /// <returns>The item at the index specified</returns>
    public XcaliburDetectedQuanPeak Item(int index) {
        return m_DetectedQuanPeak[index];
    }//End: Item method
    
    /// <summary>
    /// Creates a safe duplicate of this object
    /// that can be modified without the original being modified.
    /// </summary>
    /// <returns>A safe clone.</returns>
    public virtual object Clone() {
        // A new list of cloned peaks is built below, so the copy does not share its peak list with
        // the original.
        XcaliburDetectedQuanPeakCollection dupObject     = (XcaliburDetectedQuanPeakCollection)MemberwiseClone();
        List<XcaliburDetectedQuanPeak> objLocalItems;
        List<XcaliburDetectedQuanPeak> objDupItems;
        
        // Unhook from the original object
        objLocalItems                           = m_DetectedQuanPeak;
        if(objLocalItems!=null) {
            dupObject.m_DetectedQuanPeak = new  List<XcaliburDetectedQuanPeak>();
            objDupItems           = objLocalItems;
            foreach(XcaliburDetectedQuanPeak item in objDupItems)
                dupObject.m_DetectedQuanPeak.Add((XcaliburDetectedQuanPeak)item.Clone());
        }
        return dupObject;
    }//End: Clone method
    /// <summary>
     /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="objectResultFile"></param>
    /// <returns>the new object based on the old one passed in</returns>
    internal static unsafe XcaliburDetectedQuanPeakCollection FromXcaliburDetectedQuanPeakCollection(CRsltFile*                         objectResultFile) {
        return new XcaliburDetectedQuanPeakCollection(objectResultFile);
  }
}//End: Detected Peak Collection class

/// <summary>
/// Container for a Raw file information items.
/// </summary>
public partial class XcaliburRawInfo : System.ICloneable {

    #region Locals(5)
        internal int            m_DetectorCount;
        internal int            m_DetectorsOfTypeCount;
        internal int[]          m_DetectorTypes;
        internal string[]       m_UserLabels;
        internal Hashtable      m_DetectorTypesCount;
    #endregion
    /// <summary>
    /// Constructor from actual .NET class
    /// </summary>
    /// <param name="rawFileInfo"></param>
    private unsafe XcaliburRawInfo(
        CRawfileInfo*  rawFileInfo) {
        int nInstrumentTypeCount = rawFileInfo->GetInstrumentTypeCount();
        m_DetectorCount         = nInstrumentTypeCount;
        // There is one slot per instrument type reported by the raw file, and the slots are filled
        // by InitializeRawInfo.
        m_DetectorTypes         = new int[nInstrumentTypeCount];
        // The array always has five slots, which matches the 1 to 5 range accepted by
        // get_UserLabel.
        m_UserLabels            = new string[5];

        // The table starts with room for six entries, which fits the six detector types that
        // getDetectorType can produce.
        m_DetectorTypesCount    = new Hashtable(6);
        
        // This runs only after all the arrays and the table have been created, because it fills
        // them in.
        InitializeRawInfo(rawFileInfo);
        
    }//End: Constructor
    /// <summary>
    /// private constructor not called and generates compiler warnings if it is not defaulted.
    /// </summary>
    private XcaliburRawInfo() { }//End: Constructor

    // ***********************************************************************************************
    //  Private & Internal Methods
    // ***********************************************************************************************
    private XcaliburDetectorType getDetectorType( VirtualDeviceType device 
        ) {
        // Any device value not listed below is mapped to XNoDevice, the same result as an unknown
        // device.
        XcaliburDetectorType  detType   = XcaliburDetectorType.XNoDevice;

        switch(device) {
            case VirtualDeviceType.KVirtualDeviceUnknown:
                detType = XcaliburDetectorType.XNoDevice;
                break;
            case VirtualDeviceType.KVirtualDeviceMS:
                detType = XcaliburDetectorType.XmsDevice;
                break;
            case VirtualDeviceType.KVirtualDeviceMSAnalog:
                detType = XcaliburDetectorType.XmsAnalogDevice;
                break;
            case VirtualDeviceType.KVirtualDeviceAnalog:
                detType = XcaliburDetectorType.XAnalogDevice;
                break;
            case VirtualDeviceType.KVirtualDevicePDA:
                detType = XcaliburDetectorType.XpdaDevice;
                break;
            case VirtualDeviceType.KVirtualDeviceUV:
                detType = XcaliburDetectorType.XuvDevice;
                break;
        }
        return detType;
    }//End: getDetectorType method

    // ***********************************************************************************************
    //  Instance Properties
    // ***********************************************************************************************
    /// <summary>
    /// Gets the number of detectors in the Raw data file.
    /// </summary>
    public int DetectorCount {
        get {
            return m_DetectorCount;
        } // end get
    }//End: DectorCount
    /// <summary>
    /// Gets the specified user's text
    /// </summary>
    /// <param name="index">Which custom text index</param>
    /// <returns>Custom text (within the allowed limits).</returns>
    public string get_UserLabel(int index) {
            string result;
            // User labels are numbered 1 to 5. Any other index returns an empty string instead of
            // throwing.
            if(index >= 1 && index <= 5)
                result = m_UserLabels[index - 1];
            else
                result = string.Empty;
            return result;
    }//End: UserLabel
    /// <summary>
	/// Gets the detector device type of the specified detector
	/// </summary>
	/// <param name="index">index of the specified detector, not zero based</param>
	/// <returns>the detector device type of the specified detector</returns>
    public XcaliburDetectorType get_DetectorType(int index) {
            XcaliburDetectorType result;
            // The index is one-based, and any index outside the accepted range returns XNoDevice
            // rather than throwing.
            if(index >= 1 && index <= m_DetectorCount)
                result  = (XcaliburDetectorType)m_DetectorTypes[index - 1];
            else
                result  = XcaliburDetectorType.XNoDevice;
            return result;
    }//End: DetectorType
  /// <summary>
  /// Gets the number of this type of detector in the Raw file being examined.
  /// </summary>
  /// <param name="deviceType">the specified detector device type</param>
  /// <returns>the detector device type count of the specified detector</returns>
  [IndexerName("DetectorsOfTypeCount")]
  public int this [ XcaliburDetectorType deviceType ] {
     get {
            // Unboxing an entry that is not in the table throws, so this only works for detector
            // types that were counted when the raw info was loaded.
            int numbersOfDetectorsOfType = (int)m_DetectorTypesCount[deviceType];
            return numbersOfDetectorsOfType;
        }
    }//End: DectorsOfTypeCount
        
    /// <summary>
    /// mehtod to convert an Old Object created in cpp using slave to a .Net Object.
    /// </summary>
    /// <param name="rawFileInfo"></param>
    /// <returns>the new object based on the old one passed in</returns>
     internal static unsafe XcaliburRawInfo FromXcaliburRawInfo( CRawfileInfo*  rawFileInfo ) {
        return new XcaliburRawInfo(rawFileInfo);
    }//End: XcaliburRawInfo method
    /// <summary>
    /// Clones this item fr safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // This is a field-by-field copy, so the arrays and the table are shared with the original.
        return MemberwiseClone();
    }//End: Clone method of the RawInfo class
}//End: RawInfo class

/// <summary>
/// Container for a Sample item.
/// </summary>
public partial class XcaliburSample : System.ICloneable {

    // ***********************************************************************************************
    //  Locals
    // ***********************************************************************************************
    #region Locals(16)
    internal        string                    m_Barcode;
    internal        string                    m_CalFile;
    internal        string                    m_Comment;
    internal        double                    m_DilFactor;
    internal        string                    m_SampleFileName;
    internal        double                    m_InjVol;
    internal        string                    m_InstMeth;
    internal        double                    m_ISTDAmt;
    internal        string                    m_Level;
    internal        string                    m_Path;
    internal        string                    m_Position;
    internal        string                    m_ProcMeth;
    internal        int                       m_Revision;
    internal        int                       m_RowNumber;
    internal        string                    m_SampleId;
    internal        string                    m_SampleName;
    internal        double                    m_SampleVol;
    internal        double                    m_SampleWt;
    internal        XcaliburBarcodeStatus          m_BarcodeStatus;
    internal        XcaliburSampleType             m_SampleType;
    internal        string[]                  m_UserTexts;
    #endregion
    /// <summary>
    /// Private constructor only called from FromXcaliburSample() so do nothing.
    /// </summary>
    private XcaliburSample() {}//end Constructor

    /// <summary>
    /// private method to convert the .C ABarcodeStatus flags
    /// generated from our slave C code into the .NET enumerated flags available.
    /// </summary>
    /// <param name="status">ABarcodeStatus enum raw</param>
    /// <returns>C# enum</returns>
    private XcaliburBarcodeStatus getBarcodeStatus(int status) {
        // Status codes outside 0 to 3 fall back to XBarcodeNoRead.
        XcaliburBarcodeStatus result = XcaliburBarcodeStatus.XBarcodeNoRead;
        switch(status) {
            case 0: result  = XcaliburBarcodeStatus.XBarcodeNoRead;     break;
            case 1: result  = XcaliburBarcodeStatus.XBarcodeRead;       break;
            case 2: result  = XcaliburBarcodeStatus.XBarcodeUnreadable; break;
            case 3: result  = XcaliburBarcodeStatus.XBarcodeError;      break;
        }//End: switch
        return result;
    }//End: getBarcodeStatus

    /// <summary>
    /// private method to convert the .C ASampleType flags
    /// generated from our slave C code into the .NET enumerated flags available.
    /// </summary>
    /// <param name="sample">ASampleType enum raw</param>
    /// <returns>C# enum</returns>
    private XcaliburSampleType getSampleType(int sample) {
        // Sample type codes outside 0 to 9 fall back to XSampleUnknown.
        XcaliburSampleType result   = XcaliburSampleType.XSampleUnknown;
        switch(sample) {
            case 0: result = XcaliburSampleType.XSampleUnknown;            break;
            case 1: result = XcaliburSampleType.XSampleBlank;              break;
            case 2: result = XcaliburSampleType.XSampleQC;                 break;
            case 3: result = XcaliburSampleType.XSampleStdClear;           break;
            case 4: result = XcaliburSampleType.XSampleStdUpdate;          break;
            case 5: result = XcaliburSampleType.XSampleStdBracket;         break;
            case 6: result = XcaliburSampleType.XSampleStdBracketStart;    break;
            case 7: result = XcaliburSampleType.XSampleStdBracketEnd;      break;
            case 8: result = XcaliburSampleType.XSampleProgram;            break;
            // Code 9 maps to the count member of the enumeration, not to a real sample type.
            case 9: result = XcaliburSampleType.XSampleNumbersOfDifferentTypes; break;
        }//End: switch
        return result;
    }//End: getSampleType

    // ***********************************************************************************************
    //  Instance Properties
    // ***********************************************************************************************
    /// <summary>
    /// Gets a custom user text from this sample.
    /// </summary>
    /// <param name="index">Which custom text item index.</param>
    /// <returns>The custom text item (within the allowed limits)</returns>
    [IndexerName("UserText")]
    public string this[int index] {
        get {
            string result;
            // User texts are numbered 1 to 5, matching the five user labels. Any index outside
            // that range returns an empty string.
            if(index >= 1 && index <= 5)
                result      = m_UserTexts[index - 1];
            else
                result      = string.Empty;
            return result;
        }
    }//End: UserText
    /// <summary>
    /// Gets this sample's barcode text
    /// </summary>
    public string Barcode                                       { get { return m_Barcode; }}
    /// <summary>
    /// Gets this sample' barcode status (bar code reader not used, read, unreadable and so forth).
    /// </summary>
    public XcaliburBarcodeStatus BarcodeStatus                  { get { return m_BarcodeStatus; }}
    /// <summary>
    /// Gets the calibration file in use when this sample was first loaded by the instrument.
    /// </summary>
    public string CalFile                                       { get { return m_CalFile; }}
    /// <summary>
    /// Gets the user entered comment text.
    /// </summary>
    public string Comment                                       { get { return m_Comment; }}
    /// <summary>
    /// Gets the dilution factor of this sample.
    /// </summary>
    public double DilFactor                                     { get { return m_DilFactor; }}
    /// <summary>
    /// Gets this sample's FileName.
    /// </summary>
    public string FileName                                      { get { return m_SampleFileName; }}
    /// <summary>
    /// Gets the amount of liquid to be injected when this sample is run.
    /// </summary>
    public double InjVol                                        { get { return m_InjVol; }}
    /// <summary>
    /// Gets the instrument method used when this sample is run.
    /// </summary>
    public string InstMeth                                      { get { return m_InstMeth; }}
    /// <summary>
    /// Gets the idenification standard's amount in liters.
    /// </summary>
    public double ISTDAmt                                       { get { return m_ISTDAmt; }}
    /// <summary>
    /// Gets the level name this sample belongs to.
    /// </summary>
    public string Level                                         { get { return m_Level; }}
    /// <summary>
    /// Gets the directory path to the raw data file this sample will create.
    /// </summary>
    public string Path                                          { get { return m_Path; }}
    /// <summary>
    /// Gets the physical tray/vial c sample is sitting in/on.
    /// </summary>
    public string Position                                      { get { return m_Position; }}
    /// <summary>
    /// Gets the full file path to the quantitative processing method being used
    /// </summary>
    public string ProcMeth                                      { get { return m_ProcMeth; }}
    /// <summary>
    /// Gets the order in which the row was added to the sequence table.
    /// </summary>
    public int Revision                                         { get { return m_Revision; }}
    /// <summary>
    /// Gets the row number in the sample table.
    /// </summary>
    public int RowNumber                                        { get { return m_RowNumber; }}
    /// <summary>
    /// Gets the ID of the sample.
    /// </summary>
    public string SampleId                                      { get { return m_SampleId; }}
    /// <summary>
    /// Gets the user supplied name of the sample.
    /// </summary>
    public string SampleName                                    { get { return m_SampleName; }}
    /// <summary>
    /// Gets this sample's Type
    /// </summary>
    public XcaliburSampleType SampleType                             { get { return m_SampleType; }}
    /// <summary>
    /// Gets the volume of the sample
    /// </summary>
    public double SampleVol                                     { get { return m_SampleVol; }}
    /// <summary>
    /// Gets the weight of the sample
    /// </summary>
    public double SampleWt                                      { get { return m_SampleWt; }}
    /// <summary>
    /// Converts from an OSeqRow object (and does a lot of string work).
    /// </summary>
    /// <param name="seqRow">The raw sequence row object</param>
    /// <returns>A .NET one we can use outside the DLL</returns>
    internal static unsafe XcaliburSample FromXcaliburSample(CSeqRow*    seqRow) {
        return new XcaliburSample(seqRow);
    }//End: XcaliburSample method

    /// <summary>
    /// Clones this item fr safety (no changes on one item will affect the other)
    /// </summary>
    /// <returns>A safe clone</returns>
    public virtual object Clone() {
        // This is a field-by-field copy, so the user-text array is shared with the original.
        return MemberwiseClone();
    }//End: Clone method of the Sample class
}//End: XcaliburSample class
}
