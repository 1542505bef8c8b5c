using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Security.AccessControl;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Win32;
using BrimerelFisher.Foundation.InstConfig.Properties;

namespace BrimerelFisher.Foundation.InstConfig
{
	/// <summary>
	/// Summary description for InstrumentCollection.
	/// </summary>
   internal class InstrumentCollection : CollectionBase
	{
		/// <summary>
		/// A failure partway through either branch stops loading. Instruments added before the
		/// failure stay in the collection.
		/// </summary>
		public InstrumentCollection()
		{
			// Open the Instruments subkey, if the subkey does not exist in the registry
			// either this is a fresh installed or it is an old instance of Xcalibur.
			if (!ConfigInfo.HasInstrumentInstalledInInstrumentsRoot)
			{
				// While this flag is set, setting the default and adding devices do not rewrite
				// the current config. The Instruments root is still written, because the other
				// flag is clear.
				m_isLoadingXcalibur = true;

				try
				{
					// Create an instrument for each config, taking the onfiguration from the CurrentConfig
					// area of the registry

					// Add a single instrument
					Instrument instrument = new Instrument(Resources.XcalInstName, string.Empty);
					Add(instrument);

					// Load all devices
					string[] deviceNames = ConfigInfo.GetAllDeviceNames();

					if (deviceNames != null)
					{
						// Devices are added before the instrument becomes the default, so no
						// per-device current-config update runs for them here.
						instrument.AddDevices(deviceNames, false);
					}

					// Mark the newly added instrument as the default
					DefaultInstrument = instrument;
				}
				catch (Exception)
				{
				}
				finally
				{
					m_isLoadingXcalibur = false;
				}
			}
         else
			{
				// While this flag is set, inserts and default changes skip writing under the
				// Instruments root, because the data was just read from there.
				m_isLoadingInstruments = true;

				try
				{
					// Retrieve the default instrument name
               string defInst = ConfigInfo.DefaultInstrumentName;

					// Create an instrument for each config
					Dictionary<string, InstrumentDesciption> instrumentNames = ConfigInfo.GetAllDeviceNamesFromInstrumentsRoot();

					if (instrumentNames != null)
					{
						foreach (KeyValuePair<string, InstrumentDesciption> instname in instrumentNames)
						{
							// Add each instrument
							Instrument instrument = new Instrument(instname.Key, instname.Value.Description);
							Add(instrument);

							// Load all devices
							instrument.AddDevices(instname.Value.DeviceNames, true);

							// Mark the newly added instrument as the default (registry key names
							// ignore case, and may come back in another case than the value)
							if (string.Equals(instname.Key, defInst, StringComparison.OrdinalIgnoreCase))
							{
								// Setting the default here still rebuilds the current config from
								// the registry, and this runs after all its devices were added.
								DefaultInstrument = instrument;
							}
						}
					}

				}
				catch (Exception)
				{
				}
				finally
				{
					m_isLoadingInstruments = false;
				}
			}
		}

		public Instrument this[int index] 
		{
			get { return (Instrument)InnerList[index]; }
		}

