namespace CALTADEX.Kit {
  /// <summary>
  /// Whole-pixel size.
  /// </summary>
  public struct Sizei {
    public static readonly Sizei zero = new Sizei( 0 , 0 );
    public int width, height;

    public Sizei( int width , int height ) {
      this.width = width;
      this.height = height;
    }
  }

  /// <summary>
  /// Whole-pixel point.
  /// </summary>
  public struct Pointi {
    public static readonly Pointi zero = new Pointi( 0 , 0 );
    public int x, y;

    public Pointi( int x , int y ) {
      this.x = x;
      this.y = y;
    }
  }

  /// <summary>
  /// Whole-pixel rectangle: its top left corner and its size.
  /// </summary>
  public struct Recti {
    public int x, y, width, height;

    public Recti( int x , int y , int width , int height ) {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }
  }

  /// <summary>
  /// 8-bit colour with alpha first, as in ARGB.
  /// </summary>
  public struct Colori {
    public byte a, r, g, b;

    public Colori( byte a , byte r , byte g , byte b ) {
      this.a = a;
      this.r = r;
      this.g = g;
      this.b = b;
    }
  }
}
