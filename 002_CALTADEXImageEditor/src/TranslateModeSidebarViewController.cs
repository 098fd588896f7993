/*
 * Sidebar for the translate mode. Nudge buttons move the image by a stored step, and other buttons
 * apply a typed size or the guide image's size through the mode's delegate. The step is kept in
 * the defaults between runs, and typed text is limited to digits. WedgeValue wraps a number stored
 * as text and reports whether that text parses.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using CALTADEX.Kit;

namespace CALTADEX.ImageEditor {

  public sealed class TranslateModeSidebarViewController : UIKit.TLViewController {
    private bool _enabled = true;

    public TranslateModeSidebarViewController( TranslateMode translateMode , TLDict defaults) {
      this.trans = translateMode;
      this.defaults = defaults;
    }

    TLDict defaults { get; set; }

    public TranslateMode trans {
      get; private set;
    }

    public bool enabled {
      get { return _enabled; }
      set {
        _enabled = value;
        this.emit( "enabled" );
      }
    }

    public override System.Windows.FrameworkElement loadView() {
      return new TranslateModeSidebarView( this );
    }

    public int nudgeDistance {
      // Falls back to a step of 10 when no value is stored.
      get { return defaults[ "translate_nudgeDist" ] ?? 10; }
      set {
        defaults[ "translate_nudgeDist" ] = value;
        this.emit( "nudgeDistance" );
      }
    }
  }

  public partial class TranslateModeSidebarView : UserControl {

    public TranslateModeSidebarView( TranslateModeSidebarViewController c ) {
      this.c = c;
      this.InitializeComponent();
    }

    public TranslateModeSidebarViewController c {
      get;
      private set;
    }

    /// <summary>
    /// Any non-digit in typed text marks the input as handled, so it never reaches the box.
    /// </summary>
    void onFilterNonNumerics( object sender , TextCompositionEventArgs e ) {
      var NonNumericEntryRegex = new System.Text.RegularExpressions.Regex( "[^0-9]+" );
      e.Handled = NonNumericEntryRegex.IsMatch( e.Text );
    }

    Pointi pointFromCommand( object o ) {
      return default( Pointi );
    }

    /// <summary>
    /// Nudging is always allowed, and the query turns the sidebar back on if it was disabled.
    /// </summary>
    void canNudgeExecute( object sender , CanExecuteRoutedEventArgs e ) {
      if ( !c.enabled )
        c.enabled = true;
      e.CanExecute = true;
    }

    void onNudgeExecuted( object sender , ExecutedRoutedEventArgs e ) {
      try {
        // The parameter is read as "x,y" and scaled by the step. For example, "1,-1" with step 10
        // gives (10,-10), while "0,0" sends a reset instead of a move. Any exception here is
        // ignored.
        var p = System.Windows.Point.Parse( e.Parameter as string );
        var delta = new Sizei( (int)( p.X * c.nudgeDistance ) , (int)( p.Y * c.nudgeDistance ) );
        if ( delta.width == 0 && delta.height == 0 )
          c.trans.sendResetMessage();
        else
          c.trans.moveBy( delta );
      } catch ( System.Exception ) { }
    }

    void onDecreaseNudge( object sender , System.Windows.RoutedEventArgs e ) {
      // The step stays between 1 and 64.
      c.nudgeDistance = System.Math.Max( 1 , c.nudgeDistance - 1 );
    }

    void OnIncreaseNudge( object sender , System.Windows.RoutedEventArgs e ) {
      c.nudgeDistance = System.Math.Min( 64 , c.nudgeDistance + 1 );
    }
    void onApplySize( object sender , System.Windows.RoutedEventArgs e ) {
      // The scale is the typed width over the image width; for example, curw 300 of 400 gives
      // 0.75.
      c.trans.toDelegate( d => d.translateMode_didApplyScale( this.c.trans , (double)c.trans.curw / c.trans.image.width ) );
    }
    void onApplyGuideImageSize( object sender , System.Windows.RoutedEventArgs e ) {
      c.trans.toDelegate( d => d.translateMode_matchImageToGuideImage( this.c.trans ) );
    }
  }


  public class WedgeValue : CALTADEX.Kit.TLDict {
    public WedgeValue( double data ) {
      this.Data = data.ToString();
    }
    public string Data {
      // Missing data reads as "0".
      get { return this.objectForKey<string>( "Data" ) ?? "0"; }
      set {
        this[ "Data" ] = value;
        // Validity depends on the text, so it is announced again on each change.
        this.emit( "IsValid" );
      }
    }
    public bool IsValid {
      get {
        double x;
        return double.TryParse( this.Data , out x );
      }
    }
    public double Value {
      get {
        // Text that does not parse yields -1.0 instead of throwing.
        if ( !this.IsValid )
          return -1.0;
        return double.Parse( this.Data );
      }
    }
  }
}
