using System;
using BrimerelFisher.Foundation.Acquisition.Properties;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Holds the parameters of an acquisition.
    /// </summary>
    [Serializable]
    public sealed class AcquisitionParameters : ICloneable
    {
        #region backing data
        /// <summary>
        /// Backing fields. The class is [Serializable], so these fields are what get serialized.
        /// </summary>
        string _userName;
        string[] _deviceNames;
        Int32 _startDeviceIndex;
        string _trayName;
        DeviceOperatingMode _postRunMode;
        Program _programPreAcquisition;
        Program _programPostAcquisition;
        BarcodeErrorAction _barcodeErrorAction;
        string _originalSequenceFileName;
        string _workingSequenceFileName;
        string _finalDestinationFolder;
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionParameters"/> class.
        /// </summary>
        /// <param name="userName">The name of the user, which will be written to the output file.</param>
        /// <param name="deviceNames">The device names.</param>
        /// <param name="startWhenReady">if set to <c>true</c> acquisition will wait until the analytical device(s) are ready before processing the sequence.</param>
        /// <param name="postRunMode">The post-run mode (will be used for devices that do not have a post run mode defined in the sequence).</param>
        public AcquisitionParameters(string userName, bool startWhenReady, DeviceOperatingMode postRunMode, string[] deviceNames)
            : this(userName, startWhenReady, postRunMode, deviceNames, -1, string.Empty, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionParameters"/> class.
        /// </summary>
        /// <param name="userName">The name of the user, which will be written to the output file.</param>
        /// <param name="deviceNames">The device names.</param>
        /// <param name="startWhenReady">if set to <c>true</c> acquisition will wait until the analytical device(s) are ready before processing the sequence.</param>
        /// <param name="postRunMode">The post-run mode (will be used for devices that do not have a post run mode defined in the sequence).</param>
        /// <param name="startDeviceIndex">The device index to start with (-1 = do not scan list of devices).</param>
        /// <param name="trayName">Name of tray.</param>
        /// <param name="userLabels">The user labels (up to 20).</param>
        public AcquisitionParameters(string userName, bool startWhenReady, DeviceOperatingMode postRunMode, string[] deviceNames, Int32 startDeviceIndex, string trayName, string[] userLabels)
            : this(userName, startWhenReady, postRunMode, deviceNames, startDeviceIndex, trayName, userLabels, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionParameters"/> class.
        /// </summary>
        /// <param name="userName">The name of the user, which will be written to the output file.</param>
        /// <param name="deviceNames">The device names.</param>
        /// <param name="startWhenReady">if set to <c>true</c> acquisition will wait until the analytical device(s) are ready before processing the sequence.</param>
        /// <param name="postRunMode">The post-run mode (will be used for devices that do not have a post run mode defined in the sequence).</param>
        /// <param name="startDeviceIndex">The device index to start with (-1 = do not scan list of devices).</param>
        /// <param name="trayName">Name of tray.</param>
        /// <param name="userLabels">The user labels (up to 20).</param>
        /// <param name="programPreAcquisition">The program to run before acquisition starts (to be run one time).</param>
        /// <param name="programPostAcquisition">The program to run after acquisition completed (to be run one time after sequence completion, abort, or late).</param>
        public AcquisitionParameters(string userName, bool startWhenReady, DeviceOperatingMode postRunMode, string[] deviceNames, Int32 startDeviceIndex, string trayName, string[] userLabels, Program programPreAcquisition, Program programPostAcquisition)
            : this(userName, startWhenReady, postRunMode, deviceNames, startDeviceIndex, trayName, userLabels, programPreAcquisition, programPostAcquisition, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionParameters"/> class.
        /// </summary>
        /// <param name="userName">The name of the user, which will be written to the output file.</param>
        /// <param name="deviceNames">The device names.</param>
        /// <param name="startWhenReady">if set to <c>true</c> acquisition will wait until the analytical device(s) are ready before processing the sequence.</param>
        /// <param name="postRunMode">The post-run mode (will be used for devices that do not have a post run mode defined in the sequence).</param>
        /// <param name="startDeviceIndex">The device index to start with (-1 = do not scan list of devices).</param>
        /// <param name="trayName">Name of tray.</param>
        /// <param name="userLabels">The user labels (up to 20).</param>
        /// <param name="programPreAcquisition">The program to run before acquisition starts (to be run one time).</param>
        /// <param name="programPostAcquisition">The program to run after acquisition completed (to be run one time after sequence completion, abort, or late).</param>
        /// <param name="finalDestinationFolder">
        ///  The folder that the sequence file, raw file, and processing setups will be moved to 
        ///  at the end of the run.
        /// <para></para>
        /// If <see cref="FinalDestinationFolder"/> is not specified (i.e. <see cref="string.Empty"/>),
        /// then the original sequence file specified will still be updated, but the output files 
        /// and temporary files will not be moved.
        /// </param>
        public AcquisitionParameters(string userName, bool startWhenReady, DeviceOperatingMode postRunMode, string[] deviceNames, Int32 startDeviceIndex, string trayName, string[] userLabels, Program programPreAcquisition, Program programPostAcquisition, string finalDestinationFolder)
        {
            // Always exactly 20 labels. Missing ones are filled with empty strings, so none is
            // null after construction.
            UserLabels = new string[20];
            UserName = userName;
            // DeviceNames must be set before StartDeviceIndex, whose bounds check reads
            // _deviceNames.Length.
            DeviceNames = deviceNames;
            StartDeviceIndex = startDeviceIndex;
            TrayName = trayName;

            PostRunMode = postRunMode;
            ShouldStartWhenReady = startWhenReady;

            PreAcquisitionProgram = programPreAcquisition;
            PostAcquisitionProgram = programPostAcquisition;

            FinalDestinationFolder = finalDestinationFolder;

            // Runs after the other properties are assigned, so their validation failures are
            // raised before this one.
            if (userLabels != null && userLabels.Length > 20)
            {
                throw new ArgumentException(Resources.IncorrectNumOfUserLabelsException);
            }
            // With three labels, indices 0 to 2 are copied and 3 to 19 become string.Empty. A null
            // array gives 20 empty strings.
            for (int i = 0; i < 20; i++)
            {
                if (userLabels != null && i < userLabels.Length)
                {
                    UserLabels[i] = userLabels[i];
                }
                else
                {
                    UserLabels[i] = string.Empty;
                }
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Unlike the file name and tray properties, null is not replaced with an empty
                // string here. It goes through Validation.CheckNull.
                Validation.CheckNull(value);
                _userName = value;
            }
        }

        /// <summary>
        /// Gets the names of the devices.
        /// </summary>
        /// <value>The device names.</value>
        public string[] DeviceNames
        {
            get { return _deviceNames; }
            set
            {
                Validation.CheckNull(value);
                _deviceNames = value;
            }
        }

        /// <summary>
        /// Gets the index of the device to start with.
        /// </summary>
        /// <value>The index of the device to start with (-1 = do not scan device list).</value>
        public Int32 StartDeviceIndex
        {
            get { return _startDeviceIndex; }
            set
            {
                // The allowed range runs from -1 to the last device index. For three devices that
                // is -1 to 2, and with no devices only -1.
                Validation.CheckBounds(value, -1, _deviceNames.Length - 1);
                _startDeviceIndex = value;
            }
        }

        /// <summary>
        /// Gets the name of the device to start with.  If <see cref="AcquisitionParameters.StartDeviceIndex"/> returns an invalid index, this will return null.
        /// </summary>
        /// <value>The name of the start device.</value>
        public string StartDeviceName
        {
            get
            {
                // Returns null for -1. It also covers DeviceNames being replaced by a shorter
                // array after the index was set, because that setter does not recheck the index.
                if (_startDeviceIndex < 0 || _startDeviceIndex >= _deviceNames.Length)
                {
                    return null;
                }

                return _deviceNames[_startDeviceIndex];
            }
        }

        /// <summary>
        /// Gets the name of the tray.
        /// </summary>
        /// <value>The name of the tray.</value>
        public String TrayName
        {
            get { return _trayName; }
            // Null is stored as an empty string, so the getter never returns null after
            // assignment.
            set { _trayName = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the default post run mode.
        /// </summary>
        /// <value>The post run mode.</value>
        public DeviceOperatingMode PostRunMode
        {
            get { return _postRunMode; }
            set
            {
                Validation.CheckEnum(value, typeof(DeviceOperatingMode));
                _postRunMode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [should wait until devices are ready].
        /// </summary>
        /// <value><c>true</c> if the acquisition should wait for the devices to be ready before starting the sequence acquisition.</value>
        public bool ShouldStartWhenReady { get; set; }

        /// <summary>
        /// Gets the program to run before acquisition starts (to be run one time).
        /// </summary>
        public Program PreAcquisitionProgram
        {
            get { return _programPreAcquisition; }
            // Null becomes an empty Program. Constructors pass null by default, so Clone can
            // always call Clone on both programs.
            set { _programPreAcquisition = value ?? new Program(); }
        }

        /// <summary>
        /// Gets the program to run after acquisition completed (to be run one time after sequence completion, abort, or late).
        /// </summary>
        public Program PostAcquisitionProgram
        {
            get { return _programPostAcquisition; }
            set { _programPostAcquisition = value ?? new Program(); }
        }

        /// <summary>
        /// Gets or sets the action to take when a barcode error occurs due to an xml configuration setting.
        /// </summary>
        /// <value>The barcode error action.</value>
        public BarcodeErrorAction BarcodeErrorAction
        {
            // No constructor sets this, so it holds the enum's default value until assigned.
            get { return _barcodeErrorAction; }
            set
            {
                Validation.CheckEnum(value, typeof(BarcodeErrorAction));
                _barcodeErrorAction = value;
            }
        }

        /// <summary>
        /// Gets the user labels.
        /// </summary>
        /// <value>The user labels.</value>
        public string[] UserLabels { get; set; }


        /// <summary>
        /// Gets the name of the original sequence file.
        /// </summary>
        /// <value>The name of the original sequence file.</value>
        public string OriginalSequenceFileName
        {
            // No constructor sets this. The getter returns null until the property is assigned,
            // and an empty string after null is assigned.
            get { return _originalSequenceFileName; }
            set
            {
                _originalSequenceFileName = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the working sequence file.
        /// </summary>
        /// <value>The name of the working sequence file.</value>
        public string WorkingSequenceFileName
        {
            // No constructor sets this. The getter returns null until the property is assigned,
            // and an empty string after null is assigned.
            get { return _workingSequenceFileName; }
            set
            {
                _workingSequenceFileName = value ?? string.Empty;
            }
        }


        /// <summary>
        /// Gets the destination folder name to which files should be moved at the completion 
        /// of the run.
        /// </summary>
        /// <value>
        /// The name of the destination folder.
        /// </value>
        public string FinalDestinationFolder
        {
            get { return _finalDestinationFolder; }

            set 
            { 
                _finalDestinationFolder = value ?? string.Empty; 
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance has a 
        /// final destination folder.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has a final destination folder;
        /// otherwise, <c>false</c>.
        /// </value>
        public bool HasFinalDestinationFolder
        {
            // An empty folder means the output and temporary files are not moved at the end of the
            // run.
            get { return !string.IsNullOrEmpty(_finalDestinationFolder); }
        }

        #endregion


        #region Implementation of ICloneable

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public Object Clone()
        {
            // MemberwiseClone shares reference fields. The arrays and programs are cloned below so
            // that changing the copy does not affect this instance. Strings can stay shared
            // because they are immutable.
            AcquisitionParameters clone = (AcquisitionParameters)MemberwiseClone();

            // Array.Clone copies the array itself. The string elements are shared.
            clone._deviceNames = (string[])_deviceNames.Clone();

            clone.UserLabels = (string[])UserLabels.Clone();

            clone._programPreAcquisition = (Program)_programPreAcquisition.Clone();
            clone._programPostAcquisition = (Program)_programPostAcquisition.Clone();

            return clone;
        }

        #endregion
    }
}
