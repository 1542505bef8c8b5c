using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// A lower and upper bound, such as an autosampler's injection volume limits.
    /// </summary>
    [DataContract]
    public class Limits
    {
        public Limits(double lowerLimit, double upperLimit)
        {
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        [DataMember]
        public double LowerLimit { get; set; }

        [DataMember]
        public double UpperLimit { get; set; }
    }
}
