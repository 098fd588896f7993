/*
 * Lets the user move and scale the main image by dragging, by a resize gesture or by sidebar
 * nudges, and reports each change to a delegate. While a gesture runs, it reports the pending
 * offset and scale through didVisualiseTransform. When the gesture ends, it sends the matching
 * didApply message and resets to offset zero and scale 1, so each applied change is relative to
 * the image as it then stands. curw and curh keep the image's aspect ratio for the sidebar's size
 * fields. The image view controller is rebuilt on demand after it is dismissed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor {
  public class TranslateMode : IDelegator<TranslateMode.Delegate>, INotifyPropertyChanged, IBMode {
    public interface Delegate {
      void translateMode_didApplyTranslation(TranslateMode mode, Sizei delta);
      void translateMode_didApplyScale(TranslateMode mode, double scale);
      void translateMode_didResetTransform(TranslateMode mode);
      void translateMode_didVisualiseTransform(TranslateMode mode, Sizei delta, double scale);
      void translateMode_matchImageToGuideImage(TranslateMode mode);
    }

    TranslateModeImageViewController _viewController;

    TranslateModeSidebarViewController _sidebarViewController;

    TLDict _defaults;

    Sizei _translation;
    double _scale;
    Sizei? _dragsize;
    /// <summary>
    /// The target size shown in the sidebar, kept in the image's aspect ratio.
    /// </summary>
    int _curw, _curh;
    MultiplexedImage _img;

    public TranslateMode( TLDict defaults ) {
        _defaults = defaults;
        _translation = Sizei.zero;
        _scale = 1.0;
        _viewController = new TranslateModeImageViewController();
        this.SetupViewController();
    }

    public event PropertyChangedEventHandler PropertyChanged;


    void emit( params string[] props ) {
      foreach ( var prop in props )
        PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( prop ) );
    }

    void SetupViewController() {

      // Captured by the handlers below; the offset is measured from the press point. For example,
      // a press at (10,10) and a move to (25,4) give a translation of (15,-6).
      var dragStart = Pointi.zero;
      _viewController.dragController.drag_didPressLeftMouseButton = ( pt ) => dragStart = pt;
      _viewController.dragController.drag_mouseDidMove = ( pt ) => {
        var offset = new Sizei( pt.x - dragStart.x , pt.y - dragStart.y );
        this.setTranslation( offset );
      };
      // Releasing the button commits the offset and resets it to zero.
      _viewController.dragController.drag_didPressReleaseMouseButton = ( pt ) => this.sendApplyTranslateMessage();

      _viewController.resize_displayScaleInProgress = ( scale ) => {
        this.setScale( scale );
        // The scaled size drives curw and curh; for example, scale 0.5 on a 400x200 image gives
        // 200x100.
        this.dragSize = new Sizei( (int)(this.image.width * scale ) , (int)(this.image.height * scale ) );
      };
      _viewController.resize_didCommit = ( scale ) => {
        this.sendApplyScaleMessage();
        // Clearing dragSize leaves curw and curh at their last values.
        this.dragSize = null;
      };

      _viewController.didDismiss += this.ViewControllerDidDismiss;
    }

    void ViewControllerDidDismiss(object sender, EventArgs e) {
      // Unhooked and dropped, so the viewController getter builds and wires a fresh one on next
      // use.
      _viewController.didDismiss -= this.ViewControllerDidDismiss;
      _viewController = null;
    }

    public TLViewController viewController {
      get {
        if ( _viewController == null ) {
          _viewController = new TranslateModeImageViewController();
          this.SetupViewController();
        }
        return _viewController;
      }
    }

    public TLViewController sidebarViewController {
      get {
        if ( _sidebarViewController == null )
          _sidebarViewController = new TranslateModeSidebarViewController( this, _defaults );
        return _sidebarViewController;
      }
    }

    public Sizei? dragSize {
      get { return _dragsize; }
      set {
        _dragsize = value;
        this.emit( "dragSize" );
        if ( value.HasValue ) {
          this.curw = value.Value.width;
          this.curh = value.Value.height;
        }
      }
    }

    public int curw {
      get { return _curw; }
      set {
        // a is width over height. For a 400x200 image a is 2, so setting curw to 300 sets curh to
        // 150, truncated toward zero.
        var a = (double)image.width / image.height;
        _curw = value;
        _curh = (int)( _curw / a );
        this.emit( "curw" , "curh" );
      }
    }

    public int curh {
      get { return _curh; }
      set {
        // With the same 400x200 image, setting curh to 100 sets curw to 200.
        var a = (double)image.width / image.height;
        _curh = value;
        _curw = (int)( _curh * a );
        this.emit( "curw" , "curh" );
      }
    }

    public MultiplexedImage image {
      get { return _img; }
      set {
        _img = value;
        if ( _img != null ) {
          // A new image resets the size fields to its own pixel size, without the ratio step.
          _curw = _img.width;
          _curh = _img.height;
        }
        this.emit( "image" , "curw" , "curh" );
      }
    }

    public Sizei translation { get { return _translation; } }

    public void setTranslation( Sizei x ) {
      _translation = x;
      this.toDelegate( d => d.translateMode_didVisualiseTransform( this , _translation , _scale ) );
    }

    private void setScale( double scale ) {
      _scale = scale;
      this.toDelegate( d => d.translateMode_didVisualiseTransform( this , _translation , _scale ) );
    }

    public void moveBy( Sizei delta ) {
      // Adds to any offset already pending, then commits it and resets.
      _translation = new Sizei( _translation.width + delta.width , _translation.height + delta.height );
      this.sendApplyTranslateMessage();
    }

    void sendApplyTranslateMessage() {
      this.toDelegate( d => d.translateMode_didApplyTranslation( this , _translation ) );
      this.resetAll();
    }

    void sendApplyScaleMessage() {
      this.toDelegate( d => d.translateMode_didApplyScale( this , _scale ) );
      this.resetAll();
    }

    void resetAll() {
      _translation = Sizei.zero;
      _scale = 1.0;
      // Listeners see the identity transform after every commit.
      this.toDelegate( d => d.translateMode_didVisualiseTransform( this , _translation , _scale ) );
    }

    public void sendResetMessage() {
      this.toDelegate( d => d.translateMode_didResetTransform( this ) );
    }

    public void applyInflightChanges() {
      throw new NotSupportedException();
    }
    /// <summary>
    /// This mode reports no pending changes.
    /// </summary>
    public Boolean gotInFlightChanges {
      get { return false; }
    }
    public TranslateMode.Delegate @delegate { get; set; }
    /// <summary>
    /// Goes through the getter, so a dismissed view controller is recreated before the size is set.
    /// </summary>
    public void mainImageDidResize(int w , int h) {
      ( (TranslateModeImageViewController)this.viewController ).imageWidth = w;
      ( (TranslateModeImageViewController)this.viewController ).imageHeight = h;
    }
  }
}
