// Stand-in for MMC 3.0's Microsoft.ManagementConsole snap-in classes (SnapIn, its image lists and
// its installer): only the members the console snap-in uses, run by the plain console window.
using System.Collections.Generic;
using System.Configuration.Install;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    public abstract class NamespaceSnapInBase
    {
        ScopeNode _rootNode;

        public Advanced.Console Console { get; internal set; }

        public SnapInImageList SmallImages { get; } = new SnapInImageList();

        public SnapInImageList LargeImages { get; } = new SnapInImageList();

        /// <summary>The top of the scope-node tree; the console shows it once OnInitialize has set it.</summary>
        public ScopeNode RootNode
        {
            get { return _rootNode; }
            set
            {
                _rootNode = value;
                if (value != null)
                    value.OwnSnapIn = this;
                Changes.Raise();
            }
        }

        protected internal virtual void OnInitialize()
        {
        }

        protected internal virtual void OnShutdown(AsyncStatus status)
        {
        }
    }

    public abstract class SnapIn : NamespaceSnapInBase
    {
    }

    /// <summary>The snap-in's images: each strip added is cut into square images as high as the strip.</summary>
    public sealed class SnapInImageList
    {
        internal readonly List<Image> Images = new List<Image>();

        public void AddStrip(Bitmap imageStrip)
        {
            int size = imageStrip.Height;
            for (int x = 0; x + size <= imageStrip.Width; x += size)
                Images.Add(imageStrip.Clone(new Rectangle(x, 0, size, size), imageStrip.PixelFormat));
            Changes.Raise();
        }
    }

    /// <summary>Base of the snap-in's installer class, run by InstallUtil.</summary>
    public class SnapInInstaller : Installer
    {
    }

    /// <summary>Tells the console window that something it shows has changed.</summary>
    internal static class Changes
    {
        internal static event System.Action Raised;

        internal static void Raise()
        {
            Raised?.Invoke();
        }
    }
}
