/*
 * Exposes a shared message-group id, derived at type initialization from a fixed product-name
 * constant through SystemIdentityUtility.ToDeterministicGuid.
 */
using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    public class EnterpriseSharedParams
    {
        private const string EnterpriseServiceProductName = "Foundation Enterprise Service";
        public EnterpriseSharedParams()
        {
        }

        public static Guid DefaultEnterpriseServiceMessageGroupIdentifier = SystemIdentityUtility.ToDeterministicGuid(EnterpriseServiceProductName);
    }
}
