using System;
using System.Drawing;

namespace BottomScanSetupTool
{
    /// <summary>
    /// An image that arrived on a reader's page.
    /// </summary>
    public class ImageArrivedDeviceDocumentEventArgs : EventArgs
    {
        public ImageArrivedDeviceDocumentEventArgs(DeviceDocument document, Image image)
        {
            Document = document;
            Image = image;
        }

        public DeviceDocument Document { get; }

        public Image Image { get; }
    }
}
