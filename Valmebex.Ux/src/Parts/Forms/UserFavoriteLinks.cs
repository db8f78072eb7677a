namespace Valmebex.Ux.Parts.Forms
{
    using System;
    using System.ComponentModel;
    using System.Security.Permissions;
    using System.Windows.Forms;

    using Valmebex.Common;

    using Dp.Client;

    using Valmebex.Diagnostics.Tracing;

    using Valmebex.Resources.Messages;

    /// <summary>
    /// This form will be used to set the favorite links
    /// </summary>
    public partial class UserFavoriteLinks : FcmPropertiesUserControl
    {
        /// <summary>
        /// The list bound to the grid. It is null until InitializePage loads it, and it is replaced
        /// on every activation.
        /// </summary>
        private BindingList<FavoriteLink> _sdList;
        private readonly FavoriteLinks _sd = new FavoriteLinks();

        public UserFavoriteLinks(FormProperties sheet) : base(sheet)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the stored links each time the page becomes active, so grid edits not yet saved
        /// are replaced by the stored list.
        /// </summary>
        public override void SetActive()
        {
            InitializePage();

            //  Let the parent know if it's ok to enable the apply button.
            FmPropertySheet.ApplyButtonEnabled = true;
        }

        public override bool IsOkayToContinue()
        {
            bool isOkay = true;
            
            // A page that was never shown was never loaded, so nothing is validated or saved and
            // the stored links stay as they are.
            if (FmPropertyPage.IsInitialized)
            {
                isOkay = ParametersAreValid();

                if (isOkay)
                {
                    // The save happens only when every row passes. One bad cell blocks the whole
                    // list.
                    _sd.SaveFavoriteLinks(_sdList);
                }
            }

            return isOkay;
        }

        private void InitializePage()
        {
            try
            {
                _sdList = _sd.GetFavoriteLinks();

                storageDeviceBindingSource.DataSource = _sdList;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // Set even when loading threw, so IsOkayToContinue will still validate and save
            // whatever _sdList then holds.
            FmPropertyPage.IsInitialized = true;
        }

        private bool ParametersAreValid()
        {
            bool isOkay = true;

            // Every row is checked, without stopping at the first error, so each bad cell gets its
            // error text. The ternary keeps false once any cell fails.
            foreach (DataGridViewRow storageDevice in storageDeviceDataGridView.Rows)
            {
                if (storageDevice != null)
                {
                    // ValidateCell returns false if there is an error.
                    isOkay = ValidateCell(storageDevice.Index, FavoriteLinks.NameColumn) ? isOkay : false;
                    isOkay = ValidateCell(storageDevice.Index, FavoriteLinks.UriColumn) ? isOkay : false;
                }
            }

            return isOkay;
        }

        private void storageDeviceDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (FavoriteLinks.UriColumn == e.ColumnIndex)
                {
                    var sd = storageDeviceDataGridView.Rows[e.RowIndex];

                    if (sd != null)
                    {
                        var favLink = sd.DataBoundItem as FavoriteLink;

                        if (favLink != null && favLink.Uri != null)
                        {
                            Uri uri = null;

                            // Try to create a valid URL from the URL supplied
                            bool success = Uri.TryCreate(favLink.Uri, UriKind.Absolute, out uri);
                            if (success)
                            {
                                // Clears any error left by an earlier validation now that the text
                                // parses.
                                SetErrorCell(e.RowIndex, e.ColumnIndex, string.Empty);
                            }
                            else
                            {
                                favLink.Uri = AdjustUriFormat(e, favLink.Uri) ?? favLink.Uri;

                                success = Uri.TryCreate(favLink.Uri, UriKind.Absolute, out uri);

                                if (success)
                                {
                                    SetErrorCell(e.RowIndex, e.ColumnIndex, string.Empty);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.FormatException fe)
            {
                // FormattingApplied false makes the grid format the raw value itself.
                e.FormattingApplied = false;
                Tm.TraceException(Tm.TraceFm, fe);
            }
            catch (Exception ex)
            {
                e.FormattingApplied = false;
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
   
        /// <summary>
        /// Try to adjust the URI format so that it becomes valid.
        /// First try to make a valid address by adding http:// in front of uriName
        /// If that's not successful, then try again by adding http://www in front of uriName
        /// </summary>
        private string AdjustUriFormat(DataGridViewCellFormattingEventArgs formatting, string uriName)
        {
            // Returns null when the cell has no value or neither prefixed form parses. The caller
            // keeps the link's own text when the result is null.
            string returnValue = null;

            if (formatting.Value != null)
            {
                // Stays false unless a prefixed form parses, so the grid falls back to its own
                // formatting.
                formatting.FormattingApplied = false;

                try
                {
                    Uri uri = null;
                    string s = string.Format("http://{0}", uriName);

                    // Try to create a properly formed URI string without "www" at the beginning
                    bool success = Uri.TryCreate(s, UriKind.Absolute, out uri);

                    // Failed to form a valid URI so try again with "www"
                    // e.g. http://asdf --> http://www.asdf
                    if (!success)
                    {
                        s = string.Format("http://www.{0}", uriName);
                        success = Uri.TryCreate(s, UriKind.Absolute, out uri);
                    }

                    if (success)
                    {
                        // The displayed value and the returned value are the same prefixed string.
                        formatting.Value = s;
                        returnValue = s;

                        // To tell UI that cell formatting has been done
                        formatting.FormattingApplied = true;
                    }
                }
                catch (System.FormatException ex)
                {
                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
            
            return returnValue;
        }

        // Returns true if the cell info is OK
        private bool ValidateCell(int rowIndex, int columnIndex)
        {
            // Columns other than Name and Uri, a missing bound item, and any exception all count
            // as invalid.
            bool returnValue = false;

            try
            {
                var sd = storageDeviceDataGridView.Rows[rowIndex];

                if (sd != null)
                {
                    var favLink = sd.DataBoundItem as FavoriteLink;

                    if (favLink != null)
                    {
                        switch (columnIndex)
                        {
                            case FavoriteLinks.NameColumn:
                                returnValue = !string.IsNullOrEmpty(favLink.Name);
                                SetErrorCell(rowIndex, columnIndex, returnValue ? string.Empty : FmString.PleaseEnterName);
                                break;

                            case FavoriteLinks.UriColumn:
                                Uri uri = null;
                                string uriError = string.Empty;

                                // Only absolute URIs pass. Relative text such as "example.com"
                                // fails here unless CellFormatting has already prefixed it.
                                returnValue = Uri.TryCreate(favLink.Uri, UriKind.Absolute, out uri);
                                if (!returnValue)
                                {
                                    uriError = FmString.IncorrectlyFormedUrl;
                                }
                                else
                                {
                                    // The URI was correct, lets see if we can get to it.
                                    returnValue = CanConnectToUrl(favLink.Uri);
                                    if (!returnValue)
                                    {
                                        uriError = FmString.UnableToConnectToUrl;
                                    }
                                }

                                // An empty string clears the error on both the row and the cell.
                                SetErrorCell(rowIndex, columnIndex, uriError);
                                break;

                            default:
                                break;
                        }
                    }
                }
            }
            catch (System.FormatException fe)
            {
                Tm.TraceException(Tm.TraceFm, fe);
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return returnValue;
        }

        // Validate the cell contents
        private void storageDeviceDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // The result is ignored and e.Cancel is never set, so an invalid cell shows its error
            // but the user can still leave it.
            ValidateCell(e.RowIndex, e.ColumnIndex);
        }

        // Connection check for the URL; currently every URL is accepted.
        private bool CanConnectToUrl(string url)
        {
            bool returnValue = true;

            return returnValue;
        }

        // When editing the cell and the Return key is pressed, the display is updated
        [SecurityPermission(SecurityAction.Demand)]
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Two queued Tab keystrokes move the current cell on, which commits the edit. The
            // Return key itself is still passed to the base handler.
            if (keyData == Keys.Return && storageDeviceDataGridView.IsCurrentCellInEditMode)
            {
                SendKeys.Send("{Tab}");
                SendKeys.Send("{Tab}");
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The same message goes on the row and on the cell. Exceptions, such as an out-of-range
        /// index, are traced and ignored.
        /// </summary>
        private void SetErrorCell(int rowIndex, int colIndex, string errorMessage)
        {
            try
            {
                storageDeviceDataGridView.Rows[rowIndex].ErrorText = errorMessage;
                storageDeviceDataGridView.Rows[rowIndex].Cells[colIndex].ErrorText = errorMessage;
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            } 
        }

        private void storageDeviceDataGridView_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Commits the edit so the bound FavoriteLink holds the new text. Validate(false)
                // runs validation whatever the AutoValidate setting is.
                if (storageDeviceDataGridView.IsCurrentCellInEditMode)
                {
                    storageDeviceDataGridView.EndEdit();
                    this.Validate(false);
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
        }
    }
}
