namespace CALTADEX.ImageKit {
  /// <summary>
  /// One 16-bit grey channel, its pixels stored row by row.
  /// </summary>
  public class ImageMemory {
    public ImageMemory( int width , int height ) : this( width , height , new ushort[ width * height ] ) {
    }

    public ImageMemory( int width , int height , ushort[] pixels ) {
      this.Width = width;
      this.Height = height;
      this.Pixels = pixels;
    }

    /// <summary>
    /// Copies the pixels, so a change of the copy leaves the original as it was.
    /// </summary>
    public ImageMemory( ImageMemory other ) : this( other.Width , other.Height , (ushort[])other.Pixels.Clone() ) {
    }

    public int Width { get; private set; }

    public int Height { get; private set; }

    public ushort[] Pixels { get; private set; }

    /// <summary>
    /// The value at (x, y) as text; empty outside the image.
    /// </summary>
    public string GetPixelValueS( int x , int y ) {
      if ( x < 0 || y < 0 || x >= Width || y >= Height )
        return "";
      return Pixels[ y * Width + x ].ToString();
    }
  }
}
