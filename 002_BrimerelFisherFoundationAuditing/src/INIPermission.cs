namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    /// <summary>
    /// One securable item of an application (a leaf of the tree): the line "item=ids[.option]" of
    /// the section "menu" of the application's .ini file.
    /// </summary>
    public class INIPermission
    {
        /// <summary>
        /// The id generated from the application's, menu's and item's names.
        /// </summary>
        public int MenuId { get; set; }

        /// <summary>
        /// The item's ids as the application asks them ("1003", or "1003,1004" for several).
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The OptionBits that this item refuses.
        /// </summary>
        public int Option { get; set; }

        /// <summary>
        /// "application:menu:item".
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The line's value as written ("ids[.option]").
        /// </summary>
        public string Permission { get; set; }

        /// <summary>
        /// True when the item does not refuse this option, i.e. the option may be offered.
        /// </summary>
        public bool CheckOptionAgainst(OptionBits bit)
        {
            return (Option & (int)bit) == 0;
        }
    }
}
