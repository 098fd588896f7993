using System.Linq;
using Xunit;

namespace CALTADEX.ImageKit.Tests {
  /// <summary>
  /// Auto levels, the pixel readout and the copy constructor of ImageMemory.
  /// </summary>
  public class ImageKitTests {
    /// <summary>
    /// 2000 pixels at 1000..1499 plus outliers at 0 and 65535: two outliers each side are exactly
    /// 0.1 % and get clipped, three exceed it and set the levels.
    /// </summary>
    [Theory]
    [InlineData( 2 , 1000 , 1499 )]
    [InlineData( 3 , 0 , 65535 )]
    public void autoLevelsClipsTheOutermostTenthPercent( int outliers , double min , double max ) {
      var pixels = Enumerable.Range( 0 , 2000 ).Select( i => (ushort)( 1000 + i % 500 ) ).ToArray();
      for ( var i = 0 ; i < outliers ; i++ ) {
        pixels[ i ] = 0;
        pixels[ 1000 + i ] = 65535;
      }
      var range = HistogramAnalysis.autoLevels( new ImageMemory( 40 , 50 , pixels ) );
      Assert.Equal( min , range.min );
      Assert.Equal( max , range.max );
    }

    /// <summary>
    /// A flat image gives a zero-width range at its value, also at the ends of the scale.
    /// </summary>
    [Theory]
    [InlineData( 0 )]
    [InlineData( 65535 )]
    public void autoLevelsOfAFlatImageIsItsValue( int value ) {
      var pixels = Enumerable.Repeat( (ushort)value , 12 ).ToArray();
      var range = HistogramAnalysis.autoLevels( new ImageMemory( 4 , 3 , pixels ) );
      Assert.Equal( value , range.min );
      Assert.Equal( value , range.max );
    }

    [Theory]
    [InlineData( 2 , 1 , "5" )]
    [InlineData( 1 , 0 , "1" )]
    [InlineData( -1 , 0 , "" )]
    [InlineData( 3 , 0 , "" )]
    [InlineData( 0 , -1 , "" )]
    [InlineData( 0 , 2 , "" )]
    public void getPixelValueSReadsRowByRowAndIsEmptyOutside( int x , int y , string expected ) {
      var mem = new ImageMemory( 3 , 2 , new ushort[] { 0 , 1 , 2 , 3 , 4 , 5 } );
      Assert.Equal( expected , mem.GetPixelValueS( x , y ) );
    }

    [Fact]
    public void copyHasItsOwnPixels() {
      var original = new ImageMemory( 2 , 1 , new ushort[] { 7 , 8 } );
      var copy = new ImageMemory( original );
      copy.Pixels[ 0 ] = 9;
      Assert.Equal( new ushort[] { 7 , 8 } , original.Pixels );
      Assert.Equal( new ushort[] { 9 , 8 } , copy.Pixels );
    }
  }
}
