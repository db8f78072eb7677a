namespace Valmebex.Ux
{
    /// <summary>
    /// The images of a computer node in the snap-in's image list.
    /// </summary>
    public enum IconState
    {
        Connected = (int)ImageManager.SnapinImages.Computer
    }
}
