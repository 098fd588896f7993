using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CALTADEX.ImageKit;
using CALTADEX.Kit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Loads a .ds file with all its components, or any other image as one grey component.
  /// </summary>
  public static class MultiplexedImageLoader {
    /// <summary>
    /// The component colours in turn: lime green, magenta, yellow.
    /// </summary>
    public static readonly Colori[] defCols = {
      new Colori( 255 , 50 , 205 , 50 ) , new Colori( 255 , 255 , 0 , 255 ) , new Colori( 255 , 255 , 255 , 0 )
    };

    public static string FilenameFilterForSupportedImageTypes() {
      return ImageIO.filenameFilterForSupportedImageTypes + ";*.ds";
    }

    /// <summary>
    /// null when the file cannot be read or parsed.
    /// </summary>
    public static MultiplexedImage load( string path ) {
      if ( string.Equals( Path.GetExtension( path ) , ".ds" , StringComparison.OrdinalIgnoreCase ) )
        return loadDs( path );
      return loadImage( path );
    }

    /// <summary>
    /// One component named after the file, black to white, at auto levels.
    /// </summary>
    static MultiplexedImage loadImage( string path ) {
      var mem = ImageIO.read( path );
      if ( mem == null )
        return null;
      return image( new imageComponent_t() {
        imageMemory = mem ,
        name = Path.GetFileNameWithoutExtension( path ) ,
        colorSpectrum = colorSpectrum_t.def ,
        range = HistogramAnalysis.autoLevels( mem )
      } );
    }

    /// <summary>
    /// Reads the format MultiplexedImageWriter writes.
    /// </summary>
    static MultiplexedImage loadDs( string path ) {
      try {
        return image( XDocument.Load( path ).Root.Elements( "component" ).Select( e => {
          var size = e.Element( "size" );
          var bytes = Convert.FromBase64String( e.Element( "pixels" ).Value );
          var pixels = new ushort[ bytes.Length / 2 ];
          Buffer.BlockCopy( bytes , 0 , pixels , 0 , bytes.Length );
          return new imageComponent_t() {
            imageMemory = new ImageMemory( (int)size.Attribute( "width" ) , (int)size.Attribute( "height" ) , pixels ) ,
            name = (string)e.Attribute( "name" ) ,
            colorSpectrum = new colorSpectrum_t() {
              notches = e.Element( "spectrum" ).Elements( "notch" ).Select( n => new colorNotch_t() {
                position = (double)n.Attribute( "position" ) ,
                c = new Colori( (byte)(int)n.Attribute( "a" ) , (byte)(int)n.Attribute( "r" ) , (byte)(int)n.Attribute( "g" ) , (byte)(int)n.Attribute( "b" ) )
              } ).ToArray()
            } ,
            range = new range_t() { min = (double)e.Element( "range" ).Attribute( "min" ) , max = (double)e.Element( "range" ).Attribute( "max" ) }
          };
        } ).ToArray() );
      } catch ( Exception ) {
        // A missing element, a bad number or broken XML: the file is not a .ds image.
        return null;
      }
    }

    static MultiplexedImage image( params imageComponent_t[] comps ) {
      return new MultiplexedImage() { components = comps.Select( ic => new MultiplexedImageComponent() { imageComponent = ic } ).ToArray() };
    }
  }
}
