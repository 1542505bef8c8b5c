/*
 * Holds the settings and signer records for one audited operation as a value type whose
 * collections are ArrayLists and a Hashtable. The constructor stores its arguments, creates every
 * collection, then calls Initialize to fill in defaults. Clear later wipes only the per-signing
 * data so the instance can be reused. Because the struct holds references, copying it copies only
 * the references, so every copy shares and changes the same lists.
 */
using System;
using System.Collections;
using BrimerelFisher.Foundation.Auditing.CFRUtil;

namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary
{
    /// <summary>
    /// An instance made with default(ExtraData) or new ExtraData() has every collection null, so
    /// the list properties return null and Clear throws a NullReferenceException; only the
    /// eleven-argument constructor creates the collections.
    /// </summary>
    public struct ExtraData
    {
        private string csComment;
        /// <summary>
        /// The four signer lists (log-on name, full name, comment, time) are filled by callers
        /// through their getters; nothing here keeps them the same length, so keeping indexes
        /// aligned is up to the code that adds to them.
        /// </summary>
        private ArrayList csaLogOnNameWhoSigned;
        private ArrayList csaFullNameWhoSigned;
        private ArrayList csaCommentWhoSigned;
        private ArrayList csaTimeSigned;
        private object pCFRUtilPrivate;
        private object pCFRUtilFromApp;
        private string csDataSet;
        private ArrayList csGlobalBool;
        private ArrayList pllPrivateGroups;
        private ArrayList pslSignatureList;
        /// <summary>
        /// The three counters nNumSignatures, nNumTranslates and nWorkbookPaths are set only
        /// through their properties; no code here ties them to the Count of SignatureList,
        /// TranslateList or WorkbookPaths.
        /// </summary>
        private int nNumSignatures;
        private ArrayList pstTranslateList;
        private int nNumTranslates;
        private ArrayList pcsaWorkbookPaths;
        private int nWorkbookPaths;
        private string csFeatureText;
        private bool bSomebodyHasPermissions;
        private bool bUsePrivateGroups;
        private bool bUsePredefinedCommentList;
        private ArrayList pcsaCommentList;
        private ArrayList czDCName;
        /// <summary>
        /// Created empty and left alone by both Initialize and Clear, so entries added through
        /// PermissionList survive either call.
        /// </summary>
        private Hashtable CRCValidationPermissions;

        public ExtraData(string comment,
            object utilitiesType,
            object utilitiesApp,
            string extraDataSet,
            int numberOfSignatures,
            int numberOfTranslates,
            int workbookPaths,
            string featureText,
            bool usePrivateGroups,
            bool usePredefinedCommentList,
            bool somebodyHasPermissions)
        {
            this.csComment = comment;
            this.pCFRUtilPrivate = utilitiesType;
            this.pCFRUtilFromApp = utilitiesApp;
            this.csDataSet = extraDataSet;
            this.nNumSignatures = numberOfSignatures;
            this.nNumTranslates = numberOfTranslates;
            this.nWorkbookPaths = workbookPaths;
            this.csFeatureText = featureText;
            this.bUsePrivateGroups = usePrivateGroups;
            this.bUsePredefinedCommentList = usePredefinedCommentList;
            this.bSomebodyHasPermissions = somebodyHasPermissions;
            // A struct constructor must definitely assign every field before it can call an
            // instance method, so all collections are created here, ahead of Initialize.
            czDCName = new ArrayList();
            csGlobalBool = new ArrayList();
            csaLogOnNameWhoSigned = new ArrayList();
            csaFullNameWhoSigned = new ArrayList();
            csaCommentWhoSigned = new ArrayList();
            csaTimeSigned = new ArrayList();
            pllPrivateGroups = new ArrayList();
            pslSignatureList = new ArrayList();
            pstTranslateList = new ArrayList();
            pcsaWorkbookPaths = new ArrayList();
            pcsaCommentList = new ArrayList();
            CRCValidationPermissions = new Hashtable();

            // Initialize runs after the arguments are stored and overwrites many of them. Only
            // utilitiesType, extraDataSet and featureText keep the passed values; comment,
            // utilitiesApp, the three counts and the three flags end up empty, null, zero or
            // false.
            Initialize();
        }

        /* Accessors and mutators */

        public string Comment
        {
            get { return this.csComment; }
            set { this.csComment = value; }
        }
        /// <summary>
        /// The list properties have no setter, so callers change the contents in place rather than
        /// replacing a list.
        /// </summary>
        public ArrayList LogOnNameWhoSigned
        {
            get { return this.csaLogOnNameWhoSigned; }
        }
        public ArrayList FullNameWhoSigned
        {
            get { return this.csaFullNameWhoSigned; }
        }

        public ArrayList CommentWhoSigned
        {
            get { return this.csaCommentWhoSigned; }
        }

        public ArrayList TimeSigned
        {
            get { return this.csaTimeSigned; }
        }

        public object CFRUtilitiesPrivate
        {
            get { return this.pCFRUtilPrivate; }
            set { this.pCFRUtilPrivate = value; }
        }

        public object CFRUtilitiesFromApp
        {
            get { return this.pCFRUtilFromApp; }
            set { this.pCFRUtilFromApp = value; }
        }

        public string DataSet
        {
            get { return this.csDataSet; }
            set { this.csDataSet = value; }
        }

        public ArrayList GlobalBool
        {
            get { return this.csGlobalBool; }
        }

        public ArrayList PrivateGroups
        {
            get { return this.pllPrivateGroups; }
        }

        public ArrayList SignatureList
        {
            get { return this.pslSignatureList; }
        }

        public int NumberOfSignatures
        {
            get { return this.nNumSignatures; }
            set { this.nNumSignatures = value; }
        }

        public ArrayList TranslateList
        {
            get { return this.pstTranslateList; }
        }

        public int NumberOfTranslates
        {
            get { return this.nNumTranslates; }
            set { this.nNumTranslates = value; }
        }

        public ArrayList WorkbookPaths
        {
            get { return this.pcsaWorkbookPaths; }
        }

        public int WorkbookPathsCount
        {
            get { return this.nWorkbookPaths; }
            set { this.nWorkbookPaths = value; }
        }

        public string FeatureText
        {
            get { return this.csFeatureText; }
            set { this.csFeatureText = value; }
        }

        public bool SomebodyHasPermissions
        {
            get { return this.bSomebodyHasPermissions; }
            set { this.bSomebodyHasPermissions = value; }
        }

        public bool UsePrivateGroups
        {
            get { return this.bUsePrivateGroups; }
            set { this.bUsePrivateGroups = value; }
        }

        public bool UsePredefinedCommentList
        {
            get { return this.bUsePredefinedCommentList; }
            set { this.bUsePredefinedCommentList = value; }
        }

        public ArrayList CommentList
        {
            get { return this.pcsaCommentList; }
        }

        public ArrayList DomainControllerName
        {
            get { return this.czDCName; }
        }

        public Hashtable PermissionList
        {
            get { return this.CRCValidationPermissions; }
        }

        public override string ToString()
        {
            return String.Empty;
        }

        /// <summary>
        /// Sets the defaults the constructor relies on; each list is cleared before anything is
        /// added, so the result is the same whatever the lists held before.
        /// </summary>
        private void Initialize()
        {
            this.UsePrivateGroups = false;
            this.CFRUtilitiesFromApp = null;
            this.GlobalBool.Clear();
            // GlobalBool ends with ten entries: index 0 is the text LogAllEvents and indexes 1 to
            // 9 are empty strings, so code that reads a slot by index finds it present.
            this.GlobalBool.Add("LogAllEvents");
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.GlobalBool.Add(String.Empty);
            this.PrivateGroups.Clear();
            this.SignatureList.Clear();
            this.NumberOfSignatures = 0;
            this.TranslateList.Clear();
            this.NumberOfTranslates = 0;
            this.WorkbookPaths.Clear();
            this.WorkbookPathsCount = 0;
            this.SomebodyHasPermissions = false;
            this.DomainControllerName.Clear();
            // The single default entry is the char '0', boxed as a char and not a string, so
            // readers must cast it as a char.
            this.DomainControllerName.Add('0');
            this.UsePredefinedCommentList = false;
            this.CommentList.Clear();
            this.CommentWhoSigned.Clear();
            this.FullNameWhoSigned.Clear();
            this.LogOnNameWhoSigned.Clear();
            this.TimeSigned.Clear();
            this.Comment = String.Empty;
        }

        /// <summary>
        /// Resets only the per-signing state, meaning the comment and the four signer lists, while
        /// the settings, counts, flags, groups, paths and PermissionList stay as they were. Called
        /// on a copy of the struct, it empties lists shared by every copy but resets Comment only
        /// in that copy.
        /// </summary>
        public void Clear()
        {
            this.Comment = String.Empty;
            this.LogOnNameWhoSigned.Clear();
            this.FullNameWhoSigned.Clear();
            this.CommentWhoSigned.Clear();
            this.TimeSigned.Clear();
        }

    }

}
