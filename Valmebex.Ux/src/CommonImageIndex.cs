namespace Valmebex.Ux
{
    /// <summary>
    /// Images of the snap-in's image list shared by the nodes.
    /// </summary>
    public enum CommonImageIndex
    {
        FolderFilter = (int)ImageManager.SnapinImages.Filter
    }
}
