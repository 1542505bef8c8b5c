namespace BrimerelFisher.Foundation.InstConfig
{
	using System;
	using System.Collections.Generic;

	using BrimerelFisher.Foundation.Configuration;

	/// <summary>
	///		Defines an instrument.
	/// </summary>
	/// <remarks>
	///		<para>
	///			<b>Note:</b> This class is not serialized.
	///		</para>
	/// </remarks>
	internal class Instrument : IComparable
	{
		// public protocol

		public const string InstrumentsRoot = @"Software\Brimerel Scientific\Foundation\Instruments";
		public const string CurrentConfig = @"Software\Brimerel Scientific\Foundation\InstConfig\CurrentConfig\";
		private const string TempSettingsRoot = @"Software\Brimerel Scientific\Foundation\InstConfig\TempSettings";

		/// <summary>
		///		Gets and sets the instrument name.
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set
			{
				// Assigning the current name again writes nothing and raises no event.
				if (value == m_name)
				{
					return;
				}

				// The old name is captured before the field is overwritten, because the stored
				// entry is looked up under it. The field changes before the stored copy does, so a
				// failing update leaves the object already renamed.
				string oldName = m_name;
				m_name = value;

				// rename instrument in registry

				ConfigInfo.UpdateInstrumentNameInInstrumentsRoot(oldName, m_name);

				// Raised only after the stored configuration has been renamed, so handlers see the
				// new name in both places.
				OnNameChanged(m_name);
			}
		}

		/// <summary>
		///		Gets and sets the instrument description.
		/// </summary>
		public string Description
		{
			get { return m_description; }
			set
			{
				if (value == m_description)
				{
					return;
				}

				// The stored entry is keyed by the current instrument name, so this must stay in
				// step with Name.
				m_description = value;

				// change description in registry

				ConfigInfo.UpdateInstrumentDescriptionInInstrumentsRoot(m_name, m_description);
			}
		}

		/// <summary>
		///		Gets an array containing the instrument's devices.
		/// </summary>
		public DeviceInfo[] Devices
		{
			get
			{
				// Returns a copy, so callers cannot reorder or change the sorted list through this
				// array.
				var devices = new DeviceInfo[m_devices.Count];
				m_devices.CopyTo(devices);
				return devices;
			}
		}

		/// <summary>
		///		The event handler for the <see cref="NameChanged"/> event.
		/// </summary>
		public delegate void ChangeHandler(Instrument instrument, string name);

		/// <summary>
		///		Occurs when the instrument's name changed.
		/// </summary>
		public event ChangeHandler NameChanged;

		/// <summary>
		///		Occurs when a device has been added.
		/// </summary>
		public event ChangeHandler DeviceAdded;

		/// <summary>
		///		Occurs when a device changed.
		/// </summary>
		public event ChangeHandler DeviceChanged;

		/// <summary>
		///		Occurs when a device has been removed.
		/// </summary>
		public event ChangeHandler DeviceRemoved;

		/// <summary>
		///		Initializes a new instance of the <see cref="Instrument"/> class for a given instrument name.
		/// </summary>
		/// <param name="name">The name of the new instrument.</param>
		/// <param name="description">The description of the new instrument.</param>
		public Instrument(string name, string description)
		{
			// A null name falls back to "Instrument 1" and a null description to an empty string,
			// so both fields are never null after construction.
			m_name = name != null ? name : "Instrument 1";
			m_description = description != null ? description : "";
			m_devices = new List<DeviceInfo>();
		}

		/// <summary>
		///		Determines whether a particular device is configured for the instrument.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		/// <returns>
		///		<b>true</b> if the device is configured for the instrument; otherwise, <b>false</b>.
		/// </returns>
		public bool ContainsDevice(string deviceName)
		{
			return IndexOfDevice(deviceName) >= 0;
		}

		/// <summary>
		///		Gets the index of a device.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		/// <returns>
		///		The zero-based index of the device, or -1 if the name could not be found.
		/// </returns>
		public int IndexOfDevice(string deviceName)
		{
			// Linear scan that returns the first match. AddDevice does not reject duplicate names,
			// so later devices with the same name are not reached.
			for (int index = 0; index < m_devices.Count; ++index)
			{
				DeviceInfo device = m_devices[index];
				if (device.Name == deviceName)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		///		Adds a device to the instrument.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		/// <param name="isLoadingFromRegistry">Whether the device is being loaded from the registry.</param>
		/// <returns>
		///		The index of the newly added device.
		/// </returns>
		public int AddDevice(string deviceName, bool isLoadingFromRegistry)
		{
			var device = new DeviceInfo(deviceName);
			m_devices.Add(device);
			// The list is kept sorted after every addition, so indices of existing devices can
			// shift. Callers should not cache indices across additions.
			m_devices.Sort();

			// Devices read from the stored configuration are already present there; copying them
			// again is skipped only in that case.
			if (!isLoadingFromRegistry)
			{
				ConfigInfo.CopyDevice2InstrumentsRoot(m_name, deviceName);
			}

			OnDeviceAdded(deviceName);

			// The index is looked up after sorting, since the insert position no longer holds.
			return m_devices.IndexOf(device);
		}

		public void AddDevices(string[] deviceNames, bool isLoadingFromRegistry)
		{
			// Each name goes through AddDevice, so one DeviceAdded event is raised per device and
			// the list is re-sorted every time. A null array throws.
			foreach (string device in deviceNames)
			{
				this.AddDevice(device, isLoadingFromRegistry);
			}
		}

		/// <summary>
		///		Removes a device from the instrument.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		public void RemoveDevice(string deviceName)
		{
			int index = IndexOfDevice(deviceName);
			// An unknown name is ignored: nothing is written and no event is raised.
			if (index == -1)
			{
				return;
			}

			// Removes only the first device with this name.
			m_devices.RemoveAt(index);

			ConfigInfo.RemoveDeviceFromInstrumentsRoot(m_name, deviceName);

			OnDeviceRemoved(deviceName);
		}

		/// <summary>
		///		Raises the <see cref="NameChanged"/> event.
		/// </summary>
		/// <param name="newName">The new name of the instrument.</param>
		private void OnNameChanged(string newName)
		{
			if (NameChanged != null)
			{
				NameChanged(this, newName);
			}
		}

		/// <summary>
		///		Raises the <see cref="DeviceAdded"/> event.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		private void OnDeviceAdded(string deviceName)
		{
			if (DeviceAdded != null)
			{
				DeviceAdded(this, deviceName);
			}
		}

		/// <summary>
		///		Raises the <see cref="DeviceChanged"/> event.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		private void OnDeviceChanged(string deviceName)
		{
			if (DeviceChanged != null)
			{
				DeviceChanged(this, deviceName);
			}
		}

		/// <summary>
		///		Raises the <see cref="DeviceRemoved"/> event.
		/// </summary>
		/// <param name="deviceName">The name of the device.</param>
		private void OnDeviceRemoved(string deviceName)
		{
			if (DeviceRemoved != null)
			{
				DeviceRemoved(this, deviceName);
			}
		}

		/// <summary>
		///		Gets the device name for a given index.
		/// </summary>
		/// <param name="deviceIndex">The device index.</param>
		/// <returns>
		///		The device name.
		///	</returns>
		private string GetDeviceName(int deviceIndex)
		{
			return m_devices[deviceIndex].Name;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Throws if obj is not an Instrument. The order is by name only, using the current
			// culture's string comparison.
			var instrument = (Instrument)obj;
			return this.m_name.CompareTo(instrument.m_name);
		}

		#endregion
		
		#region private data

		private string m_name;
		private string m_description;
		private List<DeviceInfo> m_devices;

		#endregion
	}
}
