namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// The input errors of a property page; the capacity licensing page makes one when it checks
    /// its fields.
    /// </summary>
    public class ErrorHandler
    {
    }
}
