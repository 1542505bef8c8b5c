namespace BrimerelFisher.Foundation.Generic
{
    /// <summary>
    /// A range of values, such as a mass range, from its low to its high end.
    /// </summary>
    public struct Range
    {
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; set; }

        public double High { get; set; }
    }
}
