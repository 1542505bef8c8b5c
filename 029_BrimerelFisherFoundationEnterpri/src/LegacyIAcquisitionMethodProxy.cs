/*
 * Carries one call of a fixed set of acquisition operations over an extension-message channel, as
 * a data contract holding the operation name, an XML-serialized argument, a serialized result and
 * an optional error triple. A caller records the request through RequestModule, and the Create
 * overload that takes a proxy serializes it into a VIExtensionMessage tagged with this class's
 * message GUID. The receiving side rebuilds the proxy with the other Create overload, reads the
 * request through ResponseModule, writes Result or ErrorMessage through the same helper, and sends
 * the proxy back the same way. The first side then reads the answer through ResultModule, whose
 * typed readers first check that the stored method name matches before they parse Result. All
 * three helpers hold the same proxy and read or write its private properties directly, so request,
 * response and result share one object on each side.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Authentication;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    /// <summary>
    /// Only the four members marked DataMember go over the wire; the helper properties are rebuilt
    /// locally on each side, and the static fields are shared within a process.
    /// </summary>
    [DataContractAttribute]
    internal class LegacyIAcquisitionMethodProxy
    {
        /// <summary>
        /// Marker that ResponseHelper.SetNoResult writes into Result and that
        /// ResultHelper.HasNoResult recognizes; it lets a reply say there is nothing to return
        /// while still passing the non-empty checks on Result.
        /// </summary>
        private const string NoResult = "LegacyIAcquisitionMethodProxyNoResult";
        /// <summary>
        /// Set once by the static constructor and compared against incoming messages in Create; it
        /// tags a VIExtensionMessage as carrying this class.
        /// </summary>
        protected static Guid _messageTypeId;

        /// <summary>
        /// Selected operation; each RequestHelper method sets it, and each ResultHelper reader
        /// refuses to decode unless it matches that reader's own operation.
        /// </summary>
        [DataMemberAttribute]
        LegacyIAcquisitionMethod MethodName { get; set; }

        /// <summary>
        /// XML produced by DataContractSerializationHelper.ToXml from the operation's input type;
        /// no RequestHelper method without input writes it.
        /// </summary>
        [DataMemberAttribute]
        string Argument { get; set; }

        /// <summary>
        /// Answer filled by ResponseHelper: a serialized response type, an object's serialized
        /// contract, an enum name, the NoResult marker or the single character '?'.
        /// </summary>
        [DataMemberAttribute]
        string Result { get; set; }

        /// <summary>
        /// When set, it holds three entries in the order source, message, stack trace, as written
        /// by SetExceptionMessage and read by index in ThrowExceptionMessage.
        /// </summary>
        [DataMemberAttribute]
        string[] ErrorMessage { get; set; }

        /// <summary>
        /// False while MethodName is still LegacyIAcquisitionMethod.None, so a receiver can tell a
        /// proxy with no request from a real one.
        /// </summary>
        public bool HasMethodName { get { return LegacyIAcquisitionMethod.None != MethodName; } }

        /// <summary>
        /// Null and empty both count as no argument, which is the state left by parameterless
        /// requests such as Pause or StartRun on a fresh proxy.
        /// </summary>
        public bool HasArgument { get { return !string.IsNullOrEmpty(Argument); } }

        /// <summary>
        /// True as soon as any non-empty Result has been written, including the NoResult marker and
        /// '?', because only null or empty is treated as unanswered.
        /// </summary>
        public bool RequireAnswer { get { return !string.IsNullOrEmpty(Result); } }

        /// <summary>
        /// The three helpers are not data members, so a deserialized proxy has them null until
        /// OnDeserialized calls Initialize.
        /// </summary>
        public RequestHelper RequestModule { get; set; }

        public ResponseHelper ResponseModule { get; set; }

        public ResultHelper ResultModule { get; set; }

        // Set up the module objects that encapsulate the propery collection
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Data-contract deserialization builds the object without running its constructor, so
            // without this callback a received proxy would have null helpers and every
            // ResponseModule or ResultModule call on it would throw NullReferenceException.
            Initialize();
        }

        // Initializes the module objects. 
        void Initialize()
        {
            // Each helper is created only when missing, so a second call to Initialize keeps
            // existing helpers and any helper assigned from outside through the public setters.
            if (null == ResponseModule)
            {
                // Every helper gets this same proxy, which is how a value written through one
                // helper becomes visible through the others.
                ResponseModule = new ResponseHelper(this);
            }
            if (null == RequestModule)
            {
                RequestModule = new RequestHelper(this);
            }
            if (null == ResultModule)
            {
                ResultModule = new ResultHelper(this);
            }
        }

        /// <summary>
        /// Locally created proxies get their helpers here; received proxies get them through
        /// OnDeserialized instead.
        /// </summary>
        public LegacyIAcquisitionMethodProxy()
        {
            Initialize();
        }

        static LegacyIAcquisitionMethodProxy()
        {
            // Fixed identifier both ends of the channel must share; changing it makes Create
            // return null for every message built with the old value.
            _messageTypeId = new Guid("DC06A88A-6E38-4bfc-B143-AD06D1C14A84");
        }

        /// <summary>
        /// Exposes the shared identifier so code that routes VIExtensionMessage objects can compare
        /// it against MessageType without building a proxy.
        /// </summary>
        public static Guid MessageType
        {
            get { return _messageTypeId; }
        }

        /// <summary>
        /// Builds the outgoing envelope: the proxy's data members become the XML message body, and
        /// MessageType tells the receiver which type the body holds.
        /// </summary>
        public static VIExtensionMessage Create(PeerType originator, ExchangeType exchangeType, LegacyIAcquisitionMethodProxy legacyIAcquisitionMethodProxy)
        {
            // The timestamp comes from DateTime.Now, so it is the sending machine's local time,
            // not UTC.
            return new VIExtensionMessage(DateTime.Now, originator, exchangeType, MessageType, DataContractSerializationHelper.ToXml(legacyIAcquisitionMethodProxy));
        }

        /// <summary>
        /// Returns null for a null message or one with a different MessageType, so a caller can
        /// offer every incoming message and skip the ones that are not proxies.
        /// </summary>
        public static LegacyIAcquisitionMethodProxy Create(VIExtensionMessage viExtensionMessage)
        {
            LegacyIAcquisitionMethodProxy legacyIAcquisitionMethodProxy;
            try
            {
                // This early return sits inside the try block but raises nothing, so the catch
                // below never turns a foreign message into an error.
                if (null == viExtensionMessage || _messageTypeId != viExtensionMessage.MessageType)
                {
                    return null;
                }
                // Deserialization also triggers OnDeserialized, so the returned proxy already has
                // its three helpers.
                legacyIAcquisitionMethodProxy = DataContractSerializationHelper.FromXml<LegacyIAcquisitionMethodProxy>(viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                // Any failure in the check or in deserialization is replaced by this plain
                // Exception, so the original exception type, message and stack are not passed on
                // to the caller.
                throw new Exception("VIExtensionMessage doesn't contain LegacyIAcquisitionMethodProxy");
            }
            return legacyIAcquisitionMethodProxy;
        }

        /// <summary>
        /// Client-side writer: each method records one request on the shared proxy by setting
        /// MethodName and, where the operation has input, Argument as XML of a matching input type.
        /// Nothing is sent here; the caller then hands the proxy to the static Create overload.
        /// </summary>
        public class RequestHelper
        {
            /// <summary>
            /// The proxy this helper writes into; it is fixed at construction and never replaced.
            /// </summary>
            private readonly LegacyIAcquisitionMethodProxy _legacyIAcquisitionMethodProxy;

            public RequestHelper(LegacyIAcquisitionMethodProxy legacyIAcquisitionMethodProxy)
            {
                _legacyIAcquisitionMethodProxy = legacyIAcquisitionMethodProxy;
            }

            /// <summary>
            /// No input is needed, so only MethodName changes and Argument keeps whatever it held
            /// before; on a fresh proxy that is null, and HasArgument stays false.
            /// </summary>
            public void GetSequenceQueue()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetSequenceQueue;
                // This trace records the method name at exit; the input-taking methods below trace
                // the serialized Argument instead, which puts the whole request XML into the
                // verbose log.
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetSequenceQueue", "exit: " + _legacyIAcquisitionMethodProxy.MethodName);
            }

            /// <summary>
            /// The sequence id is wrapped in its own input type so that the receiver can decode
            /// Argument with the type that matches GetSequenceStatus.
            /// </summary>
            public void GetSequenceStatus(Guid sequenceId)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetSequenceStatus;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionGetSequenceStatusInput(sequenceId));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetSequenceStatus", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            public void GetSequence(Guid sequenceId)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetSequence;
                // Same shape as GetSequenceStatus, but with LegacyIAcquisitionGetSequenceInput;
                // the two requests differ on the wire by MethodName and input type.
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionGetSequenceInput(sequenceId));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetSequence", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// Both ids travel together in one input object, in the order sequence then sample.
            /// </summary>
            public void GetSample(Guid sequenceId, Guid sampleId)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetSample;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionGetSampleInput(sequenceId, sampleId));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetSample", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// GetRunStateInfo and GetDeviceStatus take no input, so the receiver acts on
            /// MethodName alone.
            /// </summary>
            public void GetRunStateInfo()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetRunStateInfo;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetRunStateInfo", "exit");
            }

            public void GetDeviceStatus()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.GetDeviceStatus;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.GetDeviceStatus", "exit");
            }

            /// <summary>
            /// The three SetDeviceOperatingMode overloads are told apart on the wire only by
            /// MethodName: this one maps to SetDeviceOperatingModeAll, the DeviceType overload to
            /// SetDeviceOperatingModeByDeviceType and the string overload to
            /// SetDeviceOperatingModeByDeviceName, each with its own input type.
            /// </summary>
            public void SetDeviceOperatingMode(DeviceOperatingMode operatingMode)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.SetDeviceOperatingModeAll;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionSetDeviceOperatingModeInput(operatingMode));
                // The trace label adds an _All suffix so the log shows which overload ran, since
                // all three share one C# method name.
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.SetDeviceOperatingMode_All", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            public void SetDeviceOperatingMode(DeviceType deviceType, DeviceOperatingMode operatingMode)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceType;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionSetDeviceOperatingModeByTypeInput(deviceType, operatingMode));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.SetDeviceOperatingMode_ByDeviceType", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// Because this overload takes a string, a call with a device name and a mode resolves
            /// here rather than to the DeviceType overload.
            /// </summary>
            public void SetDeviceOperatingMode(string deviceName, DeviceOperatingMode operatingMode)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceName;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionSetDeviceOperatingModeByNameInput(deviceName, operatingMode));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.SetDeviceOperatingMode_ByDeviceName", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// IsPaused, Pause, Resume, StartRun and StopRun carry no Argument; the receiver acts
            /// on MethodName alone.
            /// </summary>
            public void IsPaused()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.IsPaused;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.IsPaused", "exit");
            }

            public void Pause()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.Pause;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.Pause", "exit");
            }

            public void Resume()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.Resume;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.Resume", "exit");
            }

            public void StartRun()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.StartRun;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.StartRun", "exit");
            }

            public void StopRun()
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.StopRun;
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.StopRun", "exit");
            }

            /// <summary>
            /// The sequence and the audit data are sent as their own serialized data-contract
            /// strings nested inside the input XML, together with the two flags.
            /// </summary>
            public void SubmitSequence(AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.SubmitSequence;
                // A null auditData is allowed and travels as a null stream, whereas sequence is
                // dereferenced without a check and must not be null.
                var auditDataStream = null == auditData ? null : auditData.SerializedWcfDataContract;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionSubmitSequenceInput(sequence.SerializedWcfDataContract, auditDataStream, isHighPriority, enforceUser));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.SubmitSequence", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            public void RemoveSequence(Guid sequenceId)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.RemoveSequence;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionRemoveSequenceInput(sequenceId));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.RemoveSequence", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// The index is passed through as given; no range check happens here, so negative or
            /// too-large values reach the receiver unchanged.
            /// </summary>
            public void InsertSample(Guid sequenceId, int index, AcquisitionSample acquisitionSample)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.InsertSample;
                // acquisitionSample must not be null, since its SerializedWcfDataContract is read
                // directly.
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionInsertSampleInput(sequenceId, index, acquisitionSample.SerializedWcfDataContract));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.InsertSample", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            public void RemoveSample(Guid sequenceId, Guid sampleId)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.RemoveSample;
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionRemoveSampleInput(sequenceId, sampleId));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.RemoveSample", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }

            /// <summary>
            /// sampleIds is copied into a List because the input type takes a list; duplicates and
            /// order are kept as given.
            /// </summary>
            public void RemoveSamples(Guid sequenceId, Guid[] sampleIds)
            {
                _legacyIAcquisitionMethodProxy.MethodName = LegacyIAcquisitionMethod.RemoveSamples;
                var sids = new List<Guid>();
                // A null array throws NullReferenceException here, unlike
                // ResponseHelper.GetSequenceQueue, which maps a null array to an empty list.
                foreach (var sampleId in sampleIds)
                {
                    sids.Add(sampleId);
                }
                _legacyIAcquisitionMethodProxy.Argument = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionRemoveSamplesInput(sequenceId, sids));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.RequestHelper.RemoveSamples", "exit: " + _legacyIAcquisitionMethodProxy.Argument);
            }
        }

        /// <summary>
        /// Receiver-side helper: MethodName and Argument expose the request, and the other methods
        /// write the answer into Result or ErrorMessage before the proxy is sent back.
        /// </summary>
        public class ResponseHelper
        {
            private readonly LegacyIAcquisitionMethodProxy _legacyIAcquisitionMethodProxy;

            public LegacyIAcquisitionMethod MethodName
            {
                // Returns None rather than throwing when the helper holds no proxy, so a
                // dispatcher switching on it sees None instead of a NullReferenceException.
                get { return null == _legacyIAcquisitionMethodProxy ? LegacyIAcquisitionMethod.None : _legacyIAcquisitionMethodProxy.MethodName; }
            }

            public string Argument
            {
                // Same fallback for Argument: an empty string without a proxy; with a proxy it may
                // still be null for parameterless requests.
                get { return null == _legacyIAcquisitionMethodProxy ? string.Empty : _legacyIAcquisitionMethodProxy.Argument; }
            }

            public ResponseHelper(LegacyIAcquisitionMethodProxy legacyIAcquisitionMethodProxy)
            {
                _legacyIAcquisitionMethodProxy = legacyIAcquisitionMethodProxy;
            }

            /// <summary>
            /// Writes the NoResult marker; ResultHelper's GetSequenceQueue and GetDeviceStatus then
            /// return an empty list, and GetSequence, GetSample and GetRunStateInfo return null.
            /// </summary>
            public void SetNoResult()
            {
                _legacyIAcquisitionMethodProxy.Result = NoResult;
            }

            /// <summary>
            /// Each DeviceStatusInfo is turned into a DataContractDeviceStatusInfo by going through
            /// its serialized contract, and the list is wrapped in
            /// LegacyIAcquisitionGetDeviceStatusResponse, the type ResultHelper.GetDeviceStatus
            /// reads back. A null array throws in the foreach; an empty array yields a response
            /// with an empty list.
            /// </summary>
            public void GetDeviceStatus(DeviceStatusInfo[] deviceStatusInfo)
            {
                var dataContractDeviceStatusInfos = new List<DataContractDeviceStatusInfo>();
                foreach (var deviceStatusInfoElement in deviceStatusInfo)
                {
                    dataContractDeviceStatusInfos.Add(DataContractDeviceStatusInfo.Create(deviceStatusInfoElement.SerializedWcfDataContract));
                }
                _legacyIAcquisitionMethodProxy.Result = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionGetDeviceStatusResponse(dataContractDeviceStatusInfos));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetDeviceStatus", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            public void GetRunStateInfo(RunStateInfo runStateInfo)
            {
                // A null runStateInfo leaves Result unchanged; on a proxy with no earlier Result
                // the reader then throws 'result not available', whereas after SetNoResult it
                // returns null.
                if (null != runStateInfo)
                {
                    _legacyIAcquisitionMethodProxy.Result = runStateInfo.SerializedWcfDataContract;
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetRunStateInfo", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            /// <summary>
            /// Same null rule as GetRunStateInfo: a null sample writes nothing and leaves Result as
            /// it was.
            /// </summary>
            public void GetSample(AcquisitionSample sample)
            {
                if (null != sample)
                {
                    _legacyIAcquisitionMethodProxy.Result = sample.SerializedWcfDataContract;
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetSample", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            /// <summary>
            /// A null array is treated as no ids, so the reply always holds a serialized list,
            /// empty in that case, rather than leaving Result unset.
            /// </summary>
            public void GetSequenceQueue(Guid[] sequenceIds)
            {
                var sids = new List<Guid>();
                if (null != sequenceIds)
                {
                    foreach (var sid in sequenceIds)
                    {
                        sids.Add(sid);
                    }
                }
                _legacyIAcquisitionMethodProxy.Result = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionGetSequenceQueueResponse(sids));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetSequenceQueue", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            public void GetSequenceStatus(SequenceStatus status)
            {
                // Stores the enum's name, which ResultHelper.GetSequenceStatus turns back with
                // Enum.Parse; a value not defined in the enum becomes its number as text, which
                // Enum.Parse also accepts.
                _legacyIAcquisitionMethodProxy.Result = status.ToString();
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetSequenceStatus", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            public void GetSequence(AcquisitionSequence sequence)
            {
                // A null sequence writes nothing, leaving Result as it was.
                if (null != sequence)
                {
                    _legacyIAcquisitionMethodProxy.Result = sequence.SerializedWcfDataContract;
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.GetSequence", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }

            public void SetExceptionMessage(string source, string errorMessage, string stackTrace)
            {
                // The order source, message, stack trace is fixed because ThrowExceptionMessage
                // reads entries 0, 1 and 2; Result is not changed here.
                _legacyIAcquisitionMethodProxy.ErrorMessage = new string[] { source, errorMessage, stackTrace };
            }

            public void SetUnknown()
            {
                // Writes '?' as Result; that passes the non-empty checks in ResultHelper, so the
                // outcome depends on each reader's parser, and GetSequenceStatus, for one, throws
                // ArgumentException from Enum.Parse.
                _legacyIAcquisitionMethodProxy.Result = "?";
            }

            public void SetTrueFalse(bool isTrue)
            {
                // Wraps the flag in LegacyIAcquisitionTrueFalseResponse, the type decoded by
                // IsPaused, StartRun, StopRun, SubmitSequence, RemoveSequence, InsertSample,
                // RemoveSample and RemoveSamples in ResultHelper.
                _legacyIAcquisitionMethodProxy.Result = DataContractSerializationHelper.ToXml(new LegacyIAcquisitionTrueFalseResponse(isTrue));
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "LegacyIAcquisitionMethodProxy.ResponseHelper.SetTrueFalse", "exit: " + _legacyIAcquisitionMethodProxy.Result);
            }
        }

        /// <summary>
        /// Client-side reader of a returned proxy: most methods first rethrow a carried error, then
        /// check that MethodName is the one they decode and that a Result exists, and only then
        /// parse Result into a typed value.
        /// </summary>
        public class ResultHelper
        {
            private readonly LegacyIAcquisitionMethodProxy _legacyIAcquisitionMethodProxy;

            /// <summary>
            /// Turns a carried error triple back into an exception on the caller's side. With
            /// ErrorMessage {"Acq", "busy", "at X"} it throws an Exception whose Message is "busy"
            /// and whose Source is "Acq: at X"; the remote exception's type is not kept, so callers
            /// can only catch Exception.
            /// </summary>
            public void ThrowExceptionMessage()
            {
                // No recorded error means the call returns normally and the reader goes on to its
                // own checks.
                if (null == _legacyIAcquisitionMethodProxy.ErrorMessage)
                {
                    return;
                }
                Exception e = new Exception(_legacyIAcquisitionMethodProxy.ErrorMessage[1])
                {
                    Source = _legacyIAcquisitionMethodProxy.ErrorMessage[0] + ": " + _legacyIAcquisitionMethodProxy.ErrorMessage[2]
                };
                throw e;
            }

            public ResultHelper(LegacyIAcquisitionMethodProxy legacyIAcquisitionMethodProxy)
            {
                _legacyIAcquisitionMethodProxy = legacyIAcquisitionMethodProxy;
            }

            /// <summary>
            /// CompareTo returns 0 only when Result matches the marker. It is called on Result
            /// itself, so Result must not be null, and every caller checks for null first.
            /// </summary>
            private bool HasNoResult()
            {
                return (0 == _legacyIAcquisitionMethodProxy.Result.CompareTo(NoResult)) ? true : false;
            }

            /// <summary>
            /// Reads the id list written by ResponseHelper.GetSequenceQueue. Unlike most readers
            /// here it does not call ThrowExceptionMessage, so a carried ErrorMessage is not raised
            /// by this method.
            /// </summary>
            public List<Guid> GetSequenceQueue()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequenceQueue", "enter");
                List<Guid> sequenceIds = null;
                // The method-name check runs before the Result check, so a proxy answered for
                // another operation fails with 'wrong result type' even when Result is empty.
                if (LegacyIAcquisitionMethod.GetSequenceQueue != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (string.IsNullOrEmpty(_legacyIAcquisitionMethodProxy.Result))
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequenceQueue", "input: " + _legacyIAcquisitionMethodProxy.Result);
                // The NoResult marker yields an empty list, while a deserialized response of null
                // yields null, so callers can get either.
                if (HasNoResult())
                {
                    return new List<Guid>();
                }
                var sequenceQueueResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSequenceQueueResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != sequenceQueueResponse)
                {
                    sequenceIds = sequenceQueueResponse.SequenceIds;
                }
                return sequenceIds;
            }

            /// <summary>
            /// Also skips ThrowExceptionMessage and never consults HasNoResult, so the NoResult
            /// marker or '?' reaches Enum.Parse.
            /// </summary>
            public SequenceStatus GetSequenceStatus()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequenceStatus", "enter");
                if (LegacyIAcquisitionMethod.GetSequenceStatus != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (string.IsNullOrEmpty(_legacyIAcquisitionMethodProxy.Result))
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequenceStatus", "input: " + _legacyIAcquisitionMethodProxy.Result);
                // Enum.Parse here is case-sensitive and throws ArgumentException for any text that
                // is neither a SequenceStatus name nor a number.
                var sequenceStatus = (SequenceStatus)Enum.Parse(typeof(SequenceStatus), _legacyIAcquisitionMethodProxy.Result);
                return sequenceStatus;
            }

            /// <summary>
            /// Check order: carried error first, then method name, then presence of Result, then
            /// the NoResult marker; the first failing step stops the call, so an error reply raises
            /// its own message even when MethodName is wrong.
            /// </summary>
            public AcquisitionSequence GetSequence()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequence", "enter");
                ThrowExceptionMessage();
                if (LegacyIAcquisitionMethod.GetSequence != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (string.IsNullOrEmpty(_legacyIAcquisitionMethodProxy.Result))
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSequence", "input: " + _legacyIAcquisitionMethodProxy.Result);
                // The marker becomes null rather than an exception; any other text goes to
                // AcquisitionSequence.Create to rebuild the object from its serialized contract.
                if (!HasNoResult())
                {
                    return AcquisitionSequence.Create(_legacyIAcquisitionMethodProxy.Result);
                }
                return null;
            }

            /// <summary>
            /// Same check order as GetSequence; Result holds the sample's serialized contract
            /// written by ResponseHelper.GetSample.
            /// </summary>
            public AcquisitionSample GetSample()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSample", "enter");
                ThrowExceptionMessage();
                if (LegacyIAcquisitionMethod.GetSample != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (string.IsNullOrEmpty(_legacyIAcquisitionMethodProxy.Result))
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetSample", "input: " + _legacyIAcquisitionMethodProxy.Result);
                if (!HasNoResult())
                {
                    return AcquisitionSample.Create(_legacyIAcquisitionMethodProxy.Result);
                }
                return null;
            }

            /// <summary>
            /// Same pattern; a reply built with a null runStateInfo and no SetNoResult call leaves
            /// Result empty on a fresh proxy and ends in 'result not available'.
            /// </summary>
            public RunStateInfo GetRunStateInfo()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetRunStateInfo", "enter");
                ThrowExceptionMessage();
                if (LegacyIAcquisitionMethod.GetRunStateInfo != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (string.IsNullOrEmpty(_legacyIAcquisitionMethodProxy.Result))
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetRunStateInfo", "input: " + _legacyIAcquisitionMethodProxy.Result);
                if (!HasNoResult())
                {
                    return RunStateInfo.Create(_legacyIAcquisitionMethodProxy.Result);
                }
                return null;
            }

            /// <summary>
            /// Returns snapshots rather than the wire types: each DataContractDeviceStatusInfo has
            /// its six fields copied into a new DeviceStatusSnapshot.
            /// </summary>
            public List<DeviceStatusSnapshot> GetDeviceStatus()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetDeviceStatus", "enter");
                ThrowExceptionMessage();
                if (LegacyIAcquisitionMethod.GetDeviceStatus != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                // Only null is rejected here; an empty string goes on to HasNoResult and
                // deserialization, unlike the IsNullOrEmpty checks in the readers above.
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetDeviceStatus", "input: " + _legacyIAcquisitionMethodProxy.Result);
                // The NoResult marker gives an empty list, the same value a reply with an empty
                // device array produces, so the two cases look alike to the caller.
                if (HasNoResult())
                {
                    return new List<DeviceStatusSnapshot>();
                }
                var getDeviceStatusResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetDeviceStatusResponse>(_legacyIAcquisitionMethodProxy.Result);
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.GetDeviceStatus", "getDeviceStatusResponse is not null");
                var deviceStatusSnapshots = new List<DeviceStatusSnapshot>();
                // Snapshots come out in the order of DeviceStatusInfos in the response, which
                // follows the order of the array given to ResponseHelper.GetDeviceStatus.
                foreach (var deviceStatusInfo in getDeviceStatusResponse.DeviceStatusInfos)
                {
                    deviceStatusSnapshots.Add(new DeviceStatusSnapshot(deviceStatusInfo.Name, deviceStatusInfo.DeviceType, deviceStatusInfo.Description, deviceStatusInfo.Status, deviceStatusInfo.IsError, deviceStatusInfo.IsDetached));
                }
                return deviceStatusSnapshots;
            }

            /// <summary>
            /// Starts from false and returns true only when the decoded
            /// LegacyIAcquisitionTrueFalseResponse says so; no NoResult check is made, so Result
            /// goes straight to deserialization.
            /// </summary>
            public bool IsPaused()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.IsPaused", "enter");
                ThrowExceptionMessage();
                var isPaused = false;
                if (LegacyIAcquisitionMethod.IsPaused != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.IsPaused", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var isPausedResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != isPausedResponse)
                {
                    isPaused = isPausedResponse.IsTrue;
                }
                return isPaused;
            }

            /// <summary>
            /// Same bool pattern as IsPaused; the false default also covers a response that
            /// deserializes to null.
            /// </summary>
            public bool StartRun()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.StartRun", "enter");
                ThrowExceptionMessage();
                var startRunSucceeded = false;
                if (LegacyIAcquisitionMethod.StartRun != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.StartRun", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var startRunResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != startRunResponse)
                {
                    startRunSucceeded = startRunResponse.IsTrue;
                }
                return startRunSucceeded;
            }

            /// <summary>
            /// Same bool pattern; false comes back both for a reported false and for a null
            /// response object.
            /// </summary>
            public bool StopRun()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.StopRun", "enter");
                ThrowExceptionMessage();
                var stopRunSucceeded = false;
                if (LegacyIAcquisitionMethod.StopRun != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.StopRun", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var stopRunResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != stopRunResponse)
                {
                    stopRunSucceeded = stopRunResponse.IsTrue;
                }
                return stopRunSucceeded;
            }

            /// <summary>
            /// Decodes the flag written by ResponseHelper.SetTrueFalse for a SubmitSequence
            /// request; a reported false and a null response both give false.
            /// </summary>
            public bool SubmitSequence()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.SubmitSequence", "enter");
                ThrowExceptionMessage();
                var submitSequenceSucceeded = false;
                if (LegacyIAcquisitionMethod.SubmitSequence != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.SubmitSequence", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var submitSequenceResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != submitSequenceResponse)
                {
                    submitSequenceSucceeded = submitSequenceResponse.IsTrue;
                }
                return submitSequenceSucceeded;
            }

            /// <summary>
            /// Same pattern, bound to RemoveSequence; a proxy answered for any other operation
            /// throws 'wrong result type' after any carried error is raised.
            /// </summary>
            public bool RemoveSequence()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSequence", "enter");
                ThrowExceptionMessage();
                var removeSequenceSucceeded = false;
                if (LegacyIAcquisitionMethod.RemoveSequence != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSequence", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var removeSequenceResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != removeSequenceResponse)
                {
                    removeSequenceSucceeded = removeSequenceResponse.IsTrue;
                }
                return removeSequenceSucceeded;
            }

            /// <summary>
            /// Same pattern, bound to InsertSample; the index sent in the request plays no part in
            /// reading the answer.
            /// </summary>
            public bool InsertSample()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.InsertSample", "enter");
                ThrowExceptionMessage();
                var insertSampleSucceeded = false;
                if (LegacyIAcquisitionMethod.InsertSample != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.InsertSample", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var insertSampleResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != insertSampleResponse)
                {
                    insertSampleSucceeded = insertSampleResponse.IsTrue;
                }
                return insertSampleSucceeded;
            }

            /// <summary>
            /// Same pattern, bound to RemoveSample; its single-sample request is distinct from
            /// RemoveSamples by MethodName only.
            /// </summary>
            public bool RemoveSample()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSample", "enter");
                ThrowExceptionMessage();
                var removeSampleSucceeded = false;
                if (LegacyIAcquisitionMethod.RemoveSample != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSample", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var removeSampleResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != removeSampleResponse)
                {
                    removeSampleSucceeded = removeSampleResponse.IsTrue;
                }
                return removeSampleSucceeded;
            }

            /// <summary>
            /// Same pattern, bound to RemoveSamples; one flag answers for the whole id list, so the
            /// result says nothing about individual samples.
            /// </summary>
            public bool RemoveSamples()
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSamples", "enter");
                ThrowExceptionMessage();
                var removeSamplesSucceeded = false;
                if (LegacyIAcquisitionMethod.RemoveSamples != _legacyIAcquisitionMethodProxy.MethodName)
                {
                    throw new ArgumentException("wrong result type");
                }
                if (null == _legacyIAcquisitionMethodProxy.Result)
                {
                    throw new ArgumentException("result not available");
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "ResultHelper.RemoveSamples", "input: " + _legacyIAcquisitionMethodProxy.Result);
                var removeSamplesResponse = DataContractSerializationHelper.FromXml<LegacyIAcquisitionTrueFalseResponse>(_legacyIAcquisitionMethodProxy.Result);
                if (null != removeSamplesResponse)
                {
                    removeSamplesSucceeded = removeSamplesResponse.IsTrue;
                }
                return removeSamplesSucceeded;
            }
        }
    }
}
