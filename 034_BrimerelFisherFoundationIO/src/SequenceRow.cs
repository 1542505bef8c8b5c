namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>Object model for a single row of a sequence table.</summary>
    public class SequenceRow
    {
        private int revision;
        private int rowNumber;
        private SampleType sampleType;
        private string calibLevel;
        private string sampleName;
        private string sampleId;
        private string comment;
        private String[] userText;
        private string instrumentMethod;
        private string processMethod;
        private string rawFile;
        private string calibFile;
        private string path;
        private string vial;
        private double injVolume;
        private double sampleWeight;
        private double sampleVolume;
        private double istdAmount;
        private double cdFactor;
        private string barcode;
        private BarcodeStatusType barcodeStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceRow"/> class.
        /// </summary>
        /// <param name="row">
        /// A <em>SequenceRow</em> object to use for initialization.
        /// </param>
        public SequenceRow(SequenceRow row)
        {
            // The user text array is always allocated with MaxUserColumnCount slots, even when no
            // source row is given, so GetUserText and SetUserText never see a null array.
            userText = new string[IOCommon.MaxUserColumnCount];
            // A null source leaves every other field at its default value instead of throwing.
            if (row == null)
            {
                return;
            }

            Revision = row.Revision;
            RowNumber = row.RowNumber;
            Sample = row.Sample;
            CalibrationLevel = row.CalibrationLevel;
            SampleName = row.SampleName;
            SampleId = row.SampleId;
            Comment = row.Comment;
            // Copies element by element so the new row gets its own array and later SetUserText
            // calls on either row do not affect the other.
            for (int i = 0; i < IOCommon.MaxUserColumnCount; i++)
            {
                userText[i] = row.userText[i];
            }

            InstrumentMethodFile = row.InstrumentMethodFile;
            ProcessingMethodFile = row.ProcessingMethodFile;
            RawFile = row.RawFile;
            CalibrationFile = row.CalibrationFile;
            Path = row.Path;
            Vial = row.Vial;
            InjectionVolume = row.InjectionVolume;
            SampleWeight = row.SampleWeight;
            SampleVolume = row.SampleVolume;
            ISTDAmount = row.ISTDAmount;
            DilutionFactor = row.DilutionFactor;
            Barcode = row.Barcode;
            // Reads the source's private field; it holds the same value as the BarcodeStatus
            // property.
            BarcodeStatus = row.barcodeStatus;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceRow"/> class.
        /// </summary>
        public SequenceRow()
        {
            userText = new string[IOCommon.MaxUserColumnCount];
        }

        /// <summary>
        /// Gets or sets the revision of the row.
        /// </summary>
        /// 
        /// <value>
        /// An integer value indicating the row revision.
        /// </value>
        public int Revision
        {
            get
            {
                return revision;
            }

            set
            {
                revision = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of the row within the sequence.
        /// </summary>
        /// 
        /// <value>
        /// An integer value indicating the number of the row within the sequence.
        /// </value>
        public int RowNumber
        {
            get
            {
                return rowNumber;
            }

            set
            {
                rowNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of sample being acquired - blank, standard, unknown, etc..
        /// </summary>
        /// 
        /// <value>
        /// A <see cref="SampleType"/> enumeration value indicating the type of sample being acquired.
        /// </value>
        public SampleType Sample
        {
            get
            {
                return sampleType;
            }

            set
            {
                sampleType = value;
            }
        }

        /// <summary>
        /// Gets or sets the calibration level for standard samples.
        /// </summary>
        /// 
        /// <value>
        /// The calibration level.
        /// </value>
        public string CalibrationLevel
        {
            get
            {
                return calibLevel;
            }

            set
            {
                calibLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the sample.
        /// </summary>
        /// 
        /// <value>
        /// The sample name.
        /// </value>
        public string SampleName
        {
            get
            {
                return sampleName;
            }

            set
            {
                sampleName = value;
            }
        }

        /// <summary>
        /// Gets or sets the identifier of the sample.
        /// </summary>
        /// 
        /// <value>
        /// The sample identifier.
        /// </value>
        public string SampleId
        {
            get
            {
                return sampleId;
            }

            set
            {
                sampleId = value;
            }
        }

        /// <summary>
        /// Gets or sets the comment supplied with the sample.
        /// </summary>
        /// 
        /// <value>
        /// Sample comment.
        /// </value>
        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                comment = value;
            }
        }

        /// <summary>
        /// Gets the additional free form user information about the sample.
        /// </summary>
        /// 
        /// <param name="index">
        /// The 0-based index into the <em>UserText</em> array.
        /// </param>
        /// 
        /// <returns>
        /// String value corresponding to the row item specified by <em>index</em>;
        /// otherwise, a null reference if <em>index</em> is not in range.
        /// </returns>
        public string GetUserText(int index)
        {
            // Out-of-range indexes return null rather than throwing, so null means either an unset
            // slot or a bad index.
            if (index < 0 || index >= IOCommon.MaxUserColumnCount)
            {
                return null;
            }

            return userText[index];
        }

        /// <summary>
        /// Sets the additional free form user information about the sample.
        /// </summary>
        /// 
        /// <param name="index">
        /// The 0-based index into the <em>UserText</em> array.
        /// </param>
        /// 
        /// <param name="text">
        /// String value specifying the text corresponding to
        /// the row item specified by <em>index</em>.
        /// </param>
        /// 
        /// <returns>
        /// True if <em>index</em> is in range; otherwise, false.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetUserText(int index, string text)
        {
            // Out-of-range indexes are rejected with false and leave the array unchanged.
            if (index < 0 || index >= IOCommon.MaxUserColumnCount)
            {
                return false;
            }

            userText[index] = text;
            return true;
        }

        /// <summary>
        /// Gets or sets the fully qualified path to the instrument method file for the row.
        /// </summary>
        /// 
        /// <value>
        /// The instrument method file path.
        /// </value>
        public string InstrumentMethodFile
        {
            get
            {
                return instrumentMethod;
            }

            set
            {
                instrumentMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the fully qualified path to the processing method file for the row.
        /// </summary>
        /// 
        /// <value>
        /// The processing method file path.
        /// </value>
        public string ProcessingMethodFile
        {
            get
            {
                return processMethod;
            }

            set
            {
                processMethod = value;
            }
        }

        /// <summary>
        /// Gets or sets the raw data file name.
        /// </summary>
        /// 
        /// <value>
        /// The raw data file name.
        /// </value>
        public string RawFile
        {
            get
            {
                return rawFile;
            }

            set
            {
                rawFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the calibration file name.
        /// </summary>
        /// 
        /// <value>
        /// The calibration file name.
        /// </value>
        public string CalibrationFile
        {
            get
            {
                return calibFile;
            }

            set
            {
                calibFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the path to where the raw data for this row will be stored. 
        /// </summary>
        /// 
        /// <value>
        /// The full path of the raw data file.
        /// </value>
        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                path = value;
            }
        }

        /// <summary>
        /// Gets or sets the position of the sample within the tray being analyzed.
        /// </summary>
        /// 
        /// <value>
        /// The vial position.
        /// </value>
        public string Vial
        {
            get
            {
                return vial;
            }

            set
            {
                vial = value;
            }
        }

        /// <summary>
        /// Gets or sets the desired injection volume for the sample.
        /// </summary>
        /// 
        /// <value>
        /// The injection volume.
        /// </value>
        public double InjectionVolume
        {
            get
            {
                return injVolume;
            }

            set
            {
                injVolume = value;
            }
        }

        /// <summary>
        /// Gets or sets the weight of the sample being analyzed.
        /// </summary>
        /// 
        /// <value>
        /// The sample weight.
        /// </value>
        public double SampleWeight
        {
            get
            {
                return sampleWeight;
            }

            set
            {
                sampleWeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the volume of the sample being analyzed.
        /// </summary>
        /// 
        /// <value>
        /// The sample volume.
        /// </value>
        public double SampleVolume
        {
            get
            {
                return sampleVolume;
            }

            set
            {
                sampleVolume = value;
            }
        }

        /// <summary>
        /// Gets or sets the internal standard compound amount.
        /// </summary>
        /// 
        /// <value>
        /// The internal standard amount.
        /// </value>
        public double ISTDAmount
        {
            get
            {
                return istdAmount;
            }

            set
            {
                istdAmount = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount the unknown was diluted.
        /// </summary>
        /// 
        /// <value>
        /// The dilution factor.
        /// </value>
        public double DilutionFactor
        {
            get
            {
                return cdFactor;
            }

            set
            {
                cdFactor = value;
            }
        }

        /// <summary>
        /// Gets or sets the barcode associated with the sample vial.
        /// </summary>
        /// 
        /// <value>
        /// The barcode value.
        /// </value>
        public string Barcode
        {
            get
            {
                return barcode;
            }

            set
            {
                barcode = value;
            }
        }

        /// <summary>
        /// Gets or sets the status of any associated barcode.
        /// </summary>
        /// 
        /// <value>
        /// A value indicating the barcode status.
        /// </value>
        public BarcodeStatusType BarcodeStatus
        {
            get
            {
                return barcodeStatus;
            }

            set
            {
                barcodeStatus = value;
            }
        }

        /// <summary>
        /// Replaces every field with values read from the native record; seqRow must point to a
        /// valid CSeqRow for the whole call.
        /// </summary>
        internal unsafe void FromCSeqRow(CSeqRow* seqRow)
        {
            revision = Functions.GetRevision(seqRow);
            rowNumber = Functions.GetRowNumber(seqRow);
            sampleType = (SampleType) Functions.GetSampleType(seqRow);
            calibLevel = new String(Functions.ToChars(Functions.GetCalibrationLevel(seqRow)));
            sampleName = new String(Functions.ToChars(Functions.GetSampleName(seqRow)));
            sampleId = new String(Functions.ToChars(Functions.GetSampleId(seqRow)));
            comment = new String(Functions.ToChars(Functions.GetComment(seqRow)));

            // A fresh array replaces the old one, so arrays handed out before this call are not
            // updated.
            userText = new String[IOCommon.MaxUserColumnCount];
            // The first five user text slots come from the record's standard user text lines.
            for (int i = 0; i < 5; i++)
            {
                userText[i] =
                    new String(Functions.ToChars(Functions.GetUserTextLine(seqRow, i)));
            }

            // The 15 extended lines fill slots 5 to 19, so 5 + 15 must equal MaxUserColumnCount;
            // changing that constant without changing these loops leaves slots empty or overruns
            // the array.
            for (int i = 0; i < 15; i++)
            {
                userText[i + 5] =
                    new String(Functions.ToChars(Functions.GetExtendedUserTextLine(seqRow, i)));
            }

            instrumentMethod = new String(Functions.ToChars(Functions.GetInstrumentMethod(seqRow)));
            processMethod =
                new String(Functions.ToChars(Functions.GetProcessingMethod(seqRow)));
            rawFile = new String(Functions.ToChars(Functions.GetRawFile(seqRow)));
            calibFile = new String(Functions.ToChars(Functions.GetCalibrationFile(seqRow)));
            path = new String(Functions.ToChars(Functions.GetPath(seqRow)));
            vial = new String(Functions.ToChars(Functions.GetVial(seqRow)));
            injVolume = Functions.GetInjectionVolume(seqRow);
            sampleWeight = Functions.GetSampleWeight(seqRow);
            sampleVolume = Functions.GetSampleVolume(seqRow);
            istdAmount = Functions.GetIstdAmount(seqRow);
            cdFactor = Functions.GetDilutionFactor(seqRow);
            barcode = new String(Functions.ToChars(Functions.GetBarcode(seqRow)));
            barcodeStatus = (BarcodeStatusType) Functions.GetBarcodeStatus(seqRow);
        }
    }
}
