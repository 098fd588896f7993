using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Helpers for views: rendering one into a bitmap and reading the files of a drop.
  /// </summary>
  public static class Extensions {
    /// <summary>
    /// The view at its actual size times scale, at 96 × scale dpi.
    /// </summary>
    public static BitmapSource renderViewIntoBitmap( this FrameworkElement v , double scale ) {
      var bmp = new RenderTargetBitmap( (int)( v.ActualWidth * scale ) , (int)( v.ActualHeight * scale ) , 96 * scale , 96 * scale , PixelFormats.Pbgra32 );
      bmp.Render( v );
      return bmp;
    }

    /// <summary>
    /// The dropped file paths; empty when the drop holds no files.
    /// </summary>
    public static string[] files( this DragEventArgs e ) {
      return e.Data.GetData( DataFormats.FileDrop ) as string[] ?? new string[ 0 ];
    }
  }
}
