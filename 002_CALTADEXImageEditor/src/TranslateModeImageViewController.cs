using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor {
  /// <summary>
  /// The actions a left-button drag reports, each with the mouse position in content pixels.
  /// </summary>
  public class TLDragController {
    public Action<Pointi> drag_didPressLeftMouseButton, drag_mouseDidMove, drag_didPressReleaseMouseButton;
  }

  /// <summary>
  /// Translate mode's overlay: a left-button drag on it moves the image, and the handle at the
  /// image's bottom-right corner scales it (scale = dragged width / image width).
  /// </summary>
  public class TranslateModeImageViewController : TLViewController, TLScrollView.Delegate {
    public TLDragController dragController { get; } = new TLDragController();
    public Action<double> resize_displayScaleInProgress, resize_didCommit;

    Rectangle _handle;
    int _imageWidth, _imageHeight;
    double _scale = 1;

    public int imageWidth {
      get { return _imageWidth; }
      set { _imageWidth = value; this.placeHandle( value , _imageHeight ); }
    }

    public int imageHeight {
      get { return _imageHeight; }
      set { _imageHeight = value; this.placeHandle( _imageWidth , value ); }
    }

    /// <summary>
    /// The handle's side in content pixels: 10 screen pixels.
    /// </summary>
    double handleSize { get { return 10 / _scale; } }

    public override FrameworkElement loadView() {
      var v = new Canvas { Background = Brushes.Transparent };
      _handle = new Rectangle { Fill = Brushes.White , Stroke = Brushes.Black , Cursor = System.Windows.Input.Cursors.SizeNWSE };
      v.Children.Add( _handle );
      this.placeHandle( _imageWidth , _imageHeight );

      Func<System.Windows.Input.MouseEventArgs , Pointi> pos = e => {
        var p = e.GetPosition( v );
        return new Pointi( (int)p.X , (int)p.Y );
      };
      // Dragging the overlay itself moves the image.
      v.MouseLeftButtonDown += ( _ , e ) => {
        v.CaptureMouse();
        this.dragController.drag_didPressLeftMouseButton?.Invoke( pos( e ) );
      };
      v.MouseMove += ( _ , e ) => {
        if ( v.IsMouseCaptured )
          this.dragController.drag_mouseDidMove?.Invoke( pos( e ) );
      };
      v.MouseLeftButtonUp += ( _ , e ) => {
        if ( !v.IsMouseCaptured )
          return;
        v.ReleaseMouseCapture();
        this.dragController.drag_didPressReleaseMouseButton?.Invoke( pos( e ) );
      };

      // Dragging the handle scales; grab keeps the distance from the press to the image's edge.
      double grab = 0, scale = 1;
      _handle.MouseLeftButtonDown += ( _ , e ) => {
        e.Handled = true;
        grab = _imageWidth - e.GetPosition( v ).X;
        scale = 1;
        _handle.CaptureMouse();
      };
      _handle.MouseMove += ( _ , e ) => {
        if ( !_handle.IsMouseCaptured )
          return;
        var x = e.GetPosition( v ).X + grab;
        if ( x <= 0 )
          return;
        scale = x / _imageWidth;
        this.placeHandle( x , _imageHeight * scale );
        this.resize_displayScaleInProgress?.Invoke( scale );
      };
      _handle.MouseLeftButtonUp += ( _ , e ) => {
        if ( !_handle.IsMouseCaptured )
          return;
        e.Handled = true;
        _handle.ReleaseMouseCapture();
        this.resize_didCommit?.Invoke( scale );
      };
      return v;
    }

    /// <summary>
    /// Puts the handle inside the corner at (x, y).
    /// </summary>
    void placeHandle( double x , double y ) {
      if ( _handle == null )
        return;
      var h = this.handleSize;
      _handle.Width = h;
      _handle.Height = h;
      _handle.StrokeThickness = 1 / _scale;
      Canvas.SetLeft( _handle , x - h );
      Canvas.SetTop( _handle , y - h );
    }

    /// <summary>
    /// Keeps the handle the same size on screen at any zoom.
    /// </summary>
    public void TLScrollView_viewportDidMoveToPosition( Rect visibleArea , double scale ) {
      _scale = scale;
      this.placeHandle( _imageWidth , _imageHeight );
    }
  }
}
