/*
 * Round-trips a nested settings dictionary through the XML file TLDefaultsDict saves, and checks
 * that loading a name with no file gives an empty dictionary. Each test uses a fresh GUID-based
 * name so runs cannot collide.
 */
using System;
using System.IO;
using CALTADEX.Kit;
using Xunit;

namespace CALTADEX.Kit.Tests {
  /// <summary>
  /// Settings saved to their XML file and loaded again.
  /// </summary>
  public class TLDefaultsDictTests {
    /// <summary>
    /// Expects the file at ApplicationData/CALTADEX/&lt;name&gt;.xml, so cleanup and the existence
    /// check only work if saveAppDefaults writes there.
    /// </summary>
    static string pathFor( string name ) {
      return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ) , "CALTADEX" , name + ".xml" );
    }

    [Fact]
    public void savedSettingsLoadBackWithNestingAndTypes() {
      var name = "kit-test-" + Guid.NewGuid().ToString( "N" );
      try {
        var dict = new TLDict();
        dict[ "flag" ] = true;
        var editor = dict.sub( "editor" );
        editor[ "translate_nudgeDist" ] = 25;
        editor[ "scale" ] = 0.1;
        // The < and & must be escaped in XML, so reading this back checks the escaping.
        editor.sub( "inner" )[ "title" ] = "a < b & c";
        TLDefaultsDict.saveAppDefaults( dict , name );

        var loaded = TLDefaultsDict.loadAppDefaults( name );
        var loadedEditor = loaded.sub( "editor" );
        // The ?? fallback relies on a missing key reading as null, as the absent key falling back
        // to 10 shows.
        int nudge = loadedEditor[ "translate_nudgeDist" ] ?? 10;
        int missing = loadedEditor[ "absent" ] ?? 10;
        Assert.Equal( 25 , nudge );
        Assert.Equal( 10 , missing );
        // Types must survive the file: 25 loads as int and 0.1 as double.
        Assert.IsType<int>( loadedEditor[ "translate_nudgeDist" ] );
        Assert.IsType<double>( loadedEditor[ "scale" ] );
        Assert.Equal( 0.1 , (double)loadedEditor[ "scale" ] );
        Assert.True( loaded.objectForKey<bool>( "flag" ) );
        Assert.Equal( "a < b & c" , loadedEditor.sub( "inner" ).objectForKey<string>( "title" ) );
        // A value of another type reads as default.
        Assert.Null( loadedEditor.objectForKey<string>( "translate_nudgeDist" ) );
      } finally {
        // Runs in finally so a failed assert still removes the file.
        File.Delete( pathFor( name ) );
      }
    }

    [Fact]
    public void missingFileLoadsEmpty() {
      var name = "kit-test-" + Guid.NewGuid().ToString( "N" );
      var loaded = TLDefaultsDict.loadAppDefaults( name );
      Assert.Null( loaded[ "translate_nudgeDist" ] );
      // Loading alone must not create the file.
      Assert.False( File.Exists( pathFor( name ) ) );
    }
  }
}
