using Valmebex.Ux.BaseClasses;

namespace Valmebex.Ux.Views
{
    /// <summary>
    /// The root node's start page; its control is rebuilt from the tree each time it is shown.
    /// </summary>
    public class StartPageFormView : FmFormView
    {
        protected override void OnShow()
        {
            base.OnShow();
            ((StartPageControl)Control).RefreshData();
        }
    }
}
