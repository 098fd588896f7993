using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CALTADEX.CalibrationKit;
using CALTADEX.CalibrationKit.Analysis;
using CALTADEX.Configuration;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.UIKit;
using CALTADEX.Utilities;

namespace CALTADEX.ImageEditor {
  /// <summary>
  /// Measures a step wedge under its ROI, fits the known wedge values to the measured levels and
  /// hands the resulting lookup table to the delegate; saves and opens such calibrations.
  /// </summary>
  public class CalibrateMode : IDelegator<CalibrateMode.Delegate>, IBMode, INotifyPropertyChanged {
    public interface Delegate {
      void calibrateMode_didApplyLookupTable( CalibrateMode mode , double[] lookupTable );
      ImageMemory calibrateMode_imageWithoutLookupTable( CalibrateMode mode );
    }

    public event PropertyChangedEventHandler PropertyChanged;

    ROIViewController _viewController;
    CalibrateSidebarViewController _sidebarViewController;
    StepWedge _wedge;
    CurveType _curveType;
    double[] _lookupTable;

    /// <summary>
    /// The mode keeps no settings, so defaults is not read.
    /// </summary>
    public CalibrateMode( TLDict defaults ) {
      this.WedgeValues = new ObservableCollection<WedgeValue>();
    }

    public Delegate @delegate { get; set; }

    /// <summary>
    /// Created on first read with one selected ROI at (10, 10, 100, 100), then reused.
    /// </summary>
    public TLViewController viewController {
      get {
        if ( _viewController == null )
          _viewController = new ROIViewController() { rois = new[] { new ROIRect() { position = new Recti( 10 , 10 , 100 , 100 ) , selected = true } } };
        return _viewController;
      }
    }

    public TLViewController sidebarViewController {
      get {
        if ( _sidebarViewController == null )
          _sidebarViewController = new CalibrateSidebarViewController( this );
        return _sidebarViewController;
      }
    }

    public MultiplexedImage image { get; set; }

    public ObservableCollection<WedgeValue> WedgeValues { get; private set; }

    /// <summary>
    /// The wedge of the table applied last, or null.
    /// </summary>
    public StepWedge wedge { get { return _wedge; } }

    public double[] lookupTable { get { return _lookupTable; } }

    /// <summary>
    /// Adding, deleting or editing a value applies the wedge again.
    /// </summary>
    public void AddWedgeValue() {
      this.WedgeValues.Add( this.watched( new WedgeValue( 0 ) ) );
      this.applyAll();
    }

    public void DelWedgeValue( WedgeValue value ) {
      this.WedgeValues.Remove( value );
      this.applyAll();
    }

    WedgeValue watched( WedgeValue value ) {
      value.on( "Data" , this.applyAll );
      return value;
    }

    /// <summary>
    /// Measures one band per valid value under the ROI in the image without the lookup table and
    /// applies the fitted table; fewer than two valid values do nothing.
    /// </summary>
    public void applyAll() {
      var values = this.WedgeValues.Where( v => v.IsValid ).Select( v => v.Value ).ToArray();
      if ( values.Length < 2 )
        return;
      var mem = this.@delegate.calibrateMode_imageWithoutLookupTable( this );
      var roi = ( (ROIViewController)this.viewController ).roi;
      var n = values.Length;
      // Bands run left to right along a wide ROI, else top to bottom.
      var levels = Enumerable.Range( 0 , n ).Select( i => roi.width >= roi.height
        ? mean( mem , roi.x + i * roi.width / n , roi.y , roi.x + ( i + 1 ) * roi.width / n , roi.y + roi.height )
        : mean( mem , roi.x , roi.y + i * roi.height / n , roi.x + roi.width , roi.y + ( i + 1 ) * roi.height / n ) ).ToArray();
      _wedge = new StepWedge( values , levels );
      _curveType = n == 2 ? CurveType.Linear : n == 3 ? CurveType.Quadratic : CurveType.Cubic;
      this.setLookupTable( _wedge.lookupTable( _curveType ) );
    }

    /// <summary>
    /// The mean raw value of the pixels from (x0, y0) up to (x1, y1), counting only those inside the image.
    /// </summary>
    static double mean( ImageMemory mem , int x0 , int y0 , int x1 , int y1 ) {
      double sum = 0;
      var count = 0;
      for ( var y = Math.Max( 0 , y0 ) ; y < Math.Min( y1 , mem.Height ) ; y++ )
        for ( var x = Math.Max( 0 , x0 ) ; x < Math.Min( x1 , mem.Width ) ; x++ ) {
          sum += mem.Pixels[ y * mem.Width + x ];
          count++;
        }
      return sum / count;
    }

    /// <summary>
    /// Hands the table to the delegate, then tells observers of lookupTable (the sidebar's plot).
    /// </summary>
    void setLookupTable( double[] table ) {
      _lookupTable = table;
      this.toDelegate( d => d.calibrateMode_didApplyLookupTable( this , table ) );
      PropertyChanged?.Invoke( this , new PropertyChangedEventArgs( "lookupTable" ) );
    }

    public void Save( string path ) {
      XmlFile.save( new CalibrationInfo() {
        wedge = _wedge ,
        curveType = _curveType ,
        imageHash = DataHash.of( this.image.channelZero.imageMemory.Pixels ) ,
        pc = Environment.MachineName ,
        timestamp = DateTime.Now.ToString( "o" ) ,
        lookupTable = _lookupTable ,
        manuallyInverted = false
      } , path );
    }

    /// <summary>
    /// Restores the values of a saved calibration and applies its table; one saved before a fit
    /// has neither.
    /// </summary>
    public void Open( string path ) {
      var info = XmlFile.load<CalibrationInfo>( path );
      this.WedgeValues.Clear();
      foreach ( var v in info.wedge?.values ?? new double[ 0 ] )
        this.WedgeValues.Add( this.watched( new WedgeValue( v ) ) );
      _wedge = info.wedge;
      _curveType = info.curveType;
      this.setLookupTable( info.lookupTable );
    }

    public void Clear() {
      this.WedgeValues.Clear();
      _wedge = null;
      this.setLookupTable( null );
    }

    /// <summary>
    /// Always false, so callers never reach the throw.
    /// </summary>
    public void applyInflightChanges() {
      throw new NotSupportedException();
    }

    public bool gotInFlightChanges {
      get { return false; }
    }

    public void mainImageDidResize( int w , int h ) {
    }
  }

  /// <summary>
  /// The calibrate mode's sidebar: the wedge values, and save, apply and clear.
  /// </summary>
  public sealed class CalibrateSidebarViewController : TLViewController {
    public CalibrateSidebarViewController( CalibrateMode mode ) {
      this.mode = mode;
    }

    public CalibrateMode mode { get; private set; }

    public override FrameworkElement loadView() {
      return new CalibrateSidebarView( this );
    }
  }
}
