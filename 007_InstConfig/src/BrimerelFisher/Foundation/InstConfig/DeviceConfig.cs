using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.InstConfig.Properties;

namespace BrimerelFisher.Foundation.InstConfig
{
	/// <summary>
	/// Support for a server-specific component config dialog.
	/// </summary>
	internal class DeviceConfig : IDisposable
	{
      /// <summary>
      /// Component config interface for a given device
      /// </summary>
      private IComponentConfigInterface m_config;

      //Image that is associated with the given device
      private Bitmap m_image;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="deviceName">Component driver name</param>
      /// <param name="descrpitiveName">Descriptive name of the device.</param>
      public DeviceConfig(string deviceName, string descrpitiveName)
		{
			// The driver name is the identity reported by Name and used in the unload error
			// message. The descriptive name is used only in the dialog error messages.
			m_name = deviceName;
         _descrpitiveName = descrpitiveName;

         try
         {
            // Any failure here, including an unknown ProgID (GetTypeFromProgID is called with
            // throwOnError true), leaves both flags false, so Valid is false and Dispose does
            // nothing.
            DeviceConfigInfo deviceInfo = new DeviceConfigInfo(deviceName);

            // A device with no config UI ProgID gets no COM object at all and is never Valid.
            if (deviceInfo.ConfigUIProgId != null)
            {
               m_virtualControllerType2 = ComActivation.ProgIds.GetTypeFromProgID(deviceInfo.ConfigUIProgId, true);
               try
               {
                  m_xControl2 = Activator.CreateInstance(m_virtualControllerType2);

                  // The "as" cast queries the COM object for the typed interface. If that fails,
                  // the object is still kept and later reached by late binding through
                  // InvokeMember, which is what the Basic flag records.
                  this.m_config = (m_xControl2 as IComponentConfigInterface);

                  if (null != this.m_config)
                  {
                     this.m_ComponentConfigInterfaceCreated = true;
                  }
                  else
                  {
                     this.m_BasicComInterfaceCreated = true;
                  }
               }
               catch
               {
               }
            }
         }
         catch
         {
         }
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~DeviceConfig()
		{
			Dispose(false);
		}

		/// <summary>
		/// Check to see if devices that implement the config UI return a config image.
		/// </summary>
		public Bitmap ButtonImage
		{
			get
			{
				// The image is cached even when it is the blank fallback, so GetButtonImage is
				// asked of the device at most once per instance.
				if (m_image != null)
				{
					// Image already exists, just return it.
					return m_image;
				}

				if (m_ComponentConfigInterfaceCreated)
				{
					if (m_config != null)
					{
						try
						{
							// The returned handle is used as an image list. Icon 0 of that list
							// becomes the button image.
							IntPtr hImage = m_config.GetButtonImage();
							m_image = Bitmap.FromHicon(ComCtl32.ImageList_GetIcon(hImage, 0, 0));
						}
						catch
						{
							m_image = null;
							// Recorded so that a later failure while disposing a late-bound object
							// does not show a second error to the user.
							_deviceFailsToReturnImage = true;
						}
					}
				}
				else if (m_BasicComInterfaceCreated)
				{
					if (m_virtualControllerType2 != null)
					{
						if (m_xControl2 != null)
						{
							try
							{
								// Attempt to retrieve the image associated with this device's config UI
								Object[] parameters1 = new Object[0];

								// This must match the method name on the device's COM object
								// exactly, because late binding resolves it by name at run time.
								object hImagePtr = this.m_virtualControllerType2.InvokeMember("GetButtonImage",
									System.Reflection.BindingFlags.InvokeMethod, null,
									m_xControl2, parameters1);

								// Throws inside the try if the device returns something other than
								// a handle, which falls through to the blank image.
								IntPtr hImage = (IntPtr)hImagePtr;

								m_image = Bitmap.FromHicon(ComCtl32.ImageList_GetIcon(hImage, 0, 0));
							}
							catch
							{
								m_image = null;
								_deviceFailsToReturnImage = true;
							}
						}
					}
				}

				if (m_image == null)
				{
					// If the method above to acquire an image failed or no image was returned,
					//  return an empty image.
					m_image = new Bitmap(70, 70);
				}

				return m_image;
			}
		}
		
		#region IDisposable Members

		/// Implementation of IDisposable

		/// <summary>
		/// Invoke Dispose from the user
		/// </summary>
		public void Dispose()
		{
			// Call Dispose method with disposing set to true
			Dispose(true);

			// Tell garbage collector to not call the finalizer
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Displays the config dialog for a given object
		/// </summary>
		/// <param name="parent">The parent window used when showing the config dialog</param>
		/// <returns>HRESULT of the LaunchConfigDialog method.</returns>
		public int LaunchConfigDialog(System.Windows.Forms.IWin32Window parent)
		{
			// HRESULT to return from the method
			int hr = 0;

			// Returns 0 when no COM object exists or when launching throws, so 0 alone does not
			// show that a dialog appeared. The parent must not be null, because its Handle is read
			// in both paths.
			if(m_ComponentConfigInterfaceCreated)
			{
				if (m_config == null)
					return hr;

				try
				{
					// Launch the config dialog associated with the driver
					return m_config.LaunchConfigDialog(parent.Handle);
				}
				catch(Exception e)
				{
					// Simply indicate that there was a failure on the attempt to launch the device config dialog

					MessageBox.Show("An error occurred displaying the instrument configuration dialog for: " + _descrpitiveName + ". " + e.Message, "Instrument Configuration");
				}
			}
			else if (m_BasicComInterfaceCreated)
			{
				if (m_virtualControllerType2 != null)
				{
					try
					{
						if (m_xControl2 != null)
						{
							// Create parameter array containing selection list's parent handle
							Object[] parameters2 = new Object[1] { parent.Handle };

							// Launch the config dialog associated with the driver
							hr = (int)this.m_virtualControllerType2.InvokeMember("LaunchConfigDialog", System.Reflection.BindingFlags.InvokeMethod, null, m_xControl2, parameters2);
						}
					}
					catch (Exception e)
					{
						// Simply indicate that there was a failure on the attempt to launch the device config dialog
						MessageBox.Show("An error occurred displaying the instrument configuration dialog for: " + _descrpitiveName + ". " + e.Message, "Instrument Configuration");
					}
				}
			}

			return hr;
		}

      #region IDisposable Members

      private bool _deviceFailsToReturnImage = false;

		/// <summary>
		/// Implementation of Dispose
		/// </summary>
		private void Dispose(bool disposing)
		{
			// The branch depends on which flag the constructor set. Both flags are readonly, so a
			// typed object is released as a COM object and a late-bound one is only disposed if it
			// implements IDisposable.
			if(m_ComponentConfigInterfaceCreated)
			{
				if (m_config != null)
				{
					try
					{
						try
						{
							// Errors from releasing are ignored; the field is cleared either way.
							Marshal.ReleaseComObject(m_config);
						}
						catch
						{
						}
					}
					finally
					{
						m_config = null;
					}
				}
			}
			else if (m_BasicComInterfaceCreated)
			{
				if (m_xControl2 != null)
				{
					try
					{
						if (m_xControl2 is IDisposable)
							((IDisposable)m_xControl2).Dispose();
					}
               catch (Exception e)
               {
                  // If it was the GetButtonImage that failed, this was already handled/caught and reported
                  if (!_deviceFailsToReturnImage)
                  {
                     //This is a COM exception on unload and should be reported to the user.
                     MessageBox.Show(Resources.ErrorUnloadingDevice + Name + ": " + e.Message, Resources.MainTitle);
                  }
               }
					finally
					{
						m_xControl2 = null;
					}
				}
			}
		}
		#endregion
	
		#region Private Members
		/// <summary>
		/// True if the IComponentConfigInterface object was created, false otherwise.
		/// </summary>
		private readonly bool m_ComponentConfigInterfaceCreated = false;

		/// <summary>
		/// True if a basic COM object was created, false otherwise.
		/// </summary>
		private readonly bool m_BasicComInterfaceCreated = false;

		/// <summary>
		/// COM Object that is created for the device config interface.
		/// </summary>
      private object m_xControl2= null;

		/// <summary>
		/// The ComObject's type
		/// </summary>
		private readonly Type m_virtualControllerType2 = null;
		#endregion

		#region Imports

		/// <summary>
		/// Wraps comctl32.dll
		/// </summary>
		private class ComCtl32
		{
			[DllImport("comctl32.dll")] 
			public static extern IntPtr ImageList_GetIcon(IntPtr hIML, int i, uint flags);
		}

		/// <summary>
		/// Declaration of the IComponentConfigInterface interface
		/// </summary>
		[System.Runtime.InteropServices.ComImport]
		[System.Runtime.InteropServices.Guid("d634cbe0-57bd-11d1-b4e0-00aa003d3cb3")]
		[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
		private interface IComponentConfigInterface
		{
			/// <summary>
			/// PreserveSig makes the HRESULT come back as a plain int instead of being turned into
			/// an exception.
			/// </summary>
			[System.Runtime.InteropServices.PreserveSig]
         int LaunchConfigDialog(IntPtr hParent);

			[System.Runtime.InteropServices.PreserveSig]
         IntPtr GetButtonImage();
		}
		#endregion Imports

		/// <summary>
		/// True if this device config represents a valid xcalibur devices
		/// </summary>
		public bool Valid
		{
			get
			{
				return m_ComponentConfigInterfaceCreated || m_BasicComInterfaceCreated;
			}
		}
		/// <summary>
		/// Indicates the device's name
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
		}

		/// <summary>
		/// Indicates if the device does not return a valid image
		/// </summary>
		public bool DeviceFailsToReturnImage
		{
         get
         {
            return _deviceFailsToReturnImage;
         }
		}

		// Represents an ASCII encoded name of the driver
		private readonly string m_name;

      // Represents the descriptive name
      private readonly string _descrpitiveName;
	}
}
