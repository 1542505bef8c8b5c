/*
 * Pairs a name with a list of filter strings; both constructors start the object with a non-null
 * list.
 */
using System.Collections.Generic;
namespace BrimerelFisher.Foundation.IO
{
    public class Compound
    {
        private string compoundName;
        private List<string> filterStrings;

        public Compound(string compoundName, List<string> filterStrings)
        {
            this.compoundName = compoundName;
            // The caller's entries are copied into a new list, so later changes to the passed list
            // don't reach this object, and a null argument gives an empty list.
            this.filterStrings = new List<string>();
            if (filterStrings != null)
                this.filterStrings.AddRange(filterStrings);
        }

        public Compound()
        {
            filterStrings = new List<string>();
        }

        public string CompoundName
        {
            get { return compoundName; }
            set { compoundName = value; }
        }

        public List<string> FilterStrings
        {
            get { return filterStrings; }
            set { filterStrings = value; }
        }
    }
}
