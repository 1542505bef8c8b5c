/*
 * After each finished sample, the code asks a COM processor for an XML list of edit commands and
 * applies them to the running acquisition sequence. SequenceStart and SampleComplete each make
 * their COM call on a new thread and wait at most comTimeoutInMinutes for it. The nested COMInvoke
 * creates the COM object on the first Call and releases it at SequenceComplete. SampleComplete
 * gives the returned XML to the nested XMLParser, reads every Command value and passes each known
 * one to DoUpdate, which edits the sequence through the IAcquisition stored by Initialize while
 * impersonating the stored user. Initialize must therefore run before SampleComplete, and every
 * event and snapshot goes through the static Log, which appends to one shared file and rolls it
 * over to a backup.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security.Principal;
	
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Data;


namespace BrimerelFisher.Foundation.Extensions
{
    /// <summary>
    /// The host callbacks are implemented explicitly, so they can only be reached through an
    /// IExtension reference; the public members are the constructor, SubmissionId, RunState and
    /// Dispose.
    /// </summary>
    public sealed class IntamsExtension : IExtension, IDisposable
    {
        /// <summary>
        /// Created once, when the class is first used, and written into every log line, so entries
        /// from separate runs that share one log file can be told apart.
        /// </summary>
        private static readonly Guid SessionId = Guid.NewGuid();

        // tracing level setup
        private enum eTraceLevel { NONE = -1, ERROR = 0, WARNING, INFO };
        /// <summary>
        /// Log drops any message whose level is numerically above this value. At INFO all three
        /// levels are written, while NONE (-1) would drop everything and would also skip the before
        /// and after snapshots that DoUpdate builds.
        /// </summary>
        private static eTraceLevel eGLobalTraceLevelIs = eTraceLevel.INFO;

        private string m_sequenceName;
        private int m_submissionId;
        private object m_processingData;
        private string m_progID;
        /// <summary>
        /// Both the array and its Length go into the InitializeSequence call, so this must be
        /// non-null by the time SequenceStart runs.
        /// </summary>
        private string[] m_devices;
        /// <summary>
        /// Indexed by COMInvoke.InvokeType: METHOD (0) selects InitializeSequence and PROPERTY (1)
        /// selects SequenceOperationList, so the enum order and this array must stay aligned.
        /// </summary>
        private string[] INTAMSProcessorMethods = new string[2] { "InitializeSequence", "SequenceOperationList"};
        /// <summary>
        /// Sent to SequenceOperationList as its second argument, after the 1-based row number.
        /// </summary>
        const string sequenceOperationListMethodSpecifier = "/FormatCmdsInXML";

        /// <summary>
        /// Returned by RunState; no member of this class assigns any other value.
        /// </summary>
        private string m_runState = "Waiting for sample processing";

        /// <summary>
        /// Created in the constructor and disposed in SequenceComplete; a later call to this
        /// extension's Dispose reaches it again but finds it already disposed.
        /// </summary>
        private COMInvoke m_COMInvoke;
        /// <summary>
        /// Bounds both Thread.Join waits. A timeout only ends the wait, and the worker thread keeps
        /// running.
        /// </summary>
        private const int comTimeoutInMinutes = 30;

        /// <summary>
        /// Carries the row index into the worker thread and the operation list back out, because a
        /// ThreadStart delegate takes no arguments and returns nothing.
        /// </summary>
        internal class ThreadDataOpList
        {
            public int m_rowIndex_0Based;
            public string m_opList;

            public ThreadDataOpList(int nRowIndex_0Based, string strOpList)
            {
                m_rowIndex_0Based = nRowIndex_0Based;
                m_opList = strOpList;
            }
        }

        /// <summary>
        /// Reused across samples. SampleComplete resets both fields before each call, so a list
        /// fetched for an earlier sample is never parsed for the current one.
        /// </summary>
        ThreadDataOpList m_threadDataOpList = null;


        /// <summary>
        /// Set by Initialize. When it is null, DoUpdate runs without impersonation.
        /// </summary>
        private WindowsIdentity m_WindowsIdentity = null;
        /// <summary>
        /// Holds the context from the latest Impersonate call, so that every exit path of DoUpdate
        /// can undo it.
        /// </summary>
        private WindowsImpersonationContext m_WindowsImpersonationContext;
        /// <summary>
        /// Set by Initialize and used for every sequence read and edit, in SampleComplete and in
        /// DoUpdate.
        /// </summary>
        private IAcquisition m_IAcquisition = null;


        // tracing
        private static string logDirectory;
        const string logSubDirectory = "Log";
        const string logFileNameWithoutExtension = "LOG_Intams";
        /// <summary>
        /// GetTraceFilePath joins the parts with this separator, giving paths such as &lt;assembly
        /// folder&gt;\Log\LOG_Intams.LOG and the backup LOG_Intams.OLD.
        /// </summary>
        const string backslash = "\\";
        const string backupLogFileExtension = ".OLD";
        const string logFileExtension = ".LOG";


        /// <summary>
        /// Methods Used by an INTAMS Processing class
        /// </summary>
        private enum eIntamsOp {DELETE = 0, INSERT, MODIFY, DUPROW};


        // Query templates for INTAMS Xml string
            private string[] opQueryTemplate = new string[24]{
                  "/List/Operation/Command"
                , "/List/Operation[attribute::Index='{0}']/Sample/Type"
                , "/List/Operation[attribute::Index='{0}']/Sample/Name"
                , "/List/Operation[attribute::Index='{0}']/Sample/Id"
                , "/List/Operation[attribute::Index='{0}']/Sample/CalLevel"
                , "/List/Operation[attribute::Index='{0}']/Sample/Vial"
                , "/List/Operation[attribute::Index='{0}']/Sample/InjVol"
                , "/List/Operation[attribute::Index='{0}']/Sample/Weight"
                , "/List/Operation[attribute::Index='{0}']/Sample/Volume"
                , "/List/Operation[attribute::Index='{0}']/Sample/ISTDAmount"
                , "/List/Operation[attribute::Index='{0}']/Sample/CdFactor"
                , "/List/Operation[attribute::Index='{0}']/Sample/BarCode"
                , "/List/Operation[attribute::Index='{0}']/Sample/BarCodeStatus"
                , "/List/Operation[attribute::Index='{0}']/File/Path"
                , "/List/Operation[attribute::Index='{0}']/File/Meth"
                , "/List/Operation[attribute::Index='{0}']/File/Raw"
                , "/List/Operation[attribute::Index='{0}']/File/Calib"
                , "/List/Operation[attribute::Index='{0}']/File/Inst"
                , "/List/Operation[attribute::Index='{0}']/User/UText{1}"
                , "/List/Operation[attribute::Index='{0}']/Comment"
                , "/List/Operation[attribute::Index='{0}']/RowIndex"
                , "/List"
                , "Version"
                , "/List/Operation[attribute::Index='{0}']/InsertAfter"
			};

        // other Constructors and Destructors
        public IntamsExtension(string sequenceName, object processingData, string progID, string[] devices)
        {
 	         m_sequenceName = sequenceName;
             m_processingData = processingData;
             m_progID = progID;
             m_devices = devices;

             // Only stores the ProgID and sets the thread apartment; the COM object itself is
             // created on the first Call.
             m_COMInvoke = new COMInvoke(progID);


            // set the default trace directory
	        logDirectory = Path.Combine(
                    Path.GetDirectoryName(
                            System.Reflection.Assembly.GetExecutingAssembly().Location),
                            logSubDirectory);

	        // logDirectory is static, so each new instance points it again at the Log folder
	        // beside the executing assembly. Log checks the folder again before every write.
	        if (!Directory.Exists(logDirectory))
            {
		        Directory.CreateDirectory(logDirectory);
            }
        }

        /// <summary>
        /// Gets or sets the optional submission (batch) Id. 
        /// </summary>
        public int SubmissionId
        {
            get
            {
                return m_submissionId;
            }
            // InitializeSequence reads this value, so it has to be set before SequenceStart for
            // the processor to receive it.
            set
            {
                m_submissionId = value;
            }
        }

        /// <summary>
        /// Always returns the initial text, since m_runState is private and only assigned where it
        /// is declared.
        /// </summary>
        public string RunState
        {
            get
            {
                return m_runState;
            }
        }


        /// <summary>
        /// Keeps the identity for DoUpdate and the server for all later sequence lookups and edits.
        /// </summary>
        void IExtension.Initialize(System.Security.Principal.WindowsIdentity user, IAcquisition server)
        {
            m_WindowsIdentity = user;
            m_IAcquisition = server;

            Log(eTraceLevel.INFO, string.Format(null, "INTAMS Sucessfully Initialized"));
        }

        /// <summary>
        /// Only logs. A null instrument name is written as an empty string here and in the other
        /// logging callbacks.
        /// </summary>
        void IExtension.SequenceQueued(string instrumentName, Guid sequenceId)
        {
            Log(eTraceLevel.INFO, string.Format(null, "Sequence Queued :: [Instrument = {0}, Sequence Id = {1}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString()));
        }

        /// <summary>
        /// Runs InitializeSequence on a separate thread and blocks this host callback until the
        /// thread ends or 30 minutes pass.
        /// </summary>
        void IExtension.SequenceStart(string instrumentName, Guid sequenceId)
        {
            Thread t = new Thread(new ThreadStart(this.ThreadProcInitializeSequence));
            t.Start();
            // Join returns false on timeout. In that case the error is logged and the two messages
            // below are skipped.
            if (!t.Join(new TimeSpan(0, comTimeoutInMinutes, 0)))
            {
                Log(eTraceLevel.ERROR, string.Format(null, "!!INTAMS Processor {0} Call Timeout After {1} mins !!", this.INTAMSProcessorMethods[(int)COMInvoke.InvokeType.METHOD], comTimeoutInMinutes));
                return;
            }

            Log(eTraceLevel.INFO, string.Format(null, "** COM Object ({0}) Initialized **", m_progID));
            Log(eTraceLevel.INFO, string.Format(null, "Sequence Started :: [Instrument = {0}, Sequence Id = {1}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString()));
        }

        void IExtension.SequenceComplete(string instrumentName, Guid sequenceId)
        {
            // Releases the COM object at the end of each sequence. The disposed flag inside
            // COMInvoke turns any later Release into a no-op.
            if (m_COMInvoke != null)
            {
                m_COMInvoke.Dispose();
            }

            Log(eTraceLevel.INFO, string.Format(null, "Sequence Completed :: [Instrument = {0}, Sequence Id = {1}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString()));
        }

        void IExtension.SampleStart(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            Log(eTraceLevel.INFO, string.Format(null, "Sample Started :: [Instrument = {0}, Sequence Id = {1}, Sample Id = {2}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString()));
        }

        void IExtension.DataFileCreate(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            Log(eTraceLevel.INFO, string.Format(null, "Data File Created :: [Instrument = {0}, Sequence Id = {1}, Sample Id = {2}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString()));
        }

        void IExtension.SampleComplete(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            // The sample's position in the current sequence becomes the row index sent to the
            // processor.
            AcquisitionSequence acquisitionSequence = m_IAcquisition.GetSequence(instrumentName, sequenceId);
            AcquisitionSampleCollection acquisitionSamples = acquisitionSequence.AcquisitionSamples;
            int nRowIndex_0Based = acquisitionSamples.IndexOf(sampleId);
            // IndexOf gives -1 for a sample that is not in the sequence; the handler then ends
            // without any COM call.
            if (-1 == nRowIndex_0Based)
            {
                return;
            }


            // The holder is created on the first sample. After that it is reset, clearing any list
            // left over from the previous sample.
            if (m_threadDataOpList == null)
            {
                m_threadDataOpList = new ThreadDataOpList(nRowIndex_0Based, null);
            }
            else
            {
                m_threadDataOpList.m_rowIndex_0Based = nRowIndex_0Based;
                m_threadDataOpList.m_opList = null;
            }


            // Same thread-and-wait pattern as SequenceStart, here fetching the operation list
            // through ThreadProcSequenceOperationList.
            Thread t = new Thread(new ThreadStart(this.ThreadProcSequenceOperationList));
            t.Start();
            if (!t.Join(new TimeSpan(0, comTimeoutInMinutes, 0)))
            {
                Log(eTraceLevel.ERROR, string.Format(null, "!! INTAMS Processor COM call{0} timeout after {1} mins) :: [Instrument = {2}, Sequence Id = {3}, Sample Id = {4}] !!", this.INTAMSProcessorMethods[(int)COMInvoke.InvokeType.PROPERTY], comTimeoutInMinutes, instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString()));
                return;
            }


            // Null covers two cases: a COM object that could not be created (Call returns null)
            // and a processor that returned nothing.
            if (string.IsNullOrEmpty(m_threadDataOpList.m_opList))
            {
                Log(eTraceLevel.WARNING, string.Format(null, "! INTAMS Processor Returns Empty Operation List :: [Instrument = {0}, Sequence Id = {1}, Sample Id = {2}] !", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString()));
                return;
            }
            

                Log(eTraceLevel.INFO, string.Format(null, "XML String Returned From INTAMS Processor for [Instrument = {0}, Sequence Id = {1}, Sample Id = {2}] :: {3}", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString(), m_threadDataOpList.m_opList));

                XMLParser objXMLParser = new XMLParser(m_threadDataOpList.m_opList);
                // Collects the Command text of every Operation in document order. GetElements
                // returns null rather than an empty list when no command has text, and the loop
                // condition then stops at once.
                ArrayList arrlstElement = objXMLParser.GetElements(opQueryTemplate[0]);

                // i is 1-based because DoUpdate also substitutes it as the Index attribute in its
                // per-operation queries; the second command read is looked up as Index='2'.
                for (int i = 1; arrlstElement != null && i <= arrlstElement.Count; i++)
                {
                    // Enum.IsDefined with a string compares case-sensitively, so only exact names
                    // such as MODIFY or DUPROW pass and all other command text is skipped. The
                    // case-insensitive Parse therefore only ever sees those exact names.
                    if (!Enum.IsDefined(typeof(eIntamsOp), (string)arrlstElement[i - 1]))
                    {
                        continue;
                    }
                    eIntamsOp eIntamsOpIs = (eIntamsOp)Enum.Parse(typeof(eIntamsOp), (string)arrlstElement[i - 1], true);
                    // Every case forwards the same arguments to DoUpdate and differs only in the
                    // operation passed.
                    switch (eIntamsOpIs)
                    {
                        case eIntamsOp.MODIFY:
                            DoUpdate(eIntamsOp.MODIFY, i, objXMLParser, instrumentName, sequenceId);
                            break;
                        case eIntamsOp.DELETE:
                            DoUpdate(eIntamsOp.DELETE, i, objXMLParser, instrumentName, sequenceId);
                            break;
                        case eIntamsOp.INSERT:
                            DoUpdate(eIntamsOp.INSERT, i, objXMLParser, instrumentName, sequenceId);
                            break;
                        case eIntamsOp.DUPROW:
                            DoUpdate(eIntamsOp.DUPROW, i, objXMLParser, instrumentName, sequenceId);
                            break;
                    }
                }

                // Reached only if no DoUpdate call threw; an exception leaves this handler before
                // this line.
                Log(eTraceLevel.INFO, string.Format(null, "Successful Sample Completion :: [Instrument = {0}, Sequence Id = {1}, Sample Id = {2}]", instrumentName == null ? string.Empty : instrumentName, sequenceId.ToString(), sampleId.ToString()));
        }



        /// <summary>
        /// Worker for SequenceStart. It passes the sequence name, submission Id, processing data,
        /// ProgID, device array and device count to InitializeSequence and ignores any result.
        /// </summary>
        private void ThreadProcInitializeSequence()
        {
            m_COMInvoke.Call(
                COMInvoke.InvokeType.METHOD,
                this.INTAMSProcessorMethods[(int)COMInvoke.InvokeType.METHOD]
                , new object[]{
                                                m_sequenceName
                                                , m_submissionId
                                                , m_processingData
                                                , m_progID
                                                , m_devices
                                                , m_devices.Length
                                        }
            );
        }


        /// <summary>
        /// Worker for SampleComplete. The processor takes a 1-based row, so sample position 0 is
        /// sent as 1; a null result from Call passes through the string cast as null.
        /// </summary>
        private void ThreadProcSequenceOperationList()
        {
             if (m_threadDataOpList != null)
            {
                m_threadDataOpList.m_opList = (string)m_COMInvoke.Call(
                    COMInvoke.InvokeType.PROPERTY,
                    this.INTAMSProcessorMethods[(int)COMInvoke.InvokeType.PROPERTY]
                    , new object[]{
                                                    m_threadDataOpList.m_rowIndex_0Based + 1
                                                    , sequenceOperationListMethodSpecifier
                }
                );
            }
        }
        
        /// <summary>
        /// Applies one command to the live sequence. It reads the command's RowIndex, and for
        /// DUPROW also its InsertAfter, logs a before-snapshot, edits through IAcquisition and then
        /// logs an after-snapshot.
        /// </summary>
        private void DoUpdate(
              eIntamsOp eIntamsOpIs
            , int nOpIndex
            , XMLParser objXMLParser
            , string instrumentName
            , Guid sequenceId
        )
        {
            // Sequence edits run under the identity handed to Initialize. Every exit from this
            // method must call Undo, which is why the early returns below repeat it and the catch
            // at the end undoes it for an exception.
            if (m_WindowsIdentity != null)
            {
                m_WindowsImpersonationContext = m_WindowsIdentity.Impersonate();
            }

            try
            {
                // With nOpIndex 2 the query becomes
                // /List/Operation[attribute::Index='2']/RowIndex. A missing element gives null,
                // which Convert.ToInt32 turns into 0.
                int nSampleIndex_1Based = Convert.ToInt32(objXMLParser.GetElement(string.Format(null, opQueryTemplate[20], nOpIndex)));
                // InsertAfter is read only for DUPROW and is used unchanged as the 0-based insert
                // position; for the other operations the -1 is never read.
                int nToSampleBeforIndex_0Based = eIntamsOp.DUPROW == eIntamsOpIs
                    ? Convert.ToInt32(objXMLParser.GetElement(string.Format(null, opQueryTemplate[23], nOpIndex)))
                    : -1;

                AcquisitionSequence acquisitionSequence = m_IAcquisition.GetSequence(instrumentName, sequenceId);
                // Builds a before-snapshot that lists each sample as [position]Id, for example
                // [1]<guid> ,[2]<guid>, with " ," after every entry but the last.
                if (eGLobalTraceLevelIs > eTraceLevel.NONE)
                {
                    Log(eTraceLevel.INFO, string.Format(null, "Sequence Snap Shot Before Performing INTAMS Operation Command To Sequence  :: [Imtans Operation = {0}, Operation Index = {1}, Sequence Id = {2}]", eIntamsOp.DUPROW == eIntamsOpIs ? string.Format(null, "{0}({1}, {2})", eIntamsOpIs.ToString(), nSampleIndex_1Based, nToSampleBeforIndex_0Based) : string.Format(null, "{0}({1})", eIntamsOpIs.ToString(), nSampleIndex_1Based), nOpIndex, acquisitionSequence.Id.ToString()));

                    int iSample = 1;
                    string strMsg = null;
                    foreach (AcquisitionSample objSampl in acquisitionSequence.AcquisitionSamples)
                    {
                        strMsg = strMsg + string.Format(null, "[{0}]{1}", iSample, objSampl.Id.ToString());
                        strMsg += iSample < acquisitionSequence.AcquisitionSamples.Count ? " ," : "";
                        iSample++;
                    }
                    Log(eTraceLevel.INFO, string.Format(null, "Samples in Sequence Id {0} :: {1}", acquisitionSequence.Id.ToString(), string.IsNullOrEmpty(strMsg) ? string.Empty : strMsg));
                }
                switch (eIntamsOpIs)
                {
                    case eIntamsOp.DELETE:
                        // A RowIndex above Count is skipped without a log entry, whereas MODIFY
                        // and INSERT log an error in the same case.
                        if (nSampleIndex_1Based <= acquisitionSequence.AcquisitionSamples.Count)
                        {
                            m_IAcquisition.RemoveSample(instrumentName, sequenceId, acquisitionSequence.AcquisitionSamples[nSampleIndex_1Based - 1].Id);
                        }
                        break;
                    case eIntamsOp.INSERT:
                    case eIntamsOp.MODIFY:
                        AcquisitionSample acquisitionSample;
                        // MODIFY needs an existing row: with 5 samples, RowIndex 6 is rejected.
                        // The log shows 0-based numbers, so that case reads Index = 5, Max. Sample
                        // Index = 4.
                        if (eIntamsOp.MODIFY == eIntamsOpIs && acquisitionSequence.AcquisitionSamples.Count < nSampleIndex_1Based)
                        {
                            Log(eTraceLevel.ERROR, string.Format(null, "Error When Trying To Modify Sample in Sequence Id {0} :: Index = {1}, Max. Sample Index = {2}", acquisitionSequence.Id.ToString(), nSampleIndex_1Based - 1, acquisitionSequence.AcquisitionSamples.Count - 1));
                            if (m_WindowsImpersonationContext != null)
                            {
                                m_WindowsImpersonationContext.Undo();
                            }
                            return;
                        }
                        // INSERT may also aim one past the end: with 5 samples, RowIndex 6 appends
                        // a sample and RowIndex 7 is rejected.
                        if (eIntamsOp.INSERT == eIntamsOpIs && acquisitionSequence.AcquisitionSamples.Count + 1 < nSampleIndex_1Based)
                        {
                            Log(eTraceLevel.ERROR, string.Format(null, "Error When Trying To Insert Sample in Sequence Id {0} :: Index = {1}, Max. Sample Index = {2}", acquisitionSequence.Id.ToString(), nSampleIndex_1Based - 1, acquisitionSequence.AcquisitionSamples.Count - 1));
                            if (m_WindowsImpersonationContext != null)
                            {
                                m_WindowsImpersonationContext.Undo();
                            }
                            return;
                        }

                        // INSERT fills a new sample. MODIFY edits the existing sample object,
                        // which is then removed and inserted again below.
                        acquisitionSample = eIntamsOp.INSERT == eIntamsOpIs ? new AcquisitionSample() : acquisitionSequence.AcquisitionSamples[nSampleIndex_1Based - 1];
                        // Text fields are set whenever their element exists, so an empty element
                        // clears the field. Numeric and enum fields use IsNullOrEmpty and keep
                        // their current value when the element is empty.
                        string strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[11], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.Barcode = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[12], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.BarcodeStatus = (BarcodeStatus)Convert.ToInt32(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[16], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.CalibrationFileName = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[19], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.Comment = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[10], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.DilutionFactor = Convert.ToDouble(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[15], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.RawFileName = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[6], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.InjectionVolume = Convert.ToDouble(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[17], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.InstrumentMethodFileName = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[9], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.IstdAmount = Convert.ToDouble(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[4], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.Level = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[13], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.Path = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[5], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.Vial = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[14], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.ProcessingMethodFileName = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[3], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.SampleId = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[2], nOpIndex));
                        if (strValue != null)
                            acquisitionSample.SampleName = strValue;

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[1], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.SampleType = (SampleType)Convert.ToInt32(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[8], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.SampleVolume = Convert.ToDouble(strValue);

                        strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[7], nOpIndex));
                        if (!string.IsNullOrEmpty(strValue))
                            acquisitionSample.SampleWeight = Convert.ToDouble(strValue);

                        // Fills UserText[0] to UserText[19] from UText1 to UText20; the template's
                        // {1} slot receives i + 1.
                        for (int i = 0 ; i < 20 ; i++)
                        {
                            strValue = objXMLParser.GetElement(string.Format(null, opQueryTemplate[18], nOpIndex, i + 1));
                            if (strValue != null)
                                acquisitionSample.UserText[i] = strValue;
                        }

                        // MODIFY removes the sample by its Id and then inserts the edited object
                        // at the same position, so a modify is done as a remove followed by an
                        // insert.
                        if (eIntamsOp.MODIFY == eIntamsOpIs)
                        {
                            m_IAcquisition.RemoveSample(instrumentName, sequenceId, acquisitionSample.Id);
                        }
                        // The position is the 0-based form of the 1-based RowIndex, e.g. RowIndex 3
                        // goes in at position 2, and RowIndex Count + 1 at the end.
                        m_IAcquisition.InsertSample(instrumentName, sequenceId, nSampleIndex_1Based - 1, acquisitionSample);
                        break;
                    case eIntamsOp.DUPROW:
                        // Clones the row at RowIndex and gives the copy a new Guid, so that
                        // Id-based calls such as RemoveSample and IndexOf can tell the copy from
                        // its source. The copy is inserted at the InsertAfter position.
                        acquisitionSample = (AcquisitionSample)acquisitionSequence.AcquisitionSamples[nSampleIndex_1Based - 1].Clone();
                        if (acquisitionSample != null)
                        {
                            acquisitionSample.Id = Guid.NewGuid();
                            m_IAcquisition.InsertSample(instrumentName, sequenceId, nToSampleBeforIndex_0Based, acquisitionSample);
                        }
                        break;
                }

                // Re-reads the sequence after the edit, so the after-snapshot shows the server's
                // current order and not the object fetched before the change.
                acquisitionSequence = m_IAcquisition.GetSequence(instrumentName, sequenceId);
                if (eGLobalTraceLevelIs > eTraceLevel.NONE)
                {
                    int iSamplSeq = 1;
                    string strMsgSeq = null;
                    foreach (AcquisitionSample objSamplSeq in acquisitionSequence.AcquisitionSamples)
                    {
                        strMsgSeq = strMsgSeq + string.Format(null, "[{0}]{1}", iSamplSeq, objSamplSeq.Id.ToString());
                        strMsgSeq += iSamplSeq < acquisitionSequence.AcquisitionSamples.Count ? " ," : "";
                        iSamplSeq++;
                    }
                    Log(eTraceLevel.INFO, string.Format(null, "Sequence Snap Shot Afterwards, Samples in Sequence Id {0} :: {1}", acquisitionSequence.Id.ToString(), string.IsNullOrEmpty(strMsgSeq) ? string.Empty : strMsgSeq));
                }

                // Normal exit: undoes the impersonation started at the top of the method.
                if (m_WindowsImpersonationContext != null)
                {
                    m_WindowsImpersonationContext.Undo();
                }
            }
            catch
            {
                // An exception leaves through here and undoes the impersonation as well.
                if (m_WindowsImpersonationContext != null)
                {
                    m_WindowsImpersonationContext.Undo();
                }
                // A bare throw rethrows with the original stack trace, so the loop in
                // SampleComplete stops at the first operation that fails.
                throw;
            }
        }


        /// <summary>
        /// Only the explicit Dispose path releases the COM object. The finalizer passes false, and
        /// this method then does nothing.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (m_COMInvoke != null && disposing)
            {
                m_COMInvoke.Release();
            }
        }

        /// <summary>
        /// Disposes of this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        ~IntamsExtension()
        {
            Dispose(false);
        }



        /// <summary>
        /// Makes late-bound calls on one COM object created from a ProgID. The object is created on
        /// the first Call and reused by later calls until Dispose.
        /// </summary>
        internal class COMInvoke : IDisposable
        {

            /// <summary>
            /// The values double as indices into INTAMSProcessorMethods, and Call uses them to
            /// choose between InvokeMethod and GetProperty.
            /// </summary>
            public enum InvokeType { METHOD = 0, PROPERTY }; 

            private string m_progID;
            private Type m_COMType;
            private object m_COMObject;

            /// <summary>
            /// Makes the release body run only once, even though both SequenceComplete and the
            /// outer Dispose reach it.
            /// </summary>
            private bool m_hasBeenDisposed = false;


            /// <summary>
            /// Runs on the thread that constructs the extension. The COM calls themselves are made
            /// later, on the worker threads started by SequenceStart and SampleComplete.
            /// </summary>
            public COMInvoke(string progID)
            {
                this.m_progID = progID;

                // Mono refuses to set a started thread's apartment, even to the MTA it is in.
                if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.MTA)
                    System.Threading.Thread.CurrentThread.SetApartmentState(System.Threading.ApartmentState.MTA);
            }

            ~COMInvoke()
            {
                Dispose(false);
            }


            public void Dispose()
            {
                Dispose(true);
            }

            /// <summary>
            /// The loop calls ReleaseComObject until the returned reference count reaches 0, so
            /// every reference held by the runtime wrapper is dropped in one go. With disposing
            /// false, as from the finalizer, nothing happens and the flag stays unset.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!m_hasBeenDisposed)
                {
                    if (disposing)
                    {
                        // Free your own state.
                        while (System.Runtime.InteropServices.Marshal.IsComObject(m_COMObject) && 0 < System.Runtime.InteropServices.Marshal.ReleaseComObject(m_COMObject))
                        {
                        };

                        // Suppresses finalization.
                        System.GC.SuppressFinalize(this);

                        m_hasBeenDisposed = true;

                        IntamsExtension.Log(
                            IntamsExtension.eTraceLevel.INFO
                            , string.Format(null, "** COM Object ({0}) Released **", m_progID));
                    }
                }
            }

            public void Release()
            {
                Dispose();
            }


            /// <summary>
            /// Creates the object on demand. It returns true once m_COMObject exists; otherwise
            /// each access tries Invoke again with the stored ProgID.
            /// </summary>
            public bool propCOMInvoked
            {
                get
                {
                    if (m_COMObject != null)
                        return (true);

                    return Invoke(m_progID);
                }
            }

            /// <summary>
            /// Returns false when progID is null or the lookup yields no type. When a type is
            /// found, CreateInstance creates the object and stores it in m_COMObject for later
            /// calls.
            /// </summary>
            public bool Invoke(string progID)
            {
                if (progID != null && null != (this.m_COMType = ComActivation.ProgIds.GetTypeFromProgID(progID, false)))
                {
                    this.m_COMObject = Activator.CreateInstance(this.m_COMType);
                }
                return null != m_COMObject;
            }

             /// <summary>
             /// Returns null without making any call when the object cannot be created, so callers
             /// see the same null for a failure and for an empty result.
             /// </summary>
             public object Call(
                  COMInvoke.InvokeType eInvokeType
                , string memberName
                , object[] inputParams
            )
            {

                object objResult = null;

                if (!this.propCOMInvoked)
                {
                    return objResult;
                }

                // METHOD invokes memberName as a method. PROPERTY reads memberName as a property,
                // with inputParams as its index arguments, which is how SequenceOperationList
                // receives the row and the specifier.
                objResult = this.m_COMType.InvokeMember(
                    memberName
                  , eInvokeType == InvokeType.METHOD
                        ? BindingFlags.InvokeMethod
                        : BindingFlags.GetProperty
                  , null
                  , this.m_COMObject
                  , inputParams
                ); 

                return (objResult);
            }
        };

        /// <summary>
        /// Loads the XML once into a read-only XPathDocument and answers XPath queries against it.
        /// </summary>
        internal class XMLParser
        {
            protected XPathDocument m_XPathDocument;

            public XMLParser(string strXMLString)
            {
                // DTDs are ignored and no resolver is set, so no DTD or external entity is loaded
                // while the string is read.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                this.m_XPathDocument = new XPathDocument(XmlReader.Create(new StringReader(strXMLString), settings));
            }

            /// <summary>
            /// Returns the text of the first matching node: null when no node matches, and
            /// string.Empty for an empty node. DoUpdate relies on this difference to tell an absent
            /// field from an empty one.
            /// </summary>
            public string GetElement(string nodePath)
            {
                string text = null;
                XPathNavigator nav = this.m_XPathDocument.CreateNavigator();

                // Select the nodes
                XPathNodeIterator iterator = nav.Select(nodePath);

                text = iterator.MoveNext()
                    ? iterator.Current.Value.Length == 0 ? string.Empty : iterator.Current.Value
                    : null;

                return (text);
            }

            /// <summary>
            /// Collects the text of every matching node in document order, skipping empty ones, and
            /// returns null rather than an empty list when nothing was collected.
            /// </summary>
            public ArrayList GetElements(string nodePath)
            {
                ArrayList attrList = new ArrayList();
                XPathNavigator nav = this.m_XPathDocument.CreateNavigator();

                // Select the nodes
                XPathNodeIterator iterator = nav.Select(nodePath);

                while (iterator.MoveNext())
                {
                    if (0 < iterator.Current.Value.Length)
                    {
                        attrList.Add(iterator.Current.Value);
                    }
                }

                return (attrList.Count == 0 ? null : attrList);
            }
        };


        /// <summary>
        /// Drops messages above the global level, rolls the file over once it has reached 500000
        /// bytes, and then appends the formatted entry.
        /// </summary>
        private static void Log(eTraceLevel eTraceLevelIs, string message)
        {
            if (eTraceLevelIs > eGLobalTraceLevelIs)
            {
                return;
            }


            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            FileInfo LogFileInfo = new FileInfo(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, false));

            if (LogFileInfo.Exists)
            {
                //	make sure the current log file does not have a read only attribute
                File.SetAttributes(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, false), FileAttributes.Archive);

                // Rollover: the current file replaces any earlier .OLD backup, whose read-only
                // flag is cleared first, and is then deleted. The entry written below therefore
                // starts a new .LOG, and at most these two files exist.
                if (500000L <= LogFileInfo.Length)
                {
                    if (File.Exists(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, true)))
                    {
                        File.SetAttributes(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, true), FileAttributes.Archive);
                    }

                    File.Copy(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, false), GetTraceFilePath(logDirectory, logFileNameWithoutExtension, true), true);
                    File.Delete(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, false));
                }
            }

            // Each entry reads [timestamp, SessionId](LEVEL): message. The timestamp uses a
            // 12-hour clock with an AM/PM marker, and a blank line follows every entry.
            Log(GetTraceFilePath(logDirectory, logFileNameWithoutExtension, false), string.Format(null, "[{0}, {1}]({2}): {3}", DateTime.Now.ToString("dd-MMM-yy hh.mm.ss tt", null), SessionId.ToString(), eTraceLevelIs.ToString(), message), true, true);
        }

        /// <summary>
        /// Opens, writes and closes the file for every message, so nothing is held open between
        /// calls; with bAppend false the file would be overwritten.
        /// </summary>
        private static void Log(string filePath, string message, bool bAppend, bool bLineSpaceBetweenMessage)
        {
            var writer = new StreamWriter(filePath, bAppend);

            writer.WriteLine(message);
            if (bLineSpaceBetweenMessage)
            {
                writer.WriteLine(string.Empty);
            }
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// Builds the path by plain concatenation with a backslash; bOldBackup chooses the .OLD
        /// extension over .LOG.
        /// </summary>
        private static string GetTraceFilePath(string traceFilesDir, string fileName, bool bOldBackup)
        {
            return traceFilesDir + backslash + fileName + (bOldBackup ? backupLogFileExtension : logFileExtension);
        }

    }

}
