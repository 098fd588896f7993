/*
 * Shared routed commands for the editor's tools, plus UIMode, which pairs a mode with its display
 * name and shortcut key and raises a change notice when it becomes active or inactive.
 */
using System;
using System.Windows.Input;
using CALTADEX.UIKit;
using CALTADEX.Kit;

namespace CALTADEX.ImageEditor
{
public static class Commands
{
	/// <summary>
	/// The commands carry no name, text or gestures of their own; each field is one instance shared
	/// by every element that uses it.
	/// </summary>
	public static readonly RoutedUICommand
		  Invert = new RoutedUICommand()
		, FlipX = new RoutedUICommand()
		, FlipY = new RoutedUICommand()
		, RotateCW = new RoutedUICommand()
		, RotateACW = new RoutedUICommand()
		, SetViewMode = new RoutedUICommand()
		, BrightnessContrast = new RoutedUICommand()
		, AddChannel = new RoutedUICommand()
		, RemoveChannel = new RoutedUICommand()
		, NudgeTool = new RoutedUICommand()
		, ChangeChannelColor = new RoutedUICommand()
		, CropApply = new RoutedUICommand()
		, ToggleGuideImage = new RoutedUICommand()
		, CreateMultiplex = new RoutedUICommand()
		, OpenGuideImage = new RoutedUICommand()
	;
}
public sealed class UIMode : System.ComponentModel.INotifyPropertyChanged
{
	public UIMode(string name, Key shortcutKey, IBMode mode)
	{
		this.mode = mode;
		this.name = name;
		this.shortcutKey = shortcutKey;
	}
	public string name { get; private set; }
	public IBMode mode { get; private set; }
	bool _active;
	public bool active
	{
		get { return _active; }
		set { _active = value; emit("active"); }
	}
	public Key shortcutKey { get; private set; }
	/// <summary>
	/// The key's enum name; for example, Key.R gives R.
	/// </summary>
	public string inputGestureText { get { return shortcutKey.ToString(); } }
	public Func<System.Windows.DataTemplate> iconFunc { get; set; }
	public System.Windows.DataTemplate icon { get { return null; } }
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	void emit(params string[] props)
	{
		foreach(var s in props)
			if(PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(s));
	}
}
}
