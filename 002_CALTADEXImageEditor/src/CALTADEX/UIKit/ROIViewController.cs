using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CALTADEX.Kit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// One region of interest in content pixels.
  /// </summary>
  public class ROIRect {
    public Recti position { get; set; }
    public bool selected { get; set; }
  }

  /// <summary>
  /// An overlay that draws its rectangles; the selected one moves when dragged from inside and
  /// resizes when dragged at its bottom-right handle.
  /// </summary>
  public class ROIViewController : TLViewController, TLScrollView.Delegate {
    ROIRect[] _rois = new ROIRect[ 0 ];
    Canvas _canvas;
    double _scale = 1;

    public ROIRect[] rois {
      get { return _rois; }
      set {
        _rois = value;
        this.redraw();
      }
    }

    ROIRect current {
      get { return _rois.FirstOrDefault( r => r.selected ) ?? _rois.FirstOrDefault(); }
    }

    /// <summary>
    /// The selected (else first) rectangle's position.
    /// </summary>
    public Recti roi {
      get { return this.current.position; }
      set {
        this.current.position = value;
        this.redraw();
      }
    }

    /// <summary>
    /// The handle's side in content pixels: 8 screen pixels.
    /// </summary>
    double handleSize { get { return 8 / _scale; } }

    public override FrameworkElement loadView() {
      _canvas = new Canvas { Background = Brushes.Transparent };
      // A drag either moves (from the press offset) or resizes the selected rectangle.
      Point? start = null;
      Recti startPos = default( Recti );
      var resizing = false;
      _canvas.MouseLeftButtonDown += ( _ , e ) => {
        var sel = _rois.FirstOrDefault( r => r.selected );
        if ( sel == null )
          return;
        var p = e.GetPosition( _canvas );
        var s = sel.position;
        var h = this.handleSize;
        resizing = new Rect( s.x + s.width - h , s.y + s.height - h , h , h ).Contains( p );
        if ( resizing || new Rect( s.x , s.y , s.width , s.height ).Contains( p ) ) {
          start = p;
          startPos = s;
          _canvas.CaptureMouse();
        }
      };
      _canvas.MouseMove += ( _ , e ) => {
        if ( start == null )
          return;
        var p = e.GetPosition( _canvas );
        int dx = (int)( p.X - start.Value.X ), dy = (int)( p.Y - start.Value.Y );
        var sel = _rois.First( r => r.selected );
        if ( resizing )
          sel.position = new Recti( startPos.x , startPos.y , Math.Max( 1 , startPos.width + dx ) , Math.Max( 1 , startPos.height + dy ) );
        else
          sel.position = new Recti( startPos.x + dx , startPos.y + dy , startPos.width , startPos.height );
        this.redraw();
      };
      _canvas.MouseLeftButtonUp += ( _ , e ) => {
        start = null;
        _canvas.ReleaseMouseCapture();
      };
      this.redraw();
      return _canvas;
    }

    /// <summary>
    /// Rebuilds the shapes: a rectangle per ROI, the selected one yellow with a corner handle.
    /// </summary>
    void redraw() {
      if ( _canvas == null )
        return;
      _canvas.Children.Clear();
      foreach ( var r in _rois ) {
        var p = r.position;
        this.add( new Rectangle { Stroke = r.selected ? Brushes.Yellow : Brushes.Gray , StrokeThickness = 1 / _scale } , p.x , p.y , p.width , p.height );
        if ( r.selected ) {
          var h = this.handleSize;
          this.add( new Rectangle { Fill = Brushes.Yellow } , p.x + p.width - h , p.y + p.height - h , h , h );
        }
      }
    }

    void add( Rectangle shape , double x , double y , double w , double h ) {
      Canvas.SetLeft( shape , x );
      Canvas.SetTop( shape , y );
      shape.Width = w;
      shape.Height = h;
      _canvas.Children.Add( shape );
    }

    /// <summary>
    /// Keeps lines and the handle the same size on screen at any zoom.
    /// </summary>
    public void TLScrollView_viewportDidMoveToPosition( Rect visibleArea , double scale ) {
      _scale = scale;
      this.redraw();
    }
  }
}
