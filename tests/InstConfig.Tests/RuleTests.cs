using System.Linq;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.InstConfig;
using Xunit;
using static InstConfig.Tests.TestEnvironment;

namespace InstConfig.Tests
{
    public class RuleTests
    {
        [Fact]
        public void InstrumentsStayInNameOrderAsTheyAreAddedAndRenamed()
        {
            Seed();
            var instruments = new InstrumentCollection();
            Instrument beta = new Instrument("Beta", string.Empty);
            Instrument alpha = new Instrument("Alpha", string.Empty);
            Assert.Equal(0, instruments.Add(beta));
            Assert.Equal(0, instruments.Add(alpha));
            alpha.Name = "Zulu";

            Assert.Equal(new[] { "Beta", "Exactive HCD Orbitrap", "Zulu" }, Enumerable.Range(0, instruments.Count).Select(index => instruments[index].Name));
            Assert.Equal(2, instruments.IndexOf(alpha));
        }

        [Fact]
        public void TheDefaultInstrumentIsFoundAgainAfterAReload()
        {
            Seed();
            var instruments = new InstrumentCollection();
            Instrument instrument = new Instrument("My LC", string.Empty);
            instruments.Add(instrument);
            instruments.DefaultInstrument = instrument;

            // The registry gives the instrument's key back lower-case here, the default by its name
            var reloaded = new InstrumentCollection();
            Assert.NotNull(reloaded.DefaultInstrument);
            Assert.Equal("My LC", reloaded.DefaultInstrument.Name, ignoreCase: true);
        }

        [Fact]
        public void RenamingAnInstrumentInTheCaseOfItsNameOnlyKeepsItsSettings()
        {
            Seed();
            using (var form = new frmInstrumentConfiguration())
            {
                Instrument instrument = form.CreateInstrument("LC-MS", string.Empty);
                form.AddDevices(new[] { AsDevice });
                form.ModifyInstrument(instrument, "LC-ms", string.Empty);
            }

            Assert.Equal(10, Read(InstrumentsKey + @"\LC-MS\" + AsDevice + @"\Settings", "VialsX"));
        }

        [Fact]
        public void DeletingTheDefaultInstrumentMakesTheFirstOneLeftTheDefaultAndItsDevicesTheCurrentConfiguration()
        {
            Seed();
            using (var form = new frmInstrumentConfiguration())
            {
                Instrument first = form.Instruments.DefaultInstrument;
                first.RemoveDevice(MsDevice);
                Instrument other = form.CreateInstrument("Zulu", string.Empty);
                form.AddDevices(new[] { MsDevice });
                form.SetDefaultInstrument(other);
                Assert.Equal(new[] { MsDevice }, ConfigInfo.GetConfiguredDeviceNames());

                form.DeleteInstrument(other);

                Assert.Same(first, form.Instruments.DefaultInstrument);
                Assert.Equal(new[] { AsDevice }, ConfigInfo.GetConfiguredDeviceNames());
                Assert.Equal(new[] { "exactive hcd orbitrap" }, SubKeys(InstrumentsKey));
            }
        }

        [Fact]
        public void ACancelledConfigurationKeepsTheSettingsAsTheyWere()
        {
            Seed();
            using (var form = new frmInstrumentConfiguration())
            {
                int result = -1;
                Answering(() => result = form.ConfigureDevice(AsDevice), dialog =>
                {
                    dialog.Controls.OfType<DataGridView>().Single().Rows[0].Cells[1].Value = "12";
                    dialog.DialogResult = DialogResult.Cancel;
                    return true;
                });

                Assert.Equal(1, result);
                Assert.Equal(10, Read(InstrumentsKey + @"\Exactive HCD Orbitrap\" + AsDevice + @"\Settings", "VialsX"));
                Assert.Equal(10, Read(DevicesKey + AsDevice + @"\Settings", "VialsX"));
                Assert.DoesNotContain("tempsettings", SubKeys(@"Software\Brimerel Scientific\Foundation\InstConfig"));
            }
        }
    }
}
