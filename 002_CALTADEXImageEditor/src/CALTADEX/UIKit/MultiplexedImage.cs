using System.Linq;
using CALTADEX.ImageKit;

namespace CALTADEX.UIKit {
  /// <summary>
  /// One channel of a multiplexed image; name and pixels come from its image component.
  /// </summary>
  public class MultiplexedImageComponent {
    public imageComponent_t imageComponent;

    public string name { get { return imageComponent.name; } }

    public ImageMemory imageMemory { get { return imageComponent.imageMemory; } }

    public bool active { get; set; } = true;
  }

  /// <summary>
  /// The channels of one image; the first channel gives the size.
  /// </summary>
  public class MultiplexedImage {
    public MultiplexedImageComponent[] components { get; set; }

    public MultiplexedImageComponent channelZero { get { return components.First(); } }

    public int width { get { return channelZero.imageMemory.Width; } }

    public int height { get { return channelZero.imageMemory.Height; } }
  }
}
