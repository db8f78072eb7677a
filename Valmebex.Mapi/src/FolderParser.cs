using System;
using System.Collections.Generic;
using System.Linq;
using Valmebex.Diagnostics.Tracing;
using System.Reflection;

namespace Valmebex.Mapi
{
    /// <summary>
    /// Parses folders returned by TSM4Exch agent in /GETFOLDERS
    /// command. 
    /// </summary>
    public class FolderParser
    {
        /// <summary>
        /// Expects a buffer of fields split by U+001C: "FOLDERS", then a count, then per folder its
        /// type, then one field for each FolderFieldType from FOLDER_PATH up to
        /// FOLDER_DATA_NUM_INDEX. If the first field is anything else, the result is empty.
        /// </summary>
        static public List<MailboxFolder> Parse(char[] buffer, MapiFilter filter)
        {
            string methodSignature = MethodBase.GetCurrentMethod().ReflectedType.ToString() + " - " + MethodBase.GetCurrentMethod().ToString();
            Tm.TraceInformation(Tm.TraceFm, "Entering: {0}", methodSignature);

            List<MailboxFolder> folders = new List<MailboxFolder>();
            List<MailboxFolder> returnedFolders;

            // The buffer may hold a trailing NUL from Receive, so the last field can carry it.
            string strTemp = new string(buffer);

             string[] subString = strTemp.Split('\u001C');

             int currentIndex = 0;

             //check the first string
             if (subString[currentIndex++].CompareTo("FOLDERS") == 0)
             {
                 // A missing or non-numeric count throws here; so does a listing that ends early.
                 int numFolders = int.Parse(subString[currentIndex++]);
                 string token = null;
                 for (int i = 0; i < numFolders; i++)
                 {
                     // The type is cast without a range check, so unknown numbers become
                     // FolderType values that match no name.
                     MailboxFolder.FolderType folderType = (MailboxFolder.FolderType)int.Parse(subString[currentIndex++]);
                     Tm.TraceInformation(Tm.TraceFm, "Folder Type: {0} ", folderType);
                    //there will be a bunch of info returned for each folder. First string is the folder type.
                   
                    //then there will be a bunch of data, the number of which is indicated
                    // merely by markers in the buffer, but which we don't really care about
                    // so we'll just zip on past it

                    //each foldertype is parsed differently, depending on what restrictions are required
                    switch (folderType)
                    {
                        default:
                            {
                                MailboxFolder folder = new MailboxFolder();
                                folder.Type = folderType;

                                // Starts at 1 because the type field at index 0 was consumed
                                // above. Each pass uses one field, even blank ones, so the read
                                // position stays aligned with the record layout.
                                for (int j = 1; j < (int)FolderFieldType.FOLDER_DATA_NUM_INDEX; j++)
                                {
                                    token = subString[currentIndex++];
                                    // A blank path field leaves the constructor's empty Path in
                                    // place.
                                    if (string.IsNullOrWhiteSpace(token))
                                        continue;
                                    switch ((FolderFieldType)j)
                                    {
                                        case FolderFieldType.FOLDER_PATH:
                                            folder.Path = token;
                                            break;

                                    }
                                }
                                folders.Add(folder);
                                break;
                            }
                    }
                 }
             }

            // With no folder filter, every parsed folder is returned in listing order.
            if (filter == null || !filter.IsFolderFilter())
            {
                returnedFolders = folders;
            }
            else
            {
                returnedFolders = new List<MailboxFolder>();
                foreach (MailboxFolder folder in folders)
                {
                   string[] subfolders= folder.GetFolders();
                    string lastFolder = subfolders[subfolders.Length - 1];
                    // Compares only the leaf name, as a case-insensitive substring test.
                    if (lastFolder.ToUpper().Contains(filter.FolderString.ToUpper()))
                    {
                        //If going to add this leaf folder, be sure also to add its parent folders
                        if (subfolders.Length > 1)
                        {
                            //need to add the parent folders (if not already added)
                            string tempPath = subfolders[0];
                            // Builds each ancestor path one level longer on every pass, for
                            // example A, then A+DELIMITER+B for the leaf A/B/C. Ancestors missing
                            // from the listing are skipped.
                            for (int i = 0; i < subfolders.Length-1; i++)
                            {
                                MailboxFolder selectedFolder = folders.Where(x=>x.Path == tempPath).FirstOrDefault();
                                if (selectedFolder != null)
                                {
                                    //selectedFolder is the result of the 0th element of the search string,
                                    // The second iteration will return result of 0 & 1 element of the search. So on. 
                                    returnedFolders.Add(selectedFolder);
                                }
                                tempPath = tempPath + Valmebex.Mapi.MailboxFolder.DELIMITER + subfolders[i + 1];
                            }
                        }

                        returnedFolders.Add(folder);
                    }
                }
                // Removes ancestors added more than once when several matching leaves share a
                // parent; the first position of each is kept.
                returnedFolders = returnedFolders.Distinct().ToList();
            }
            Tm.TraceInformation(Tm.TraceFm, "Leaving: {0}", methodSignature);
            return returnedFolders;
        }
        /// <summary>
        /// Field positions inside one folder record; FOLDER_DATA_NUM_INDEX is the field count,
        /// which is 2.
        /// </summary>
        private enum FolderFieldType
        {
            FOLDER_TYPE=0,
            FOLDER_PATH,
            FOLDER_DATA_NUM_INDEX,
        }
    }
}
