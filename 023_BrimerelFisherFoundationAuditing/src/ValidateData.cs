/*
 * Plain value type that holds a file's name, path and CRC, each behind a get/set property with no
 * checks. As a struct it is copied on assignment, so changes to a copy don't reach the original.
 */
using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    // <summary>
    // Summary description for ValidateData.
    // </summary>

    public struct ValidateData
    {
        private string sName;
        private string sPath;
        private long lCRC;

        public string Name
        {
            set { sName = value; }
            get { return sName; }
        }

        public string Path
        {
            set { sPath = value; }
            get { return sPath; }
        }

        public long CRC
        {
            set { lCRC = value; }
            get { return lCRC; }
        }
    }

}
