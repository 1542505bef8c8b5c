/*
 * Keeps sample ids in insertion order in the List<Guid> base, while a private dictionary maps each
 * id to its ActiveMuxSequence. The two-argument Add and the Remove below update both together so
 * they stay in step. Lookups return Guid.Empty or null for an unknown id instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class SampleIdToActiveMuxSequenceMapping : List<Guid>
    {
        /// <summary>
        /// key: Sample Id, value: active mux sequence
        /// </summary>
        readonly Dictionary<Guid, ActiveMuxSequence> _acquisitionQueue;

        public SampleIdToActiveMuxSequenceMapping()
            : base()
        {
            _acquisitionQueue = new Dictionary<Guid, ActiveMuxSequence>();
        }

        public Guid GetSequenceId(Guid sampleId)
        {
            if (null != _acquisitionQueue)
            {
                if (_acquisitionQueue.ContainsKey(sampleId))
                {
                    return _acquisitionQueue[sampleId].SequenceId;
                }
                else
                {
                    return Guid.Empty;
                }
            }
            else
            {
                return Guid.Empty;
            }
        }

        public Submission GetSubmission(Guid sampleId)
        {
            if (null != _acquisitionQueue)
            {
                if (_acquisitionQueue.ContainsKey(sampleId))
                {
                    return _acquisitionQueue[sampleId].OriginalSubmission;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// An unknown sample id is silently ignored. For a known id, the submission is stored on
        /// the existing ActiveMuxSequence object.
        /// </summary>
        public void SetSubmission(Guid sampleId, Submission submission)
        {
            if (null != _acquisitionQueue)
            {
                if (_acquisitionQueue.ContainsKey(sampleId))
                {
                    _acquisitionQueue[sampleId].OriginalSubmission = submission;
                }
            }
        }

        /// <summary>
        /// A duplicate id is ignored, so the first mux sequence registered for a sample is kept.
        /// The list check also keeps Dictionary.Add from throwing on a repeated key.
        /// </summary>
        public void Add(Guid sampleId, ActiveMuxSequence muxSequence)
        {
            if (!Contains(sampleId))
            {
                base.Add(sampleId);
                _acquisitionQueue.Add(sampleId, muxSequence);
            }
        }

        /// <summary>
        /// Returns false for an id that is not in the list. Otherwise it returns true only when
        /// both the dictionary removal and the list removal succeed.
        /// </summary>
        public bool Remove(Guid sampleId)
        {
            bool retVal = default(bool);

            if (Contains(sampleId))
            {
                retVal = _acquisitionQueue.Remove(sampleId);
                retVal &= base.Remove(sampleId);
            }

            return retVal;
        }
    }
}
