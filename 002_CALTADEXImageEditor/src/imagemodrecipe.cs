using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
public sealed class ImageModRecipe : IDelegator<ImageModRecipe.Delegate>, INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;
	void emit(params string[] props)
	{
		foreach(var s in props)
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(s));
	}
	public ImageModRecipe()
	{
		// Starts empty, so bake has mods to filter even before any recipe is set.
		this._mods = new ImageMod[0];
	}
	ImageMod[] _mods;
	/// <summary>
	/// Only assigning a new array notifies the delegate. Writing into the current array does not.
	/// </summary>
	public ImageMod[] recipe { get{ return _mods; } set{ _mods = value; this.toDelegate(delegate (Delegate d) { d.imageMod_didUpdateRecipe(this); }); } }
	public Delegate @delegate { get; set; }
	/// <summary>
	/// The result is keyed by input channel: an empty input gives an empty dictionary, and a
	/// repeated channel overwrites its own entry.
	/// </summary>
	public Dictionary<MultiplexedImageComponent, ImageMemory> bake(MultiplexedImageComponent[] inputChannels)
	{
		var newImages = new Dictionary<MultiplexedImageComponent, ImageMemory>();
		
		foreach(var inChan in inputChannels)
		{
			// get all mods that apply to this channel
			var outChannel = inChan;
			// Mods keep recipe order. Each mod needs non-null targetChannels, or Contains throws.
			var currentMods = _mods.Where(m => m.targetChannels.Contains(outChannel)).ToArray();
			
			// baking is unecessary
			if(currentMods.Length == 0)
			{
				// An unmodified channel maps to the very same imageMemory object it already holds.
				newImages[inChan] = inChan.imageMemory;
				continue;
			}
			
			// target channel = input channel, initially, but over the course of baking, could change. Therefore, always use built in variable from foreach scoping for diff check.
			var currentIm = new ImageMemory(outChannel.imageMemory);
			
			// bake, mutating that input image along the way
			foreach(var m in currentMods)
			{
				// Each mod receives the previous mod's output, so reordering the recipe changes
				// the result.
				currentIm = m.mod(currentIm);
			}
			
			newImages[inChan] = currentIm;
		}
		
		return newImages;
	}
	public abstract class ImageMod
	{
		public MultiplexedImageComponent[] targetChannels { get; set; }
		protected ImageMod() { }
		public abstract ImageMemory mod(ImageMemory inputImage);
	}
	public interface Delegate
	{
		void imageMod_didUpdateRecipe(ImageModRecipe mods);
	}
}
}
