namespace CALTADEX.ImageKit {
  /// <summary>
  /// Levels found from the histogram of a channel.
  /// </summary>
  public static class HistogramAnalysis {
    /// <summary>
    /// The levels that clip the darkest and brightest 0.1 % of the pixels. A flat image gives
    /// min == max == its value, which the renderer shows at full colour.
    /// </summary>
    public static range_t autoLevels( ImageMemory mem ) {
      var hist = new int[ 65536 ];
      foreach ( var p in mem.Pixels )
        hist[ p ]++;
      var clip = mem.Pixels.Length * 0.001;

      // The first level from the bottom where the running count exceeds the clip count.
      var min = 0;
      for ( long sum = 0 ; min < 65535 && ( sum += hist[ min ] ) <= clip ; min++ ) {
      }
      // The same from the top.
      var max = 65535;
      for ( long sum = 0 ; max > 0 && ( sum += hist[ max ] ) <= clip ; max-- ) {
      }
      return new range_t() { min = min , max = max };
    }
  }
}
