using System.Drawing;

namespace Flickr2Frame.Properties
{
    /// <summary>
    /// The icon and images of Flickr2Frame.exe, embedded from the Resources folder as plain files, so
    /// that they load with System.Drawing alone. The art is missing: each file is a blank placeholder.
    /// </summary>
    internal class Resources
    {
        internal static Icon Family
        {
            get { return new Icon(typeof(Resources), "Family.ico"); }
        }

        internal static Bitmap Warning { get { return new Bitmap(typeof(Resources), "Warning.png"); } }
        internal static Bitmap Abort { get { return new Bitmap(typeof(Resources), "Abort.png"); } }
        internal static Bitmap Search { get { return new Bitmap(typeof(Resources), "Search.png"); } }
        internal static Bitmap Error { get { return new Bitmap(typeof(Resources), "Error.png"); } }
        internal static Bitmap USB { get { return new Bitmap(typeof(Resources), "USB.png"); } }
        internal static Bitmap Flickr { get { return new Bitmap(typeof(Resources), "Flickr.png"); } }
        internal static Bitmap Delete { get { return new Bitmap(typeof(Resources), "Delete.png"); } }
        internal static Bitmap Copy { get { return new Bitmap(typeof(Resources), "Copy.png"); } }
        internal static Bitmap Complete { get { return new Bitmap(typeof(Resources), "Complete.png"); } }
    }
}
