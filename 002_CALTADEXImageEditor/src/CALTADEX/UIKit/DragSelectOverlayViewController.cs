using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CALTADEX.UIKit {
  /// <summary>
  /// A transparent overlay over the content that reports clicks, right clicks and dragged
  /// rectangles in content pixels; the rectangle is drawn dashed while dragging.
  /// </summary>
  public class DragSelectOverlayViewController : TLViewController, TLScrollView.Delegate {
    public Action<Point> didClick, didRightClick;
    public Action<Rect> didDragRect;

    Rectangle _box;
    double _scale = 1;

    public override FrameworkElement loadView() {
      var v = new Canvas { Background = Brushes.Transparent };
      _box = new Rectangle { Stroke = Brushes.White , StrokeThickness = 1 , StrokeDashArray = new DoubleCollection { 4 , 4 } , Visibility = Visibility.Collapsed };
      v.Children.Add( _box );

      Point? start = null;
      v.MouseLeftButtonDown += ( _ , e ) => {
        start = e.GetPosition( v );
        v.CaptureMouse();
      };
      v.MouseMove += ( _ , e ) => {
        if ( start == null )
          return;
        // The dashed box spans the press point and the mouse.
        var r = new Rect( start.Value , e.GetPosition( v ) );
        Canvas.SetLeft( _box , r.X );
        Canvas.SetTop( _box , r.Y );
        _box.Width = r.Width;
        _box.Height = r.Height;
        _box.Visibility = Visibility.Visible;
      };
      v.MouseLeftButtonUp += ( _ , e ) => {
        if ( start == null )
          return;
        var p = e.GetPosition( v );
        var r = new Rect( start.Value , p );
        start = null;
        v.ReleaseMouseCapture();
        _box.Visibility = Visibility.Collapsed;
        // A drag of under 3 screen pixels either way counts as a click.
        if ( r.Width * _scale < 3 && r.Height * _scale < 3 )
          this.didClick?.Invoke( p );
        else
          this.didDragRect?.Invoke( r );
      };
      v.MouseRightButtonUp += ( _ , e ) => this.didRightClick?.Invoke( e.GetPosition( v ) );
      return v;
    }

    /// <summary>
    /// Keeps the dashed line one screen pixel wide at any zoom, and the scale for telling clicks.
    /// </summary>
    public void TLScrollView_viewportDidMoveToPosition( Rect visibleArea , double scale ) {
      _scale = scale;
      if ( _box != null )
        _box.StrokeThickness = 1 / scale;
    }
  }
}
