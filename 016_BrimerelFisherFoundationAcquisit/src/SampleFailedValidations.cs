/*
 * Tracks which validation steps failed for one sample, identified by a sample id string. Assigning
 * a new SampleId clears every failure flag, so one instance can be reused from sample to sample.
 * HasFailedSomeValidation combines the method, vial and injection-volume failures but leaves out
 * HasFailedPrepareForRun.
 */
namespace BrimerelFisher.Foundation.AcquisitionService
{
    class SampleFailedValidations
    {
        private string _sampleId;

        public SampleFailedValidations()
        {
            _sampleId = string.Empty;
            Reset();
        }

        private void Reset()
        {
            HasFailedMethodValidation = false;
            HasFailedVialValidation = false;
            HasFailedInjectionVolumeValidation = false;
            HasFailedPrepareForRun = false;
        }

        public string SampleId
        {
            get
            {
                return _sampleId;
            }

            set
            {
                _sampleId = value;
                // Flags recorded for the previous sample are discarded, even when the same id is
                // assigned again.
                Reset();
            }
        }

        public bool HasFailedPrepareForRun { get; set; }

        public bool HasFailedSomeValidation { get { return HasFailedMethodValidation || HasFailedVialValidation || HasFailedInjectionVolumeValidation; } }

        public bool HasFailedMethodValidation { get; set; }

        public bool HasFailedVialValidation { get; set; }

        public bool HasFailedInjectionVolumeValidation { get; set; }
    }
}
