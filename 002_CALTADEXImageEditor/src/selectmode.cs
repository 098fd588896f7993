/*
 * Selection mode has a view controller made once on first read and no sidebar. It never has
 * pending work, so gotInFlightChanges is false and applyInflightChanges throws
 * NotSupportedException if it is called anyway.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
public class SelectMode : IBMode
{
	public TLViewController viewController
	{
		get
		{
			if(_viewController == null)
			{
				_viewController = new SelectModeViewController();
			}
			return _viewController;
		}
	}
	public TLViewController sidebarViewController { get { return null; } }
	public MultiplexedImage image { get; set; }
	SelectModeViewController _viewController = null;
	public void applyInflightChanges()
	{
		throw new NotSupportedException();
	}
	public bool gotInFlightChanges
	{
		get { return false; }
	}
	public void mainImageDidResize(int w, int h)
	{
	}
}
public sealed class SelectModeViewController : TLViewController
{
	public override FrameworkElement loadView()
	{
		return new SelectModeView();
	}
}
public partial class SelectModeView : UserControl
{
	public SelectModeView()
	{
		InitializeComponent();
	}
}
}
