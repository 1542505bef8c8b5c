#region Using Directives
using System;
#endregion

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
	/// <summary>
	/// Holds a file's name, path and integer status, and compares files by name alone. CompareTo,
	/// Equals and the &lt; and &gt; operators all reduce to a string comparison of FileName. Two
	/// files with the same name in different folders therefore count as equal.
	/// </summary>
	public class XcaliburFile : IComparable
    {
        // Private member class fields for implementing properties.
        string sFileName;
        string sFilePath;
        int status;

        public string FileName 
        {
            get 
            {
                return sFileName;
            }
            set 
            {
                sFileName = value;
            }
        }

        public string FilePath
        {
            get 
            {
                return sFilePath;
            }
            set 
            {
                sFilePath = value;
            }
        }

        public int Status 
        {
            get 
            {
                return status; 
            }
            set 
            {
                status = value;
            }
        }

        #region IComparable Members
        public Int32 CompareTo( Object obj )
        {
            // An argument that is not an XcaliburFile, including null, falls through to 0
            // ("equal"); Equals avoids this with its own type check first.
            XcaliburFile item = obj as XcaliburFile;

            // Sort the files by filename.
            if( item != null )
                return this.FileName.CompareTo( item.FileName );
            
            return 0;
        }

        #endregion

        #region Object Overrides
        public override bool Equals( Object obj )
        {
            if( ! ( obj is XcaliburFile ) )
                return false;

            return this.CompareTo( obj ) == 0;
        }

        public static bool operator < ( XcaliburFile r1, XcaliburFile r2 )
        {
            bool bRetval = false;

            // If either operand is null, both < and > return false. These null checks compare
            // references because no == operator is declared.
            if( ( r1 != null ) && ( r2 != null ) )
            	bRetval = r1.CompareTo( r2 ) < 0;

            return bRetval;
        }

        public static bool operator > ( XcaliburFile r1, XcaliburFile r2 )
         {
            bool bRetval = false;

            if( ( r1 != null ) && ( r2 != null ) )
            	bRetval = r1.CompareTo( r2 ) > 0;

            return bRetval;
         }

        public override int GetHashCode() 
        {
            char[] m = sFileName.ToCharArray();
            // The hash is the first character's code, so files with equal names hash alike, as
            // Equals requires. For example, "data.raw" gives 100.
            return m[0];
        }
        #endregion
    }
}
