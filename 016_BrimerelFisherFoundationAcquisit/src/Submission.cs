/*
 * Represents one acquisition request: a sequence of samples with the submitting user, priority
 * flag, audit data, extension, and row and method-file maps. The first constructor draws a
 * persistent id from configuration, incrementing it and writing it back on each call. The second
 * constructor reuses an id that is already known. CloneSubmissionFromSample builds a single-sample
 * submission that shares this id. The status queries read sample states from the sequence to
 * decide whether acquisition is finished.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class Submission
    {
        public Submission(
            AcquisitionSequence sequence,
            UserId user,
            bool enforceUser,
            bool hasPriority,
            CfrAuditData auditData,
            IExtension extension,
            Dictionary<Guid,int> sampleToRowMap,
            Dictionary<string, string> methodFileMap)
        {
            // Each construction through this overload uses up a new id from the configuration
            // store.
            SubmissionId = GetAndIncrementSubmissionId();
            User = user;
            ShouldEnforceUser = enforceUser;
            HasPriority = hasPriority;
            Sequence = sequence;
            AuditData = auditData;
            Extension = extension;
            SampleToSequenceRowMap = sampleToRowMap;
            MethodFileMap = methodFileMap;
        }

        /// <summary>
        /// Keeps a given id, as CloneSubmissionFromSample does when it derives a submission from an
        /// existing one.
        /// </summary>
        public Submission(
            int submissionId,
            AcquisitionSequence sequence,
            UserId user,
            bool enforceUser,
            bool hasPriority,
            CfrAuditData auditData,
            IExtension extension,
            Dictionary<Guid, int> sampleToRowMap,
            Dictionary<string, string> methodFileMap)
        {
            SubmissionId = submissionId;
            User = user;
            ShouldEnforceUser = enforceUser;
            HasPriority = hasPriority;
            Sequence = sequence;
            AuditData = auditData;
            Extension = extension;
            SampleToSequenceRowMap = sampleToRowMap;
            MethodFileMap = methodFileMap;
        }

        public int SubmissionId
        {
            get;
            private set;
        }

        public AcquisitionSequence Sequence
        {
            get;
            private set;
        }

        public UserId User
        {
            get;
            private set;
        }

        public bool ShouldEnforceUser
        {
            get;
            private set;
        }

        public bool HasPriority
        {
            get;
            private set;
        }

        public IExtension Extension
        {
            get;
            private set;
        }

        public CfrAuditData AuditData
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps each sample id to a sequence row index. Clones receive this same dictionary object,
        /// so any change to it is seen by both.
        /// </summary>
        public Dictionary<Guid, int> SampleToSequenceRowMap
        {
            get;
            set;
        }

        public Dictionary<string, string> MethodFileMap
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the last stored id, adds one and stores the result. For example, a stored "41"
        /// returns 42 and saves "42". A missing or empty value gives 0. If reading or parsing
        /// throws, the error is traced and 0 is both returned and saved. If saving fails, the error
        /// is traced and the id is still returned.
        /// </summary>
        private static int GetAndIncrementSubmissionId()
        {
            int submissionId = 0;
            try
            {
                string submissionIdStr = ConfigInfo.SubmissionId;

                if (!string.IsNullOrEmpty(submissionIdStr))
                {
                    submissionId = Convert.ToInt32(submissionIdStr, CultureInfo.InvariantCulture) + 1;
                }
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "Submission.GetAndIncrementSubmissionId", e.Message);
            }

            try
            {
                ConfigInfo.SubmissionId = submissionId.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "Submission.GetAndIncrementSubmissionId", e.Message);
            }

            return submissionId;
        }

        public Submission CloneSubmissionFromSample(Guid sampleId)
        {
            // Works on a clone of the sequence. Returns null if the clone is not an
            // AcquisitionSequence.
            var currentSequence = Sequence.Clone() as AcquisitionSequence;
            if (null == currentSequence)
                return null;

            // Ids are gathered into a list first, so the sample collection is not changed while it
            // is being enumerated. If sampleId is not in the sequence, every sample is removed and
            // the clone ends up empty.
            var idOfSamplesToDelete = currentSequence.AcquisitionSamples.Where(sample => sample.Id != sampleId).Select(sample => sample.Id).ToList();
            foreach (var id in idOfSamplesToDelete)
            {
                currentSequence.AcquisitionSamples.Remove(id);
            }
            return new Submission(SubmissionId, currentSequence, User, ShouldEnforceUser, HasPriority, AuditData, Extension, SampleToSequenceRowMap, MethodFileMap);
        }

        public bool IsLastSampleToAcquire(Guid sampleId)
        {
            // True when every other sample has left Pending; this holds even if sampleId is
            // not in the sequence.
            return Sequence.AcquisitionSamples.All(sample => sample.Id == sampleId || (SampleStatus.Pending != sample.Status));
        }

        /// <summary>
        /// Only the sample at index 0 counts, whatever its status. An empty sequence gives false.
        /// </summary>
        public bool IsFirstSample(Guid sampleId)
        {
            bool isFirstSample = false;
            if (Sequence.AcquisitionSamples.Count > 0)
            {
                isFirstSample = (Sequence.AcquisitionSamples[0].Id == sampleId);
            }
            return isFirstSample;
        }

        /// <summary>
        /// True once no sample is Pending. This includes an empty sequence.
        /// </summary>
        public bool IsAcquired
        {
            get
            {
                return !Sequence.AcquisitionSamples.Any(sample => SampleStatus.Pending == sample.Status);
            }
        }

        /// <summary>
        /// Returns the first sample with a matching id, or the default value when none matches.
        /// </summary>
        public AcquisitionSample GetSample(Guid sampleId)
        {
            return Sequence.AcquisitionSamples.FirstOrDefault(sample => sampleId == sample.Id);
        }

        /// <summary>
        /// An empty sequence gives false here and in HasShutdownMethod.
        /// </summary>
        public bool HasStartUpMethod
        {
            get
            {
                return Sequence.AcquisitionSamples.Any(sample => sample.IsStartUpMethod);
            }
        }

        public bool HasShutdownMethod
        {
            get
            {
                return Sequence.AcquisitionSamples.Any(sample => sample.IsShutDownMethod);
            }
        }
    }
}
