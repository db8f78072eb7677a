namespace Valmebex.Ux.Parts.Forms
{
    /// <summary>
    /// State of one property page: loaded once it has been shown, dirty once it holds unsaved edits.
    /// </summary>
    public class FmPropertyPageInfo
    {
        public bool IsInitialized { get; set; }

        public bool IsDirty { get; set; }
    }
}
