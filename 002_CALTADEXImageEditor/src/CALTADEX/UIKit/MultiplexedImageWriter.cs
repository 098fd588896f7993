using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CALTADEX.ImageKit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Writes components as a .ds file: one XML document with, per component, its name, spectrum,
  /// range, size and pixels (base64 of the little-endian 16-bit values).
  /// </summary>
  public static class MultiplexedImageWriter {
    /// <summary>
    /// Throws an IOException and leaves the file alone when it exists and overwrite is false.
    /// </summary>
    public static void Write( MultiplexedImageComponent[] components , string path , bool overwrite ) {
      if ( !overwrite && File.Exists( path ) )
        throw new IOException( "The file already exists: " + path );
      var doc = new XDocument( new XElement( "multiplexedImage" , components.Select( comp => element( comp.imageComponent ) ) ) );
      doc.Save( path );
    }

    static XElement element( imageComponent_t ic ) {
      var mem = ic.imageMemory;
      // The pixels as bytes: two per value, low byte first on the little-endian machines this runs on.
      var bytes = new byte[ mem.Pixels.Length * 2 ];
      Buffer.BlockCopy( mem.Pixels , 0 , bytes , 0 , bytes.Length );
      return new XElement( "component" , new XAttribute( "name" , ic.name ) ,
        new XElement( "spectrum" , ic.colorSpectrum.notches.Select( n => new XElement( "notch" ,
          new XAttribute( "position" , n.position ) , new XAttribute( "a" , n.c.a ) , new XAttribute( "r" , n.c.r ) ,
          new XAttribute( "g" , n.c.g ) , new XAttribute( "b" , n.c.b ) ) ) ) ,
        new XElement( "range" , new XAttribute( "min" , ic.range.min ) , new XAttribute( "max" , ic.range.max ) ) ,
        new XElement( "size" , new XAttribute( "width" , mem.Width ) , new XAttribute( "height" , mem.Height ) ) ,
        new XElement( "pixels" , Convert.ToBase64String( bytes ) ) );
    }
  }
}
