/*
 * Describes one permission entry as a plain value type: an integer id, one PermissionXcalibur
 * value and a set of option bits, each read and written through a property.
 */
namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary
{
    public enum PermissionXcalibur
    {
        Disallow
        , SignatureList
        , SuperPass
        , Password
        , Allow
        , Menu
        , NotSet
    }

    public struct PermissionList
    {
        private int nID;
        private PermissionXcalibur ePermission;
        private int nOptionBits;

        public int Id
        {
            get { return this.nID; }
            set { this.nID = value; }
        }
        public PermissionXcalibur Permission
        {
            get { return this.ePermission; }
            set { this.ePermission = value; }
        }
        public int OptionBits
        {
            get { return this.nOptionBits; }
            set { this.nOptionBits = value; }
        }

        /// <summary>
        /// Returns an empty string for every entry, so no field values show in its text.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
    }

}
