using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor {
  /// <summary>
  /// The editor behind one ImageEditorWindow: holds the image, its recipe of mods with an undo
  /// history, the processed and displayed results, the guide image and the modes, and turns what
  /// the modes apply into mods.
  /// </summary>
  public class ImageEditorViewController : TLViewController, ImageModRecipe.Delegate, TranslateMode.Delegate, CropMode.Delegate, RotateMode.Delegate, CalibrateMode.Delegate {
    MultiplexedImage _image;
    UIMode _mode;
    BitmapSource _processedDisplay;

    public ImageEditorViewController( TLDict defaults ) {
      this.defaults = defaults;
      this.recipe = new ImageModRecipe() { @delegate = this };
      // Undo and redo put a recorded recipe back, which reprocesses the image.
      this.undo = new TLUndoManager<ImageModRecipe.ImageMod[]>( r => this.recipe.recipe = r );
      this.undo.mark( this.recipe.recipe );

      var translate = new TranslateMode( defaults ) { @delegate = this };
      var crop = new CropMode() { @delegate = this };
      var rotate = new RotateMode() { @delegate = this };
      this.selectMode = new UIMode( "Select" , Key.S , new SelectMode() );
      this.zoomMode = new UIMode( "Zoom" , Key.Z , new ZoomMode() );
      this.translateMode = new UIMode( "Translate" , Key.T , translate );
      this.cropMode = new UIMode( "Crop" , Key.C , crop );
      this.rotateMode = new UIMode( "Rotate" , Key.R , rotate );
      if ( ( defaults[ "include_calibrate" ] as bool? ) == true )
        this.calibrateMode = new UIMode( "Calibrate" , Key.K , new CalibrateMode( defaults ) { @delegate = this } );
      this.modes = new[] { this.selectMode , this.zoomMode , this.translateMode , this.cropMode , this.rotateMode , this.calibrateMode }.Where( m => m != null ).ToArray();
      this.mode = this.selectMode;

      // The rotate mode's angle is previewed live on the display image.
      rotate.on( "angle" , () => this.showPreview( rotate.angle == 0 ? null : new RotateMod( rotate.angle ) ) );
    }

    public override FrameworkElement loadView() {
      return new ImageEditorWindow( this );
    }

    public TLDict defaults { get; private set; }

    public ImageEditorDataSource dataSource { get; set; }

    public MultiplexedImage image {
      get { return _image; }
      set {
        // No view is touched here: the image may be set before the window exists.
        _image = value;
        this.processImage( true );
        this.emit( "image" , "empty" );
      }
    }

    public bool empty { get { return this.image == null; } }

    public ImageModRecipe recipe { get; private set; }

    public TLUndoManager<ImageModRecipe.ImageMod[]> undo { get; private set; }

    public MultiplexedImage processedImage { get; private set; }

    public BitmapSource displayImage { get; private set; }

    public double displayImageOpacity { get; private set; } = 1.0;

    public BitmapSource guideImage { get; private set; }

    public string guideImagePath { get; private set; }

    public UIMode selectMode { get; private set; }
    public UIMode zoomMode { get; private set; }
    public UIMode translateMode { get; private set; }
    public UIMode cropMode { get; private set; }
    public UIMode rotateMode { get; private set; }
    public UIMode calibrateMode { get; private set; }

    public UIMode[] modes { get; private set; }

    public UIMode mode {
      get { return _mode; }
      set {
        _mode = value;
        foreach ( var m in this.modes )
          m.active = ( m == value );
        this.emit( "mode" );
      }
    }

    public bool supportsOpenImage {
      get { return this.dataSource.imageBillDataSource_supportedFeatures( this ).valueForKeyOrDefault( ImageEditorFeatures.featureOpenImage , false ); }
    }

    public bool supportsGuideImage {
      get { return this.dataSource.imageBillDataSource_supportedFeatures( this ).valueForKeyOrDefault( ImageEditorFeatures.featureGuideImage , false ); }
    }

    public void markMilestone() {
      this.undo.mark( this.recipe.recipe );
    }

    /// <summary>
    /// Bakes the image through the recipe into new components, renders them and hands the result
    /// to every mode. Without force the one already held is returned.
    /// </summary>
    public MultiplexedImage processImage( bool force ) {
      if ( this.image == null || ( !force && this.processedImage != null ) )
        return this.processedImage;
      var baked = this.recipe.bake( this.image.components );
      var p = new MultiplexedImage() {
        components = this.image.components.Select( i => {
          var ic = i.imageComponent;
          ic.imageMemory = baked[ i ];
          ic.range = this.recipe.levels( i , ic.range );
          return new MultiplexedImageComponent() { imageComponent = ic , active = i.active };
        } ).ToArray()
      };
      this.processedImage = p;
      this.displayImage = _processedDisplay = this.render( p );
      foreach ( var m in this.modes ) {
        m.mode.image = p;
        m.mode.mainImageDidResize( p.width , p.height );
      }
      this.emit( "processedImage" , "displayImage" );
      return p;
    }

    /// <summary>
    /// Renders the active components, each first run through the preview mods if any, at the
    /// size of the first one rendered (channel zero when all are active).
    /// </summary>
    BitmapSource render( MultiplexedImage img , params ImageModRecipe.ImageMod[] preview ) {
      var comps = img.components.Where( i => i.active ).Select( i => i.imageComponent ).ToArray();
      for ( var i = 0 ; i < comps.Length ; i++ )
        comps[ i ].imageMemory = preview.Aggregate( comps[ i ].imageMemory , ( mem , m ) => m.mod( mem ) );
      var size = comps.Length > 0 ? comps[ 0 ].imageMemory : img.channelZero.imageMemory;
      return ImageMemoryRenderer.bitmapSource( size.Width , size.Height , comps );
    }

    /// <summary>
    /// Shows the processed image with the given mods applied, without touching the recipe; null
    /// stands for an identity mod, and with none left the plain processed image shows.
    /// </summary>
    void showPreview( params ImageModRecipe.ImageMod[] mods ) {
      if ( this.processedImage == null )
        return;
      var applied = mods.Where( m => m != null ).ToArray();
      this.displayImage = applied.Length == 0 ? _processedDisplay : this.render( this.processedImage , applied );
      this.emit( "displayImage" );
    }

    /// <summary>
    /// Every recipe change goes through here: a new array, reprocessed by the recipe's delegate
    /// call, and one undo step.
    /// </summary>
    void setRecipe( IEnumerable<ImageModRecipe.ImageMod> mods ) {
      this.recipe.recipe = mods.ToArray();
      this.markMilestone();
    }

    /// <summary>
    /// Aims the mod at the image's active components.
    /// </summary>
    ImageModRecipe.ImageMod targeted( ImageModRecipe.ImageMod m ) {
      m.targetChannels = this.image.components.Where( i => i.active ).ToArray();
      return m;
    }

    void appendMod( ImageModRecipe.ImageMod m ) {
      this.setRecipe( this.recipe.appended( this.targeted( m ) ) );
    }

    /// <summary>
    /// Cancels the last mod when it is the same, else appends the new one.
    /// </summary>
    void toggleMod( ImageModRecipe.ImageMod m ) {
      this.setRecipe( this.recipe.toggled( this.targeted( m ) ) );
    }

    public void mod_toggleInvert() {
      this.toggleMod( new InvertMod() );
    }

    public void mod_toggleFlipX() {
      this.toggleMod( new FlipXMod() );
    }

    public void mod_toggleFlipY() {
      this.toggleMod( new FlipYMod() );
    }

    public void mod_rotateClockwise() {
      this.appendMod( new QuarterTurnMod( true ) );
    }

    public void mod_rotateAnticlockwise() {
      this.appendMod( new QuarterTurnMod( false ) );
    }

    public void imageMod_didUpdateRecipe( ImageModRecipe mods ) {
      this.processImage( true );
    }

    public void translateMode_didApplyTranslation( TranslateMode mode , Sizei delta ) {
      if ( delta.width != 0 || delta.height != 0 )
        this.appendMod( new TranslateMod( delta ) );
    }

    public void translateMode_didApplyScale( TranslateMode mode , double scale ) {
      if ( scale != 1.0 )
        this.appendMod( new ScaleMod( scale ) );
    }

    public void translateMode_didResetTransform( TranslateMode mode ) {
      this.setRecipe( this.recipe.recipe.Where( m => !( m is TranslateMod || m is ScaleMod ) ) );
    }

    public void translateMode_didVisualiseTransform( TranslateMode mode , Sizei delta , double scale ) {
      this.showPreview( delta.width == 0 && delta.height == 0 ? null : new TranslateMod( delta ) , scale == 1.0 ? null : new ScaleMod( scale ) );
    }

    public void translateMode_matchImageToGuideImage( TranslateMode mode ) {
      if ( this.guideImage != null )
        this.appendMod( new ScaleMod( (double)this.guideImage.PixelWidth / this.processedImage.width ) );
    }

    public void cropMode_didApplyCrop( CropMode cropMode , Recti roi ) {
      this.appendMod( new CropMod( roi ) );
    }

    public void rotateMode_didApplyRotation( RotateMode rotateMode , double rotation ) {
      if ( rotation != 0 )
        this.appendMod( new RotateMod( rotation ) );
    }

    /// <summary>
    /// Replaces the lookup table mod (null drops it). The recipe change reprocesses at once, so
    /// the mode already holds the new image when this returns.
    /// </summary>
    public void calibrateMode_didApplyLookupTable( CalibrateMode mode , double[] lookupTable ) {
      var rest = this.recipe.recipe.Where( m => !( m is LookupTableMod ) );
      this.setRecipe( lookupTable == null ? rest : rest.Concat( new[] { this.targeted( new LookupTableMod( lookupTable ) ) } ) );
    }

    public ImageMemory calibrateMode_imageWithoutLookupTable( CalibrateMode mode ) {
      return this.recipe.bakeWithout<LookupTableMod>( this.image.channelZero );
    }

    /// <summary>
    /// Renders the guide in grey with automatic levels, then calls completion.
    /// </summary>
    public void loadGuideImage( string name , ImageMemory mem , Action completion ) {
      var ic = new imageComponent_t() { imageMemory = mem , name = name , colorSpectrum = colorSpectrum_t.def , range = HistogramAnalysis.autoLevels( mem ) };
      this.guideImage = ImageMemoryRenderer.bitmapSource( mem.Width , mem.Height , new[] { ic } );
      this.guideImagePath = name;
      this.emit( "guideImage" , "guideImagePath" );
      completion();
    }

    public void clearGuideImage() {
      this.guideImage = null;
      this.guideImagePath = null;
      this.displayImageOpacity = 1.0;
      this.emit( "guideImage" , "guideImagePath" , "displayImageOpacity" );
    }

    /// <summary>
    /// Makes the display image half transparent so the guide under it shows, and back.
    /// </summary>
    public void toggleGuideImageOpacity() {
      this.displayImageOpacity = this.displayImageOpacity == 1.0 ? 0.5 : 1.0;
      this.emit( "displayImageOpacity" );
    }

    public void incorporateImageComponents( MultiplexedImageComponent[] comps ) {
      this.recipe.addTargetChannels( comps );
      this.image.components = this.image.components.Concat( comps ).ToArray();
      this.processImage( true );
      this.emit( "image" );
    }

    /// <summary>
    /// Drops the channel from the image and from every mod's targets.
    /// </summary>
    public void removeChannel( MultiplexedImageComponent comp ) {
      this.image.components = this.image.components.Where( i => i != comp ).ToArray();
      foreach ( var m in this.recipe.recipe )
        m.targetChannels = m.targetChannels.Where( i => i != comp ).ToArray();
      this.processImage( true );
      this.emit( "image" );
    }

    public void setDisplayColor( MultiplexedImageComponent comp , System.Windows.Media.Color col ) {
      comp.imageComponent.colorSpectrum = colorSpectrum_t.simple( col.Colori() );
      this.processImage( true );
    }

    /// <summary>
    /// Copies the levels by index into the processed image, and back through the mods into the
    /// image, and re-renders without baking again.
    /// </summary>
    public void contrastView_didApplyNewValues( ContrastViewController cvc ) {
      for ( var i = 0 ; i < cvc.imageComponents.Length ; i++ ) {
        this.image.components[ i ].imageComponent.range = this.recipe.levels( this.image.components[ i ] , cvc.imageComponents[ i ].range , true );
        this.processedImage.components[ i ].imageComponent.range = cvc.imageComponents[ i ].range;
      }
      this.displayImage = _processedDisplay = this.render( this.processedImage );
      this.emit( "displayImage" );
    }
  }
}
