// Stand-in for the vision library (Cognex.VisionPro.ImageFile): image files read and written through System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Cognex.VisionPro.Exceptions;

namespace Cognex.VisionPro.ImageFile
{
    public enum CogImageFileModeConstants { Read, Write }

    /// <summary>Image file of any format System.Drawing reads (bmp, png, jpg, tif); written by its extension.</summary>
    public class CogImageFile
    {
        string path;
        CogImageFileModeConstants mode;
        readonly List<ICogImage> images = new List<ICogImage>();

        protected virtual ImageFormat WriteFormat(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".jpg": case ".jpeg": return ImageFormat.Jpeg;
                case ".tif": case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Bmp;
            }
        }

        public void Open(string filename, CogImageFileModeConstants mode)
        {
            path = filename;
            this.mode = mode;
            images.Clear();
            if (mode != CogImageFileModeConstants.Read) return;
            using (var b = new Bitmap(filename))
            {
                var dim = new FrameDimension(b.FrameDimensionsList[0]);
                for (int i = 0; i < b.GetFrameCount(dim); i++)
                {
                    b.SelectActiveFrame(dim, i);
                    images.Add(new CogImage8Grey(b));
                }
            }
        }

        public int Count => images.Count;
        public ICogImage this[int index] => images[index];

        public void Append(ICogImage image)
        {
            if (path == null || mode != CogImageFileModeConstants.Write) throw new CogException("The image file is not open for writing.");
            images.Add(image);
            // Each call saves just this image over the whole file, so after several appends the
            // file holds only the last one, whereas the vision library keeps every appended image
            // in its multi-image file formats.
            using (var b = image.ToBitmap()) b.Save(path, WriteFormat(path));
        }

        public void Close() => path = null;
    }

    public class CogImageFileBMP : CogImageFile
    {
        protected override ImageFormat WriteFormat(string file) => ImageFormat.Bmp;
    }

    /// <summary>Each Run reads the next image of the open file into OutputImage.</summary>
    public class CogImageFileTool
    {
        int next;
        public CogImageFile Operator { get; } = new CogImageFile();
        public ICogImage OutputImage { get; private set; }
        public event EventHandler Ran;

        public void Run()
        {
            if (Operator.Count == 0) throw new CogException("The image file holds no image.");
            OutputImage = Operator[next++ % Operator.Count];
            Ran?.Invoke(this, EventArgs.Empty);
        }
    }
}
