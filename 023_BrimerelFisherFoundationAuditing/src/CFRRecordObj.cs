using System;
using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
	// <summary>
	// Will have a name that corresponds to a CFR record
	// name could be date, id, machine name, or instrument name
	// You can have more than one record for a
	// </summary>

	[Serializable]
	public class CFRRecordObj
	{
        /// <summary>
        /// Pairs a CCFRRecords instance with a name so that lookups can find it by name.
        /// </summary>
        private CCFRRecords objCCFRRecords = new CCFRRecords();
        private string m_sInstanceName = string.Empty;
        public CCFRRecords ObjectRecords
		{
			get{return objCCFRRecords;}
			set{objCCFRRecords = value;}
		}

		public CFRRecordObj(CCFRRecords parameterRecords, ref string name)
		{
			objCCFRRecords = parameterRecords;
			m_sInstanceName = name;
		}

		/// <summary>
		/// The comparison is ordinal and case sensitive. A null name matches only a null stored
		/// name.
		/// </summary>
		public bool HasSameName(ref string name)
		{
			bool retVal = false;
			if(m_sInstanceName == name)
				retVal = true;

			return retVal;
		}
	}
}
