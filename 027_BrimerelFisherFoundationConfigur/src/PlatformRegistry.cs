/*
 * Opens keys in two fixed registry trees, one under HKEY_LOCAL_MACHINE and one under
 * HKEY_CURRENT_USER, both rooted at the same relative path. Each public Get method turns an enum
 * value into a key by recursion: a non-root value asks the private OpenRegistryKey for its parent,
 * and OpenRegistryKey calls back into the one-argument Get overload for that parent, so the path
 * is rebuilt one level at a time from the root. Child key names are the enum member names. The
 * CreateKey helpers add missing children under a parent opened for writing. The three-argument
 * machine overload and all current-user overloads go through these helpers. Intermediate keys are
 * disposed on the way, and the returned key belongs to the caller.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace BrimerelFisher.Foundation.Configuration
{
	/// <summary>
	/// Provides static methods and constants for accessing platform specific registry data.
	/// </summary>
	[CLSCompliant(false)]
	public static class PlatformRegistry
	{

		/// <summary>
		/// Relative path used as the ApplicationRoot of both trees. The current-user create
		/// fallbacks rebuild this path from the literals "Software" and "Brimerel Scientific", so a
		/// change here must be repeated in those three places.
		/// </summary>
		private const string rootName = @"Software\Brimerel Scientific";

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey key)
		{
			RegistryKey returnKey = null;

			// Resolves by walking up to the root. For example, DataSetVals calls
			// OpenRegistryKey(DataSetList, DataSetVals), which resolves DataSetList, then
			// Auditing, then Foundation, then ApplicationRoot. The result is Software\Brimerel
			// Scientific\Foundation\Auditing\DataSetList\DataSetVals, opened read-only.
			switch (key)
			{
				case AuditingLocalMachineRegistryKey.ApplicationRoot:
					// A 64-bit process is sent to the 32-bit registry view, so it reads the same
					// keys a 32-bit process sees under HKLM\Software.
					if (Environment.Is64BitProcess)
					{
						// Only the base key is disposed here. The subkey it opens is a separate
						// RegistryKey object, and that object is what gets returned.
						using (RegistryKey registry32Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
						{
							returnKey = registry32Key.OpenSubKey(rootName);
						}
					}
					else
					{
						returnKey = Registry.LocalMachine.OpenSubKey(rootName);
					}
					break;
				case AuditingLocalMachineRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingLocalMachineRegistryKey.ApplicationRoot, key);
					break;
				case AuditingLocalMachineRegistryKey.Auditing:
					returnKey = OpenRegistryKey(
						AuditingLocalMachineRegistryKey.Foundation, key);
					break;
				// CFR_Database, DataSetList and MultiUser all sit directly under Auditing.
				case AuditingLocalMachineRegistryKey.CFR_Database:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key);
						break;
				case AuditingLocalMachineRegistryKey.DataSetList:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key);
					break;
				// DataSetListDlg and DataSetVals sit one level deeper, under DataSetList.
				case AuditingLocalMachineRegistryKey.DataSetListDlg:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key);
					break;
				case AuditingLocalMachineRegistryKey.DataSetVals:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key);
					break;
				// Global hangs directly off the application root, as a sibling of Foundation
				// rather than beneath it.
				case AuditingLocalMachineRegistryKey.Global:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.ApplicationRoot, key);
					break;
				case AuditingLocalMachineRegistryKey.MultiUser:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key);
					break;
			}

			// Null when any level of the chain is missing. It is also null for enum values no case
			// handles, such as BrimerelXCALIBURRegistryKeyPath in this overload.
			return returnKey;
		}

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <param name="permission">A value that specifies whether a key is retrieved to a read-only or read/write interface.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey key,
			RegistryKeyPermissionCheck permission)
		{
			RegistryKey returnKey = null;

			// Same tree as the one-argument overload, but the permission check is applied only to
			// the key finally opened. Every parent along the way is opened read-only by the
			// one-argument overload inside OpenRegistryKey.
			switch (key)
			{
				case AuditingLocalMachineRegistryKey.ApplicationRoot:
					if (Environment.Is64BitProcess)
					{
						using (RegistryKey registry32Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
						{
							returnKey = registry32Key.OpenSubKey(rootName, permission);
						}
					}
					else
					{
						returnKey = Registry.LocalMachine.OpenSubKey(rootName, permission);
					}
					break;
				case AuditingLocalMachineRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingLocalMachineRegistryKey.ApplicationRoot, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.Auditing:
					returnKey = OpenRegistryKey
						(AuditingLocalMachineRegistryKey.Foundation,
							key, permission);
					break;
				case AuditingLocalMachineRegistryKey.CFR_Database:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.DataSetList:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.DataSetListDlg:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.DataSetVals:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.Global:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.ApplicationRoot, key, permission);
					break;
				case AuditingLocalMachineRegistryKey.MultiUser:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key, permission);
					break;
			}

			// As above, null for a missing level or an unhandled enum value. Nothing is created
			// here.
			return returnKey;
		}

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <param name="permission">A value that specifies whether a key is retrieved to a read-only or read/write interface.</param>
		/// <param name="access">The access requested.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey key,
			RegistryKeyPermissionCheck permission, RegistryRights access)
		{
			RegistryKey returnKey = null;

			// Adds requested rights to the open. For the leaf and second-level keys it also
			// creates the key when opening fails. ApplicationRoot, Foundation and Auditing are
			// only opened, never created.
			switch (key)
			{
				case AuditingLocalMachineRegistryKey.ApplicationRoot:
					if (Environment.Is64BitProcess)
					{
						using (RegistryKey registry32Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
						{
							returnKey = registry32Key.OpenSubKey(rootName, permission, access);
						}
					}
					else
					{
						returnKey = Registry.LocalMachine.OpenSubKey(rootName, permission, access);
					}
					break;
				case AuditingLocalMachineRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingLocalMachineRegistryKey.ApplicationRoot, key, permission, access);
					break;
				case AuditingLocalMachineRegistryKey.Auditing:
					returnKey = OpenRegistryKey
						(AuditingLocalMachineRegistryKey.Foundation,
							key, permission, access);
					break;
				case AuditingLocalMachineRegistryKey.CFR_Database:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key,
						permission, access);
					// Opening gives null when the key or its parent is absent.
					// CreateLocalMachineKey then opens the parent for writing and creates the
					// child. A key made this way comes from CreateSubKey(string), so it is
					// writable whatever permission and access were passed in.
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.Auditing, key);
					}
					break;
				case AuditingLocalMachineRegistryKey.DataSetList:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key,
						 permission, access);
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.Auditing, key);
					}
					break;
				case AuditingLocalMachineRegistryKey.DataSetListDlg:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key,
						permission, access);
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.DataSetList, key);
					}
					break;
				case AuditingLocalMachineRegistryKey.DataSetVals:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, key,
						permission, access);
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.DataSetList, key);
					}
					break;
				case AuditingLocalMachineRegistryKey.Global:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.ApplicationRoot, key,
						permission, access);
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.ApplicationRoot, key);
					}
					break;
				case AuditingLocalMachineRegistryKey.MultiUser:
					returnKey = OpenRegistryKey(AuditingLocalMachineRegistryKey.Auditing, key,
						permission, access);
					if (returnKey == null)
					{
						returnKey = CreateLocalMachineKey(
							AuditingLocalMachineRegistryKey.Auditing, key);
					}
					break;
				// Alias for the DataSetList key. It resolves to Software\Brimerel
				// Scientific\Foundation\Auditing\DataSetList, with the same create-if-missing
				// behaviour.
				case AuditingLocalMachineRegistryKey.BrimerelXCALIBURRegistryKeyPath:
					returnKey = GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey.DataSetList, permission, access);
					break;
			}

			return returnKey;
		}

		/// <summary>
		/// Opens the parent read/write with QueryValues|SetValue|CreateSubKey through the three-argument
		/// overload, then creates the child under it. CreateSubKey returns the existing key if
		/// another caller created it first.
		/// </summary>
		private static RegistryKey CreateLocalMachineKey(AuditingLocalMachineRegistryKey parentKey,
			AuditingLocalMachineRegistryKey keyToCreate)
		{
			// The parent goes through the three-argument overload, so a missing parent of a
			// creatable kind is created first. For example, creating DataSetVals when DataSetList
			// is absent first creates DataSetList under Auditing, then DataSetVals under it.
			RegistryKey key = GetLocalMachineRegistryKey(parentKey, RegistryKeyPermissionCheck.ReadWriteSubTree,
				System.Security.AccessControl.RegistryRights.QueryValues |
				System.Security.AccessControl.RegistryRights.SetValue |
				System.Security.AccessControl.RegistryRights.CreateSubKey);

			// The registry name is the enum member name. Renaming an enum member therefore changes
			// which key is read or written.
			return key.CreateSubKey(System.Enum.GetName(typeof(AuditingLocalMachineRegistryKey),
				keyToCreate));
		}

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey key)
		{
			RegistryKey returnKey = null;

			// Unlike the machine tree, every level here is opened writable and created when
			// missing. No 32-bit view is selected.
			switch (key)
			{
				case AuditingCurrentUserRegistryKey.ApplicationRoot:
					// Passing true opens the root for writing, which the CreateKey calls below
					// rely on for adding children.
					returnKey = Registry.CurrentUser.OpenSubKey(rootName, true);
					if (returnKey == null)
					{
						// Fallback that creates the root under Software. If Software itself cannot
						// be opened, nothing is created and null is returned.
						using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(@"Software", true))
						{
							if (softwareKey != null)
								returnKey = softwareKey.CreateSubKey(@"Brimerel Scientific");
						}
					}
					break;
				case AuditingCurrentUserRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingCurrentUserRegistryKey.ApplicationRoot, key);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.ApplicationRoot, key);
					}
					break;
				case AuditingCurrentUserRegistryKey.Auditing:
					returnKey = OpenRegistryKey(
						AuditingCurrentUserRegistryKey.Foundation, key);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Foundation, key);
					}
					break;
				// Audit_Viewer and CRCValidation are handled the same way as the group that
				// follows: both are opened or created directly under Auditing.
				case AuditingCurrentUserRegistryKey.Audit_Viewer:
				case AuditingCurrentUserRegistryKey.CRCValidation:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing,key);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key);
					}
					break;
				case AuditingCurrentUserRegistryKey.DefaultFolders:
				case AuditingCurrentUserRegistryKey.XConvert:
				case AuditingCurrentUserRegistryKey.LibraryManager:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing, key);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key);
					}
					break;
			}

			// The two alias values are not handled in this overload, so they return null.
			return returnKey;
		}

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <param name="permission">A value that specifies whether a key is retrieved to a read-only or read/write interface.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey key,
			RegistryKeyPermissionCheck permission)
		{
			RegistryKey returnKey = null;

			// Every level is opened with the caller's permission check but with rights fixed at
			// WriteKey. Missing keys are created with the caller's permission.
			switch (key)
			{
				case AuditingCurrentUserRegistryKey.ApplicationRoot:
					returnKey = Registry.CurrentUser.OpenSubKey(rootName, permission, RegistryRights.WriteKey);
					if (returnKey == null)
					{
						using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(@"Software", permission, RegistryRights.WriteKey))
						{
							if (softwareKey != null)
								returnKey = softwareKey.CreateSubKey(@"Brimerel Scientific", permission);
						}
					}
					break;
				case AuditingCurrentUserRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingCurrentUserRegistryKey.ApplicationRoot, key,
						permission, RegistryRights.WriteKey);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.ApplicationRoot, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.Auditing:
					returnKey = OpenRegistryKey
						(AuditingCurrentUserRegistryKey.Foundation,
							key,
							permission, RegistryRights.WriteKey);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Foundation, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.Audit_Viewer:
				case AuditingCurrentUserRegistryKey.CRCValidation:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing,key,
						permission, RegistryRights.WriteKey);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.DefaultFolders:
				case AuditingCurrentUserRegistryKey.XConvert:
				case AuditingCurrentUserRegistryKey.LibraryManager:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing, key,
						permission, RegistryRights.WriteKey);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key, permission);
					}
					break;
				// Aliases recurse into this same overload. BrimerelXCALIBURRegistryKeyPath yields
				// Software\Brimerel Scientific\Foundation\Auditing\CRCValidation.
				// XcaliburRootPathRegistryKeyPath yields ...\Auditing\DefaultFolders.
				case AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath:
					returnKey = GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.CRCValidation, permission);
					break;
				case AuditingCurrentUserRegistryKey.XcaliburRootPathRegistryKeyPath:
					returnKey = GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.DefaultFolders, permission);
					break;
			}

			return returnKey;
		}

		/// <summary>
		/// Returns the fully qualified path to the requested Foundation registry key.
		/// </summary>
		/// <param name="key">The registry key for which the path is to be returned.</param>
		/// <param name="permission">A value that specifies whether a key is retrieved to a read-only or read/write interface.</param>
		/// <param name="access">The access requested.</param>
		/// <returns>The path to the specified registry key.</returns>
		public static RegistryKey GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey key,
			RegistryKeyPermissionCheck permission, RegistryRights access)
		{
			RegistryKey returnKey = null;

			// Same tree and create-if-missing rules as the two-argument overload, but the caller's
			// access rights replace the fixed WriteKey when keys are opened.
			switch (key)
			{
				case AuditingCurrentUserRegistryKey.ApplicationRoot:
					returnKey = Registry.CurrentUser.OpenSubKey(rootName, permission, access);
					if (returnKey == null)
					{
						// Software is opened with the caller's permission and access, and the new
						// root is created with that same permission.
						using (RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(@"Software", permission, access))
						{
							if (softwareKey != null)
								returnKey = softwareKey.CreateSubKey(@"Brimerel Scientific", permission);
						}
					}
					break;
				case AuditingCurrentUserRegistryKey.Foundation:
					returnKey = OpenRegistryKey(
						AuditingCurrentUserRegistryKey.ApplicationRoot, key, permission, access);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.ApplicationRoot, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.Auditing:
					returnKey = OpenRegistryKey
						(AuditingCurrentUserRegistryKey.Foundation,
							key, permission,
							access);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Foundation, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.Audit_Viewer:
				case AuditingCurrentUserRegistryKey.CRCValidation:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing, key, permission, access);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.DefaultFolders:
				case AuditingCurrentUserRegistryKey.XConvert:
				case AuditingCurrentUserRegistryKey.LibraryManager:
					returnKey = OpenRegistryKey(AuditingCurrentUserRegistryKey.Auditing, key, permission, access);
					if (returnKey == null)
					{
						returnKey = CreateKey(
							AuditingCurrentUserRegistryKey.Auditing, key, permission);
					}
					break;
				case AuditingCurrentUserRegistryKey.BrimerelXCALIBURRegistryKeyPath:
					returnKey = GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.CRCValidation, permission, access);
					break;
				case AuditingCurrentUserRegistryKey.XcaliburRootPathRegistryKeyPath:
					returnKey = GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey.DefaultFolders, permission, access);
					break;
			}

			return returnKey;
		}

		/// <summary>
		/// The parent comes from the one-argument overload, which opens or creates every level
		/// above it writable. The child is then created or, if it already exists, opened for
		/// writing.
		/// </summary>
		private static RegistryKey CreateKey(AuditingCurrentUserRegistryKey parentKey,
			AuditingCurrentUserRegistryKey keyToCreate)
		{
			RegistryKey key = GetCurrentUserRegistryKey(parentKey);

			return key.CreateSubKey(System.Enum.GetName(typeof(AuditingCurrentUserRegistryKey),
				keyToCreate));
		}

		/// <summary>
		/// The parent is always opened ReadWriteSubTree with QueryValues|SetValue|CreateSubKey, whatever the
		/// caller passes. Only the new child uses the permission argument.
		/// </summary>
		private static RegistryKey CreateKey(AuditingCurrentUserRegistryKey parentKey,
			AuditingCurrentUserRegistryKey keyToCreate, RegistryKeyPermissionCheck permission)
		{
			// The parent is resolved through the three-argument overload, which opens each level
			// through OpenRegistryKey and so through the one-argument overload. For example,
			// creating DefaultFolders opens Auditing with these rights, after Foundation and
			// ApplicationRoot have been opened, or created if missing, along the way.
			RegistryKey key = GetCurrentUserRegistryKey(parentKey, RegistryKeyPermissionCheck.ReadWriteSubTree,
				System.Security.AccessControl.RegistryRights.QueryValues |
				System.Security.AccessControl.RegistryRights.SetValue |
				System.Security.AccessControl.RegistryRights.CreateSubKey);

			// Only the child is created with the caller's permission check. The parent always gets
			// the fixed rights above.
			return key.CreateSubKey(System.Enum.GetName(typeof(AuditingCurrentUserRegistryKey),
				keyToCreate), permission);
		}

		/// <summary>
		/// A missing parent or child gives null, which callers test for.
		/// </summary>
		private static RegistryKey OpenRegistryKey(AuditingLocalMachineRegistryKey rootkey,
					AuditingLocalMachineRegistryKey childKey)
		{
			RegistryKey returnKey = null;

			// The parent is disposed as soon as the child is opened. The child is a separate
			// object and stays valid for the caller.
			using (RegistryKey openedkey = GetLocalMachineRegistryKey(rootkey))
			{
				returnKey = openedkey == null ? null : openedkey.OpenSubKey(
					System.Enum.GetName(typeof(AuditingLocalMachineRegistryKey),
					childKey));
			}
			return returnKey;
		}

		private static RegistryKey OpenRegistryKey(AuditingLocalMachineRegistryKey rootkey,
			AuditingLocalMachineRegistryKey childKey, RegistryKeyPermissionCheck permission)
		{
			RegistryKey returnKey = null;

			// The parent is opened read-only through the one-argument overload. Only the child is
			// opened with the requested permission check.
			using (RegistryKey openedkey = GetLocalMachineRegistryKey(rootkey))
			{
				returnKey = openedkey == null ? null : openedkey.OpenSubKey(
					System.Enum.GetName(typeof(AuditingLocalMachineRegistryKey),
					childKey), permission);
			}
			return returnKey;
		}

		private static RegistryKey OpenRegistryKey(AuditingLocalMachineRegistryKey rootkey,
					AuditingLocalMachineRegistryKey childKey, RegistryKeyPermissionCheck permission,
			RegistryRights access)
		{
			RegistryKey returnKey = null;

			// This serves the three-argument Get overload. Its parent chain is still opened
			// read-only, and only the final child receives the requested permission and rights.
			using (RegistryKey openedkey = GetLocalMachineRegistryKey(rootkey))
			{
				returnKey = openedkey == null ? null : openedkey.OpenSubKey(
					System.Enum.GetName(typeof(AuditingLocalMachineRegistryKey),
					childKey), permission, access);
			}
			return returnKey;
		}

		private static RegistryKey OpenRegistryKey(AuditingCurrentUserRegistryKey rootkey,
			AuditingCurrentUserRegistryKey childKey)
		{
			RegistryKey returnKey = null;

			// The parent comes from the one-argument current-user overload, which creates missing
			// levels. Passing true opens the child writable. A missing child still yields null,
			// which leads the caller to create it.
			using (RegistryKey openedkey = GetCurrentUserRegistryKey(rootkey))
			{
				returnKey = openedkey.OpenSubKey(
					System.Enum.GetName(typeof(AuditingCurrentUserRegistryKey),
					childKey), true);
			}
			return returnKey;
		}

		private static RegistryKey OpenRegistryKey(AuditingCurrentUserRegistryKey rootkey,
			AuditingCurrentUserRegistryKey childKey, RegistryKeyPermissionCheck permission,
			RegistryRights access)
		{
			RegistryKey returnKey = null;

			// Both the two-argument and three-argument current-user overloads use this. The parent
			// is opened writable through the one-argument overload, while the child gets exactly
			// the permission and rights passed in.
			using (RegistryKey openedkey = GetCurrentUserRegistryKey(rootkey))
			{
				returnKey = openedkey.OpenSubKey(
					System.Enum.GetName(typeof(AuditingCurrentUserRegistryKey),
					childKey), permission, access);
			}
			return returnKey;
		}
	}
}
