namespace Valmebex.Ux.BaseClasses
{
    /// <summary>
    /// Window message ids a control's ProcessCmdKey compares against to see a key press.
    /// </summary>
    public static class FmKeyProcessingConstants
    {
        public const int WM_KEYDOWN = 0x0100;

        public const int WM_SYSKEYDOWN = 0x0104;
    }
}
