/*
 * Stores a minimum and maximum, taken as given with no ordering check. Clone's shallow copy is
 * complete because both fields are plain doubles.
 */
using System;

namespace BrimerelFisher.Foundation.IO
{
	internal class XcaliburRange : ICloneable
	{
		private double m_MinValue;

		private double m_MaxValue;

		public XcaliburRange(double minvalue, double maxvalue)
		{
			m_MinValue = minvalue;
			m_MaxValue = maxvalue;
		}

		public double MinValue => m_MinValue;

		public double MaxValue => m_MaxValue;

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
