/*
 * Plain mutable holder of copy-progress counters, folder path, label and status text, with no
 * logic.
 */
namespace Valmebex.Forms
{
    using System.Text;
    public class MailCopyStatus
    {
        public string folderPath;
        public string restoredMessageLabel;
        public int folderProgress, folderMaximum;
        public int folderMessageProgress, folderMessageMaximum;
        public int messageProgress;
        /// <summary>
        /// Defaults to null, so a caller must assign it before appending.
        /// </summary>
        public StringBuilder status;
    }
}
