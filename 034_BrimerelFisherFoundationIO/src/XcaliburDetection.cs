/*
 * Holds a large set of peak detection settings as internal fields, each read back through a
 * getter-only public property. The fields are internal, so any code in the assembly can assign
 * them; FromXcaliburDetection creates an instance from a native component pointer. Three fields
 * are reference types: the event collection, the find parameters and the ion ratio parameters.
 * Clone replaces each of these that is not null with its own clone, so the copy does not share
 * them, while every other field is copied as a value.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
namespace BrimerelFisher.Foundation.IO
{
    public partial class XcaliburDetection : ICloneable
    {
        /// <summary>
        /// Fields are internal rather than private so assembly code can set them directly; the
        /// public surface of this class never writes them.
        /// </summary>
        internal Double m_AreaThreshold;
        /// <summary>
        /// May be null; Clone leaves a null here as null in the copy and otherwise gives the copy
        /// its own cloned collection.
        /// </summary>
        internal XcaliburAvalonEventCollection m_AvalonEvents;
        internal XcaliburDetectionMethod m_DetectionMethod;
        internal Boolean m_EnableConstrainPeakWidth;
        internal Boolean m_EnableValleyDetection;
        internal Double m_ExpectedValleyWidth;
        /// <summary>
        /// Cloned through XcaliburFindParams.Clone, which is shallow, so the copy still shares the
        /// Spectrum list and its MIPair objects with the original.
        /// </summary>
        internal XcaliburFindParams m_FindParams;
        internal Double m_HeightThreshold;
        internal Int32 m_IcisAreaNoiseFactor;
        internal Int32 m_IcisAreaScanWindow;
        internal Int32 m_IcisAreaTailExtension;
        internal Int32 m_IcisBaselineWindow;
        internal Boolean m_IcisConstrainPeak;
        internal Int32 m_IcisMinPeakWidth;
        internal Int32 m_IcisMultipletResolution;
        internal XcaliburIcisNoiseType m_IcisNoiseType;
        internal Int32 m_IcisPeakNoiseFactor;
        internal Double m_IcisPeakHeightPercentage;
        internal Double m_IcisTailingFactor;
        /// <summary>
        /// Cloned through XcaliburIrcParameterCollection.Clone, which builds a new list of cloned
        /// qualifier ions for the copy.
        /// </summary>
        internal XcaliburIrcParameterCollection m_IrcParams;
        internal Double m_MinimumPeakHeightSN;
        internal Double m_MinimumFitThreshold;
        internal XcaliburPeakDetectionAlgorithm m_PeakDetectionAlgorithm;
        internal Double m_PeakSignalNoiseCutoff;
        internal Double m_PeakWidthHeight;
        internal Double m_PeakWidthTailingFactor;
        internal Int32 m_SmoothingPoints;
        internal Double m_SNThreshold;
        internal Double m_ValleyRise;
        internal Double m_ValleySN;
        internal Boolean m_genesisCalculateNoiseAsRms;
        internal Double m_PercentOfHighestPeak;
        internal Boolean m_enablePeakHeightFiltering;
        public Double AreaThreshold
        {
            get { return m_AreaThreshold; }
        }
        public XcaliburAvalonEventCollection AvalonEvents
        {
            get { return m_AvalonEvents; }
        }
        public XcaliburDetectionMethod DetectionMethod
        {
            get { return m_DetectionMethod; }
        }
        public Boolean EnableConstrainPeakWidth
        {
            // U1 marshals the Boolean as a single byte when the getter is used across interop;
            // managed callers see an ordinary bool. The other Boolean getters here use the same
            // attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableConstrainPeakWidth; }
        }
        public Boolean EnableValleyDetection
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_EnableValleyDetection; }
        }
        public Double ExpectedValleyWidth
        {
            get { return m_ExpectedValleyWidth; }
        }
        public XcaliburFindParams FindParams
        {
            get { return m_FindParams; }
        }
        public Double HeightThreshold
        {
            get { return m_HeightThreshold; }
        }

        public Double PercentOfHighestPeak
        {
            get { return m_PercentOfHighestPeak; }
        }
        public Boolean EnablePeakHeightFiltering
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_enablePeakHeightFiltering; }
        }
        
        public Int32 IcisAreaNoiseFactor
        {
            get { return m_IcisAreaNoiseFactor; }
        }
        public Int32 IcisAreaScanWindow
        {
            get { return m_IcisAreaScanWindow; }
        }
        public Int32 IcisAreaTailExtension
        {
            get { return m_IcisAreaTailExtension; }
        }
        public Int32 IcisBaselineWindow
        {
            get { return m_IcisBaselineWindow; }
        }
        public Boolean IcisConstrainPeak
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_IcisConstrainPeak; }
        }
        public Int32 IcisMinPeakWidth
        {
            get { return m_IcisMinPeakWidth; }
        }
        public Int32 IcisMultipletResolution
        {
            get { return m_IcisMultipletResolution; }
        }
        public XcaliburIcisNoiseType IcisNoiseType
        {
            get { return m_IcisNoiseType; }
        }
        public Double IcisPeakHeightPercentage
        {
            get { return m_IcisPeakHeightPercentage; }
        }
        public int IcisPeakNoiseFactor
        {
            get { return m_IcisPeakNoiseFactor; }
        }
        public Double IcisTailingFactor
        {
            get { return m_IcisTailingFactor; }
        }
        public XcaliburIrcParameterCollection IrcParams
        {
            get { return m_IrcParams; }
        }

        public Double MinimumPeakHeightSN
        {
            get { return m_MinimumPeakHeightSN; }
        }
        public Double MinimumFitThreshold
        {
            get { return m_MinimumFitThreshold; }
        }

        public Boolean GenesisCalculateNoiseAsRms
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_genesisCalculateNoiseAsRms; }
        }


        public XcaliburPeakDetectionAlgorithm PeakDetectionAlgorithm
        {
            get { return m_PeakDetectionAlgorithm; }
        }
        public Double PeakSignalNoiseCutoff
        {
            get { return m_PeakSignalNoiseCutoff; }
        }
        public Double PeakWidthHeight
        {
            get { return m_PeakWidthHeight; }
        }
        public Double PeakWidthTailingFactor
        {
            get { return m_PeakWidthTailingFactor; }
        }
        public Int32 SmoothingPoints
        {
            get { return m_SmoothingPoints; }
        }
        public Double SNThreshold
        {
            get { return m_SNThreshold; }
        }
        public Double ValleyRise
        {
            get { return m_ValleyRise; }
        }
        public Double ValleySN
        {
            get { return m_ValleySN; }
        }

        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //then clones the contained collections and parameters
        public virtual Object Clone()
        {
            // MemberwiseClone first copies every field, the three references included; the steps
            // below then swap each non-null reference for a clone.
            XcaliburDetection copiedDetection = (XcaliburDetection)MemberwiseClone();
            XcaliburIrcParameterCollection irc;
            XcaliburFindParams ff;
            // Each reference is read into a local and null-checked, since calling Clone on null
            // would throw; a null field stays null in the copy.
            XcaliburAvalonEventCollection copiedAvalonEventsCollection = m_AvalonEvents;
            if ((copiedAvalonEventsCollection != null))
            {
                // The cloned collection has a new list of cloned events, so adding to or removing
                // from one collection does not show in the other.
                copiedDetection.m_AvalonEvents = ((XcaliburAvalonEventCollection)(copiedAvalonEventsCollection.Clone()));
            }
            ff = m_FindParams;
            if ((ff != null))
            {
                // Only the find-parameter object is new; because its Clone is memberwise, edits to
                // the shared Spectrum list still show in both detections.
                copiedDetection.m_FindParams = ((XcaliburFindParams)(ff.Clone()));
            }
            irc = m_IrcParams;
            if ((irc != null))
            {
                // The copied ion ratio collection gets a fresh qualifier list; its enable flag,
                // counts and types are plain values copied along with it.
                copiedDetection.m_IrcParams = ((XcaliburIrcParameterCollection)(irc.Clone()));
            }
            return copiedDetection;
        }//end clone	

        /// <summary>
        /// Internal factory through which other code in the assembly creates a detection object
        /// from a native component pointer.
        /// </summary>
        unsafe static internal XcaliburDetection FromXcaliburDetection(CComponentIO* oldObject)
        {
            return new XcaliburDetection(oldObject);
        }
    }////XcaliburDetection class
}
