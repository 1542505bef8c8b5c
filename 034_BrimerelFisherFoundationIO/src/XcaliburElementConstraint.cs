/*
 * Read-only record of one element constraint, built from a native CIndividualConstraint pointer:
 * an element string, an integer value and a condition.
 */
using System;

namespace BrimerelFisher.Foundation.IO
{
	public partial class XcaliburElementConstraint : ICloneable
	{
		private XcaliburCondition m_Condition;

		private string m_Element;

		private int m_Value;

		public XcaliburCondition Condition
		{
			get
			{
				return m_Condition;
			}
		}

		public string Element
		{
			get
			{
				return m_Element;
			}
		}

		public int Value
		{
			get
			{
				return m_Value;
			}
		}

		public static unsafe XcaliburElementConstraint FromXcaliburElementConstraint(CIndividualConstraint* individualConstraint)
		{
			return new XcaliburElementConstraint(individualConstraint);
		}

		/// <summary>
		/// The memberwise copy is the whole clone: no field is cloned on its own, and the element
		/// string is shared.
		/// </summary>
		public virtual Object Clone()
		{
			return (XcaliburElementConstraint)(XcaliburElementConstraint)MemberwiseClone();
		}
	}
}
