using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CALTADEX.Kit {
  /// <summary>
  /// Keeps a TLDict as one XML file per name under the user's application data folder; each
  /// value is stored with its type (bool, int, double, string or a nested dict).
  /// </summary>
  public static class TLDefaultsDict {
    static string pathFor( string name ) {
      return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) , "CALTADEX" , name + ".xml" );
    }

    // A missing file gives an empty dict.
    public static TLDict loadAppDefaults( string name ) {
      var path = pathFor( name );
      var dict = new TLDict();
      if ( File.Exists( path ) )
        read( XDocument.Load( path ).Root , dict );
      return dict;
    }

    public static void saveAppDefaults( TLDict dict , string name ) {
      var path = pathFor( name );
      Directory.CreateDirectory( Path.GetDirectoryName( path ) );
      new XDocument( new XElement( "dict" , write( dict ) ) ).Save( path );
    }

    // One <item key type> per non-null value; a nested dict holds its own items.
    static XElement[] write( TLDict dict ) {
      return dict.items.Where( kv => kv.Value != null ).Select( kv => {
        var sub = kv.Value as TLDict;
        return new XElement( "item" ,
          new XAttribute( "key" , kv.Key ) ,
          new XAttribute( "type" , sub != null ? "dict" : kv.Value.GetType().Name ) ,
          sub != null ? (object)write( sub ) : kv.Value );
      } ).ToArray();
    }

    static void read( XElement parent , TLDict dict ) {
      foreach ( var e in parent.Elements( "item" ) )
        dict.items[ (string)e.Attribute( "key" ) ] = value( e );
    }

    // The value of one item, converted back to its stored type.
    static object value( XElement e ) {
      switch ( (string)e.Attribute( "type" ) ) {
        case "dict":
          var dict = new TLDict();
          read( e , dict );
          return dict;
        case "Boolean": return (bool)e;
        case "Int32": return (int)e;
        case "Double": return (double)e;
        default: return e.Value;
      }
    }
  }
}
