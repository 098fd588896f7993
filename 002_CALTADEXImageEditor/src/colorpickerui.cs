/*
 * Controller and dialog view for picking a color. The color and hidesAlpha properties read and
 * write straight through to the TLColorPicker inside the view and raise a change notice.
 * didSelectColor is the callback that receives the chosen color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
public class ColorPickerViewController : TLViewController
{
	public ColorPickerViewController()
	{
		color = System.Windows.Media.Colors.CornflowerBlue;
	}
	public override FrameworkElement loadView()
	{
		return new ColorPickerView(this);
	}
	TLColorPicker colorPickerView { get { return ((ColorPickerView)view)._cp; } }
	public System.Windows.Media.Color color
	{
		get { return colorPickerView.color; }
		set { colorPickerView.color = value; emit("color"); }
	}
	System.Windows.Media.Color? _defColor;
	public System.Windows.Media.Color? defaultColor
	{
		get { return _defColor; }
		set { _defColor = value; emit("defaultColor"); }
	}
	public bool hidesAlpha
	{
		get { return colorPickerView.hidesAlpha; }
		set { colorPickerView.hidesAlpha = value; emit("hidesAlpha"); }
	}
	public Action<System.Windows.Media.Color> didSelectColor;
	internal void __onok()
	{
		if(didSelectColor != null)
		{
			didSelectColor(color);
		}
	}
	/// <summary>
	/// Needs defaultColor to be set; with none, reading Value throws before any callback runs.
	/// </summary>
	public void revertToDefault()
	{
		color = _defColor.Value;
		__onok();
	}
	public void send()
	{
		if(didSelectColor != null)
		{
			didSelectColor(color);
		}
	}
}
public partial class ColorPickerView : UserControl
{
	public ColorPickerView(ColorPickerViewController c)
	{
		this.c = c;
		InitializeComponent();
	}
	public ColorPickerViewController c { get; private set; }
	/// <summary>
	/// OK reports the color to didSelectColor and then dismisses; Cancel dismisses without calling
	/// back.
	/// </summary>
	void onOK(object sender, RoutedEventArgs e)
	{
		c.send();
		c.dismiss();
	}
	void onCancel(object sender, RoutedEventArgs e)
	{
		c.dismiss();
	}
}
}
