using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.InstConfig.Classes
{
  // Converts device names into DeviceConfig objects
  class InterfacesToInstalledDevices: IDisposable
  {
    readonly DeviceConfig[] m_interfaces;
    string[]                m_failedDevices;
    /// <summary>
    /// The invalidDevices array must not be null, but null entries in it are ignored. Names skipped
    /// here are recorded nowhere, so Fail returns false for them.
    /// </summary>
    public InterfacesToInstalledDevices(string[] invalidDevices)
    {
      NonNullCount(invalidDevices);
      Configuration.DeviceConfigInfo[] installedDevices = BrimerelFisher.Foundation.Configuration.XcaliburInfo.InstalledDevices;
      int installedDeviceCount = installedDevices.Length;
      List<DeviceConfig> goodDevices = new List<DeviceConfig>();
      List<string> badDevices = new List<string>();
      for (int i = 0; i < installedDeviceCount; i++)
      {
        string name = installedDevices[i].Name;
        if (!BadDevice(invalidDevices, name))
        {
          DeviceConfig dc = new DeviceConfig(name, installedDevices[i].Description);
          // A device that constructs but reports itself invalid is left out of Devices and kept
          // only by name, for Fail.
          if (dc.Valid)
            goodDevices.Add(dc);
          else
            badDevices.Add(name);
        }
      }
      m_interfaces = goodDevices.ToArray();
      m_failedDevices = badDevices.ToArray();
    }

    int NonNullCount(string[] devices)
    {
      int nonNull = 0;
      foreach (string device in devices)
      {
        if (device != null)
          nonNull++;
      }
      return nonNull;
    }

    static bool BadDevice(string[] badDevices, string name)
    {
      bool bad = false;
      foreach (string device in badDevices)
      {
        if ((device != null) && (device == name))
        {
          bad = true;
          break;
        }
      }
      return bad;
    }

    public DeviceConfig[] Devices
    {
      get
      {
        // Returns a copy so callers cannot replace entries. The DeviceConfig objects are shared
        // and are disposed by Dispose.
        return (DeviceConfig[])m_interfaces.Clone();
      }
    }

    public void Dispose()
    {
      for (int i = 0; i < m_interfaces.Length; i++)
        m_interfaces[i].Dispose();
    }

    /// <summary>
    /// Returns the first match, or null when the name was skipped, failed or never installed.
    /// </summary>
    public DeviceConfig Find(string name)
    {
      for (int i = 0; i < m_interfaces.Length; i++)
      {
        if (name == m_interfaces[i].Name)
          return m_interfaces[i];
      }
      return null;
    }

    /// <summary>
    /// The index follows installed order, minus skipped and failed devices, matching Devices.
    /// Returns -1 when absent.
    /// </summary>
    public int IndexOf(string name)
    {
      for (int i = 0; i < m_interfaces.Length; i++)
      {
        if (name == m_interfaces[i].Name)
          return i;
      }
      return -1;
    }

    public bool Fail(string name)
    {
      int numberFail = m_failedDevices.Length;
      for (int i = 0; i < numberFail; ++i)
      {
        if (name == m_failedDevices[i])
          return true;
      }
      return false;
    }
  }
}
