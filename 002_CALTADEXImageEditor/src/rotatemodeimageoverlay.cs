/*
 * Views for the rotation mode. An overlay over the image turns horizontal mouse drags into changes
 * of the mode's angle, and a sidebar nudges, resets or applies that angle.
 */
using CALTADEX.UIKit;
using System.Windows.Controls;
using System.Windows.Input;
using CALTADEX.Kit;
using System.Windows;

namespace CALTADEX.ImageEditor
{
public class RotateViewController : TLViewController
{
	public RotateViewController(RotateMode rot)
	{
		this.rot = rot;
	}
	public override FrameworkElement loadView()
	{
		return new RotateModeImageOverlayView(this);
	}
			
	public RotateMode rot { get; private set; }
}
public partial class RotateModeImageOverlayView : UserControl
{
	public RotateModeImageOverlayView(RotateViewController c)
	{
		this.c = c;
		InitializeComponent();
		
		Point? pt = null;
		MouseLeftButtonDown += (_, e) => {
			// Capturing the mouse keeps move events coming while the pointer is outside the
			// overlay, until the button goes up.
			CaptureMouse();
			pt = e.GetPosition(null);
			Cursor = Cursors.SizeWE;
		};
		MouseMove += (_, e) => {
			if(IsMouseCaptured)
			{
				if(pt.HasValue)
				{
					var p = e.GetPosition(null);
					// The change is measured from the last move event, not from the press;
					// dragging 30 pixels right adds 3 to the angle.
					var dp = p.X - pt.Value.X;
					pt = p;
					
					c.rot.angle += dp / 10;
				}
			}
		};
		MouseLeftButtonUp += (_, e) => {
			ReleaseMouseCapture();
			Cursor = Cursors.Arrow;
			pt = null;
		};
	}
			
	public RotateViewController c { get; private set; }
}
public class RotateSidebarViewController : TLViewController
{
	public RotateSidebarViewController(RotateMode rot)
	{
		this.rot = rot;
	}
	public override FrameworkElement loadView()
	{
		return new RotateSidebarView(this);
	}
	public RotateMode rot { get; private set; }
}
public partial class RotateSidebarView : UserControl
{
	public RotateSidebarView(RotateSidebarViewController c)
	{
		this.c = c;
		InitializeComponent();
	}
	public RotateSidebarViewController c { get; private set; }
	void onRotateLeft(object sender, RoutedEventArgs e)
	{
		c.rot.angle -= 0.25;
	}
	void onRotateReset(object sender, RoutedEventArgs e)
	{
		c.rot.angle = 0;
	}
	void onRotateRight(object sender, RoutedEventArgs e)
	{
		c.rot.angle += 0.25;
	}
	void onApply(object sender, RoutedEventArgs e)
	{
		// Zeroing after sending means the next apply starts again from an angle of 0.
		c.rot._sendRotationDelegateMessage();
		c.rot.angle = 0;
	}
}
}
