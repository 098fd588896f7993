/*
 * Tests the image mods, the recipes that chain them over channels, the .ds file writer and loader,
 * and wedge value parsing. All inputs are tiny images whose pixels are listed row by row, at y *
 * width + x. Img, Comp and Recipe build these inputs. Mod runs one mod and also checks that the
 * input stayed unchanged and that the output has the expected size, so every single-mod test below
 * checks both as well.
 */
using System.IO;
using System.Linq;
using CALTADEX.ImageEditor;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.UIKit;
using Xunit;

public class ImageEditorTests {
  static ImageMemory Img( int w , int h , params ushort[] px ) { return new ImageMemory( w , h , px ); }

  /// <summary>
  /// The pixels are copied before the call, so a mod that wrote into its input fails the first
  /// Assert even when its output is right.
  /// </summary>
  static ushort[] Mod( ImageModRecipe.ImageMod m , ImageMemory im , int w , int h ) {
    var before = im.Pixels.ToArray();
    var r = m.mod( im );
    Assert.Equal( before , im.Pixels );
    Assert.Equal( new[] { w , h } , new[] { r.Width , r.Height } );
    return r.Pixels;
  }

  /// <summary>
  /// min and max set the component's display range, which the level tests map through the recipe.
  /// </summary>
  static MultiplexedImageComponent Comp( string name , ImageMemory im , Colori c , double min , double max ) {
    return new MultiplexedImageComponent() { imageComponent = new imageComponent_t() {
      imageMemory = im , name = name , colorSpectrum = colorSpectrum_t.simple( c ) , range = new range_t() { min = min , max = max } } };
  }

  [Fact]
  public void BakeChangesOnlyTargetChannelsInRecipeOrder() {
    // The move by +1 gives [0, 1, 2] and the flip then reverses it to [2, 1, 0]. In the other
    // order the flip gives [3, 2, 1] and the move gives [0, 3, 2], so swapping the mods changes
    // the result.
    var a = Comp( "a" , Img( 3 , 1 , 1 , 2 , 3 ) , default( Colori ) , 0 , 1 );
    var b = Comp( "b" , Img( 3 , 1 , 7 , 8 , 9 ) , default( Colori ) , 0 , 1 );
    var t = new[] { a };
    var move = new TranslateMod( new Sizei( 1 , 0 ) ) { targetChannels = t };
    var flip = new FlipXMod() { targetChannels = t };
    var recipe = new ImageModRecipe() { recipe = new ImageModRecipe.ImageMod[] { move , flip } };
    var baked = recipe.bake( new[] { a , b } );
    Assert.Equal( new ushort[] { 2 , 1 , 0 } , baked[ a ].Pixels );
    // b is not a target, so bake returns its very image object and not a copy.
    Assert.Same( b.imageMemory , baked[ b ] );
    Assert.Equal( new ushort[] { 1 , 2 , 3 } , a.imageMemory.Pixels );
    recipe.recipe = new ImageModRecipe.ImageMod[] { flip , move };
    Assert.Equal( new ushort[] { 0 , 3 , 2 } , recipe.bake( new[] { a } )[ a ].Pixels );
  }

  /// <summary>
  /// Every mod gets the same single target channel; calling it with no mods gives an empty recipe,
  /// which is used below as a starting point.
  /// </summary>
  static ImageModRecipe Recipe( MultiplexedImageComponent c , params ImageModRecipe.ImageMod[] mods ) {
    foreach ( var m in mods )
      m.targetChannels = new[] { c };
    return new ImageModRecipe() { recipe = mods };
  }

  [Fact]
  public void ToggleCancelsOnlyTheSameLastModAndTranslationsJoin() {
    var a = Comp( "a" , Img( 3 , 2 , 1 , 2 , 3 , 4 , 5 , 6 ) , default( Colori ) , 0 , 1 );
    var recipe = Recipe( a , new FlipXMod() , new QuarterTurnMod( true ) );
    var flip = Recipe( a , new FlipXMod() ).recipe[ 0 ];
    // The last mod is the turn, not a flip, so toggling adds the flip. Flip, turn, flip on [1 2 3
    // / 4 5 6] gives the 2 x 3 image [3 6 / 2 5 / 1 4].
    recipe.recipe = recipe.toggled( flip );
    Assert.Equal( new ushort[] { 3 , 6 , 2 , 5 , 1 , 4 } , recipe.bake( new[] { a } )[ a ].Pixels );
    // A newly built FlipXMod cancels the trailing flip even though it is a different instance,
    // which leaves two mods.
    recipe.recipe = recipe.toggled( Recipe( a , new FlipXMod() ).recipe[ 0 ] );
    Assert.Equal( 2 , recipe.recipe.Length );

    var row = Comp( "row" , Img( 5 , 1 , 1 , 2 , 3 , 4 , 5 ) , default( Colori ) , 0 , 1 );
    var moves = Recipe( row );
    // Applied one after the other, +2 and then -2 would leave [1, 2, 3, 0, 0]; getting the whole
    // row back shows that the two moves were joined.
    foreach ( var dx in new[] { 2 , -2 } )
      moves.recipe = moves.appended( Recipe( row , new TranslateMod( new Sizei( dx , 0 ) ) ).recipe[ 0 ] );
    Assert.Equal( new ushort[] { 1 , 2 , 3 , 4 , 5 } , moves.bake( new[] { row } )[ row ].Pixels );
  }

