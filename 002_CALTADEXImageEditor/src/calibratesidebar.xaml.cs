/*
 * Sidebar view for calibration. Its buttons add and delete wedge rows, reverse their order, save
 * the calibration to an XML file, open one to apply it, or clear it, and each passes straight to
 * the controller's mode. A chart draws the wedge against the lookup table and is rebuilt from the
 * mode's state whenever the mode raises lookupTable, so the view keeps no data of its own.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Microsoft.Win32;
using CALTADEX.Kit;

namespace CALTADEX.ImageEditor
{
public partial class CalibrateSidebarView : UserControl
{
	public CalibrateSidebarView(CalibrateSidebarViewController c)
	{
		this.c = c;
		InitializeComponent();
		
		// A fresh controller with every binding removed takes mouse and keyboard pan and zoom
		// away, so the chart only displays.
		plot.Controller = new PlotController();
		plot.Controller.UnbindAll();
		
		// Each apply, Open and Clear redraws the plot.
		c.mode.on("lookupTable", updatePlot);
	}
	
	/// <summary>
	/// The measured levels against the wedge values as points and the fitted curve over the
	/// measured levels as a line; no model while nothing is applied.
	/// </summary>
	void updatePlot()
	{
		var wedge = c.mode.wedge;
		var table = c.mode.lookupTable;
		if(wedge == null || table == null)
		{
			plot.Model = null;
			return;
		}
		var model = new PlotModel();
		model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = "Level" });
		model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = "Value" });
		var curve = new LineSeries();
		// The curve is sampled over the wedge's span, starting no lower than 0, with an integer
		// step of a hundredth of the span but never below 1; for levels 0 to 4095 the step is 40,
		// giving 103 points.
		int lo = Math.Max(0, (int)wedge.levels.Min()), hi = (int)Math.Ceiling(wedge.levels.Max());
		for(var level = lo; level <= hi; level += Math.Max(1, (hi - lo) / 100))
			curve.Points.Add(new DataPoint(level, table[level]));
		var points = new ScatterSeries();
		for(var i = 0; i < wedge.levels.Length; i++)
			points.Points.Add(new ScatterPoint(wedge.levels[i], wedge.values[i]));
		model.Series.Add(curve);
		model.Series.Add(points);
		plot.Model = model;
	}
	public CalibrateSidebarViewController c { get; private set; }
	
	void AddClick(object sender, RoutedEventArgs e)
	{
		c.mode.AddWedgeValue();
	}
	
	void DelClick(object sender, RoutedEventArgs e)
	{
		var wv = ((Button)sender).Tag as WedgeValue;
		c.mode.DelWedgeValue(wv);
	}
	
	void SaveClick(object sender, RoutedEventArgs e)
	{
		var dlg = new SaveFileDialog{
			Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*",
			Title = "Save Calibration File"
		};
		if(dlg.ShowDialog() == true)
		{
			c.mode.Save(dlg.FileName);
		}
	}
	
	void ApplyClick(object sender, RoutedEventArgs e)
	{
		var dlg = new OpenFileDialog{
			Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*",
			Title = "Apply Calibration File"
		};
		if(dlg.ShowDialog() == true)
		{
			c.mode.Open(dlg.FileName);
		}
	}
	
	void ClearClick(object sender, RoutedEventArgs e)
	{
		c.mode.Clear();
	}
	
	void onFocusWedgeVal(object sender, RoutedEventArgs e)
	{
		var tb = sender as TextBox;
		if(tb != null)
		{
			tb.SelectAll();
		}
	}
	void onFlipValues(object sender, RoutedEventArgs e)
	{
		// ToArray takes the reversed copy before Clear empties the collection that the lazy
		// Reverse reads from. Refilling keeps the same collection object, and then the mode
		// reapplies.
		var arr = c.mode.WedgeValues.Reverse().ToArray();
		c.mode.WedgeValues.Clear();
		foreach(var vv in arr)
			c.mode.WedgeValues.Add(vv);
		c.mode.applyAll();
	}
}
}
