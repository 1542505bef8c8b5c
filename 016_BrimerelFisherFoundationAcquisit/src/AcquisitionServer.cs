/*
 * Exposes acquisition control as a remoting object and passes every request straight to the
 * RunManager given at construction, which holds all instrument, queue and device state. Queries,
 * device modes, pause and resume, run start and stop, and queue edits are single forwarded calls
 * with unchanged arguments. Only SubmitSequence and InsertSample add work: they capture the
 * caller's Windows identity and pass it along, and SubmitSequence can first initialize an
 * extension. Because the lifetime service returns null, the remoting lease never expires, so one
 * instance can serve clients for as long as it stays registered.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Extensions;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// Every IAcquisition member is implemented explicitly, so callers reach them only through an
    /// IAcquisition reference, such as a remoting proxy, and not through the class type.
    /// </summary>
    internal class AcquisitionServer : MarshalByRefObject, IAcquisition
    {
        /// <summary>
        /// This is the only field. Thread safety and validation of instrument names and IDs rest
        /// with the manager, since the server passes values through unchecked.
        /// </summary>
        private readonly RunManager _manager;

        internal AcquisitionServer(RunManager manager)
        {
            _manager = manager;
        }

        string IAcquisition.ServerName
        {
            get
            {
                // Returns the name of the host running this server, not the client's machine.
                return Environment.MachineName;
            }
        }

        void IAcquisition.RegisterMonitor(IMonitor monitor)
        {
            _manager.RegisterMonitor(monitor);
        }

        void IAcquisition.UnregisterMonitor(IMonitor monitor)
        {
            _manager.UnregisterMonitor(monitor);
        }

        /// <summary>
        /// As a one-way remoting call, the client does not wait for the reload to finish, and
        /// exceptions thrown during the reload are not returned to it.
        /// </summary>
        [OneWay]
        void IAcquisition.ReloadInstruments()
        {
            _manager.ReloadInstruments();
        }

        string[] IAcquisition.GetInstrumentNames()
        {
            return _manager.GetInstrumentNames();
        }

        string IAcquisition.DefaultInstrumentName
        {
            get { return _manager.DefaultInstrumentName; }
        }

        InstrumentInfo IAcquisition.GetInstrumentInfo(string instrumentName)
        {
            return _manager.GetInstrumentInfo(instrumentName);
        }

        Guid[] IAcquisition.GetSequenceQueue(string instrumentName)
        {
            // The interface calls this a queue, but the manager's method is named GetSequenceList.
            // Only the ordered Guids are returned, not the sequences themselves.
            return _manager.GetSequenceList(instrumentName);
        }

        SequenceStatus IAcquisition.GetSequenceStatus(string instrumentName, Guid sequenceId)
        {
            return _manager.GetSequenceStatus(instrumentName, sequenceId);
        }

        AcquisitionSequence IAcquisition.GetSequence(string instrumentName, Guid sequenceId)
        {
            return _manager.GetSequence(instrumentName, sequenceId);
        }

        AcquisitionSample IAcquisition.GetSample(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            return _manager.GetSample(instrumentName, sequenceId, sampleId);
        }

        RunStateInfo IAcquisition.GetRunStateInfo(string instrumentName)
        {
            return _manager.GetRunStateInfo(instrumentName);
        }

        DeviceStatusInfo[] IAcquisition.GetDeviceStatus(string instrumentName)
        {
            return _manager.GetDeviceStatus(instrumentName);
        }

        void IAcquisition.SetDeviceOperatingMode(string instrumentName, DeviceOperatingMode operatingMode)
        {
            _manager.SetDeviceOperatingMode(instrumentName, operatingMode);
        }

        void IAcquisition.SetDeviceOperatingMode(string instrumentName, DeviceType deviceType, DeviceOperatingMode operatingMode)
        {
            _manager.SetDeviceOperatingMode(instrumentName, deviceType, operatingMode);
        }

        void IAcquisition.SetDeviceOperatingMode(string instrumentName, string deviceName, DeviceOperatingMode operatingMode)
        {
            _manager.SetDeviceOperatingMode(instrumentName, deviceName, operatingMode);
        }

        void IAcquisition.Request(VIExtensionMessage message)
        {
            _manager.Request(message);
        }

        void IAcquisition.Pause(string instrumentName)
        {
            _manager.Pause(instrumentName);
        }

        void IAcquisition.Resume(string instrumentName)
        {
            _manager.Resume(instrumentName);
        }

        bool IAcquisition.IsPaused(string instrumentName)
        {
            return _manager.IsPaused(instrumentName);
        }

        bool IAcquisition.StartRun(string instrumentName)
        {
            return _manager.StartRun(instrumentName);
        }

        bool IAcquisition.StopRun(string instrumentName)
        {
            return _manager.StopRun(instrumentName);
        }

        bool IAcquisition.SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool hasPriority, bool enforceUser, CfrAuditData auditData)
        {
            // Forwards with a null extension, so the extension initialization step in the full
            // overload is skipped.
            return ((IAcquisition)this).SubmitSequence(instrumentName, sequence, hasPriority, enforceUser, auditData, null);
        }

        bool IAcquisition.SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool hasPriority, bool enforceUser, CfrAuditData auditData, IExtension extension)
        {
            // With TurnoffImpersonation set, the process identity is used. Otherwise
            // GetCurrent(true) returns the thread's impersonated identity, or null if the thread
            // is not impersonating, and the manager then receives null.
            var winIdentity = ConfigInfo.TurnoffImpersonation ? WindowsIdentity.GetCurrent() : WindowsIdentity.GetCurrent(true);

            if (extension != null)
            {
                try
                {
                    // The extension gets the caller's identity and this server, so it can call
                    // back through IAcquisition.
                    extension.Initialize(winIdentity, this);
                }
                catch (Exception ex)
                {
                    // An initialization failure is only traced. Submission continues, and the same
                    // extension object is still handed to the manager.
                    Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionServer.IAcquisition.SubmitSequence", ex.Message);
                }
            }

            // Starts the sample translation index at 1 for the manager, which takes it by
            // reference. Any value the manager writes back is not used here.
            var translateSampleIndex = 1;

            return _manager.SubmitSequence(ref translateSampleIndex, instrumentName, winIdentity, enforceUser, sequence, hasPriority, auditData, extension);
        }

        bool IAcquisition.RemoveSequence(string instrumentName, Guid sequenceId)
        {
            return _manager.RemoveSequence(instrumentName, sequenceId);
        }

        bool IAcquisition.InsertSample(string instrumentName, Guid sequenceId, int sampleIndex, AcquisitionSample sample)
        {
            // Uses the same identity rule as SubmitSequence, so a non-impersonating thread yields
            // null unless TurnoffImpersonation is set.
            var winIdentity = ConfigInfo.TurnoffImpersonation ? WindowsIdentity.GetCurrent() : WindowsIdentity.GetCurrent(true);

            return _manager.InsertSample(instrumentName, winIdentity, sequenceId, sampleIndex, sample);
        }

        bool IAcquisition.RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            return _manager.RemoveSample(instrumentName, sequenceId, sampleId);
        }

        bool IAcquisition.RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds)
        {
            return _manager.RemoveSamples(instrumentName, sequenceId, sampleIds);
        }

        void IAcquisition.ExecuteRegAppID(string appID)
        {
            _manager.ExecuteRegAppID(appID);
        }

        void IAcquisition.AddAssemblyResolvePaths(string[] paths)
        {
            _manager.AddAssemblyResolvePaths(paths);
        }

        void IAcquisition.RemoveAssemblyResolvePaths(string[] paths)
        {
            _manager.RemoveAssemblyResolvePaths(paths);
        }

        /// <summary>
        /// The LinkDemand requires the immediate caller to hold Infrastructure permission.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override Object InitializeLifetimeService()
        {
            //We don't want the object to expire, so we are returning null for the life time which is infinity..
            return null;
        }
    }
}
