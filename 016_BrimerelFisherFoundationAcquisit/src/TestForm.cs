/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    class TestForm
    {
        public TestForm()
        {
        }
    }
}
