/*
 * Holds three strings for a changed item (the item name, its data and a type), each null until set
 * and stored without checks.
 */
using System;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    public class StructureUI
    {
        private string sItemChanged = null;            // Item changed
        private string sData = null;                   // Data
        private string sType = null;                   // Type

        public string ItemChanged
        {
            get { return sItemChanged; }
            set { sItemChanged = value; }
        }

        public string Data
        {
            get { return sData; }
            set { sData = value; }
        }

        public string Type
        {
            get { return sType; }
            set { sType = value; }
        }
    }
}
