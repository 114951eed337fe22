/*
 * The program's shared images, read from Properties/Resources.resx.
 */
using System.Drawing;
using System.Resources;

namespace swiftbrowser.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// If no embedded resource set matches this base name, the first property read throws
        /// MissingManifestResourceException.
        /// </summary>
        static ResourceManager _manager = new ResourceManager("swiftbrowser.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap btnClose
        {
            // An absent key makes GetObject return null, so the property gives null.
            get { return (Bitmap)_manager.GetObject("btnClose"); }
        }

        internal static Bitmap img_add
        {
            get { return (Bitmap)_manager.GetObject("img_add"); }
        }
    }
}
