/*
 * Captures two camera frames of a card, one for a barcode and one for an orientation mark, and
 * turns them into a barcode string and an orientation flag. Read drives the whole sequence. It
 * opens the camera, applies per-frame settings, switches the device's digital outputs around each
 * grab, runs each frame through PrepareImage (scale, rotate, crop), and closes the camera in a
 * finally block. The tuning values (crops, rotation, shutter speeds, thresholds, gain) are shared
 * fields set through properties, ResetSettings or LoadSettings. SaveSettings writes them back
 * through CameraReaderSettings, and Read uses whatever values are current when it starts.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using DTKBarReader;
using FirmwareInterface;
using VideologyCapture;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Bitmap = System.Drawing.Bitmap;
using System.Xml;
using System.Threading;
using System;
using System.Windows.Threading;

namespace Gen2Instrument
{
   /// <summary>
   /// One instance owns one Camera and one BarcodeReader; the Camera is created lazily by Open and
   /// reused across reads.
   /// </summary>
   public class CameraReader
   {
      /// <summary>
      /// The Gen2 device used to control the camera's lighting
      /// </summary>
      private IGen2Device device;

      /// <summary>
      /// The reference to the camera instance
      /// </summary>
      private Camera camera;

      /// <summary>
      /// The one-dimensional barcode reading engine
      /// </summary>
      private BarcodeReader engine;

      /// <summary>
      /// True to log collected images to the log path
      /// </summary>
      private bool logImages;

      /// <summary>
      /// The path to log captured images to
      /// </summary>
      private string logPath;

      /// <summary>
      /// The minimum white pixels count expected in the orientation mark (strip of barcode) to consider that the card is valid
      /// </summary>
      private int orientationThresholdCount = 80;

      /// <summary>
      /// The minimum image brightness expected in the orientation mark (strip of barcode) to consider that the card is valid
      /// </summary>
      private float orientationThresholdBrightness = 0.2f;

      /// <summary>
      /// The shutter speed to set at capturing time.
      /// </summary>
      private ShutterSpeeds shutterSpeed = ShutterSpeeds._4;

      /// <summary>
      /// The shutter speed to set at orientation scanning time.
      /// </summary>
      private ShutterSpeeds orientationShutterSpeed = ShutterSpeeds._4;
      
      /// <summary>
      /// Barcode crop rectangle
      /// </summary>
      private Rectangle barcodeCropRect = new Rectangle(160, 208, 300, 130);

      /// <summary>
      /// Orientation crop rectangle
      /// </summary>
      private Rectangle orientationCropRect = new Rectangle(98, 125, 12, 36);

      /// <summary>
      /// Edge enhancement. 0 - disable, > 0 - enable.
      /// </summary>
      private int edgeEnhancement = 18;

      /// <summary>
      /// Gain to set to the camera.
      /// </summary>
      private long cameraGain = 32;

      /// <summary>
      /// Image rotation, in degrees
      /// </summary>
      private float imageRotation = -35;
      /// <summary>
      /// Gates both LogImage and the red crop outline drawn in PrepareImage; LogPath must also be
      /// non-null for any file to be written.
      /// </summary>
      public bool LogImages { get { return logImages; } set { logImages = value; } }
      public string LogPath { get { return logPath; } set { logPath = value; } }
      /// <summary>
      /// Read sets orientation true when at least this many pixels of the orientation crop exceed
      /// OrientationThresholdBrightness. With the default 12 by 36 crop, at most 11 x 35 = 385
      /// pixels are tested, because the scan starts at index 1.
      /// </summary>
      public int OrientationThresholdCount { get { return orientationThresholdCount; } set { orientationThresholdCount = value; } }
      /// <summary>
      /// Compared with Color.GetBrightness, the HSL lightness (max+min)/2 on a 0 to 1 scale; e.g. a
      /// pixel (200,200,200) gives about 0.78 and counts against the default 0.2.
      /// </summary>
      public float OrientationThresholdBrightness { get { return orientationThresholdBrightness; } set { orientationThresholdBrightness = value; } }
      private bool skipOrientationOffset = false;
      /// <summary>
      /// When true, PrepareImage drops the 150-pixel horizontal shift it otherwise applies to the
      /// orientation frame.
      /// </summary>
      public bool SkipOrientationOffset { get { return skipOrientationOffset; } set { skipOrientationOffset = value; } }
      private bool skipLeds = false;
      /// <summary>
      /// When true, Read drives outputs 5, 7 and 6 low instead of switching them on; this flag is
      /// not part of the saved settings.
      /// </summary>
      public bool SkipLeds { get { return skipLeds; } set { skipLeds = value; } }
      public ShutterSpeeds ShutterSpeed { get { return shutterSpeed; } set { shutterSpeed = value; } }
      /// <summary>
      /// Applied just before the orientation grab, replacing ShutterSpeed; ShutterSpeed is set
      /// again at the start of the next Read.
      /// </summary>
      public ShutterSpeeds OrientationShutterSpeed { get { return orientationShutterSpeed; } set { orientationShutterSpeed = value; } }

      /// <summary>
      /// Casts the integer straight to ShutterSpeeds with no range check; the camera only receives
      /// it at the next Read.
      /// </summary>
      public void SetShutterSpeed(int speed)
      {
        ShutterSpeed = (ShutterSpeeds)speed;
      }

      /// <summary>
      /// Applied for the barcode grab only; Read forces edge enhancement to 0 before the
      /// orientation grab.
      /// </summary>
      public int EdgeEnhancement { get { return edgeEnhancement; } set { edgeEnhancement = value; } }
      /// <summary>
      /// Sent to the camera as AGC only when it reports CameraModel.CM1, where the long is cast to
      /// int.
      /// </summary>
      public long CameraGain { get { return cameraGain; } set { cameraGain = value; } }


      private bool skipOrientation;
      /// <summary>
      /// When true, Read still scans the orientation image but then forces orientation to true.
      /// </summary>
      public bool SkipOrientation { get { return skipOrientation; } set { skipOrientation = value; } }

      /// <summary>
      /// Initializes a new instance of the <see cref="CameraReader">CameraReader</see> class.
      /// </summary>
      public CameraReader(IGen2Device device)
      {
         // Null is accepted here, since Read checks the device for null and IsOpen before every
         // output change.
         this.device = device;

         // Configure reading engine
         engine = new BarcodeReader("BARCODE_READER_LICENSE_PLACEHOLDER");
         engine.LicenseManager.AddLicenseKey("BARCODE_READER_LICENSE_KEY_PLACEHOLDER");
         // The engine is configured once here and reused by every Read; only the barcode frame is
         // passed to it.
         engine.QuietZoneSize = QuietZoneSizeEnum.Limit1; // x = module width for 1D barcodes
         engine.ThresholdMode = ThresholdModeEnum.Invert;
         engine.BarcodeTypes = BarcodeTypeEnum.Code39;
         engine.BarcodeOrientation = BarcodeOrientationEnum.NotSkewed;
      }

      /// <summary>
      /// Connects to the camera
      /// </summary>
      public void Open()
      {
         // The Camera object is created once and kept, but Open(false) runs on every call, so each
         // Read reopens the same instance after the previous Close.
         if (camera == null)
         {
            camera = new Camera();
            
         }
         
         camera.Open(false);
      }

      public void Close()
      {
        // Requires Open to have run at least once; before that, camera is null.
        camera.Close();
      }

       public void ResetSettings()
       {
          // Restores values that differ from the field initializers for the thresholds and both
          // crop rectangles; e.g. the orientation crop becomes 54 by 40 instead of 12 by 36.
          // LogImages, LogPath and SkipLeds are left as they are.
          orientationThresholdBrightness = 0.5f;
          orientationThresholdCount = 12;
          imageRotation = -35;

          barcodeCropRect = new Rectangle(160, 240, 380, 95);
          orientationCropRect = new Rectangle(50, 140, 54, 40);
          skipOrientationOffset = false;
          shutterSpeed = ShutterSpeeds._4;
          orientationShutterSpeed = ShutterSpeeds._4;
          edgeEnhancement = 18;
          skipOrientation = false;
          cameraGain = 32;
       }

      public bool LoadSettings(string fileName = null)
      {
         // Returns false without touching any setting when the file is absent; a malformed file
         // instead throws from Deserialize.
         if (fileName == null) fileName = @"C:\Data\Configuration\CameraReader.xml";
         if (!File.Exists(fileName)) return false;

         CameraReaderSettings settings;
         XmlSerializer serializer = new XmlSerializer(typeof(CameraReaderSettings));

         // DTD processing is prohibited and no resolver is set, so the reader does not fetch
         // external entities while parsing.
         using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read))
         using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            settings = (CameraReaderSettings)serializer.Deserialize(reader);

         // Settings are applied through the same setters callers use, so a successful load
         // overwrites every stored value except possibly gain.
         SetBarcodeCropRect(settings.BarcodeCropX, settings.BarcodeCropY, settings.BarcodeCropWidth, settings.BarcodeCropHeight);
         SetOrientationCropRect(settings.OrientationCropX, settings.OrientationCropY, settings.OrientationCropWidth, settings.OrientationCropHeight);
         ImageRotation = settings.ImageRotation;
         SkipOrientationOffset = settings.SkipOrientationOffset;
         OrientationThresholdCount = settings.OrientationThresholdCount;
         OrientationThresholdBrightness = settings.OrientationThresholdBrightness;
         ShutterSpeed = settings.ShutterSpeed;
         OrientationShutterSpeed = settings.OrientationShutterSpeed;
         EdgeEnhancement = settings.EdgeEnhancement;
         SkipOrientation = settings.SkipOrientation;

         // A Gain of 0 or less, which is also what a file lacking the Gain element deserializes
         // to, keeps the current CameraGain.
         if (settings.Gain > 0)
            CameraGain = settings.Gain;

         return true;
      }

      public void SaveSettings(string fileName = null)
      {
         // Uses the same default path as LoadSettings, so a save followed by a load round-trips.
         if (fileName == null) fileName = @"C:\Data\Configuration\CameraReader.xml";

         CameraReaderSettings settings = new CameraReaderSettings();
         settings.ImageRotation = ImageRotation;
         settings.SkipOrientationOffset = SkipOrientationOffset;
         settings.OrientationThresholdCount = OrientationThresholdCount;
         settings.OrientationThresholdBrightness = OrientationThresholdBrightness;
         settings.BarcodeCropX = barcodeCropRect.X;
         settings.BarcodeCropY = barcodeCropRect.Y;
         settings.BarcodeCropWidth = barcodeCropRect.Width;
         settings.BarcodeCropHeight = barcodeCropRect.Height;
         settings.OrientationCropX = orientationCropRect.X;
         settings.OrientationCropY = orientationCropRect.Y;
         settings.OrientationCropWidth = orientationCropRect.Width;
         settings.OrientationCropHeight = orientationCropRect.Height;
         settings.ShutterSpeed = ShutterSpeed;
         settings.OrientationShutterSpeed = OrientationShutterSpeed;
         settings.EdgeEnhancement = edgeEnhancement;
         settings.SkipOrientation = SkipOrientation;
         settings.Gain = CameraGain;
         XmlSerializer serializer = new XmlSerializer(typeof(CameraReaderSettings));

         // FileMode.Create truncates an existing file, so the previous settings are replaced
         // rather than merged.
         using (FileStream fs = File.Open(fileName, FileMode.Create))
            serializer.Serialize(fs, settings);
      }

      /// <summary>
      /// Builds a new bitmap in three steps: squeeze the frame 72 pixels narrower, rotate it about
      /// the source centre (shifting 150 pixels for orientation frames), then crop. For a 640 by
      /// 480 frame, the intermediate images are 568 by 480, and the result takes the crop
      /// rectangle's size, e.g. 300 by 130 for the default barcode crop. src is not disposed here.
      /// </summary>
      public Bitmap PrepareImage( Bitmap src, float rotation, bool offset, Rectangle cropRect, int image_width, int image_height)
      {
         int height = image_height;
         // The geometry comes from the image_width and image_height arguments, while the rotation
         // centre below uses src's own size.
         int width = image_width - 72;

         Bitmap cropped = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
         using (Graphics xGraph = Graphics.FromImage(cropped))
         {
            xGraph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // Squeezes the full frame horizontally into the narrower bitmap; the height is
            // unchanged.
            xGraph.DrawImage(src, new Rectangle(0, 0, width, height), new Rectangle(0, 0, image_width, image_height), GraphicsUnit.Pixel);

         }
         Bitmap rotated = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
         using (Graphics g = Graphics.FromImage(rotated))
         {
            // Black fills any corner left uncovered once the image is rotated.
            g.Clear(Color.Black);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Translating to the centre, rotating and translating back rotates about the centre
            // instead of the origin. The extra +150 on x applies only when offset is true and
            // SkipOrientationOffset is false.
            g.TranslateTransform(((float)src.Width) / 2, ((float)src.Height) / 2);
            g.RotateTransform(rotation);
            g.TranslateTransform(-((float)src.Width) / 2 + ((offset && !skipOrientationOffset) ? 150 : 0), -((float)src.Height) / 2);

            g.DrawImage(cropped, new Rectangle(0, 0, image_width, image_height), new Rectangle(0, 0, image_width, image_height), GraphicsUnit.Pixel);
         }

         // The squeezed copy is not needed once it has been drawn into rotated.
         cropped.Dispose();
    
         // Crop it
         if (cropRect.IsEmpty)
         {
            // An all-zero crop rectangle returns the whole rotated image, which the caller then
            // owns.
            LogImage(rotated, offset ? "orientation_rotated" : "barcode_rotated");
            return rotated;
         }

         // Draw the crop rect
         if (logImages)
         {
            // The outline shows in the logged image where the crop is taken; it is only drawn when
            // logging is on.
            using (Graphics gg = Graphics.FromImage(rotated))
               gg.DrawRectangle(Pens.Red, cropRect);
            LogImage(rotated, offset ? "orientation_rotated" : "barcode_rotated");
         }

         // Copies the crop region at full resolution into a bitmap sized to the rectangle.
         Bitmap bitmap = new Bitmap(cropRect.Width, cropRect.Height, PixelFormat.Format32bppPArgb);
         using (Graphics g = Graphics.FromImage(bitmap))
            g.DrawImage(rotated, 0, 0, cropRect, GraphicsUnit.Pixel);

         // rotated is disposed only on this path; the empty-crop path returns it instead.
         rotated.Dispose();
         return bitmap;
      }

      /// <summary>
      /// Writes a JPEG named from the current time and the type into logPath when logging is on.
      /// Every exception is swallowed, so a bad path or disk error never interrupts Read.
      /// </summary>
      private void LogImage(Bitmap bitmap, string type)
      {
         try
         {
            if (logImages && logPath != null)
            {
               DateTime now = DateTime.Now;
               // Date and time parts are not zero-padded; e.g. 9:05:03 contributes 953 to the
               // name.
               bitmap.Save(Path.Combine(logPath, String.Format("capture_{0}{1}{2}_{3}{4}{5}_{6}.jpg", now.Day, now.Month, now.Year, now.Hour, now.Minute, now.Second, type)));
            }
         }
         catch
         {
         }  
      }

      /// <summary>
      /// Rotates the image 
      /// </summary>
      public float ImageRotation { get { return imageRotation; } set { imageRotation = value; } }

      /// <summary>
      /// Sets the barcode crop rectangle dimension
      /// </summary>
      public void SetBarcodeCropRect(int x, int y, int width, int height)
      {
         // No validation is done; an all-zero rectangle makes PrepareImage return the whole
         // rotated frame.
         barcodeCropRect = new Rectangle(x, y, width, height);
      }

      /// <summary>
      /// Sets the orientation crop rectangle dimension
      /// </summary>
      public void SetOrientationCropRect(int x, int y, int width, int height)
      {
         orientationCropRect = new Rectangle(x, y, width, height);
      }

      /// <summary>
      /// Reads the card mapped to the reader
      /// </summary>
      /// <param name="barcode">The read barcode. Null value on barcode read failure</param>
      /// <param name="orientation">The read card flipped state. Null on orientation read failure</param>
      /// <param name="interfacePlate">The read interface plate. Null on no interface plate</param>
      public void Read(out string barcode, out bool? orientation, out int? interfacePlate)
      {
         // The finally closes the camera even when a grab or decode throws; in that case the out
         // values are not assigned and the exception propagates.
         try
         {
            Open();
            CameraModel camModel = CameraModel.Unknown;
            // The model decides below whether gain is applied and whether the barcode frame is
            // flipped.
            camera.GetCameraModel( ref camModel);
            camera.SetEdgeEnhancement(edgeEnhancement);
            // Mirror is on for the barcode grab and turned off before the orientation grab.
            camera.SetMirror(true);

            switch (camModel)
            {
               case CameraModel.CM1:
                  camera.SetAGC((int)cameraGain);
                  break;
               default:
                  break;
            }
            camera.SetShutterSpeed(shutterSpeed);
            // Outputs 5 and 7 are driven together for the barcode frame; if SkipLeds is set, they
            // are driven low instead.
            if (device != null && device.IsOpen )
            {
              if( skipLeds == false )
              {
                  device.SetDO(5, true);
                  device.SetDO(7, true);
              }
              else
              {
                device.SetDO(5, false);
                device.SetDO(7, false);
              }
            }
            // Wait to stabiline the image
            Thread.Sleep(300);
            camera.ClearImage();

            // Get a new barcode image and convert it to bitmap
            Bitmap baseImage = (Bitmap)camera.Grab();
             // The frame from the first Grab is replaced by this second one, so only the later
             // frame is processed.
             baseImage = (Bitmap)camera.Grab();

            int image_width=0;
            int image_height=0;
            // The size reported here, not the bitmap's own, sets the geometry PrepareImage uses
            // for both frames.
            camera.GetImageSize(ref image_width, ref image_height);

            switch (camModel)
            {
               case CameraModel.CM1:
                  // CM1 barcode frames are flipped horizontally in software; other models, and
                  // every orientation frame, are left as grabbed.
                  baseImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
                  break;
            }

            LogImage(baseImage, "barcode_original");
            // With offset false, the barcode frame is rotated without the 150-pixel shift.
            baseImage = PrepareImage(baseImage, imageRotation, false, barcodeCropRect, image_width, image_height);
            LogImage(baseImage, "barcode_processed");


            if (device != null && device.IsOpen)
            {
              if( skipLeds == false )
              {
                device.SetDO(5, false);
                device.SetDO(7, false);
                // Switches from outputs 5 and 7 to output 6 for the orientation frame.
                device.SetDO(6, true);
              }
              else
              {
                device.SetDO(6, false);
              }
            }

            // Settings for the orientation grab: no mirror, no edge enhancement, and its own
            // shutter speed. Gain stays as set for the barcode grab.
            camera.SetMirror(false);
            camera.SetEdgeEnhancement(0);
            camera.SetShutterSpeed(orientationShutterSpeed);

            // Get the orientation mark
            Thread.Sleep(300);
            camera.ClearImage();
            
            Bitmap orientationImage = (Bitmap)camera.Grab();

            LogImage(orientationImage, "orientation_original");
            orientationImage = PrepareImage(orientationImage, imageRotation, true, orientationCropRect, image_width, image_height);
            LogImage(orientationImage, "orientation_processed");

            if (device != null && device.IsOpen)
            {
              // Output 6 goes low once the orientation frame is prepared, before any decoding
              // starts.
              device.SetDO(6, false);
            }

            // Read the wand type
            var barcodes = engine.ReadFromBitmap(baseImage);
            // Only the first result is used; a null or empty array gives a null barcode.
            if (barcodes != null && barcodes.Length > 0)
               barcode = barcodes[0].BarcodeString;
            else
               barcode = null;

            // Read the wand orientation
            int sum = 0;
            // Indices start at 1, so row 0 and column 0 of the crop are never tested.
            for (int x = 1; x < orientationImage.Width; x++)
               for (int y = 1; y < orientationImage.Height; y++)
               {
                  Color pixel = orientationImage.GetPixel(x, y);
                  float brightness = pixel.GetBrightness();
                  if (brightness > orientationThresholdBrightness)
                     sum++;
               }

            // Example with the defaults: 80 or more bright pixels out of at most 385 give true,
            // and 79 give false.
            orientation = sum >= orientationThresholdCount;
            if (skipOrientation)
               orientation = true;

               // interfacePlate is always null on return.
               interfacePlate = null;
         }
         finally
         {
            Close();
         }
      }
   }

   /// <summary>
   /// Flat XML form of CameraReader's tuning values, used by LoadSettings and SaveSettings, with
   /// each crop rectangle stored as four ints. XmlSerializer works from the public parameterless
   /// constructor and the public get/set properties.
   /// </summary>
   [Serializable]
   public class CameraReaderSettings
   {
      public int BarcodeCropX { get; set; }

      public int BarcodeCropY { get; set; }

      public int BarcodeCropWidth { get; set; }

      public int BarcodeCropHeight { get; set; }

      public int OrientationCropX { get; set; }

      public int OrientationCropY { get; set; }

      public int OrientationCropWidth { get; set; }

      public int OrientationCropHeight { get; set; }

      public bool SkipOrientationOffset { get; set; }

      public float ImageRotation { get; set; }

      public int EdgeEnhancement { get; set; }

      public int OrientationThresholdCount { get; set; }

      public float OrientationThresholdBrightness { get; set; }

      public ShutterSpeeds ShutterSpeed { get; set; }

      public ShutterSpeeds OrientationShutterSpeed { get; set; }

      public bool SkipOrientation { get; set; }


      /// <summary>
      /// LoadSettings treats 0 as unset and keeps the current gain.
      /// </summary>
      public long Gain { get; set; }
   }

}
