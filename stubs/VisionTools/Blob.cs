// Stand-in for the vision library (Cognex.VisionPro.Blob): connected light or dark regions.
using System;
using System.Collections.Generic;

namespace Cognex.VisionPro.Blob
{
    public enum CogBlobSegmentationPolarityConstants { LightBlobs, DarkBlobs }
    public enum CogBlobMeasureConstants { Area }
    public enum CogBlobAxisConstants { Principal }

    public class CogBlobSegmentation { public CogBlobSegmentationPolarityConstants Polarity { get; set; } }

    public class CogBlob
    {
        public CogBlobSegmentation SegmentationParams { get; } = new CogBlobSegmentation();
        public bool SortEnabled { get; set; }
        public CogBlobMeasureConstants SortMeasure { get; set; }
        public bool SortAscending { get; set; } = true;
    }

    public class CogBlobResult
    {
        internal double Area;
        internal CogRectangleAffine Box;
        public CogRectangleAffine GetBoundingBox(CogBlobAxisConstants axis) => Box;
    }

    public class CogBlobResults
    {
        internal List<CogBlobResult> Blobs = new List<CogBlobResult>();
        public List<CogBlobResult> GetBlobs() => new List<CogBlobResult>(Blobs);
    }

    public class CogBlobTool : IDisposable
    {
        public ICogImage InputImage { get; set; }
        public CogBlob RunParams { get; } = new CogBlob();
        public CogBlobResults Results { get; private set; }

        public void Run()
        {
            throw new NotImplementedException();
        }

        public void Dispose() => Results = null;
    }
}
