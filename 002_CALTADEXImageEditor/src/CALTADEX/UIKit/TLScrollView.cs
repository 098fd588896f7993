using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CALTADEX.Kit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// A scroll view around a content grid of ContentSize pixels, shown at Scale; it reports every
  /// scroll and zoom through ViewportDidMove.
  /// </summary>
  public class TLScrollView : ScrollViewer {
    /// <summary>
    /// Told the visible part of the content (in content pixels) and the scale after each move.
    /// </summary>
    public interface Delegate {
      void TLScrollView_viewportDidMoveToPosition( Rect visibleArea , double scale );
    }

    ScaleTransform _transform = new ScaleTransform( 1 , 1 );
    Sizei _contentSize;

    public event EventHandler ViewportDidMove;

    public TLScrollView() {
      this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
      this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      this.ContentCanvas = new Grid { LayoutTransform = _transform , HorizontalAlignment = HorizontalAlignment.Left , VerticalAlignment = VerticalAlignment.Top };
      this.Content = this.ContentCanvas;
      this.ScrollChanged += ( _ , __ ) => this.ViewportDidMove?.Invoke( this , EventArgs.Empty );
    }

    public Grid ContentCanvas { get; private set; }

    public double Scale {
      get { return _transform.ScaleX; }
      set {
        _transform.ScaleX = value;
        _transform.ScaleY = value;
        this.ViewportDidMove?.Invoke( this , EventArgs.Empty );
      }
    }

    public Sizei ContentSize {
      get { return _contentSize; }
      set {
        _contentSize = value;
        this.ContentCanvas.Width = value.width;
        this.ContentCanvas.Height = value.height;
      }
    }

    /// <summary>
    /// The visible part in content pixels.
    /// </summary>
    public Rect VisibleArea {
      get { return new Rect( this.HorizontalOffset / this.Scale , this.VerticalOffset / this.Scale , this.ViewportWidth / this.Scale , this.ViewportHeight / this.Scale ); }
    }

    /// <summary>
    /// Scales the whole content into the viewport; does nothing without content or before layout.
    /// </summary>
    public void zoomToFit() {
      if ( _contentSize.width == 0 || _contentSize.height == 0 || this.ViewportWidth == 0 || this.ViewportHeight == 0 )
        return;
      this.Scale = Math.Min( this.ViewportWidth / _contentSize.width , this.ViewportHeight / _contentSize.height );
    }

    public void zoomIn() {
      this.Scale = this.Scale * 2;
    }

    public void zoomOut() {
      this.Scale = this.Scale / 2;
    }

    /// <summary>
    /// Sets the scale and scrolls so that p (content pixels) stays at the same spot of the viewport.
    /// </summary>
    public void zoomAtPoint( Point p , double scale ) {
      var spotX = p.X * this.Scale - this.HorizontalOffset;
      var spotY = p.Y * this.Scale - this.VerticalOffset;
      this.Scale = scale;
      this.UpdateLayout();
      this.ScrollToHorizontalOffset( p.X * scale - spotX );
      this.ScrollToVerticalOffset( p.Y * scale - spotY );
    }

    /// <summary>
    /// Scales so that r (content pixels) fills the viewport, and centres it.
    /// </summary>
    public void zoomToRect( Rect r ) {
      var scale = Math.Min( this.ViewportWidth / r.Width , this.ViewportHeight / r.Height );
      this.Scale = scale;
      this.UpdateLayout();
      this.ScrollToHorizontalOffset( r.X * scale - ( this.ViewportWidth - r.Width * scale ) / 2 );
      this.ScrollToVerticalOffset( r.Y * scale - ( this.ViewportHeight - r.Height * scale ) / 2 );
    }
  }
}
