/*
 * Rotation mode. The angle property holds the pending rotation and raises a change notice on each
 * set. The overlay and sidebar controllers are each made once on first read and then reused, and
 * the delegate gets the current angle when the rotation is applied.
 */
using System;
using System.ComponentModel;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
public class RotateMode : IDelegator<RotateMode.Delegate>, IBMode, INotifyPropertyChanged
{
	public interface Delegate
	{
		void rotateMode_didApplyRotation(RotateMode rotateMode, double rotation);
	}
	public event PropertyChangedEventHandler PropertyChanged;
	void emit(params string[] props)
	{
		foreach(var s in props)
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(s));
	}
	RotateViewController _viewController = null;
	RotateSidebarViewController _sidebarViewController = null;
	public TLViewController viewController { get{ if(_viewController == null){_viewController = new RotateViewController(this);}return _viewController; } }
	public TLViewController sidebarViewController { get{ if(_sidebarViewController == null){_sidebarViewController = new RotateSidebarViewController(this);}return _sidebarViewController; } }
	public MultiplexedImage image { get; set; }
	double _angle;
	public double angle
	{
		get { return _angle; }
		set { _angle = value; emit("angle"); }
	}
	/// <summary>
	/// Used both by applyInflightChanges and by the sidebar's apply button.
	/// </summary>
	internal void _sendRotationDelegateMessage()
	{
		this.toDelegate(delegate (Delegate d) {
			d.rotateMode_didApplyRotation(this, _angle);
		});
	}
	public void applyInflightChanges()
	{
		_sendRotationDelegateMessage();
	}
	/// <summary>
	/// Always true, so applying in-flight changes always sends the current angle, even when it is
	/// 0.
	/// </summary>
	public bool gotInFlightChanges
	{
		get { return true; }
	}
	public Delegate @delegate { get; set; }
	public void mainImageDidResize(int w, int h)
	{
	}
}
}
