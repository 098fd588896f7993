using System;
using CALTADEX.ImageKit;
using CALTADEX.Kit;

namespace CALTADEX.ImageEditor {
  /// <summary>
  /// Builds new images for the mods, so that no mod changes its input.
  /// </summary>
  static class ModPixels {
    /// <summary>
    /// A w x h image whose pixel (x, y) is the input's pixel at src( x , y ), or 0 where that
    /// lies outside the input.
    /// </summary>
    public static ImageMemory remap( ImageMemory im , int w , int h , Func<int , int , Pointi> src ) {
      var dst = new ImageMemory( w , h );
      for ( var y = 0 ; y < h ; y++ )
        for ( var x = 0 ; x < w ; x++ ) {
          var p = src( x , y );
          if ( p.x >= 0 && p.y >= 0 && p.x < im.Width && p.y < im.Height )
            dst.Pixels[ y * w + x ] = im.Pixels[ p.y * im.Width + p.x ];
        }
      return dst;
    }

    /// <summary>
    /// The same size, each value passed through f.
    /// </summary>
    public static ImageMemory values( ImageMemory im , Func<ushort , ushort> f ) {
      var dst = new ImageMemory( im.Width , im.Height );
      for ( var i = 0 ; i < im.Pixels.Length ; i++ )
        dst.Pixels[ i ] = f( im.Pixels[ i ] );
      return dst;
    }
  }

  /// <summary>
  /// Every value v becomes 65535 - v.
  /// </summary>
  public sealed class InvertMod : ImageModRecipe.ImageMod {
    public override ImageMemory mod( ImageMemory inputImage ) {
      return ModPixels.values( inputImage , v => (ushort)( 65535 - v ) );
    }

    public override double level( double v ) {
      return 65535 - v;
    }

    public override double unlevel( double v ) {
      return 65535 - v;
    }
  }

  /// <summary>
  /// Mirrors the image left to right.
  /// </summary>
  public sealed class FlipXMod : ImageModRecipe.ImageMod {
    public override ImageMemory mod( ImageMemory inputImage ) {
      var w = inputImage.Width;
      return ModPixels.remap( inputImage , w , inputImage.Height , ( x , y ) => new Pointi( w - 1 - x , y ) );
    }
  }

  /// <summary>
  /// Mirrors the image top to bottom.
  /// </summary>
  public sealed class FlipYMod : ImageModRecipe.ImageMod {
    public override ImageMemory mod( ImageMemory inputImage ) {
      var h = inputImage.Height;
      return ModPixels.remap( inputImage , inputImage.Width , h , ( x , y ) => new Pointi( x , h - 1 - y ) );
    }
  }

  /// <summary>
  /// Turns the image by 90 degrees; a w x h image becomes h x w.
  /// </summary>
  public sealed class QuarterTurnMod : ImageModRecipe.ImageMod {
    public QuarterTurnMod( bool clockwise ) {
      this.clockwise = clockwise;
    }

    readonly bool clockwise;

    public override ImageMemory mod( ImageMemory inputImage ) {
      int w = inputImage.Width, h = inputImage.Height;
      // Clockwise the source pixel (x, y) lands at (h - 1 - y, x); the other way at (y, w - 1 - x).
      if ( this.clockwise )
        return ModPixels.remap( inputImage , h , w , ( x , y ) => new Pointi( y , h - 1 - x ) );
      return ModPixels.remap( inputImage , h , w , ( x , y ) => new Pointi( w - 1 - y , x ) );
    }
  }

  /// <summary>
  /// Moves the content by delta within the same size; 0 where nothing lands.
  /// </summary>
  public sealed class TranslateMod : ImageModRecipe.ImageMod {
    public TranslateMod( Sizei delta ) {
      this.delta = delta;
    }

    public readonly Sizei delta;

    public override ImageMemory mod( ImageMemory inputImage ) {
      return ModPixels.remap( inputImage , inputImage.Width , inputImage.Height , ( x , y ) => new Pointi( x - this.delta.width , y - this.delta.height ) );
    }
  }

  /// <summary>
  /// Resizes the image by scale (at least 1 x 1), nearest neighbour.
  /// </summary>
  public sealed class ScaleMod : ImageModRecipe.ImageMod {
    public ScaleMod( double scale ) {
      this.scale = scale;
    }

    readonly double scale;

    public override ImageMemory mod( ImageMemory inputImage ) {
      var w = Math.Max( 1 , (int)( inputImage.Width * this.scale ) );
      var h = Math.Max( 1 , (int)( inputImage.Height * this.scale ) );
      return ModPixels.remap( inputImage , w , h , ( x , y ) => new Pointi( (int)( x / this.scale ) , (int)( y / this.scale ) ) );
    }
  }

  /// <summary>
  /// Cuts out roi; 0 where the roi lies outside the image.
  /// </summary>
  public sealed class CropMod : ImageModRecipe.ImageMod {
    public CropMod( Recti roi ) {
      this.roi = roi;
    }

    readonly Recti roi;

    public override ImageMemory mod( ImageMemory inputImage ) {
      return ModPixels.remap( inputImage , this.roi.width , this.roi.height , ( x , y ) => new Pointi( x + this.roi.x , y + this.roi.y ) );
    }
  }

  /// <summary>
  /// Rotates the image about its centre by degrees within the same size, positive clockwise on
  /// screen; nearest neighbour, 0 where nothing lands.
  /// </summary>
  public sealed class RotateMod : ImageModRecipe.ImageMod {
    public RotateMod( double degrees ) {
      this.degrees = degrees;
    }

    readonly double degrees;

    public override ImageMemory mod( ImageMemory inputImage ) {
      double cx = ( inputImage.Width - 1 ) / 2.0, cy = ( inputImage.Height - 1 ) / 2.0;
      double a = this.degrees * Math.PI / 180, cos = Math.Cos( a ), sin = Math.Sin( a );
      // Each target pixel takes the source pixel that the rotation by -degrees brings it back to.
      return ModPixels.remap( inputImage , inputImage.Width , inputImage.Height , ( x , y ) => new Pointi(
        (int)Math.Floor( cx + cos * ( x - cx ) + sin * ( y - cy ) + 0.5 ) ,
        (int)Math.Floor( cy - sin * ( x - cx ) + cos * ( y - cy ) + 0.5 ) ) );
    }
  }

  /// <summary>
  /// Every value v becomes table[v], rounded and clamped to 0..65535; so does a level.
  /// </summary>
  public sealed class LookupTableMod : ImageModRecipe.ImageMod {
    public LookupTableMod( double[] table ) {
      this.table = table;
    }

    readonly double[] table;

    public override ImageMemory mod( ImageMemory inputImage ) {
      return ModPixels.values( inputImage , v => (ushort)clamped( this.table[ v ] ) );
    }

    public override double level( double v ) {
      return clamped( this.table[ (int)clamped( v ) ] );
    }

    /// <summary>
    /// The value whose level lies nearest to v.
    /// </summary>
    public override double unlevel( double v ) {
      var best = 0;
      var bestDistance = double.MaxValue;
      for ( var i = 0 ; i < this.table.Length ; i++ ) {
        var distance = Math.Abs( clamped( this.table[ i ] ) - v );
        if ( distance < bestDistance ) {
          best = i;
          bestDistance = distance;
        }
      }
      return best;
    }

    static double clamped( double v ) {
      return Math.Max( 0 , Math.Min( 65535 , Math.Round( v ) ) );
    }
  }
}
