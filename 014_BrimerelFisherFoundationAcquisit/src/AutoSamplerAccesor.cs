/*
 * Holds the fixed pipe base address and pipe name, set once statically, which the accessor client
 * joins into its endpoint.
 */
using System;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class AutoSamplerAccesor
    {
        static AutoSamplerAccesor()
        {
            PipeName = "PIPE_AUTOSAMPLER_ACCESSOR";
            Uri = "net.pipe://localhost/AutoSampler";
        }

        public static string Uri { get; private set; }

        public static string PipeName { get; private set; }
    }
}
