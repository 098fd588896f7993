using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Owns one view, built on first use by loadView, and closes whatever shows it on dismiss.
  /// </summary>
  public abstract class TLViewController : INotifyPropertyChanged {
    FrameworkElement _view;

    public event PropertyChangedEventHandler PropertyChanged;

    public event EventHandler didDismiss;

    public abstract FrameworkElement loadView();

    public FrameworkElement view {
      get {
        if ( _view == null )
          _view = this.loadView();
        return _view;
      }
    }

    public void emit( params string[] props ) {
      foreach ( var prop in props )
        PropertyChanged?.Invoke( this , new PropertyChangedEventArgs( prop ) );
    }

    /// <summary>
    /// Closes the popup or the window that holds the view, then raises didDismiss.
    /// </summary>
    public void dismiss() {
      if ( _view != null ) {
        if ( _view.Parent is Popup )
          ( (Popup)_view.Parent ).IsOpen = false;
        else
          Window.GetWindow( _view )?.Close();
      }
      didDismiss?.Invoke( this , EventArgs.Empty );
    }
  }
}
