/*
 * Builds a prompt panel with a message and three right-aligned buttons. The host assigns
 * action_overwrite and action_saveas. The button lambdas read those fields only when clicked, so
 * the actions can be set even after the view is built.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CALTADEX.UIKit {
  /// <summary>
  /// Asks what to do about an existing image file: Overwrite, Save As… or Cancel. Each closes the
  /// panel, then runs its action.
  /// </summary>
  public class OverwriteImageViewController : TLViewController {
    public Action action_overwrite, action_saveas;

    public override FrameworkElement loadView() {
      var buttons = new StackPanel { Orientation = Orientation.Horizontal , HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add( this.button( "Overwrite" , () => this.action_overwrite?.Invoke() ) );
      buttons.Children.Add( this.button( "Save As…" , () => this.action_saveas?.Invoke() ) );
      // Cancel carries no action, so it only dismisses. IsCancel lets the Escape key click it as
      // well.
      var cancel = this.button( "Cancel" , null );
      cancel.IsCancel = true;
      buttons.Children.Add( cancel );

      var panel = new StackPanel { Margin = new Thickness( 12 ) };
      panel.Children.Add( new TextBlock { Text = "The image exists. Overwrite it, or save it under another name?" , Margin = new Thickness( 0 , 0 , 0 , 12 ) } );
      panel.Children.Add( buttons );
      return panel;
    }

    Button button( string title , Action action ) {
      var b = new Button { Content = title , MinWidth = 80 , Margin = new Thickness( 4 , 0 , 0 , 0 ) };
      b.Click += ( _ , __ ) => {
        // dismiss raises didDismiss before the action is invoked, so didDismiss handlers always
        // run first.
        this.dismiss();
        action?.Invoke();
      };
      return b;
    }
  }
}
