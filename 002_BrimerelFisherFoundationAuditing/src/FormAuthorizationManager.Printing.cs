/*
 * Builds and prints a report of the print-out permissions of every secure group in the list box.
 * The print button picks private or domain groups from the radio button. ReadPrintPermissions
 * turns each group's stored key values into fixed-width text rows, and the group's members are
 * gathered from the matching source. The database event log then writes rows and members to
 * Permission.log under the platform installation path. That file is closed and reopened as the
 * shared m_streamReader, which PrintPage reads page by page, so the reader must exist before
 * printing starts and is closed afterwards.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;


using BrimerelFisher.Foundation.NativeMethods.Win32;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

#endregion

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    public partial class FormAuthorizationManager : Form
    {
        #region Methods

        /// <summary>
        /// Reads the Print out permissions and returns a list with all permissions
        /// </summary>
        private List<string> ReadPrintPermissions(string groupName, bool isPrivate)
        {
            List<string> permissions = new List<string>();
            TreeInfo info;
            // Private groups come from privateSecureGroups and domain groups from
            // secureGroupCollection, both looked up by group name.
            if (!isPrivate)
            { info = secureGroupCollection[groupName]; }
            else
            { info = privateSecureGroups[groupName]; }
            // info.appName and info.keyValues are parallel lists: the entry at counter in
            // keyValues is the comma-separated key string for that application's controls.
            for (int counter = 0; counter < info.appName.Count; counter++)
            {                
                //get the App Name
                string appName = info.appName[counter];
                string appDescription = GetTrueName(info.appName[counter]);
                // Translation entries are picked by whether their text begins with the application
                // name, and their order must match the comma-separated keys, because control i
                // reads appPermissions[i].
                List<string> lstAppControls = m_lstTranslation.FindAll(x => x.StartsWith(appName));
                //Get the permissions as a comma seperated string
                string[] appPermissions = info.keyValues[counter].Split(',');
                //loop through all app Controls
                for (int controlCount = 0; controlCount < lstAppControls.Count; controlCount++)
                {
                    //get the control name and help id
                    string[] formItem = lstAppControls[controlCount].Split('=');
                    // The part before '=' is the help id: the application name, one separator
                    // character, then the control name, which is why the control name starts at
                    // appName.Length + 1.
                    string ctrlHelpID = formItem[0];
                    //the second half is the control name along with its permission status
                    string controlName = ctrlHelpID.Substring(appName.Length + 1);

                    //The property Permissions is appended be the group member list
                    //For Print Permissions we split the clipped off this property and get the orignal
                    string xcalKeys = appPermissions[controlCount];

                    //Further clip the onpo properties
                    //So from the last two values of the Notify value which is Notify+2h
                    //we get the number 2 and take that number parse with the help of call
                    //the GetPermissions to parse the value to the appropriate permission
                    int xcalKeysLength = xcalKeys.Length;
                    // Only the last two characters are used: for a key ending in "32", the print
                    // options are 2 from the final character and the permission digit is 3 from
                    // the one before it, which GetPermissions turns into text.
                    string strPrint = xcalKeys.Substring(xcalKeysLength - 2);
                    //the cast the bitwise ored string to a pure integer number to recieve the print options
                    int ctrlPrintOptions = Convert.ToInt32(xcalKeys.Substring(xcalKeysLength - 1));
                    int ctrlPermission = Convert.ToInt32(strPrint[0].ToString(), Thread.CurrentThread.CurrentCulture);
                    strPrint = GetPermissions(ctrlPermission);

                    // These cuts keep every column inside its padded width. A description becomes
                    // at most 31 characters, so 32 minus its length is at least 1. A control name
                    // of 45 or more becomes 47, leaving at least 1 of 48. The permission text is
                    // at most 10, leaving at least 4 of 14. Without them new string would get a
                    // negative count and throw.
                    if (appDescription.Length > 29)
                    {
                        string temp = appDescription.Substring(0, 29);
                        appDescription = temp + "..";
                    }
                    if (controlName.Length >= 45)
                    {
                        string temp = controlName.Substring(0, 45);
                        controlName = temp + "..";
                    }
                    if (strPrint.Length > 10)
                    {
                        string temp = strPrint.Substring(0, 10);
                        strPrint = temp;
                    }
                    // These defaults stay when no option matches.
                    string print = "Hidden";
                    string comments = "n/a";
                    string user = "n/a";

                    //PrintOptions Should be Handled This Way
                    if (ctrlPrintOptions == Convert.ToInt32(PrintOptionBits.Grayed))
                    { print = "Grayed"; }
                    // Each check compares the whole option value for equality, so only these exact
                    // values, or the Comments plus CurrentUser sum, change a column.
                    if (ctrlPrintOptions == Convert.ToInt32(PrintOptionBits.Comments) ||
                        ctrlPrintOptions == Convert.ToInt32(PrintOptionBits.Comments) + Convert.ToInt32(PrintOptionBits.CurrentUser))
                    { comments = "yes"; }
                    if (ctrlPrintOptions == Convert.ToInt32(PrintOptionBits.CurrentUser) ||
                        ctrlPrintOptions == Convert.ToInt32(PrintOptionBits.Comments) + Convert.ToInt32(PrintOptionBits.CurrentUser))
                    { user = "Current User"; }

                    // Columns are padded with spaces so they line up in the monospaced font that
                    // PrintPage uses.
                    string strOutput = appDescription + (new string(' ', 32 - appDescription.Length)) +
                                       controlName + (new string(' ', 48 - controlName.Length)) +
                                       strPrint + (new string(' ', 14 - strPrint.Length)) +
                                       comments + (new string(' ', 5)) +
                                       print + (new string(' ', 5)) + user;
                    permissions.Add(strOutput);
                }
            }
            return permissions;
        }

          private void btnPrint_Click(object sender, EventArgs e)
        {
            // Nothing is written or printed when the list holds no groups.
            if (lstSecureGroups.Items.Count == 0)
            { return; }
            #region try

            try
            {
                //get the permissions and store it in a text file
                bool isPrivate = true;
                // The domain radio button selects domain groups; otherwise the groups are treated
                // as private.
                if (rdDomain.Checked)
                { isPrivate = false; }
                string log = string.Empty;
                if (!string.IsNullOrEmpty(Constants.PlatformInstallationPath))
                { log = Constants.PlatformInstallationPath + "\\" + "Permission.log"; }
                // The old report is deleted first, so OpenOrCreate starts from an empty file
                // instead of overwriting only the start of the old one.
                if (File.Exists(log))
                { File.Delete(log); }

                FileStream fs = new FileStream(log, FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs);

                for (int count = 0; count < lstSecureGroups.Items.Count; count++)
                {
                    string groupName = lstSecureGroups.Items[count].ToString();
                    List<string> permissions = ReadPrintPermissions(groupName, isPrivate);
                    // Members come from pvtGroupMemberCollection for private groups, or an empty
                    // list if the group has no entry there. For domain groups they come from the
                    // local group API when the user's domain name equals the machine name,
                    // ignoring case, and from the database event log otherwise.
                    List<string> members = new List<string>();
                    if (isPrivate)
                    {
                        if (pvtGroupMemberCollection.ContainsKey(groupName))
                        { members = pvtGroupMemberCollection[groupName];}
                        else
                        { members = new List<string>();}
                    }
                    else if (String.Compare(Environment.UserDomainName, Environment.MachineName, true) == 0)
                    { members = NetApi32.NetLocalGroupGetMembers(null, groupName);}
                    else
                    { members = DataBaseEventLog.GetGroupMembers(groupName); }
                    // The writer and file stay open across all groups, and each group's rows and
                    // members are appended to them.
                    this.m_dataBaseEventsLog.PrintPermissions(sw, log, groupName, permissions, members, WorkBookPathCollection);
                }
                
                //flushes the streamwriter to avoid data loss
                sw.Close();
                // The file must be closed before it is reopened for reading, since buffered text
                // only reaches the file when the writer closes.
                fs.Close();
                
                printDialog1.Document = printDocument1;
                fs = new FileStream(log, FileMode.Open);
                // PrintPage reads from this shared reader, so it has to be opened before Print is
                // called; Print raises the PrintPage events before it returns.
                m_streamReader = new StreamReader(fs);
                if (printDialog1.ShowDialog() == DialogResult.OK)
                { printDocument1.Print();}
                fs.Close();
            }
            catch (Exception ex)
            {
                // Any failure, such as file access or a member lookup, shows a message and logs
                // the stack trace; the finally block still closes the reader if one was opened.
                DataBaseEventLog.ShowMessage(Properties.Resources.PrintError, "Print Click");
                CommonUtils.WriteToLogFile("Print Click", ex.StackTrace);
            }
            finally
            {
                
                if (m_streamReader != null)
                {
                    m_streamReader.Close();
                }
            }


            #endregion

        }

          private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            int numberOfLinesOnAPage;
            //Find the previously wrote last line
            //This name is to be printed as the application name
            string last = m_lstTranslation[m_lstTranslation.Count - 1];
            // The last translation entry holds an application name and short name separated by
            // '|'. Joined by 18 spaces, they form the line after which the page must end.
            string[] lasts = last.Split('|');
            string lastAppName = lasts[0];
            string lastAppShortName = lasts[1];
            string lastApp = lastAppName + "                  " + lastAppShortName;

            numberOfLinesOnAPage = 0;
            float linesPerPage = 0;
            string line = null;
            Rectangle dimCheck = e.MarginBounds;
            // Text starts 30 units left of and above the margin bounds.
            float leftMargin = dimCheck.Left - 30;
            dimCheck = e.MarginBounds;
            float topMargin = dimCheck.Top - 30;
            Font printFont = new Font("Courier New", 7, FontStyle.Regular);
            SolidBrush myBrush = new SolidBrush(Color.Black);

            // Every line of the 7-point Courier New font has the same height, so the page holds
            // margin height divided by line height lines; for example, a height of 1000 and a
            // 10-unit line give 100 lines.
            linesPerPage = e.MarginBounds.Height / printFont.GetHeight(e.Graphics);
            while ((numberOfLinesOnAPage < linesPerPage) && ((line = m_streamReader.ReadLine()) != null))
            {
                float yPos = topMargin + (numberOfLinesOnAPage * printFont.GetHeight(e.Graphics));
                e.Graphics.DrawString(line, printFont, myBrush, leftMargin, yPos, new StringFormat());
                if (line.StartsWith(lastApp))
                {
                    // Setting the count to linesPerPage ends the page right after the marker line,
                    // so the following lines start on a new page.
                    numberOfLinesOnAPage = Convert.ToInt32(linesPerPage);
                }
                numberOfLinesOnAPage++;
            }

            // If the loop stopped because the page was full, line still holds the last drawn line
            // and is not null, so another page is requested. Only an exhausted reader leaves it
            // null and ends printing.
            if (line != null)
            {
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }
            myBrush.Dispose();
        }
          protected override void Dispose(bool disposing)
        {
            // The designer's components container is disposed only on explicit disposal; the base
            // form then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
         #endregion
    }
}
