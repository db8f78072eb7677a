namespace Valmebex.Ux.FastBackImr
{
    /// <summary>
    ///   Windows system error codes the mailbox restore traces with.
    /// </summary>
    internal static class Errors
    {
        public const int ERROR_SUCCESS = 0;
    }
}
