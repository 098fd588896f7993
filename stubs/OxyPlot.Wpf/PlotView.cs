// A stand-in for OxyPlot.Wpf's PlotView (not served by the package registry) holding only what calibratesidebar.xaml(.cs) uses.
using System.Windows.Controls;
using System.Windows.Markup;
using OxyPlot;

[assembly: XmlnsDefinition( "http://oxyplot.org/wpf" , "OxyPlot.Wpf" )]

namespace OxyPlot.Wpf {
  /// <summary>
  /// An empty plot control that keeps the controller and the model it is given; it draws nothing.
  /// </summary>
  public class PlotView : Control {
    public IPlotController Controller { get; set; }

    public PlotModel Model { get; set; }
  }
}
