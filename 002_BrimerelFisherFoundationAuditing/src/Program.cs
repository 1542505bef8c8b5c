/*
 * Runs the authorization manager form only when the named lock is free and the administrator check
 * passes; otherwise a message explains the refusal and the program exits. The lock is taken first
 * and released after the form's message loop ends.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;
using Mutex = NamedMutexStandIn.Mutex;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Mutex mutex = new Mutex(false, "AuthorizationManager");
			// A zero timeout sends a second instance straight to the warning instead of blocking.
			if (mutex.WaitOne(0, false))
			{
				try
				{
					if (CommonUtils.IsAdministrator)
					{
						Application.EnableVisualStyles();
						// Must run before any window exists, so it precedes Application.Run.
						Application.SetCompatibleTextRenderingDefault(false);
						var exceptionHandler = new CustomExceptionHandler();
						// Subscribed before Run so exceptions on the UI thread reach the handler.
						Application.ThreadException += exceptionHandler.OnThreadException;
						Application.Run(new BrimerelFisher.Foundation.Auditing.XcalUserManager.FormAuthorizationManager());
					}
					else
					{
						MessageBox.Show("The Logged-in user is not an administrator." +
							"Please start the program with admin access permission by right-clicking it, then clicking Run As Administrator." +
							"Alternatively you can also set the Run this Program as an administrator property to elevate the permission", "Brimerel Foundation Authorization Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
						Application.Exit();
					} 
				}
				finally
				{
					// Only the instance that acquired the lock reaches this release.
					mutex.ReleaseMutex();
				}
			}
			else
			{
				MessageBox.Show(Convert.ToString("You cannot have two instance of this application running.", Thread.CurrentThread.CurrentCulture), Convert.ToString("Authorization Manager", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
				Application.Exit();
			}
		}
	}
}
