using System;
using System.Windows;
using System.Windows.Controls;
using CALTADEX.ImageKit;
using CALTADEX.Kit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Levels panel: a min and a max slider per component; each change writes the new range into
  /// imageComponents and calls didChangeLevels.
  /// </summary>
  public class ContrastViewController : TLViewController {
    public imageComponent_t[] imageComponents;
    public Action didChangeLevels;

    public ContrastViewController( TLDict defaults ) {
    }

    public override FrameworkElement loadView() {
      var panel = new StackPanel { Width = 260 };
      for ( var i = 0 ; i < this.imageComponents.Length ; i++ ) {
        var index = i;
        panel.Children.Add( new TextBlock { Text = this.imageComponents[ i ].name , Margin = new Thickness( 0 , 4 , 0 , 0 ) } );
        panel.Children.Add( this.slider( this.imageComponents[ i ].range.min , v => this.imageComponents[ index ].range.min = v ) );
        panel.Children.Add( this.slider( this.imageComponents[ i ].range.max , v => this.imageComponents[ index ].range.max = v ) );
      }
      return new UserControl { Content = panel };
    }

    /// <summary>
    /// A 0..65535 slider starting at value; each move hands the value to set, then calls
    /// didChangeLevels.
    /// </summary>
    Slider slider( double value , Action<double> set ) {
      var s = new Slider { Minimum = 0 , Maximum = 65535 , Value = value };
      s.ValueChanged += ( _ , e ) => {
        set( e.NewValue );
        this.didChangeLevels?.Invoke();
      };
      return s;
    }
  }
}
