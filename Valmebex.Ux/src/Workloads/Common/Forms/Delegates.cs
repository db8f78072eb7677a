/*
 * Declares callback types for form buttons: the details callback takes a visibility flag, and the
 * completion and close callbacks take nothing.
 */
namespace Valmebex.Ux.Workloads.Common.Forms
{
    public delegate void DetailsButtonAction(bool visibility);
    public delegate void OperationCompleteAction();
    public delegate void CloseButtonAction();
}
