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
	/// <summary>
	/// The recipe with m added last; a translation joins a translation of the same channels just before it.
	/// </summary>
	public ImageMod[] appended(ImageMod m)
	{
		var last = _mods.LastOrDefault() as TranslateMod;
		var t = m as TranslateMod;
		if(t == null || !sameKind(last, t))
			return _mods.Concat(new[] { m }).ToArray();
		var joined = new TranslateMod(new Sizei(last.delta.width + t.delta.width, last.delta.height + t.delta.height)) { targetChannels = t.targetChannels };
		return _mods.Take(_mods.Length - 1).Concat(new ImageMod[] { joined }).ToArray();
	}
	/// <summary>
	/// The recipe without its last mod when that is of m's kind, else with m added.
	/// </summary>
	public ImageMod[] toggled(ImageMod m)
	{
		return sameKind(_mods.LastOrDefault(), m) ? _mods.Take(_mods.Length - 1).ToArray() : appended(m);
	}
	/// <summary>
	/// The same type of mod aimed at the same channels.
	/// </summary>
	static bool sameKind(ImageMod a, ImageMod b)
	{
		return a != null && a.GetType() == b.GetType() && a.targetChannels.SequenceEqual(b.targetChannels);
	}
	/// <summary>
	/// Aims every mod of the recipe at the channels too, so that added channels are baked as the others.
	/// </summary>
	public void addTargetChannels(MultiplexedImageComponent[] channels)
	{
		foreach(var m in _mods)
			m.targetChannels = m.targetChannels.Concat(channels).ToArray();
	}
	/// <summary>
	/// The channel's levels passed through its mods as its pixels are, or back when back is set; low to high.
	/// </summary>
	public range_t levels(MultiplexedImageComponent chan, range_t range, bool back = false)
	{
		var mods = _mods.Where(m => m.targetChannels.Contains(chan)).ToArray();
		Func<double, double> f = v => back ? mods.Reverse().Aggregate(v, (l, m) => m.unlevel(l)) : mods.Aggregate(v, (l, m) => m.level(l));
		double a = f(range.min), b = f(range.max);
		return new range_t() { min = Math.Min(a, b), max = Math.Max(a, b) };
	}
	/// <summary>
	/// The channel baked by the recipe without its mods of type T.
	/// </summary>
	public ImageMemory bakeWithout<T>(MultiplexedImageComponent chan) where T : ImageMod
	{
		return new ImageModRecipe() { _mods = _mods.Where(m => !(m is T)).ToArray() }.bake(new[] { chan })[chan];
	}
	public abstract class ImageMod
	{
		public MultiplexedImageComponent[] targetChannels { get; set; }
		protected ImageMod() { }
		public abstract ImageMemory mod(ImageMemory inputImage);
		/// <summary>
		/// The level that a pixel value v becomes; a mod that only moves pixels keeps it.
		/// </summary>
		public virtual double level(double v) { return v; }
		/// <summary>
		/// The pixel value whose level is v.
		/// </summary>
		public virtual double unlevel(double v) { return v; }
	}
	public interface Delegate
	{
		void imageMod_didUpdateRecipe(ImageModRecipe mods);
	}
}
}