  [Fact]
  public void LevelsGoThroughValueModsAndBack() {
    var a = Comp( "a" , Img( 1 , 1 , 0 ) , default( Colori ) , 1000 , 4000 );
    var table = Enumerable.Range( 0 , 65536 ).Select( v => v * 2.0 ).ToArray();
    var recipe = Recipe( a , new QuarterTurnMod( true ) , new InvertMod() );
    // Invert maps 1000 to 64535 and 4000 to 61535, so min and max swap places. The turn leaves the
    // levels as they are.
    var shown = recipe.levels( a , a.imageComponent.range );
    Assert.Equal( new range_t() { min = 61535 , max = 64535 } , shown );
    Assert.Equal( a.imageComponent.range , recipe.levels( a , shown , true ) );
    recipe = Recipe( a , new LookupTableMod( table ) );
    Assert.Equal( new range_t() { min = 2000 , max = 8000 } , recipe.levels( a , a.imageComponent.range ) );
    // With the table v * 2, unlevel picks the value whose level is nearest: 3000 comes from 1500
    // and 6000 comes from 3000.
    Assert.Equal( new range_t() { min = 1500 , max = 3000 } , recipe.levels( a , new range_t() { min = 3000 , max = 6000 } , true ) );
  }

  [Fact]
  public void AddedChannelsAreBakedByEarlierModsAndTablesCanBeLeftOut() {
    var a = Comp( "a" , Img( 3 , 2 , 1 , 2 , 3 , 4 , 5 , 6 ) , default( Colori ) , 0 , 1 );
    var b = Comp( "b" , Img( 3 , 2 , 1 , 2 , 3 , 4 , 5 , 6 ) , default( Colori ) , 0 , 1 );
    var table = Enumerable.Repeat( 9.0 , 65536 ).ToArray();
    var recipe = Recipe( a , new QuarterTurnMod( true ) , new LookupTableMod( table ) );
    // b is added after the recipe was built, yet the earlier QuarterTurnMod still turns it.
    // bakeWithout leaves the table out, so b shows the turned values instead of all 9.
    recipe.addTargetChannels( new[] { b } );
    var turned = new ushort[] { 4 , 1 , 5 , 2 , 6 , 3 };
    Assert.Equal( turned , recipe.bakeWithout<LookupTableMod>( b ).Pixels );
    Assert.Equal( Enumerable.Repeat( (ushort)9 , 6 ) , recipe.bake( new[] { a , b } )[ b ].Pixels );
  }

  [Fact]
  public void FlipsMirror() {
    var im = Img( 2 , 2 , 1 , 2 , 3 , 4 );
    Assert.Equal( new ushort[] { 2 , 1 , 4 , 3 } , Mod( new FlipXMod() , im , 2 , 2 ) );
    Assert.Equal( new ushort[] { 3 , 4 , 1 , 2 } , Mod( new FlipYMod() , im , 2 , 2 ) );
  }

  [Fact]
  public void QuarterTurnsSwapTheSize() {
    // 1 2 3
    // 4 5 6
    var im = Img( 3 , 2 , 1 , 2 , 3 , 4 , 5 , 6 );
    Assert.Equal( new ushort[] { 4 , 1 , 5 , 2 , 6 , 3 } , Mod( new QuarterTurnMod( true ) , im , 2 , 3 ) );
    Assert.Equal( new ushort[] { 3 , 6 , 2 , 5 , 1 , 4 } , Mod( new QuarterTurnMod( false ) , im , 2 , 3 ) );
  }

  [Fact]
  public void CropFillsOutsideWithZero() {
    var im = Img( 2 , 2 , 1 , 2 , 3 , 4 );
    // Recti(1, 1, 3, 2) starts at pixel (1, 1), which holds 4. The other five target pixels fall
    // outside the 2 x 2 input.
    Assert.Equal( new ushort[] { 4 , 0 , 0 , 0 , 0 , 0 } , Mod( new CropMod( new Recti( 1 , 1 , 3 , 2 ) ) , im , 3 , 2 ) );
  }

  [Fact]
  public void TranslateMovesContentWithinTheSize() {
    var im = Img( 3 , 2 , 1 , 2 , 3 , 4 , 5 , 6 );
    // Each target (x, y) reads source (x - 1, y + 1). The top row gets 4 and 5 from the bottom
    // row, and the bottom row reads from below the image.
    Assert.Equal( new ushort[] { 0 , 4 , 5 , 0 , 0 , 0 } , Mod( new TranslateMod( new Sizei( 1 , -1 ) ) , im , 3 , 2 ) );
  }

