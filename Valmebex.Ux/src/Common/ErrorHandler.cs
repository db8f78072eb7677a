using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Windows.Forms;
using Dp.Client;
using Valmebex.Common;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Common
{
    /// <summary>
    /// The lengths a server item may have.
    /// </summary>
    public static class ParameterLength
    {
        public const int M64 = 64;
        public const int M512 = 512;
    }

    /// <summary>
    /// Checks a property page's fields: each check marks the control in the page's error provider
    /// when it fails, clears the mark when it passes, and says whether it passed.
    /// </summary>
    public class ErrorHandler
    {
        private static bool Mark(ErrorProvider errorProvider, Control control, bool valid, string message)
        {
            errorProvider.SetError(control, valid ? string.Empty : message);
            return valid;
        }

        public bool ValidateNotNullOrEmpty(ErrorProvider errorProvider, Control control)
        {
            return Mark(errorProvider, control, !string.IsNullOrWhiteSpace(control.Text), FmString.ANameContainingLettersNumbersSpacesRequired);
        }

        /// <summary>Digits only; an empty field passes unless required.</summary>
        public bool ValidateNumeric(ErrorProvider errorProvider, Control control, bool required)
        {
            string text = control.Text.Trim();
            bool valid = text.Length == 0 ? !required : text.All(char.IsDigit);
            return Mark(errorProvider, control, valid, FmString.ANumericValueIsRequired);
        }

        /// <summary>Not empty, at most maxLength characters, no blanks.</summary>
        public bool ValidateTsmServerItemNaming(ErrorProvider errorProvider, Control control, int maxLength)
        {
            string text = control.Text.Trim();
            if (!ValidateNotNullOrEmpty(errorProvider, control))
                return false;
            if (text.Length > maxLength)
                return Mark(errorProvider, control, false, FmString.TheMaxCharactersAllowedIs + " " + maxLength);
            return Mark(errorProvider, control, !text.Any(char.IsWhiteSpace), FmString.FollowingCharactersAreNotAllowedMessage + " ' '");
        }

        /// <summary>A node name: at most 64 characters, no blanks.</summary>
        public bool ValidateTsmNodeName(ErrorProvider errorProvider, Control control)
        {
            return ValidateTsmServerItemNaming(errorProvider, control, ParameterLength.M64);
        }

        /// <summary>With only one destination configured, the destination chosen must be it.</summary>
        public bool ValidateBackupDestination(ErrorProvider errorProvider, ComboBox control, string destination)
        {
            return Mark(errorProvider, control, string.Equals(control.Text.Trim(), destination, StringComparison.OrdinalIgnoreCase), FmString.SelectDestination);
        }

        /// <summary>The file, as a name alone in the folder or as a path.</summary>
        public bool ValidateFileExists(ErrorProvider errorProvider, Control control, string folder)
        {
            string file = control.Text.Trim();
            bool valid = file.Length > 0 && File.Exists(Path.IsPathRooted(file) ? file : Files.PathCombine(folder, file));
            return Mark(errorProvider, control, valid, FmString.TheFileDoesNotExist);
        }

        /// <summary>A file or folder name: none of the characters a path cannot hold.</summary>
        public bool ValidateFcmPathChars(ErrorProvider errorProvider, Control control)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).Distinct().ToArray();
            return Mark(errorProvider, control, control.Text.IndexOfAny(invalid) < 0, FmString.FilenameContainsInvalidCharacters);
        }

        /// <summary>
        /// The path (a folder when isFolder) on the computer, through PowerShell as the account
        /// given; with no computer, on this one.
        /// </summary>
        public bool ValidatePathExistsForRemote(ErrorProvider errorProvider, Control control, bool isFolder, string computer, PSCredential credential)
        {
            bool exists = false;
            var parameters = new List<string> { control.Text.Trim() };
            if (isFolder)
                parameters.Add("-PathType Container");
            if (parameters[0].Length > 0)
                new DpCommonRemote().TestPathCmdlet(out exists, ref parameters, computer, credential);
            return Mark(errorProvider, control, exists, isFolder ? FmString.TheFolderDoesNotExist : FmString.TheFileDoesNotExist);
        }

        /// <summary>No two filled-in node names alike; each repeated one is marked.</summary>
        public bool ValidateDuplicateNodeName(ErrorProvider errorProvider, List<TextBox> controls)
        {
            bool valid = true;
            foreach (TextBox control in controls.Where(c => c.Text.Trim().Length > 0))
            {
                bool unique = controls.Count(c => string.Equals(c.Text.Trim(), control.Text.Trim(), StringComparison.OrdinalIgnoreCase)) == 1;
                valid &= Mark(errorProvider, control, unique, FmString.DuplicateNodeName);
            }
            return valid;
        }
    }
}
