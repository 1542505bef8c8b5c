using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon.Properties;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon;

namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon
{
  class ProcessIcon : IDisposable
  {
    private readonly NotifyIcon _ni;
    private readonly IpcServerChannel _channel;

    public ProcessIcon()
    {
      try
      {
        StopLogoffRemoteServer();
        
        // Create the binary sink provider
        BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
        provider.TypeFilterLevel = TypeFilterLevel.Low;
        
        // create some dictionary properties for the channel
        Dictionary<string, string> props = new Dictionary<string, string>();
        props.Add("portName", "TrayAutologoff");
        props.Add("exclusiveAddressUse", "false");
        
        _channel = new IpcServerChannel(props, provider);
        ChannelServices.RegisterChannel(_channel, false);

        RemotingConfiguration.RegisterWellKnownServiceType(typeof(AutoLogoffImplementation), "Idletime.rem", WellKnownObjectMode.Singleton);

        _ni = new NotifyIcon();
        
      }
      catch (Exception)
      {
        MessageBox.Show(
          "The application has failed to connect the to the auto logoff service.\nIt will be shut down.\nPlease contact your system administrator for possible configuration or network errors.", 
          Convert.ToString("AutoLogOff"),
          MessageBoxButtons.OK, 
          MessageBoxIcon.Exclamation, 
          MessageBoxDefaultButton.Button1, 
          0);
        Environment.Exit(0);
      }
    }

    private void StopLogoffRemoteServer()
    {
      if (_channel != null)
      {
        ChannelServices.UnregisterChannel(_channel);
      }
    }

    private static CommonSecurityDescriptor GetSecurityDescriptor()
    {
      CommonSecurityDescriptor securityDescriptor = null;

      try
      {
        SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

        // Give everyone access to the IPC channel.
        DiscretionaryAcl dacl = new DiscretionaryAcl(false, false, 1);
        dacl.AddAccess(AccessControlType.Allow, identity, unchecked((int) 0xffffffff), InheritanceFlags.None, PropagationFlags.None);

        securityDescriptor = new CommonSecurityDescriptor(false, false,
                                                          ControlFlags.GroupDefaulted | ControlFlags.OwnerDefaulted | ControlFlags.DiscretionaryAclPresent,
                                                          null, null,
                                                          null, dacl);
      }
      catch (Exception)
      {
        MessageBox.Show("Error accessing Windows security information", 
          Convert.ToString("AutoLogOff"), 
          MessageBoxButtons.OK, 
          MessageBoxIcon.Exclamation, 
          MessageBoxDefaultButton.Button1, 
          0);
      }

      return securityDescriptor;
    }

    public void Display()
    {
      _ni.Icon = Resources.autologoff;
      _ni.Text = Resources.ProcessIcon_Display_BrimerelFisher_System_Tray_Autologoff_Program;
       _ni.Visible = true;
    }

    public void Dispose()
    {
      StopLogoffRemoteServer();
      _ni.Dispose();
    }
  }
}
