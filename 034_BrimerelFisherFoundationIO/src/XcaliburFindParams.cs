/*
 * Reads three search thresholds and a list of mass and intensity pairs out of a native component
 * record into managed objects. The private constructor, reached through FromXcaliburFindParams,
 * copies the thresholds and then builds the pair list with SpectrumMethod, which walks the native
 * entries by index. MIPair is a plain mutable holder for one mass and its intensity. The list is
 * exposed directly and is shared by shallow clones.
 */
#define CODE_ANALYSIS
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
namespace BrimerelFisher.Foundation.IO
{
    //**************************************************mipair
    public class MIPair
    {
        private double m_miPairMass;
        private double m_miPairIntensity;
        public double MipairMass
        {
            get {return m_miPairMass;}
            set {m_miPairMass=value;}
        }
      public double MipairIntensity
        {
      get { return m_miPairIntensity; }
      set { m_miPairIntensity=value; }
        }

    }
    //**************************************************end of mipair


    //**************************************************start of xcaliburfindparams
    public class XcaliburFindParams : ICloneable
    {
        internal Int32 m_ForwardThreshold;
        internal Int32 m_MatchThreshold;
        internal Int32 m_ReverseThreshold;
        /// <summary>
        /// Returned as is by Spectrum, so callers can add, remove or edit pairs, and those edits
        /// also show in every clone made by Clone.
        /// </summary>
        internal List<MIPair> m_Spectrum;
        unsafe private XcaliburFindParams(CComponentIO* pComponentIO)
        {

            unsafe
            {
                m_ForwardThreshold = DLLIOComponent.FindParamforwardThreshold(pComponentIO);
                m_MatchThreshold = DLLIOComponent.FindParammatchThreshold(pComponentIO);
                m_ReverseThreshold = DLLIOComponent.FindParamreverseThreshold(pComponentIO);
                m_Spectrum = SpectrumMethod(pComponentIO);


            }
        }

        public Int32 ForwardThreshold
        {
            get { return m_ForwardThreshold; }
        }
        public Int32 MatchThreshold
        {
            get { return m_MatchThreshold; }
        }
        public Int32 ReverseThreshold
        {
            get { return m_ReverseThreshold; }
        }
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<MIPair> Spectrum
        {
            get { return m_Spectrum; }
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        unsafe static public List<MIPair> SpectrumMethod(CComponentIO* componentIO)
        {
            List<MIPair> temp = new List<MIPair>();
            // The native count is fetched again on each loop test. With a count of 3, indexes 0, 1
            // and 2 are read and three pairs come back in that order; with a count of 0 the list
            // is empty.
            for (int ncount = 0; ncount < DLLIOComponent.FindParamNumInstanterFilteredMasses(componentIO); ncount++)
            {
                MIPair mipobj;
                mipobj = new MIPair();
                // The matched entry at ncount is looked up twice, once for the intensity reader
                // and once for the mass reader.
                mipobj.MipairIntensity = DLLIOComponent.MatchedInstanterFilteredMassesIntensity(DLLIOComponent.FindParamMatchedInstanterFilteredMasses(componentIO, ncount));
                mipobj.MipairMass = DLLIOComponent.MatchedInstanterFilteredMassesMass(DLLIOComponent.FindParamMatchedInstanterFilteredMasses(componentIO, ncount));
                temp.Add(mipobj);
            }
            return temp;


        }

        //this is used to create a new copy of the existing object
        //calls .NET Framework shallow MemberwiseClone method, 
        //does shallow copies of non-primitive objects
        public virtual Object Clone()
        {
            // Shallow: the thresholds are copied as values, but m_Spectrum and its MIPair objects
            // are shared with this instance.
            return ((XcaliburFindParams)MemberwiseClone());
        }
        unsafe static internal XcaliburFindParams FromXcaliburFindParams(CComponentIO* oldObject)
        {
            return new XcaliburFindParams(oldObject);
        }
        //***************************************************
    }
    //**************************************************end of xcaliburfindparams
}
