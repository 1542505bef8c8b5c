/*
 * Describes one multiplexed request: the MuxMethod to call, its ordered arguments, and whether a
 * result is expected.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Multiplexing {
    public class RequestSignature {
        public MuxMethod MethodName { get; set; }

        public List<object> Parameters { get; set; }

        public bool RequireReturnValue { get; set; }
    }
}
