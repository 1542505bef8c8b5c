/*
 * Wraps one named instrument's device collection for an acquisition service. It loads the devices,
 * sends calls such as lock, initialize, validate, prepare, start and stop to the devices named by
 * each caller, and forwards device events (barcodes, messages, error records) to the owning
 * InstrumentManager. Error records are queued by a device event handler and handed on one at a
 * time by a background thread; the constructor starts that thread and it runs until Dispose clears
 * its flag. Run preparation and method validation copy sequence and method files to per-device
 * paths. Copies that cannot be deleted yet are kept in a list, which is saved as one path per line
 * under the assembly folder so that a later instance can delete them when it starts. The device
 * methods index Devices without a null check, so LoadDevices must run before them.
 */
namespace BrimerelFisher.Foundation.AcquisitionService
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading;

  using BrimerelFisher.Foundation.Acquisition;
  using BrimerelFisher.Foundation.AcquisitionUtilities;
  using BrimerelFisher.Foundation.CommonVIExtensionMessages;
  using BrimerelFisher.Foundation.Configuration;
  using BrimerelFisher.Foundation.Data;
  using BrimerelFisher.Foundation.Devices;
  using BrimerelFisher.Foundation.Utilities;

  internal class Instrument : IDisposable
  {
    /// <summary>
    /// Leaf name of the saved list of leftover file copies; the constructor joins it to the
    /// assembly folder and the manager's SequenceArchiveRoot.
    /// </summary>
    private const string TempSquenceListFileName = "TempSequenceList";

    private readonly InstrumentManager _instrumentManager;
    /// <summary>
    /// Paths of cloned sequence and method files still on disk and waiting for deletion. The
    /// Synchronized wrapper makes each single Add, Contains or Remove call thread-safe.
    /// CleanUpTempSequenceFiles deletes what it can and saves the rest.
    /// </summary>
    private readonly ArrayList _tempSequenceFiles = ArrayList.Synchronized(new ArrayList());
    private readonly string _tempSquenceListFilePath;
    /// <summary>
    /// Maps a device name and a sequence file to the path that device's copy of the sequence is
    /// written to.
    /// </summary>
    private readonly DeviceFileAlias _sequenceFileAlias = new DeviceFileAlias();
    /// <summary>
    /// FIFO of AddErrorRecordsArgsEx. OnDeviceAddErrorRecords appends to the end and the posting
    /// thread takes from the front, so records reach the manager in arrival order.
    /// </summary>
    private readonly ArrayList _errorRecordsList = ArrayList.Synchronized(new ArrayList());
    private readonly Thread _threadErrorRecordPosting;
    /// <summary>
    /// Loop flag for the posting thread. It is set to true before the thread starts and cleared
    /// only by Dispose(true).
    /// </summary>
    private bool _runErrorRecordPostingThread;

    public Instrument(string instrumentName, InstrumentManager instrumentManager)
    {
      this.Info = new InstrumentInfo(instrumentName);
      _instrumentManager = instrumentManager;
      _runErrorRecordPostingThread = true;
      // The thread starts before the temp-file setup, so records are posted even if the setup
      // below throws. The catch below only logs, so in that case the list path stays null.
      _threadErrorRecordPosting = new Thread(this.RunErrorRecordPostingThread);
      _threadErrorRecordPosting.Start();

      // The temp files for SWV must be in the corresponding server folder
      // which has read and write permission
      try
      {
        // Example: an assembly in C:\Svc and a root of "Archive" give
        // C:\Svc\Archive\TempSequenceList. If SequenceArchiveRoot is an absolute path,
        // Path.Combine returns it and ignores the assembly folder.
        _tempSquenceListFilePath = Path.Combine(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), _instrumentManager.SequenceArchiveRoot), TempSquenceListFileName);

        if (string.IsNullOrEmpty(_tempSquenceListFilePath) == false)
        {
          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Instrument", "Temp sequence file list is at: " + _tempSquenceListFilePath);
        }

        // Deserialize returns null when the file is missing or could not be opened. Otherwise the
        // paths saved by an earlier instance are loaded, and CleanUpTempSequenceFiles then deletes
        // them and rewrites the file with whatever is left.
        ArrayList tempSquenceList = Deserialize(_tempSquenceListFilePath);
        if (tempSquenceList != null)
        {
          foreach (string tempSquence in tempSquenceList)
          {
            _tempSequenceFiles.Add(tempSquence);
          }
        }

        this.CleanUpTempSequenceFiles();
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Instrument", e.Message);
      }
    }

    /// <summary>
    /// The finalizer passes false, so it neither stops the posting thread nor disposes the devices;
    /// only an explicit Dispose does that.
    /// </summary>
    ~Instrument()
    {
      this.Dispose(false);
    }

    public string Name
    {
      get
      {
        return this.Info.Name;
      }
    }

    public InstrumentInfo Info { get; private set; }

    public DeviceExCollection Devices { get; private set; }

    /// <summary>
    /// Disposes any earlier collection and waits waitUntilReload milliseconds (zero or less means
    /// no wait). It then builds a new collection from Info and attaches the three event handlers to
    /// each non-null device. Returns true when at least one configured device name resolves. An
    /// exception is logged and gives false; Devices can then be null if the throw came before it
    /// was assigned.
    /// </summary>
    public bool LoadDevices(int waitUntilReload)
    {
      var successful = false;
      try
      {
        this.CleanupDevices();
        if (0 < waitUntilReload)
        {
          Thread.Sleep(waitUntilReload);
        }

        this.Devices = new DeviceExCollection(this.Info);

        // Example: Info lists three devices and only one resolves, so Any finds it and the result
        // is true. An empty DeviceInfo list gives false.
        successful = this.Info.DeviceInfo.Select(deviceInfo => this.Devices[deviceInfo.Name]).Any(device => device != null);

        foreach (DeviceEx device in this.Devices)
        {
          if (device != null)
          {
            // Barcodes and messages go straight to the manager on the raising thread; error
            // records are queued for the posting thread instead.
            device.OnGiveBarcode += this.OnDeviceGiveBarcode;
            device.OnSendMessage += this.OnDeviceSendMessage;
            device.OnAddErrorRecords += this.OnDeviceAddErrorRecords;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.LoadDevices()", e.Message);
      }

      return successful;
    }

    /// <summary>
    /// Devices is set to null after disposal, so a second call does nothing, and methods that index
    /// Devices throw until LoadDevices runs again.
    /// </summary>
    private void CleanupDevices()
    {
      if (this.Devices != null)
      {
        this.Devices.Dispose();
        this.Devices = null;
      }
    }

    /// <summary>
    /// Only the first listed device that exists and is an autosampler is asked; its result is
    /// returned at once and later names are never checked. If no name qualifies the result is true
    /// and the out fields keep the -1 / TrayShape.none placeholders. Setting fields of an out
    /// parameter before any assignment compiles only because AutoSamplerInfo is a struct. trayName
    /// is passed by ref, so that device may replace it.
    /// </summary>
    public bool GetAutoSamplerInfo(string[] deviceNames, string vial, ref string trayName, out AutoSamplerInfo autoSamplerInfo, out string failedDeviceName)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.GetAutoSamplerInfo", "Getting GetAutoSamplerInfo information");
      failedDeviceName = string.Empty;
      autoSamplerInfo.TrayIndex = -1;
      autoSamplerInfo.VialIndex = -1;
      autoSamplerInfo.VialsPerTrayX = -1;
      autoSamplerInfo.VialsPerTrayY = -1;
      autoSamplerInfo.TrayShape = TrayShape.none;
      foreach (var name in deviceNames)
      {
        var device = this.Devices[name];
        if ((device != null) && device.IsAutoSampler)
        {
          var successful = device.GetAutoSamplerInfo(vial, ref trayName, out autoSamplerInfo);

          if (successful == false)
          {
            failedDeviceName = name;
          }

          return successful;
        }
      }

      return true;
    }

    /// <summary>
    /// Uses the same first-autosampler rule. Example: for {"Pump","AS1","AS2"} with both AS names
    /// as autosamplers, only AS1 is asked. A list with no autosampler passes with an empty
    /// failedDeviceName.
    /// </summary>
    public bool ValidateVial(string[] deviceNames, string vial, string trayName, out string failedDeviceName)
    {
      failedDeviceName = string.Empty;
      foreach (var name in deviceNames)
      {
        var device = this.Devices[name];
        if ((device != null) && device.IsAutoSampler)
        {
          var successful = device.ValidateVial(vial, trayName, true);
          if (successful == false)
          {
            Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ValidateVial", "Vial validation failed, device:" + name + "vial:" + vial + ", tray:" + trayName);
            failedDeviceName = name;
          }

          return successful;
        }
      }

      return true;
    }

    /// <summary>
    /// Only the first autosampler is asked. refusalReasonText holds that device's reason, and stays
    /// empty when no autosampler is listed.
    /// </summary>
    public bool ValidateInjectionVolume(string[] deviceNames, double injectionVolume, string methodFileName, out string refusalReasonText, out string failedDeviceName)
    {
      refusalReasonText = string.Empty;
      failedDeviceName = string.Empty;
      foreach (var name in deviceNames)
      {
        var device = this.Devices[name];
        if ((device != null) && device.IsAutoSampler)
        {
          var successful = device.ValidateInjectionVolume(injectionVolume, methodFileName, out refusalReasonText);

          if (successful == false)
          {
            failedDeviceName = name;
          }

          return successful;
        }
      }

      return true;
    }

    /// <summary>
    /// failedDeviceNames stays null while every listed device succeeds. A name that does not
    /// resolve sets the result to false but is not added to the list, so the list can be non-null
    /// and empty. An exception ends the loop; it is logged and the result covers only the devices
    /// handled before it.
    /// </summary>
    public bool Initialize(List<string> deviceNames, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Initialize", "Initializing list of devices");
      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          // The order of the checks matters: a null device is never dereferenced, and Initialize
          // is only called on attached devices. A detached device counts as success without being
          // called.
          if ((device == null) || (device.IsDetached == false && device.Initialize() == false))
          {
            if (device != null)
            {
              Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Initialize", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} failed to initialize", device.Name));
            }

            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            if (device != null)
            {
              failedDeviceNames.Add(device.Name);
            }

            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Initialize", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Unlike the list overload, this calls Initialize on every device in the collection, detached
    /// ones included, and keeps going after a failure.
    /// </summary>
    public bool Initialize(out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Initialize", "Initializing all devices");
      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (DeviceEx device in this.Devices)
        {
          if ((device == null) || (device.Initialize() == false))
          {
            if (device != null)
            {
              Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Initialize", device.Name + " failed to initialize");
            }

            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            if (device != null)
            {
              failedDeviceNames.Add(device.Name);
            }

            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Initialize", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Checks names only through IndexOf, where -1 means absent. Unknown names are reported in
    /// failedDeviceNames; nothing is loaded or called on the devices.
    /// </summary>
    public bool IsValidDeviceList(string[] deviceNames, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.IsValidDeviceList", "Checking device list");
      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          if (this.Devices.IndexOf(name) == -1)
          {
            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            failedDeviceNames.Add(name);

            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.IsValidDeviceList", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Tries every name even after a failure, so when false is returned some devices may already be
    /// locked; nothing is unlocked here. An unknown name counts as failed.
    /// </summary>
    public bool Lock(string[] deviceNames, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Lock", "Locking devices");
      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if ((device == null) || (device.Lock() == false))
          {
            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            failedDeviceNames.Add(name);

            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Lock", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Mirrors Lock: every name is tried, and unknown names or a false Unlock are reported.
    /// </summary>
    public bool Unlock(string[] deviceNames, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.Unlock", "Unlocking devices");
      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if ((device == null) || (device.Unlock() == false))
          {
            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            failedDeviceNames.Add(name);

            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Unlock", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Asks the devices in list order and stops at the first one that reports a status other than
    /// NoData together with a non-empty code. Otherwise the values from the last device asked are
    /// returned. Example: A gives Error with an empty code and B gives NoData, so the result is
    /// NoData. With no resolvable names the result is NoData and an empty code.
    /// </summary>
    public BarcodeStatus ReadBarCode(string[] deviceNames, string vial, out string barCode)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ReadBarCode", "Reading bar code");
      var barcodeStatus = BarcodeStatus.NoData;
      barCode = string.Empty;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if (device != null)
          {
            barcodeStatus = device.ReadBarcode(vial, out barCode);
            if (barcodeStatus != BarcodeStatus.NoData && string.IsNullOrEmpty(barCode) == false)
            {
              break;
            }
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ReadBarCode", e.Message);
      }

      return barcodeStatus;
    }

    /// <summary>
    /// Each device is validated against its own sequence and method files, looked up by device name
    /// and used as they are, without copying. Names that do not resolve are skipped. Returns false
    /// and sets the failing name at the first device that reports missing storage, keeps refusing,
    /// or throws. Otherwise returns true.
    /// </summary>
    public bool ValidateMethod2(string[] deviceNames, Dictionary<string, string> sequenceFileNames, Dictionary<string, string> methodFileNames, int sampleRowNumber, out string failedDeviceName, out string refusalReason, out bool isStorageFound)
    {
      failedDeviceName = string.Empty;
      refusalReason = string.Empty;
      isStorageFound = true;
      try
      {
        foreach (var name in deviceNames)
        {
          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "enter, device = " + name);
          var device = this.Devices[name];
          if (device != null)
          {
            try
            {
              var tryValidateCount = 0;
              // A name missing from either dictionary throws here. The catch below logs it and
              // reports that device as failed, with the exception's text as the reason.
              var sequenceFileName = sequenceFileNames[name];
              var methodFileName = methodFileNames[name];
              // Retry loop. The limit test runs before the counter goes up, so a device that
              // always refuses is called 12 times (count 0 to 11), with eleven 10 ms sleeps
              // between calls, about 110 ms in total.
              while (true)
              {
                Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", String.Format(System.Globalization.CultureInfo.InvariantCulture, "seq, method files for {0} are {1}, {2}: ", name, sequenceFileName, methodFileName));
                var refusalReasonText = device.ValidateMethod2(name, sequenceFileName, methodFileName, sampleRowNumber, out isStorageFound);
                // Missing storage ends validation at once, with no retry and an empty reason,
                // whatever the refusal text says.
                if (!isStorageFound)
                {
                  Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", "Device " + name + " failed method validation with no IStorage found");
                  failedDeviceName = name;
                  refusalReason = string.Empty;

                  return false;
                }

                if (string.IsNullOrEmpty(refusalReasonText))
                {
                  break;
                }

                if (10 < tryValidateCount)
                {
                  Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", "Device " + name + " failed method validation with refusal=" + refusalReasonText);
                  failedDeviceName = name;
                  refusalReason = refusalReasonText;

                  return false;
                }

                Thread.Sleep(10);
                tryValidateCount++;
              }
            }
            catch (Exception e)
            {
              Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ValidateMethod2", e.Message);
              failedDeviceName = name;
              refusalReason = e.Message;

              return false;
            }
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ValidateMethod2", e.Message);
      }

      return true;
    }

    /// <summary>
    /// Validates each device against its own copies. The sequence is copied to that device's alias
    /// path when useAlias is true; otherwise it goes to a new GUID-named file in the same folder,
    /// e.g. C:\Seq\run.sld becomes C:\Seq\&lt;guid&gt;.sld. The method file always goes to a
    /// GUID-named file beside it. The copies are deleted after validation, and any that fail to
    /// delete are recorded for CleanUpTempSequenceFiles.
    /// </summary>
    public bool ValidateMethod2(bool useAlias, string[] deviceNames, string sequenceFileName, string methodFileName, int sampleRowNumber, out string failedDeviceName, out string refusalReason, out bool isStorageFound)
    {
      failedDeviceName = string.Empty;
      refusalReason = string.Empty;
      isStorageFound = true;
      try
      {
        foreach (var name in deviceNames)
        {
          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "enter, device = " + name);
          var sequenceFileToUse = useAlias ? this._sequenceFileAlias.GetAlias(name, sequenceFileName) : Path.Combine(Path.GetDirectoryName(sequenceFileName), Guid.NewGuid() + Path.GetExtension(sequenceFileName));
          var clonedSequenceFileName = sequenceFileToUse;
          var clonedMethodFileName = Path.Combine(Path.GetDirectoryName(methodFileName), Guid.NewGuid() + Path.GetExtension(methodFileName));
          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "start clone file process for device = " + name);
          // Up to 10 copy attempts 10 ms apart, stopping at the first success. Overwrite is true,
          // so an existing file at the alias path is replaced. The finally logs after every
          // attempt, whether it worked or not.
          for (int cnt = 0; cnt < 10; cnt++)
          {
            try
            {
              try
              {
                System.IO.File.Copy(sequenceFileName, clonedSequenceFileName, true);
                break;
              }
              catch (Exception)
              {
                Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", string.Format(System.Globalization.CultureInfo.InvariantCulture, "cannot copy {0} over {1} ", sequenceFileName, clonedSequenceFileName));
                Thread.Sleep(10);
              }
            }
            finally
            {
              Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "sequeunce file clone end for device: " + name);
            }
          }

          // Same 10-attempt retry for the method file.
          for (int cnt = 0; cnt < 10; cnt++)
          {
            try
            {
              try
              {
                System.IO.File.Copy(methodFileName, clonedMethodFileName, true);
                break;
              }
              catch (Exception)
              {
                Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", string.Format(System.Globalization.CultureInfo.InvariantCulture, "cannot copy {0} over {1} ", methodFileName, clonedMethodFileName));
                Thread.Sleep(10);
              }
            }
            finally
            {
              Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "method file clone end for device: " + name);
            }
          }

          // The copies are used only as a pair. If either is missing the device gets both
          // originals, so a copied sequence is never paired with an original method file.
          var cloned = File.Exists(clonedSequenceFileName) && File.Exists(clonedMethodFileName);
          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "Use clone ? " + cloned);

          var device = this.Devices[name];
          if (device != null)
          {
            try
            {
              var tryValidateCount = 0;

              while (true)
              {
                // Same retry rule as the dictionary overload: up to 12 calls with 10 ms pauses.
                // Missing storage fails at once.
                var refusalReasonText = device.ValidateMethod2(name, cloned ? clonedSequenceFileName : sequenceFileName, cloned ? clonedMethodFileName : methodFileName, sampleRowNumber, out isStorageFound);
                if (!isStorageFound)
                {
                  Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", "Device " + name + " failed method validation with no IStorage found");
                  failedDeviceName = name;
                  refusalReason = string.Empty;

                  return false;
                }

                if (string.IsNullOrEmpty(refusalReasonText))
                {
                  break;
                }

                if (10 < tryValidateCount)
                {
                  Tracing.WriteLine(Tracing.Severity.Warning, "Instrument.ValidateMethod2", "Device " + name + " failed method validation with refusal=" + refusalReasonText);
                  failedDeviceName = name;
                  refusalReason = refusalReasonText;

                  return false;
                }

                Thread.Sleep(10);
                tryValidateCount++;
              }
            }
            finally
            {
              // This finally runs after success, a refusal return or an exception, so the copies
              // are removed in each case, an alias-path copy included.
              try
              {
                if (!string.IsNullOrEmpty(clonedSequenceFileName) && File.Exists(clonedSequenceFileName))
                {
                  try
                  {
                    File.Delete(clonedSequenceFileName);
                    Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", string.Format(System.Globalization.CultureInfo.InvariantCulture, "delete sequence file clone: {0} of device: {1}", clonedSequenceFileName, name));
                  }
                  catch (Exception)
                  {
                    // A copy that is locked or otherwise undeletable is remembered so that
                    // CleanUpTempSequenceFiles can delete it later. The Contains check keeps the
                    // list free of duplicates.
                    if (this._tempSequenceFiles.Contains(clonedSequenceFileName) == false)
                    {
                      this._tempSequenceFiles.Add(clonedSequenceFileName);
                    }
                  }
                }

                if (!string.IsNullOrEmpty(clonedMethodFileName) && File.Exists(clonedMethodFileName))
                {
                  try
                  {
                    File.Delete(clonedMethodFileName);
                    Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", string.Format(System.Globalization.CultureInfo.InvariantCulture, "delete method file clone: {0} of device: {1}", clonedMethodFileName, name));
                  }
                  catch (Exception)
                  {
                    if (this._tempSequenceFiles.Contains(clonedMethodFileName) == false)
                    {
                      this._tempSequenceFiles.Add(clonedMethodFileName);
                    }
                  }
                }
              }
              catch (Exception e)
              {
                Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ValidateMethod2", e.Message);
              }

              Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ValidateMethod2", "return from ValidateMethod2 of device: " + name);
            }
          }
        }
      }
      catch (Exception e)
      {
        // A device whose validation throws fails it, with the exception's text as the reason.
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ValidateMethod2", e.Message);
        refusalReason = e.Message;

        return false;
      }

      return true;
    }

    /// <summary>
    /// Deletes each recorded path that still exists. Paths deleted now, or already gone, leave the
    /// list; paths whose delete throws stay for the next call. The finally then rewrites the saved
    /// list from what remains, so an empty list leaves an empty file.
    /// </summary>
    public void CleanUpTempSequenceFiles()
    {
      try
      {
        // try to delete file before obj dispose
        List<string> deletedFileNameList = new List<string>();
        if (0 < _tempSequenceFiles.Count)
        {
          foreach (string fileName in _tempSequenceFiles)
          {
            if (File.Exists(fileName))
            {
              try
              {
                File.Delete(fileName);
                deletedFileNameList.Add(fileName);
              }
              catch (Exception e)
              {
                Tracing.WriteLine(Tracing.Severity.Error, "Instrument.CleanUpTempSequenceFiles", e.Message);
              }
            }
            else
            {
              // A path that no longer exists counts as cleaned up and is dropped from the list.
              deletedFileNameList.Add(fileName);
            }
          }

          // Removal waits until after the enumeration, because changing an ArrayList while it is
          // being enumerated makes the enumerator throw InvalidOperationException.
          foreach (string fileName in deletedFileNameList)
          {
            _tempSequenceFiles.Remove(fileName);
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.CleanUpTempSequenceFiles", e.Message);
      }
      finally
      {
        try
        {
          // Runs in finally, so the saved file matches memory even if the loop threw. Serialize
          // logs its own I/O errors.
          Serialize(_tempSquenceListFilePath, _tempSequenceFiles);
        }
        catch (Exception e)
        {
          Tracing.WriteLine(Tracing.Severity.Error, "Instrument.CleanUpTempSequenceFiles", e.Message);
        }
      }
    }

    /// <summary>
    /// For each device in order: copies the sequence to that device's alias path and the method
    /// file to a GUID-named file beside it, then calls device.PrepareForRun. The copies are passed
    /// when both exist, otherwise the originals. Returns false with failedDeviceName at the first
    /// name that does not resolve or whose device keeps refusing; devices handled earlier stay
    /// prepared. An exception for one device is logged and the loop moves on, so true means the
    /// loop finished.
    /// </summary>
    public bool PrepareForRun(string[] deviceNames, string rawFileNameFull, string methodFileName, string sequenceFileName, int sampleIndex, string startDeviceName, string vial, double injectionVolume, RunOptions runFlags, out string failedDeviceName)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.PrepareForRun", "Preparing devices for run");
      failedDeviceName = null;
      var result = false;
      try
      {
        var sequenceFileToUse = string.Empty;
        var methodFileToUse = string.Empty;
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          // Exact, case-sensitive match. Example: with {"Pump","AS","Det"} and startDeviceName
          // "AS", AS gets Normal and Pump and Det get Subordinate.
          var startMode = (name == startDeviceName) ? StartMode.Normal : StartMode.Subordinate;
          try
          {
            sequenceFileToUse = this._sequenceFileAlias.GetAlias(name, sequenceFileName);
            methodFileToUse = Path.Combine(Path.GetDirectoryName(methodFileName), Guid.NewGuid() + Path.GetExtension(methodFileName));
            // Up to 200 attempts 100 ms apart, about 20 seconds, waiting for the source to become
            // copyable. While the source is missing, each attempt sleeps once after the log and
            // again when Copy throws, about 200 ms per attempt.
            for (int cnt = 0; cnt < 200; cnt++)
            {
              try
              {
                if (!System.IO.File.Exists(sequenceFileName))
                {
                  Tracing.WriteLine(Tracing.Severity.Error, "Instrument.PrepareForRun", string.Format(System.Globalization.CultureInfo.InvariantCulture, "original sequence file: {0} doesn't exist", sequenceFileName));
                  Thread.Sleep(100);
                }
                System.IO.File.Copy(sequenceFileName, sequenceFileToUse, true);
                break;
              }
              catch (Exception)
              {
                Thread.Sleep(100);
              }
            }

            // Same 200-attempt, 100 ms retry for the method copy.
            for (int cnt = 0; cnt < 200; cnt++)
            {
              try
              {
                System.IO.File.Copy(methodFileName, methodFileToUse, true);
                break;
              }
              catch (Exception)
              {
                Thread.Sleep(100);
              }
            }

            var clonedCopied = File.Exists(sequenceFileToUse) && File.Exists(methodFileToUse);

            // The copies are made before this check, so for an unknown name the finally below
            // still records the sequence copy and deletes the method copy.
            if (device == null)
            {
              failedDeviceName = name;
              return false;
            }

            // The first call plus up to five retries: cnt 0 to 4 sleep 100 ms, and a sixth false
            // (cnt 5) fails the device.
            for (int cnt = 0; device.PrepareForRun(rawFileNameFull, clonedCopied ? methodFileToUse : methodFileName, clonedCopied ? sequenceFileToUse : sequenceFileName, sampleIndex, startMode, vial, injectionVolume, runFlags) == false; cnt++)
            {
              if (cnt < 5)
              {
                Thread.Sleep(100);
              }
              else
              {
                Tracing.WriteLine(Tracing.Severity.Error, "Instrument.PrepareForRun", "sequence file = " + (clonedCopied ? sequenceFileToUse : sequenceFileName));
                failedDeviceName = name;
                return false;
              }
            }
          }
          catch (Exception e)
          {
            Tracing.WriteLine(Tracing.Severity.Error, "Instrument.PrepareForRun", e.Message);
          }
          finally
          {
            // The sequence copy is not deleted here. It is added to _tempSequenceFiles, so it
            // stays on disk after PrepareForRun returns until a later CleanUpTempSequenceFiles
            // removes it. The method copy is deleted right away.
            try
            {
              if (!string.IsNullOrEmpty(sequenceFileToUse) && File.Exists(sequenceFileToUse))
              {
                if (this._tempSequenceFiles.Contains(sequenceFileToUse) == false)
                {
                  this._tempSequenceFiles.Add(sequenceFileToUse);
                }
              }

              if (!string.IsNullOrEmpty(methodFileToUse) && File.Exists(methodFileToUse))
              {
                File.Delete(methodFileToUse);
              }
            }
            catch (Exception e)
            {
              Tracing.WriteLine(Tracing.Severity.Error, "Instrument.PrepareForRun", e.Message);
            }
          }
        }

        result = true;
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.PrepareForRun", e.Message);
      }

      return result;
    }
    /// <summary>
    /// Starts every listed device except startDeviceName and tries them all even after a failure.
    /// An unknown name or a false StartRun is reported.
    /// </summary>
    public bool StartRunSlaves(string[] deviceNames, string startDeviceName, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.StartRunSlaves", "Starting slave devices");

      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          if (name != startDeviceName)
          {
            var device = this.Devices[name];
            if ((device == null) || (device.StartRun() == false))
            {
              if (failedDeviceNames == null)
              {
                failedDeviceNames = new List<string>();
              }

              failedDeviceNames.Add(name);

              result = false;
            }
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.StartRunSlaves", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Unknown names are skipped. NotReady, Ready and Acquiring are accepted, and the first other
    /// status ends the loop with false. Example: Ready, Acquiring, then Fault leaves three entries
    /// in statuses, because each status is added before the check, and returns false. An empty or
    /// unresolvable list returns true. There is no catch here, so a repeated name makes
    /// Dictionary.Add throw to the caller.
    /// </summary>
    public bool CheckDevicesAreStopped(string[] deviceNames, out Dictionary<string, DeviceStatus> statuses)
    {
      var result = true;

      statuses = new Dictionary<string, DeviceStatus>();

      foreach (var name in deviceNames)
      {
        var device = this.Devices[name];
        if (device == null)
        {
          continue;
        }

        var deviceStatus = device.Status;

        Tracing.WriteLine(Tracing.Severity.Info, "Instrument.CheckDevicesAreStopped", string.Format("VI status pull from: {0} = {1}", device.Name, deviceStatus));

        if (device != null)
        {
          statuses.Add(name, deviceStatus);

          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.CheckDevicesAreStopped", "Call Status of device: " + name);
          result = (deviceStatus == DeviceStatus.NotReady) || (deviceStatus == DeviceStatus.Ready) || (deviceStatus == DeviceStatus.Acquiring);

          Tracing.WriteLine(Tracing.Severity.Info, "Instrument.CheckDevicesAreStopped", string.Format(System.Globalization.CultureInfo.InvariantCulture, "Return from Status of device {0}, status = {1}", name, deviceStatus));

          if (result == false)
          {
            Tracing.WriteLine(Tracing.Severity.Info, "Instrument.CheckDevicesAreStopped", "!areStopped");
            break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// A detached device counts as stopped without being called. An unknown name or a false StopRun
    /// is reported, and every name is tried.
    /// </summary>
    public bool StopRun(string[] deviceNames, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.StopRun", "Stopping devices");

      var result = true;
      failedDeviceNames = null;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if ((device == null) || (device.IsDetached == false && device.StopRun() == false))
          {
            if (failedDeviceNames == null)
            {
              failedDeviceNames = new List<string>();
            }

            failedDeviceNames.Add(name);
            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.StopRun", e.Message);
      }

      return result;
    }

    /// <summary>
    /// Unknown names are ignored. Returns true only if every resolved device reports
    /// InstrumentHasStopped for deviceType; all devices are asked even after one says false.
    /// </summary>
    public bool DeviceHasStopped(string[] deviceNames, DeviceType deviceType)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.DeviceHasStopped", "Instrument has stopped - " + deviceType);
      var result = true;
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if (device != null && device.InstrumentHasStopped(deviceType) == false)
          {
            result = false;
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.DeviceHasStopped(string, RunManager, FileRelocator)", e.Message);
      }

      return result;
    }

    /// <summary>
    /// A null or empty list returns true with failedDeviceNames null. Each device has its own try,
    /// so an exception for one is logged and the next still runs; the device that threw is not
    /// added to the failures. Devices that are unknown, detached, or in Corona or External status
    /// are rejected without ChangeOperatingMode being called.
    /// </summary>
    public bool ChangeOperatingMode(string[] deviceNames, DeviceOperatingMode operatingMode, out List<string> failedDeviceNames)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ChangeOperatingMode", "Changing device operating modes - " + operatingMode);
      var result = true;
      failedDeviceNames = null;
      if (deviceNames != null && deviceNames.Length > 0)
      {
        foreach (var name in deviceNames)
        {
          try
          {
            var device = this.Devices[name];
            // default(DeviceStatus) only feeds the log line for an unknown name; the null check
            // below short-circuits before the status matters.
            var deviceStatus = device != null ? device.Status : default(DeviceStatus);

            Tracing.WriteLine(Tracing.Severity.Info, "Instrument.ChangeOperatingMode", string.Format("VI status pull from: {0} = {1}", device != null ? device.Name : name, deviceStatus));

            if ((device == null) || device.IsDetached || (deviceStatus == DeviceStatus.Corona) || (deviceStatus == DeviceStatus.External) || (device.ChangeOperatingMode(operatingMode) == false))
            {
              if (failedDeviceNames == null)
              {
                failedDeviceNames = new List<string>();
              }

              failedDeviceNames.Add(name);
              result = false;
            }
          }
          catch (Exception e)
          {
            Tracing.WriteLine(Tracing.Severity.Error, "Instrument.ChangeOperatingMode", e.Message);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Sends the notification to resolved, attached devices and returns nothing. An exception is
    /// logged and skips the remaining devices.
    /// </summary>
    public void NotificationEvent(string[] deviceNames, DeviceNotify notify)
    {
      Tracing.WriteLine(Tracing.Severity.Info, "Instrument.NotificationEvent", "Notifying devices - " + notify);
      try
      {
        foreach (var name in deviceNames)
        {
          var device = this.Devices[name];
          if (device != null && device.IsDetached == false)
          {
            device.NotificationEvent(notify);
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.NotificationEvent", e.Message);
      }
    }

    public void Dispose()
    {
      GC.SuppressFinalize(this);
      this.Dispose(true);
    }

    /// <summary>
    /// Clearing the flag lets the posting thread leave its loop after its current pass. The thread
    /// is not joined, so a record being posted can still reach the manager after Dispose returns,
    /// and records still queued are never posted.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        this._runErrorRecordPostingThread = false;
        this.CleanupDevices();
      }
    }

    /// <summary>
    /// Polls every 10 ms and handles at most one record per pass, so at most about 100 records a
    /// second. The front item is removed only after processing. If ProcessErrorRecords throws,
    /// RemoveAt is skipped and the same item is tried again on the next pass.
    /// </summary>
    private void RunErrorRecordPostingThread()
    {
      while (_runErrorRecordPostingThread)
      {
        Thread.Sleep(10);
        if (0 < _errorRecordsList.Count)
        {
          try
          {
            AddErrorRecordsArgsEx args = this._errorRecordsList[0] as AddErrorRecordsArgsEx;
            // it can be null
            if (args != null)
            {
              this.ProcessErrorRecords(args.DeviceName, args.ErrorRecordsArgs);
            }

            // No other member removes from _errorRecordsList, so index 0 is still the item just
            // handled.
            this._errorRecordsList.RemoveAt(0);
          }
          catch (Exception e)
          {
            Tracing.WriteLine(Tracing.Severity.Error, "Instrument.RunErrorRecordPostingThread", e.Message);
          }
        }
      }
    }

    /// <summary>
    /// Reads one path per non-empty line and returns null when the file does not exist or cannot be
    /// opened. A read error after opening is logged, and the lines read so far are returned.
    /// </summary>
    private static ArrayList Deserialize(string tempSquenceListFile)
    {
      ArrayList tempSquenceList = null;
      if (System.IO.File.Exists(tempSquenceListFile))
      {
        try
        {
          using (var reader = new StreamReader(new FileStream(tempSquenceListFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
          {
            tempSquenceList = new ArrayList();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
              if (line.Length > 0)
              {
                tempSquenceList.Add(line);
              }
            }
          }
        }
        catch (Exception e)
        {
          Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Deserialize", e.Message);
        }
      }

      return tempSquenceList;
    }

    /// <summary>
    /// FileMode.Create truncates any existing file, so it holds exactly the current list.
    /// FileShare.None blocks other opens while writing. Each item is written through its ToString.
    /// </summary>
    private static void Serialize(string tempSquenceListFile, ArrayList list)
    {
      try
      {
        using (var writer = new StreamWriter(new FileStream(tempSquenceListFile, FileMode.Create, FileAccess.Write, FileShare.None)))
        {
          foreach (object item in list)
          {
            writer.WriteLine(item);
          }
        }
      }
      catch (Exception e)
      {
        Tracing.WriteLine(Tracing.Severity.Error, "Instrument.Serialize", e.Message);
      }
    }

    /// <summary>
    /// Runs on the thread that raised the event and only enqueues the record, so the handler
    /// returns without waiting on the manager. Any sender that is not a Device makes the cast
    /// throw.
    /// </summary>
    private void OnDeviceAddErrorRecords(object sender, AddErrorRecordsArgs arguments)
    {
      if ((sender != null) && (arguments != null))
      {
        var deviceName = ((Device)sender).Name;

        this._errorRecordsList.Add(new AddErrorRecordsArgsEx(deviceName, arguments));
        Tracing.WriteLine(Tracing.Severity.Info, "Instrument.OnDeviceAddErrorRecords", "Receive ErrorRecords from: " + deviceName);
      }
    }

    /// <summary>
    /// Called only from the posting thread.
    /// </summary>
    private void ProcessErrorRecords(string deviceName, AddErrorRecordsArgs arguments)
    {
      this._instrumentManager.AddErrorRecordsFromInstrument(deviceName, arguments.Records);
    }

    /// <summary>
    /// Unlike error records, barcodes reach the manager directly on the raising thread.
    /// </summary>
    private void OnDeviceGiveBarcode(object sender, GiveBarcodeArgs arguments)
    {
      if ((sender != null) && (arguments != null))
      {
        var deviceName = ((Device)sender).Name;
        this._instrumentManager.SetBarcodeFromInstrument(deviceName, arguments.Barcode, arguments.Flags);
      }
    }

    /// <summary>
    /// Forwards the message with Default severity and an empty final argument.
    /// </summary>
    private void OnDeviceSendMessage(object sender, SendMessageArgs arguments)
    {
      if ((sender != null) && (arguments != null))
      {
        var deviceName = ((Device)sender).Name;
        this._instrumentManager.SendMessageFromInstrument(deviceName, arguments.ErrorCode, arguments.Message, arguments.Flags, arguments.SequenceNumber, arguments.MessageTime, InstrumentMessageSeverityLevel.Default, "");
      }
    }

    // Nested Classes (1) 

    private class AddErrorRecordsArgsEx
    {
      /// <summary>
      /// Keeps the device name next to the arguments, because the posting thread has no sender to
      /// read the name from.
      /// </summary>
      private readonly AddErrorRecordsArgs _errorRecordsArgs;

      // Constructors (1) 
      public AddErrorRecordsArgsEx(string deviceName, AddErrorRecordsArgs errorRecordsArgs)
      {
        this.DeviceName = deviceName;
        this._errorRecordsArgs = errorRecordsArgs;
      }

      // Properties (2) 

      public string DeviceName { get; private set; }

      public AddErrorRecordsArgs ErrorRecordsArgs
      {
        get
        {
          return _errorRecordsArgs;
        }
      }
    }
  }
}
