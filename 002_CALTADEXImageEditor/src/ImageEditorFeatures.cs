/*
 * Holds the string keys for the editor's optional features, and a lookup that returns a given
 * default when a dictionary lacks the key.
 */
using System;
using System.Collections.Generic;

namespace CALTADEX.ImageEditor {
  public static class ImageEditorFeatures {
    public static readonly String featureOpenImage = "openimg";
    public static readonly String featureMultiplex = "multiplex";
    public static readonly String featureGuideImage = "guide";

    public static V valueForKeyOrDefault<K,V>(this IDictionary<K,V> d, K k, V def) {
      if ( d.ContainsKey( k ) )
        return d[ k ];
      return def;
    }
  }
}
