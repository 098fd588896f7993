/*
 * Holds a colour as four 0..255 sliders and builds it from them on every read. Each slider's
 * ValueChanged repaints the swatch, so both dragging a slider and setting color refresh it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CALTADEX.UIKit {
  /// <summary>
  /// A colour picker: one slider per channel (R, G, B and, unless hidesAlpha, A) and a swatch
  /// showing the colour.
  /// </summary>
  public class TLColorPicker : UserControl {
    Slider _r, _g, _b, _a;
    FrameworkElement _alphaRow;
    Border _swatch = new Border { Height = 24 , Margin = new Thickness( 0 , 0 , 0 , 4 ) , BorderBrush = Brushes.Gray , BorderThickness = new Thickness( 1 ) };

    public TLColorPicker() {
      var panel = new StackPanel { Width = 200 };
      panel.Children.Add( _swatch );
      panel.Children.Add( this.row( "R" , out _r ) );
      panel.Children.Add( this.row( "G" , out _g ) );
      panel.Children.Add( this.row( "B" , out _b ) );
      panel.Children.Add( _alphaRow = this.row( "A" , out _a ) );
      // This runs after all four rows exist because the ValueChanged handler reads every slider.
      // Alpha starts opaque, while R, G and B start at 0.
      _a.Value = 255;
      this.Content = panel;
    }

    /// <summary>
    /// A labelled 0..255 slider that repaints the swatch when moved.
    /// </summary>
    FrameworkElement row( string label , out Slider slider ) {
      // Snapping to ticks one apart keeps values whole, so the byte casts in color lose nothing.
      var s = new Slider { Minimum = 0 , Maximum = 255 , IsSnapToTickEnabled = true , TickFrequency = 1 };
      s.ValueChanged += ( _ , __ ) => _swatch.Background = new SolidColorBrush( this.color );
      var d = new DockPanel();
      var t = new TextBlock { Text = label , Width = 16 , VerticalAlignment = VerticalAlignment.Center };
      DockPanel.SetDock( t , Dock.Left );
      d.Children.Add( t );
      d.Children.Add( s );
      slider = s;
      return d;
    }

    public Color color {
      get { return Color.FromArgb( (byte)_a.Value , (byte)_r.Value , (byte)_g.Value , (byte)_b.Value ); }
      set {
        // Each assignment fires ValueChanged, so the swatch may repaint up to four times and ends
        // on the full colour.
        _a.Value = value.A;
        _r.Value = value.R;
        _g.Value = value.G;
        _b.Value = value.B;
      }
    }

    public bool hidesAlpha {
      // Hiding only collapses the row. The alpha slider's value still goes into color.
      get { return _alphaRow.Visibility != Visibility.Visible; }
      set { _alphaRow.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
    }
  }
}