		public Instrument DefaultInstrument 
		{
			get { return m_defaultInstrument; }
			set 
			{
				// Update the registry
				m_defaultInstrument = value;

				// The default's name is stored so it can be selected again on the next load.
				if (!m_isLoadingInstruments && m_defaultInstrument != null)
				{
					using (RegistryKey defaultInstrumentKey = Registry.LocalMachine.OpenSubKey(@"Software\Brimerel Scientific\Foundation\Instruments", true))
					{
                       defaultInstrumentKey.SetValue("DefaultInstrument", m_defaultInstrument.Name);
					}
				}

				if (!m_isLoadingXcalibur)
				{
                    // Only replace config info if loading Instruments layout
                    RegistryKey currentConfigKeyPath = Registry.CurrentUser;
                    // OpenSubKey returns null when the key is missing. The key is then created and
                    // reopened below for writing.
                    currentConfigKeyPath = Registry.CurrentUser.OpenSubKey(@"Software\Brimerel Scientific\Foundation\InstConfig\CurrentConfig\", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);

                    if (currentConfigKeyPath == null)
                    {
                        Registry.CurrentUser.CreateSubKey(@"Software\Brimerel Scientific\Foundation\InstConfig\CurrentConfig\", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    }

                    using (RegistryKey currentConfigKey = Registry.CurrentUser.OpenSubKey(@"Software\Brimerel Scientific\Foundation\InstConfig\CurrentConfig\", true))
					{
						string[] devNames = currentConfigKey.GetSubKeyNames();

                        // Delete all devices under the current config
                        foreach (string dn in devNames)
						{
                            // Old device keys are removed first so that only the new default's
                            // devices remain.
                            currentConfigKey.DeleteSubKeyTree(dn);
						}

                        // With no default instrument, the current config is left empty
                        if (m_defaultInstrument == null)
                            return;

                        // Loop thru all devices for the default instrument
                        string instName = m_defaultInstrument.Name;
						foreach (DeviceInfo di in m_defaultInstrument.Devices)
						{
                            currentConfigKey.CreateSubKey(di.Name, RegistryKeyPermissionCheck.ReadWriteSubTree);

							// Copy settings from instrument to current config
                            string instSettingPath = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\{2}\Settings", @"Software\Brimerel Scientific\Foundation\Instruments", instName, di.Name);
							string curConfSettingPath = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", @"Software\Finnigan\Xcalibur\Devices", di.Name);
							// For instrument "A" and device "B", this copies
							// Instruments\A\B\Settings onto Devices\B\Settings, replacing what was
							// there.
							RegistryUtility.CopySubKeyTree(Registry.LocalMachine, instSettingPath, Registry.LocalMachine, curConfSettingPath, true);
						}
					}
				}
			}
		}

		public int Add(Instrument instrument)
		{
			List.Add(instrument);

			// The list is resorted on every insert, so the returned index is the instrument's
			// sorted position, not the end of the list. Instrument must be comparable for the
			// sort.
			InnerList.Sort();

			return InnerList.IndexOf(instrument);
		}

		public void Remove(Instrument instrument)
		{
			List.Remove(instrument);
		}

		public bool Contains(string name)
		{
			foreach (Instrument instrument in InnerList)
			{
				// Names are compared with ==, which is ordinal and case-sensitive.
				if (instrument.Name == name)
				{
					return true;
				}
			}

			return false;
		}

		public int IndexOf(Instrument instrument)
		{
			return InnerList.IndexOf(instrument);
		}

		private void Instrument_NameChanged(Instrument instrument, string newName)
		{
			if (instrument == m_defaultInstrument)
			{
				using (RegistryKey defaultInstrumentKey = Registry.LocalMachine.OpenSubKey(@"Software\Brimerel Scientific\Foundation\Instruments", true))
				{
                    defaultInstrumentKey.SetValue("DefaultInstrument", newName);
				}
			}

			// The list is resorted after a rename so that indexes stay in sorted order.
			InnerList.Sort();
		}

		private void Instrument_DeviceAdded(Instrument instrument, string deviceName)
		{
			// If this is the default instrument, then update the current config for Xcalibur
			if (instrument == m_defaultInstrument)
			{
                if (m_isLoadingXcalibur == false)
                {
                    using (RegistryKey currentConfigKey = Registry.LocalMachine.OpenSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig", true))
                    {
                        // The empty using block only creates the key and closes its handle.
                        using (RegistryKey dev = currentConfigKey.CreateSubKey(deviceName)) { }
                    }
                }
			}
		}

		private void Instrument_DeviceChanged(Instrument instrument, string deviceName)
		{
			// If this is the default instrument, then update the current config for Xcalibur
			if (instrument == m_defaultInstrument)
			{
				string instSettingPath = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\{2}\Settings", @"Software\Brimerel Scientific\Foundation\Instruments", m_defaultInstrument.Name, deviceName);
				string curConfSettingPath = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", @"Software\Finnigan\Xcalibur\Devices", deviceName);
				RegistryUtility.CopySubKeyTree(Registry.LocalMachine, instSettingPath, Registry.LocalMachine, curConfSettingPath, true);
			}
		}

		private void Instrument_DeviceRemoved(Instrument instrument, string deviceName)
		{
			// If this is the default instrument, then update the current config for Xcalibur
			if (instrument == m_defaultInstrument)
			{
				using (RegistryKey currentConfigKey = Registry.LocalMachine.OpenSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig", true))
				{
					try
					{
						// Errors are ignored, for example when the device key does not exist.
						currentConfigKey.DeleteSubKeyTree(deviceName);
					}
					catch {}
				}
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			Instrument instrument = (Instrument)value;

			if (!m_isLoadingInstruments)
			{
                using (RegistryKey instrumentsKey = Registry.LocalMachine.CreateSubKey(@"Software\Brimerel Scientific\Foundation\Instruments"))
				{
					if (instrumentsKey != null)
					{
						using (RegistryKey instKey = instrumentsKey.CreateSubKey(instrument.Name))
						{
                            // The description is stored as the key's default (unnamed) value.
                            instKey.SetValue("", instrument.Description);
						}
					}
				}
			}

			// The handlers are attached for every insert, including during loading, and detached
			// in OnRemoveComplete.
			instrument.NameChanged += new Instrument.ChangeHandler(Instrument_NameChanged);
			instrument.DeviceAdded += new Instrument.ChangeHandler(Instrument_DeviceAdded);
			instrument.DeviceChanged += new Instrument.ChangeHandler(Instrument_DeviceChanged);
			instrument.DeviceRemoved += new Instrument.ChangeHandler(Instrument_DeviceRemoved);

			base.OnInsertComplete(index, value);
		}

		protected override void OnRemove(int index, object value)
		{
			base.OnRemove(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Instrument instrument = (Instrument)value;

			if (instrument == m_defaultInstrument)
			{
				// The first remaining instrument in sorted order becomes the new default.
				DefaultInstrument = (InnerList.Count > 0) ? (Instrument)InnerList[0] : null;
			}

			// A new delegate for the same method and target still removes the earlier
			// subscription.
			instrument.NameChanged -= new Instrument.ChangeHandler(Instrument_NameChanged);
			instrument.DeviceAdded -= new Instrument.ChangeHandler(Instrument_DeviceAdded);
			instrument.DeviceChanged -= new Instrument.ChangeHandler(Instrument_DeviceChanged);
			instrument.DeviceRemoved -= new Instrument.ChangeHandler(Instrument_DeviceRemoved);

            using (RegistryKey instrumentsKey = Registry.LocalMachine.OpenSubKey(@"Software\Brimerel Scientific\Foundation\Instruments", true))
			{
				try
				{
					instrumentsKey.DeleteSubKeyTree(instrument.Name);
				}
				catch {}
			}

			base.OnRemoveComplete(index, value);
		}

		protected override void OnClear()
		{
			// Clear is refused so that every instrument leaves through Remove, which keeps the
			// registry and the default in step.
			throw new NotSupportedException("Attempt to remove all instruments from instrument collection");
		}

		protected override void OnClearComplete()
		{
			m_defaultInstrument = null;

			base.OnClearComplete();
		}

		private Instrument m_defaultInstrument;
		private bool m_isLoadingXcalibur;
		private bool m_isLoadingInstruments;
	}
}
