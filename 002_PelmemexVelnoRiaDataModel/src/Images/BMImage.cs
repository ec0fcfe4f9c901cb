// Image records of a chip run (the images themselves are files in the run's Data folder),
// written from their callers in ChipRun and the calibration classes.
using System;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel.Images
{
	[Serializable]
	public class ImageBase
	{
		public enum eImageType
		{
			Data
		}

		public eImageType ImageType = eImageType.Data;
		public string FileName;
	}

	/// <summary>One image of a run: which dye and cycle it shows and how the camera took it.</summary>
	[Serializable]
	public class BMImage : ImageBase
	{
		public Dye DyeUsed;
		/// <summary>Image set (cycle) the image belongs to.</summary>
		public int DataIndex;
		public int DataIndexOffset;
		public double DoseMeterReading;
		public double NormalizedDoseMeterReading = 1.0;
		public double ImageRotationRelatedToChipDefinition;
		public int BitsPerColorPlane;
		public int ColorFormat;
		public int ElementSizeInbytes;
		public Rectangle ActiveArea;
		public PointF PixelResolution;
	}
}
