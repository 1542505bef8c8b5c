/*
 * Holds one instrument's description text and its device names;
 * GetAllDeviceNamesFromInstrumentsRoot fills one per instrument key from the registry.
 */
namespace BrimerelFisher.Foundation.Configuration
{
    public class InstrumentDesciption
    {
        private string m_instrumentDescription;
        private string[] m_deviceNames;

        public InstrumentDesciption(string instrumentDescription, string[] deviceNames)
        {
            m_instrumentDescription = instrumentDescription;
            // Stores the caller's array reference as given, so later edits to that array show
            // here.
            m_deviceNames = deviceNames;
        }

        public string Description
        {
            get { return m_instrumentDescription; }
        }

        public string[] DeviceNames
        {
            get { return m_deviceNames; }
            set { m_deviceNames = value; }
        }
    }
}
