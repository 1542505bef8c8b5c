using System;

namespace BrimerelFisher.Foundation.IO
{
	#region Raw File access support classes
	/// <summary>
	/// A candidate peak found when searching for a compound.
	/// </summary>
	public class XcaliburFindCandidate : ICloneable
	{
        /// <summary>
        /// Area of the candidate.
        /// </summary>
        internal double m_Area;

        /// <summary>
        /// End retention time the candidate peak.
        /// </summary>
        internal double m_EndRT;

        /// <summary>
        /// Forward fit of the candidate spectrum.
        /// </summary>
        internal double m_ForwardFit;

        /// <summary>
        /// Found apex of the candidate peak.
        /// </summary>
        internal double m_FoundRT;

        /// <summary>
        /// Peak height of the candidate.
        /// </summary>
        internal double m_Height;

        /// <summary>
        /// Matching fit of the candidate.
        /// </summary>
        internal double m_Match;

        /// <summary>
        /// Reverse fit of the candidate spectrum.
        /// </summary>
        internal double m_ReverseFit;

        /// <summary>
        /// Start retention time the candidate peak.
        /// </summary>
        internal double m_StartRT;

        /// <summary>
        /// Initializes a new instance of the XcaliburFindCandidate class.
        /// </summary>
        /// <param name="pCandidate"> The candidate. </param>
        private unsafe XcaliburFindCandidate(CFindCandidate* pCandidate)
        {
            // The eight values are copied out once at construction, so the candidate stays
            // readable after the native structure is released.
            m_Area = Module1.FindCandidateGetArea(pCandidate);
            m_EndRT = Module1.FindCandidateGetEndRT(pCandidate);
            m_ForwardFit = Module1.FindCandidateGetForwardFit(pCandidate);
            m_FoundRT = Module1.FindCandidateGetFoundRT(pCandidate);
            m_Height = Module1.FindCandidateGetHeight(pCandidate);
            m_Match = Module1.FindCandidateGetMatch(pCandidate);
            m_ReverseFit = Module1.FindCandidateGetReverseFit(pCandidate);
            m_StartRT = Module1.FindCandidateGetStartRT(pCandidate);
        }

        /// <summary>
        /// Gets the area of the candidate.
        /// </summary>
        public double Area
        {
            get { return m_Area; }
        }

        /// <summary>
        /// Gets the approximate end retention time the candidate peak.
        /// </summary>
        public double EndRT
        {
            get { return m_EndRT; }
        }

        /// <summary>
        /// Gets the forward fit of the candidate spectrum.
        /// </summary>
        public double ForwardFit
        {
            get { return m_ForwardFit; }
        }

        /// <summary>
        /// Gets the found apex of the candidate peak.
        /// </summary>
        public double FoundRT
        {
            get { return m_FoundRT; }
        }

        /// <summary>
        /// Gets the peak height of the candidate.
        /// </summary>
        public double Height
        {
            get { return m_Height; }
        }

        /// <summary>
        /// Gets the matching fit of the candidate.
        /// </summary>
        public double Match
        {
            get { return m_Match; }
        }

        /// <summary>
        /// Gets the reverse fit of the candidate spectrum.
        /// </summary>
        public double ReverseFit
        {
            get { return m_ReverseFit; }
        }

        /// <summary>
        /// Gets the approximate start retention time the candidate peak.
        /// </summary>
        public double StartRT
        {
            get { return m_StartRT; }
        }

        /// <summary>
        /// Creates a copy of this <see cref="XcaliburFindCandidate"/> object.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            // A shallow copy is a full copy here because every field is a double.
            return (XcaliburFindCandidate) this.MemberwiseClone();
        }

        /// <summary>
        /// Initializes a new instance of the XcaliburFindCandidate class from a native CFindCandidate structure.
        /// </summary>
        /// <param name="pCandidate"> The candidate. </param>
        ///
        /// <returns>
        ///     The new <see cref="BrimerelFisher.Foundation.IO.XcaliburFindCandidate"/>.
        /// </returns>
        internal unsafe static XcaliburFindCandidate FromXcaliburFindCandidate(CFindCandidate* pCandidate)
        {
            // The pointer must be valid for the duration of this call only; nothing keeps it
            // afterwards.
            return new XcaliburFindCandidate(pCandidate);
        }
	}
	#endregion
}
