using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CALTADEX.Kit;

namespace CALTADEX.ImageKit {
  /// <summary>
  /// Composes channels into one colour bitmap: each through its levels and colour spectrum, the
  /// colours added up.
  /// </summary>
  public static class ImageMemoryRenderer {
    /// <summary>
    /// A Bgra32 bitmap at 96 dpi of the components' summed colours, each channel capped at 255.
    /// </summary>
    public static BitmapSource bitmapSource( int w , int h , imageComponent_t[] comps ) {
      var sums = new int[ w * h * 3 ];
      foreach ( var comp in comps ) {
        // One colour per level, so each pixel is a table look-up.
        var table = new Colori[ 65536 ];
        for ( var v = 0 ; v < table.Length ; v++ )
          table[ v ] = colorAt( comp.colorSpectrum , levelAt( comp.range , v ) );
        var pixels = comp.imageMemory.Pixels;
        for ( var i = 0 ; i < w * h ; i++ ) {
          var c = table[ pixels[ i ] ];
          sums[ i * 3 ] += c.b;
          sums[ i * 3 + 1 ] += c.g;
          sums[ i * 3 + 2 ] += c.r;
        }
      }

      var bgra = new byte[ w * h * 4 ];
      for ( var i = 0 ; i < w * h ; i++ ) {
        for ( var k = 0 ; k < 3 ; k++ )
          bgra[ i * 4 + k ] = (byte)Math.Min( sums[ i * 3 + k ] , 255 );
        bgra[ i * 4 + 3 ] = 255;
      }
      return BitmapSource.Create( w , h , 96 , 96 , PixelFormats.Bgra32 , null , bgra , w * 4 );
    }

    /// <summary>
    /// The level v within the range as 0..1, clamped; a zero-width range gives 0 below it and 1 at or above.
    /// </summary>
    static double levelAt( range_t range , int v ) {
      if ( range.max == range.min )
        return v < range.min ? 0 : 1;
      return Math.Max( 0 , Math.Min( 1 , ( v - range.min ) / ( range.max - range.min ) ) );
    }

    /// <summary>
    /// The spectrum's colour at t, interpolated linearly between the notches around it.
    /// </summary>
    static Colori colorAt( colorSpectrum_t spectrum , double t ) {
      var notches = spectrum.notches;
      if ( t <= notches[ 0 ].position )
        return notches[ 0 ].c;
      for ( var i = 1 ; i < notches.Length ; i++ ) {
        if ( t <= notches[ i ].position ) {
          var a = notches[ i - 1 ];
          var b = notches[ i ];
          var f = ( t - a.position ) / ( b.position - a.position );
          return new Colori( 255 , lerp( a.c.r , b.c.r , f ) , lerp( a.c.g , b.c.g , f ) , lerp( a.c.b , b.c.b , f ) );
        }
      }
      return notches[ notches.Length - 1 ].c;
    }

    static byte lerp( byte a , byte b , double f ) {
      return (byte)Math.Round( a + ( b - a ) * f );
    }
  }
}
