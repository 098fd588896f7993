using CALTADEX.Kit;

namespace CALTADEX.ImageKit {
  /// <summary>
  /// The raw levels that map to black and to full colour.
  /// </summary>
  public struct range_t {
    public double min, max;
  }

  /// <summary>
  /// One colour stop of a spectrum, at a position from 0 to 1.
  /// </summary>
  public struct colorNotch_t {
    public double position;
    public Colori c;
  }

  /// <summary>
  /// Colour ramp that a level from 0 to 1 runs through, notch by notch.
  /// </summary>
  public struct colorSpectrum_t {
    public colorNotch_t[] notches;

    /// <summary>
    /// Black to the given colour.
    /// </summary>
    public static colorSpectrum_t simple( Colori c ) {
      return new colorSpectrum_t() {
        notches = new[] {
          new colorNotch_t() { position = 0 , c = new Colori( 255 , 0 , 0 , 0 ) } ,
          new colorNotch_t() { position = 1 , c = c }
        }
      };
    }

    /// <summary>
    /// Black to white.
    /// </summary>
    public static colorSpectrum_t def {
      get { return simple( new Colori( 255 , 255 , 255 , 255 ) ); }
    }
  }

  /// <summary>
  /// One channel of a composed image: its pixels, name, colour and levels.
  /// </summary>
  public struct imageComponent_t {
    public ImageMemory imageMemory;
    public string name;
    public colorSpectrum_t colorSpectrum;
    public range_t range;
  }
}