  [Fact]
  public void ScaleUsesNearestNeighbourAndKeepsOnePixel() {
    Assert.Equal( new ushort[] { 1 , 1 , 2 , 2 , 1 , 1 , 2 , 2 } , Mod( new ScaleMod( 2 ) , Img( 2 , 1 , 1 , 2 ) , 4 , 2 ) );
    // 4 * 0.5 = 2 and 2 * 0.5 = 1, and target x = 1 reads source x = 2. At 0.1 the width 0.2
    // truncates to 0 and is raised to 1.
    Assert.Equal( new ushort[] { 1 , 3 } , Mod( new ScaleMod( 0.5 ) , Img( 4 , 2 , 1 , 2 , 3 , 4 , 5 , 6 , 7 , 8 ) , 2 , 1 ) );
    Assert.Equal( new ushort[] { 1 } , Mod( new ScaleMod( 0.1 ) , Img( 2 , 1 , 1 , 2 ) , 1 , 1 ) );
  }

  [Fact]
  public void RotateTurnsClockwiseAboutTheCentre() {
    var im = Img( 3 , 3 , 1 , 2 , 3 , 4 , 5 , 6 , 7 , 8 , 9 );
    Assert.Equal( new QuarterTurnMod( true ).mod( im ).Pixels , Mod( new RotateMod( 90 ) , im , 3 , 3 ) );
    // At 45 degrees the top-left diagonal pixel turns to the top middle, and corners come from outside.
    var big = Img( 5 , 5 , Enumerable.Range( 1 , 25 ).Select( v => (ushort)v ).ToArray() );
    // The centre is (2, 2) and cos = sin ≈ 0.707. Target (2, 0) reads floor(2 - 1.414 + 0.5) = 1
    // on both axes, so it gets source (1, 1) = 7. Target (0, 0) reads x = -1, which is outside, so
    // it gets 0. The centre keeps 13.
    var r45 = Mod( new RotateMod( 45 ) , big , 5 , 5 );
    Assert.Equal( new ushort[] { 0 , 7 , 13 } , new[] { r45[ 0 ] , r45[ 2 ] , r45[ 12 ] } );
  }

  [Fact]
  public void InvertAndLookupTableMapValues() {
    Assert.Equal( new ushort[] { 65535 , 65525 , 0 } , Mod( new InvertMod() , Img( 3 , 1 , 0 , 10 , 65535 ) , 3 , 1 ) );
    var table = new double[ 65536 ];
    table[ 1 ] = -5;
    table[ 2 ] = 1.6;
    table[ 3 ] = 70000;
    // table[1] = -5 clamps to 0, 1.6 rounds to 2, and 70000 clamps to 65535.
    Assert.Equal( new ushort[] { 0 , 2 , 65535 } , Mod( new LookupTableMod( table ) , Img( 3 , 1 , 1 , 2 , 3 ) , 3 , 1 ) );
  }

  [Fact]
  public void DsFileRoundTripsAndRefusesToOverwrite() {
    var path = Path.Combine( Path.GetTempPath() , Path.GetRandomFileName() + ".ds" );
    try {
      // The pixel values 0, 65535 and 258 and the fractional min 1.5 check that the file keeps
      // full 16-bit values and non-integer ranges.
      var comps = new[] {
        Comp( "green" , Img( 2 , 1 , 0 , 65535 ) , MultiplexedImageLoader.defCols[ 0 ] , 1.5 , 300 ) ,
        Comp( "pink" , Img( 2 , 1 , 258 , 7 ) , MultiplexedImageLoader.defCols[ 1 ] , 0 , 65535 )
      };
      MultiplexedImageWriter.Write( comps , path , false );
      var loaded = MultiplexedImageLoader.load( path ).components;
      Assert.Equal( new[] { "green" , "pink" } , loaded.Select( c => c.name ) );
      for ( var i = 0 ; i < 2 ; i++ ) {
        var e = comps[ i ].imageComponent;
        var l = loaded[ i ].imageComponent;
        Assert.Equal( e.colorSpectrum.notches , l.colorSpectrum.notches );
        Assert.Equal( e.range , l.range );
        Assert.Equal( new[] { 2 , 1 } , new[] { l.imageMemory.Width , l.imageMemory.Height } );
        Assert.Equal( e.imageMemory.Pixels , l.imageMemory.Pixels );
      }
      var before = File.ReadAllBytes( path );
      // A second write to the same path with false as the last argument must throw IOException and
      // leave the file's bytes as they were.
      Assert.Throws<IOException>( () => MultiplexedImageWriter.Write( comps.Take( 1 ).ToArray() , path , false ) );
      Assert.Equal( before , File.ReadAllBytes( path ) );
    } finally {
      File.Delete( path );
    }
  }

  [Theory]
  [InlineData( "2.5" , true , 2.5 )]
  [InlineData( "x1" , false , -1.0 )]
  public void WedgeValueParsesData( string data , bool valid , double value ) {
    // "x1" does not parse, so IsValid is false and Value reads -1.
    var w = new WedgeValue( 0 ) { Data = data };
    Assert.Equal( valid , w.IsValid );
    Assert.Equal( value , w.Value );
  }
}
