using System;
using System.IO;
using System.ServiceModel;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// The mux service the acquisition service hosts: each call of a mux VI is handed to the
    /// instrument manager through its accessor, and the caller's callback gets the instrument
    /// manager's notifications.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MuxService : IMux
    {
        private readonly InstrumentManagerAccessor _accessor;

        public MuxService(InstrumentManagerAccessor accessor)
        {
            _accessor = accessor;
        }

        public static string Uri
        {
            get { return MuxClient.Uri; }
        }

        public static string PipeName
        {
            get { return MuxClient.PipeName; }
        }

        public void SubmitSample(Guid sequenceId, Guid sampleId)
        {
            Call(MuxErrorCategory.MuxServiceSubmitSample, MuxMethod.SubmitSample, true, sequenceId, sampleId);
        }

        public bool DeleteSamples(Guid sequenceId, Guid[] sampleIds)
        {
            return Call(MuxErrorCategory.MuxServiceDeleteSamples, MuxMethod.DeleteSamples, true, sequenceId, sampleIds);
        }

        /// <summary>
        /// The samples of a sample set file (written by the VI), which is then deleted.
        /// </summary>
        public bool DeleteSamplesBySpecifier(string specifierPath)
        {
            var sampleSet = ObjectPersistHelper.FileToObject(specifierPath) as SampleSet;
            if (sampleSet == null)
            {
                return false;
            }
            File.Delete(specifierPath);
            return DeleteSamples(sampleSet.SequenceId, sampleSet.SampleIds);
        }

        public bool DeleteSequences(Guid[] sequenceIds)
        {
            return Call(MuxErrorCategory.MuxServiceDeleteSequences, MuxMethod.DeleteSequences, true, sequenceIds);
        }

        public bool StopSampleRun(Guid sampleId)
        {
            return Call(MuxErrorCategory.MuxServiceStopSampleRun, MuxMethod.StopSampleRun, true, sampleId);
        }

        /// <summary>
        /// Start, stop, pause and resume have no answer: true once handed on.
        /// </summary>
        public bool StopRun()
        {
            return !Call(MuxErrorCategory.MuxServiceStopRun, MuxMethod.StopRun, false);
        }

        public bool StartRun()
        {
            return !Call(MuxErrorCategory.MuxServiceStartRun, MuxMethod.StartRun, false);
        }

        public bool Pause()
        {
            return !Call(MuxErrorCategory.MuxServicePause, MuxMethod.PauseRun, false);
        }

        public bool Resume()
        {
            return !Call(MuxErrorCategory.MuxServiceResume, MuxMethod.ResumeRun, false);
        }

        public bool IsStillAlive()
        {
            return true;
        }

        private bool Call(MuxErrorCategory errorCategory, MuxMethod method, bool requireReturnValue, params object[] parameters)
        {
            try
            {
                return _accessor.Request(OperationContext.Current.GetCallbackChannel<IMuxCallback>(), method, requireReturnValue, parameters);
            }
            catch (Exception e)
            {
                throw new FaultException<MuxFault>(MuxFault.Construct(errorCategory, e));
            }
        }
    }
}
