using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CALTADEX.ImageKit {
  /// <summary>
  /// Reads any image WPF decodes as one 16-bit grey channel, and writes a channel as a 16-bit grey TIFF.
  /// </summary>
  public static class ImageIO {
    /// <summary>
    /// The extensions of the formats WPF decodes, for a file dialog filter.
    /// </summary>
    public static string filenameFilterForSupportedImageTypes {
      get { return "*.tif;*.tiff;*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.ico;*.wdp;*.hdp;*.jxr"; }
    }

    /// <summary>
    /// The first frame of the file converted to Gray16; null when the file cannot be read.
    /// </summary>
    public static ImageMemory read( string path ) {
      try {
        using ( var stream = File.OpenRead( path ) ) {
          var frame = BitmapDecoder.Create( stream , BitmapCreateOptions.PreservePixelFormat , BitmapCacheOption.OnLoad ).Frames[ 0 ];
          var grey = new FormatConvertedBitmap( frame , PixelFormats.Gray16 , null , 0 );
          var mem = new ImageMemory( grey.PixelWidth , grey.PixelHeight );
          grey.CopyPixels( mem.Pixels , grey.PixelWidth * 2 , 0 );
          return mem;
        }
      } catch ( Exception ) {
        return null;
      }
    }

    /// <summary>
    /// Writes the channel to path as a 16-bit grey TIFF.
    /// </summary>
    public static void write( ImageMemory mem , string path ) {
      var src = BitmapSource.Create( mem.Width , mem.Height , 96 , 96 , PixelFormats.Gray16 , null , mem.Pixels , mem.Width * 2 );
      var encoder = new TiffBitmapEncoder();
      encoder.Frames.Add( BitmapFrame.Create( src ) );
      using ( var stream = File.Create( path ) )
        encoder.Save( stream );
    }
  }
}
