using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager;
using BrimerelFisher.Foundation.NativeMethods.Win32;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// The authorization manager's audit trail (history and event records of its session, through
    /// CFRUtil) and the sections of the security settings file (xcal.outi) that it reads and writes.
    /// It is built with the program, not in CommonUtil, because CFRUtil itself builds on CommonUtil.
    /// </summary>
    public class DataBaseEventLog
    {
        private readonly CFRUtility database;
        private readonly string applicationName;
        private readonly Dictionary<string, int> menuIds = new Dictionary<string, int>();
        private readonly List<KeyValuePair<string, string>> otherGlobalFlags = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Opens the session of the application in the audit database, when one is configured.
        /// </summary>
        public DataBaseEventLog(string applicationName)
        {
            this.applicationName = applicationName;
            CurrentApp = applicationName;
            if (IsConfigured())
            {
                database = new CFRUtility();
                database.RegisterAppSession(Environment.MachineName, Environment.UserName, Secur32.GetCurrentUserFullName(), applicationName);
            }
        }

        /// <summary>
        /// The application whose settings the next records are about.
        /// </summary>
        public string CurrentApp { get; set; }

        public bool IsConfigured()
        {
            return CommonUtils.OpenDataBaseKey != null;
        }

        public static void ShowMessage(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The members of a group: "domain\group" of its domain, else of this machine.
        /// </summary>
        public static List<string> GetGroupMembers(string groupName)
        {
            try
            {
                int slash = groupName.IndexOf('\\');
                return slash < 0 ? NetApi32.NetLocalGroupGetMembers(null, groupName)
                    : DomainGroupsHelper.NetGroupGetUsers(groupName.Substring(slash + 1), groupName.Substring(0, slash));
            }
            catch (Win32Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// A history record of a changed setting: the item, the kind of change, the values before and
        /// after, and the secure group it belongs to.
        /// </summary>
        public void AddAuditEntry(string itemChanged, string changeType, string oldValue, string newValue, string groupName)
        {
            if (database == null)
            {
                return;
            }
            var records = new DBHistoryCollection();
            records.Add(new DBHistoryRecord
            {
                DateTime = DateTime.Now, ComputerName = Environment.MachineName, UserName = Environment.UserName,
                ApplicationName = applicationName, ItemChanged = itemChanged, ChangeType = changeType,
                OldValue = oldValue, NewValue = newValue, UserData1 = groupName, UserData2 = CurrentApp,
            });
            database.AddHistoryRecords(records, records.Count);
        }

        public void AppendHistoryRecordLight(string itemChanged, string changeType, string oldValue, string newValue, string groupName)
        {
            AddAuditEntry(itemChanged, changeType, oldValue, newValue, groupName);
        }

        /// <summary>
        /// An event record of the session.
        /// </summary>
        public void AddAuditEvent(string eventText, string comments, string userResponse)
        {
            if (database == null)
            {
                return;
            }
            var records = new DBEventCollection();
            records.Add(new DBEventRecord
            {
                DateTime = DateTime.Now, ComputerName = Environment.MachineName, UserName = Environment.UserName,
                ApplicationName = applicationName, Event = eventText, Comments = comments, UserResponse = userResponse,
            });
            database.AddEventRecords(records, records.Count);
        }

        /// <summary>
        /// Commits the session's records, the history ones as changes of the file named.
        /// </summary>
        public void Commit(string fileName, string filePath)
        {
            if (database != null)
            {
                database.CommitAll(fileName, filePath);
            }
        }

        public void DiscardAllRecords()
        {
            if (database != null)
            {
                database.DiscardAll();
            }
        }

        /// <summary>
        /// The id of a menu item, the same for the same application, menu and item names.
        /// </summary>
        public int GenerateMenuID(string application, string menu, string item)
        {
            string name = application + "|" + menu + "|" + item;
            int id;
            if (!menuIds.TryGetValue(name, out id))
            {
                id = menuIds.Count + 1;
                menuIds.Add(name, id);
            }
            return id;
        }

        /// <summary>
        /// The entries of a comma-separated value.
        /// </summary>
        public List<string> GetMembers(string values)
        {
            var members = new List<string>();
            foreach (string value in (values ?? string.Empty).Split(','))
            {
                if (value.Trim().Length > 0)
                {
                    members.Add(value.Trim());
                }
            }
            return members;
        }

        /// <summary>
        /// The predefined comments of [Global Flags]; usePredefined: whether they must be used.
        /// </summary>
        public List<string> LoadGlobalFlags(IniFileHandler handler, ref bool usePredefined)
        {
            otherGlobalFlags.Clear();
            foreach (string key in handler.GetKeys(Constants.GlobalFlags))
            {
                if (string.Compare(key, Constants.UserPredefinedComments, true) == 0)
                {
                    usePredefined = string.Compare(handler.GetValue(Constants.GlobalFlags, key), Constants.True, true) == 0;
                }
                else if (string.Compare(key, Constants.DefinedComments, true) != 0)
                {
                    otherGlobalFlags.Add(new KeyValuePair<string, string>(key, handler.GetValue(Constants.GlobalFlags, key)));
                }
            }
            return GetMembers(handler.GetValue(Constants.GlobalFlags, Constants.DefinedComments));
        }

        /// <summary>
        /// A section whose keys each have a list of values (private group members, workbook paths).
        /// </summary>
        public Dictionary<string, List<string>> LoadPrivateGroupMembers(IniFileHandler handler, string section)
        {
            var entries = new Dictionary<string, List<string>>();
            foreach (string key in handler.GetKeys(section))
            {
                entries[key] = GetMembers(handler.GetValue(section, key));
            }
            return entries;
        }

        /// <summary>
        /// The secure template folder of each application.
        /// </summary>
        public Dictionary<string, string> LoadSecureTemplateFolders(IniFileHandler handler)
        {
            var folders = new Dictionary<string, string>();
            foreach (string key in handler.GetKeys(Constants.SecureTemplatePath))
            {
                folders[key] = handler.GetValue(Constants.SecureTemplatePath, key);
            }
            return folders;
        }

        public void SaveEntriesToOutiFile(Dictionary<string, List<string>> entries, IniFileHandler handler, string section)
        {
            handler.WriteSection(section);
            foreach (KeyValuePair<string, List<string>> entry in entries)
            {
                handler.AddValue(section, entry.Key, string.Join(Constants.ValueSeparator, entry.Value.ToArray()));
            }
        }

        public void SaveGlobalFlagSection(List<string> predefinedComments, IniFileHandler handler, bool usePredefined)
        {
            foreach (KeyValuePair<string, string> flag in otherGlobalFlags)
            {
                handler.AddValue(Constants.GlobalFlags, flag.Key, flag.Value);
            }
            handler.AddValue(Constants.GlobalFlags, Constants.UserPredefinedComments, usePredefined ? Constants.True : Constants.False);
            handler.AddValue(Constants.GlobalFlags, Constants.DefinedComments, string.Join(Constants.ValueSeparator, predefinedComments.ToArray()));
        }

        /// <summary>
        /// [Translations]: "application|menu|item=ids", by which an application finds its items.
        /// </summary>
        public void SaveTranslationSection(List<string> translations, IniFileHandler handler)
        {
            handler.WriteSection(Constants.Translations);
            foreach (string translation in translations)
            {
                int equals = translation.IndexOf('=');
                handler.AddValue(Constants.Translations, translation.Substring(0, equals), translation.Substring(equals + 1));
            }
        }

        public void SaveSecureTemplateFolders(IniFileHandler handler, Dictionary<string, string> folders)
        {
            handler.WriteSection(Constants.SecureTemplatePath);
            foreach (KeyValuePair<string, string> folder in folders)
            {
                handler.AddValue(Constants.SecureTemplatePath, folder.Key, folder.Value);
            }
        }

        public void SaveSystemSection(IniFileHandler handler, bool privateGroups)
        {
            handler.AddValue(Constants.System, Constants.PrivateMode, privateGroups ? Constants.True : Constants.False);
        }

        /// <summary>
        /// Writes a secure group's members, permissions and the applications' workbook paths to the
        /// print file.
        /// </summary>
        public void PrintPermissions(StreamWriter writer, string logFile, string groupName, List<string> permissions,
            List<string> members, Dictionary<string, List<string>> workBookPaths)
        {
            writer.WriteLine("Secure group: " + groupName);
            writer.WriteLine("Members: " + string.Join(", ", members.ToArray()));
            writer.WriteLine();
            foreach (string permission in permissions)
            {
                writer.WriteLine(permission);
            }
            foreach (KeyValuePair<string, List<string>> paths in workBookPaths)
            {
                writer.WriteLine(paths.Key + " workbook paths: " + string.Join(", ", paths.Value.ToArray()));
            }
            writer.WriteLine();
        }
    }
}
