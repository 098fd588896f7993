using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Shows a view controller's view in a window: the view itself when it is a Window, else a new
  /// window around it.
  /// </summary>
  public static class TLViewControllerPresenter {
    public static Window present( TLViewController vc , Window owner , string title ) {
      var w = windowFor( vc , owner , title );
      w.Show();
      return w;
    }

    /// <summary>
    /// As present, but waits until the window closes.
    /// </summary>
    public static Window presentModal( TLViewController vc , Window owner , string title ) {
      var w = windowFor( vc , owner , title );
      w.ShowDialog();
      return w;
    }

    static Window windowFor( TLViewController vc , Window owner , string title ) {
      var w = vc.view as Window;
      if ( w == null )
        w = new Window {
          Content = vc.view ,
          SizeToContent = SizeToContent.WidthAndHeight ,
          Title = title ?? "" ,
          WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
        };
      if ( owner != null )
        w.Owner = owner;
      return w;
    }
  }

  /// <summary>
  /// Shows a view controller's view in a popup next to a target; the view stays the popup's child,
  /// so the controller's dismiss closes it.
  /// </summary>
  public static class TLViewControllerPopupPresenter {
    public static Popup popup( TLViewController vc , UIElement target , PlacementMode placement , bool staysOpen ) {
      // A control view gets a panel look: background, border and padding.
      var c = vc.view as Control;
      if ( c != null ) {
        c.Background = SystemColors.ControlBrush;
        c.BorderBrush = SystemColors.ActiveBorderBrush;
        c.BorderThickness = new Thickness( 1 );
        c.Padding = new Thickness( 6 );
      }
      var p = new Popup { PlacementTarget = target , Placement = placement , StaysOpen = staysOpen , Child = vc.view };
      p.IsOpen = true;
      return p;
    }
  }
}
