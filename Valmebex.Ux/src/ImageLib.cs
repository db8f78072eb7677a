namespace Valmebex.Ux
{
    /// <summary>
    /// Images of the snap-in's image list by what they show.
    /// </summary>
    public enum ImageLib
    {
        Wizard = (int)ImageManager.SnapinImages.Wizard
    }
}
