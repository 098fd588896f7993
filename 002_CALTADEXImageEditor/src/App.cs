/*
 * Starts the WPF image editor and connects its editor windows to the file system. The UI scheduler
 * and main queue are bound first. Then one window opens for each existing file passed on the
 * command line, or one empty window if there are none. FSDS answers each controller's requests
 * with open and save dialogs, loads files off the UI thread and hands results back on the main
 * queue. It remembers the file an image came from, so a later save can offer to overwrite it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.Kit.Deprecated;
using CALTADEX.UIKit;
using Microsoft.Win32;

namespace CALTADEX.ImageEditor {

  public class App : Application {
    protected override void OnStartup( StartupEventArgs e ) {
      base.OnStartup( e );

      // Defaults are written out whenever the app loses focus, not only at exit.
      this.Deactivated += ( _ , __ ) => TLDefaults.save();

      // Both are set before any window exists, since later loads and completions post back to the
      // UI through them.
      TLTask.uiThread = TaskScheduler.FromCurrentSynchronizationContext();
      TLDispatch.MainQueue = new TLThread( TLTask.uiThread );

      // Arguments that are not existing files are dropped silently; if none remain, the editor
      // opens blank.
      var args = e.Args.Where( i => File.Exists( i ) ).ToArray();
      if ( !args.Any() ) {
        this.IncludeCalibrate = true;

        var imageBillController = new ImageEditorViewController( TLDefaults.user.sub( "imageEditor" ) ) { dataSource = new FSDS( TLDefaults.user , null ) };
        FSDS.spawnWindow( TLDefaults.user , imageBillController );
      } else {
        this.IncludeCalibrate = false;
        // Each file gets its own window and its own FSDS holding that file name, so saving from
        // that window can overwrite it.
        foreach ( var f in args.Select( i => new { filename = i , image = MultiplexedImageLoader.load( i ) } ) ) {

          var imageBillController = new ImageEditorViewController( TLDefaults.user.sub( "imageEditor" ) ) { image = f.image , dataSource = new FSDS( TLDefaults.user , f.filename ) };
          FSDS.spawnWindow( TLDefaults.user , imageBillController );
        }
      }
    }

    /// <summary>
    /// Write-only: the value goes straight into the imageEditor defaults that the controllers are
    /// also given.
    /// </summary>
    public Boolean IncludeCalibrate {
      set {
        TLDefaults.user.sub( "imageEditor" )[ "include_calibrate" ] = value;
      }
    }

    /// <summary>
    /// WPF needs its UI thread in a single-threaded apartment.
    /// </summary>
    [STAThread]
    public static void Main() {
      var app = new App();
      app.Run();          
    }
  }

  /// <summary>
  /// _sourceImageFilename is the path a save may overwrite; null means the image has no such file
  /// and saving must ask for a path.
  /// </summary>
  class FSDS : ImageEditorDataSource {
    /// <summary>
    /// Tints given to component images by position, wrapping after three, so index 3 gets the first
    /// colour again.
    /// </summary>
    public static readonly System.Windows.Media.Color[] defaultColors = { Colors.LimeGreen , Colors.Magenta , Colors.Yellow };

    private string _sourceImageFilename;
    private TLDict _defaults;

    private string filter_component() => "Image Files|" + ImageIO.filenameFilterForSupportedImageTypes;
    private string filter_incmultiplex() => filter_component() + ";*.ds";

    public FSDS(TLDict defaults , string sourceImageFilename) {
      _defaults = defaults;
      _sourceImageFilename = sourceImageFilename;
    }

    OpenFileDialog dlg_open(string title , string filter) {
      var dlg = new OpenFileDialog();
      dlg.RestoreDirectory = true;
      dlg.Title = title;
      dlg.Filter = filter;
      return dlg;
    }

    public void imageBillDataSource_selectGuideImage(ImageEditorViewController imagebill , Action<string , ImageMemory> completion) {
      var dlg = dlg_open( "Select Guide Image" , filter_component() );
      dlg.Multiselect = false;
      if ( dlg.ShowDialog().GetValueOrDefault() ) {
        var name = dlg.FileName;
        // The read runs as a background task and the completion runs on the UI scheduler; a null
        // result means the callback is never called.
        TLTask.run( () => ImageIO.read( dlg.FileName ) , null ).continue_on( TLTask.uiThread , ( ImageMemory mem ) => {
          if ( mem != null )
            completion( name , mem );
        } );
      }
    }

    public void imageBillDataSource_selectMainImage(ImageEditorViewController imagebill , Action<string , MultiplexedImage> completion) {
      var dlg = dlg_open( "Open Image" , filter_incmultiplex() );
      dlg.Multiselect = false;
      if ( dlg.ShowDialog().GetValueOrDefault() ) {
        // Loading happens on the default queue, and only the state change and the completion go
        // back to the main queue.
        TLDispatch.DefaultQueue.DispatchAsync( () => {
          var name = Path.GetFileNameWithoutExtension( dlg.FileName );
          var image = CALTADEX.UIKit.MultiplexedImageLoader.load( dlg.FileName );
          if ( image != null )
            TLDispatch.MainQueue.DispatchAsync( () => {
              // Set only after a successful load, so a failed open keeps the previous save target.
              this._sourceImageFilename = dlg.FileName;
              completion( name , image );
            } );
        } );
      }
    }

    /// <summary>
    /// Builds one tinted component: the colour cycles by colorIndex and the display range comes
    /// from auto levels on the pixels. For example, colorIndex 4 uses defaultColors[4 % 3],
    /// Magenta.
    /// </summary>
    static imageComponent_t componentForFile(Int32 colorIndex, String f) {
      var mem = ImageIO.read( f );
      return new imageComponent_t() {
        imageMemory = mem ,
        name = Path.GetFileNameWithoutExtension( f ) ,
        colorSpectrum = colorSpectrum_t.simple( defaultColors[ colorIndex % defaultColors.Length ].Colori() ) ,
        range = HistogramAnalysis.autoLevels( mem )
      };
    }

    public void imageBillDataSource_createMultiplexImage(
      ImageEditorViewController imagebill ,
      Action<string , MultiplexedImage , MultiplexedImageComponent[]> completion
    ) {
      var dlg = dlg_open( "Select Component Image(s)" , filter_component() );
      dlg.Multiselect = true;
      if ( dlg.ShowDialog().GetValueOrDefault() ) {
        TLDispatch.DefaultQueue.DispatchAsync( () => {
          var fileNames = dlg.FileNames;
          // The first selected file names the result and is loaded as the base image.
          var name = Path.GetFileNameWithoutExtension( fileNames[ 0 ] );
          var image = CALTADEX.UIKit.MultiplexedImageLoader.load( fileNames[ 0 ] );
          if ( image != null )
            TLDispatch.MainQueue.DispatchAsync( () => {
              // A composed image has no single source file, so the next save goes through save-as.
              this._sourceImageFilename = null;

              // Every other selected file becomes a component, and the index counts from zero
              // among those files, so the second file selected gets the first colour. Paths equal
              // to the first one are left out.
              var comps = fileNames.Where( w => w != fileNames[ 0 ] ).Select( ( f , fi ) => new MultiplexedImageComponent() {
                imageComponent = componentForFile( fi , f )
              } ).ToArray();
              completion( name , image , comps );
            } );
        } );
      }
    }

    public void imageBillDataSource_selectComponentImages(ImageEditorViewController imagebill , Action<MultiplexedImageComponent[]> completion) {
      var dlg = dlg_open( "Select Component Image(s)" , filter_component() );
      dlg.Multiselect = true;
      if ( dlg.ShowDialog().GetValueOrDefault() ) {
        TLDispatch.DefaultQueue.DispatchAsync( () => {
          var components = dlg.FileNames.Select( ( f , fi ) => new MultiplexedImageComponent() {
            imageComponent = componentForFile( fi , f )
          } ).ToArray();
          TLDispatch.MainQueue.DispatchAsync( () => {
            this._sourceImageFilename = null;
            completion( components );
          } );
        } );
      }
    }

    void saveAs(MultiplexedImage image) {
      var dlg = new SaveFileDialog();
      dlg.RestoreDirectory = true;
      dlg.OverwritePrompt = true;
      // More than one component is saved as a .ds multiplex file; a single component is saved as
      // TIFF.
      dlg.Filter = image.components.Length > 1 ? "Multiplex Image|*.ds" : "TIFF Image|*.TIF";

      if ( dlg.ShowDialog().GetValueOrDefault() )
        saveImage( image , dlg.FileName );
    }

    public void imageBillDataSource_saveImage(ImageEditorViewController imagebill , MultiplexedImage image) {
      // With no remembered file there is nothing to overwrite, so the user goes straight to
      // save-as.
      var path = _sourceImageFilename;
      if ( path == null ) {
        this.saveAs( image );
        return;
      }

      TLViewControllerPresenter.presentModal( new OverwriteImageViewController() {
        action_overwrite = () => saveImage( image , path ) ,
        action_saveas = () => this.saveAs( image )
      } , null , null );
    }

    /// <summary>
    /// The writer follows the component count, matching the filter chosen in saveAs.
    /// </summary>
    private void saveImage(MultiplexedImage image , string path) {
      if ( image.components.Length > 1 )
        MultiplexedImageWriter.Write( image.components , path , true );
      else
        ImageIO.write( image.channelZero.imageMemory , path );
    }

    public void imageBillDataSource_spawnNew(ImageEditorViewController oldc , ImageEditorViewController newc) {
      FSDS.spawnWindow( this._defaults , newc );
    }

    public static void spawnWindow(TLDict defaults , ImageEditorViewController c) {
      // Every editor window accepts file drops: the dropped files become one image with one
      // component per file, tinted in drop order.
      var win = TLViewControllerPresenter.present( c , null , null );
      win.AllowDrop = true;
      win.Drop += ( _ , e ) => {
        var files = e.files();

        var image = new MultiplexedImage() {
          components = files.Select( ( f , fi ) => new MultiplexedImageComponent() {
            imageComponent = componentForFile( fi , f )
          } ).ToArray()
        };

        string referenceFile = null;
        // Only a single dropped file counts as a source a later save may overwrite; several files
        // leave it null.
        if ( files.Length == 1 )
          referenceFile = files[ 0 ];

        imageComponent_t ic;
        // A lone component is read out, given the default spectrum instead of a tint, and written
        // back.
        if ( image.components.Length == 1 ) {
          ic = image.components[ 0 ].imageComponent;
          ic.colorSpectrum = colorSpectrum_t.def;
          image.components[ 0 ].imageComponent = ic;
        }

        // An empty editor takes the dropped image itself; otherwise the image opens in a new
        // window with its own FSDS and drop handler.
        if ( c.empty ) {
          c.image = image;
          ( (FSDS)c.dataSource )._sourceImageFilename = referenceFile;
        } else {
          var d = new FSDS( defaults , referenceFile );
          var imageBillController = new ImageEditorViewController( defaults.sub( "imageEditor" ) ) {
            dataSource = d ,
            image = image
          };
          FSDS.spawnWindow( defaults , imageBillController );
        }
      };
    }

    public System.Collections.Generic.IDictionary<string , bool> imageBillDataSource_supportedFeatures(ImageEditorViewController c) {
      return new System.Collections.Generic.Dictionary<string , bool>() {
        [ ImageEditorFeatures.featureGuideImage ] = true ,
        [ ImageEditorFeatures.featureMultiplex ] = true ,
        [ ImageEditorFeatures.featureOpenImage ] = true
      };
    }
  }

  public static class _conv {
    /// <summary>
    /// Channel order is kept as alpha, red, green, blue.
    /// </summary>
    public static Colori Colori(this System.Windows.Media.Color c) {
      return new Colori( c.A , c.R , c.G , c.B );
    }
  }

}
