/*
 * Crop mode. A lazily made ROI view controller holds one selected rectangle, and the sidebar's
 * apply command calls apply. That method hands the current rectangle to the delegate and then puts
 * the rectangle back at its starting place.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
public class CropMode : IBMode, IDelegator<CropMode.Delegate>
{
	public interface Delegate
	{
		void cropMode_didApplyCrop(CropMode cropMode, Recti roi);
	}
	public TLViewController viewController { get { return roiViewController; } }
	ROIViewController _viewController = null;
	public ROIViewController roiViewController
	{
		get
		{
			if(_viewController == null)
			{
				var vc = new ROIViewController();
				// Starts with one rectangle at 10,10, sized 100 by 100 and already selected, so
				// there is something to drag; apply returns to this same rectangle.
				vc.rois = new ROIRect[]{ new ROIRect{
					position = new Recti(10, 10, 100, 100),
					selected = true,
				} };
				_viewController = vc;
			}
			return _viewController;
		}
	}
	/// <summary>
	/// Makes a new sidebar controller on every read.
	/// </summary>
	public TLViewController sidebarViewController { get{ return new CropSidebarViewController(this); } }
	public MultiplexedImage image { get; set; }
	public void apply()
	{
		this.toDelegate(delegate (CropMode.Delegate d) {
			d.cropMode_didApplyCrop(this, roiViewController.roi);
		});
		_viewController.roi = new Recti(10,10,100,100);
	}
	public Delegate @delegate { get; set; }
	public void applyInflightChanges()
	{
		this.apply();
	}
	public bool gotInFlightChanges
	{
		get{ return _viewController.rois.count() > 0; }
	}
	public void mainImageDidResize(int w, int h)
	{
	}
}
public sealed class CropSidebarViewController : TLViewController
{
	public CropSidebarViewController(CropMode cropMode)
	{
		mode = cropMode;
	}
	public override FrameworkElement loadView()
	{
		return new CropSidebarView(this);
	}
	public CropMode mode { get; private set; }
	public ROIRect roi { get {  return mode.roiViewController.rois.FirstOrDefault(); } }
}
public partial class CropSidebarView : UserControl
{
	public CropSidebarView(CropSidebarViewController c)
	{
		this.c = c;
		InitializeComponent();
	}
	public CropSidebarViewController c { get; private set; }
	void canApplyExecute(object sender, CanExecuteRoutedEventArgs e)
	{
		if(c.mode.image != null)
		{
			// Apply is enabled only while an image is loaded and at least one of its components is
			// active; with no image, CanExecute keeps its default of false.
			e.CanExecute = c.mode.image.components.Count(x => x.active) > 0;
		}
	}
	void applyExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		c.mode.apply();
	}
}
}
