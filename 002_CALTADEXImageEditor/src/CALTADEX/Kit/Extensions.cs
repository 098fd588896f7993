using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CALTADEX.Kit {
  /// <summary>
  /// An object that reports to an optional delegate.
  /// </summary>
  public interface IDelegator<T> {
    T @delegate { get; set; }
  }

  /// <summary>
  /// Small helpers: calling a delegate, watching one property, counting a possibly null sequence.
  /// </summary>
  public static class Extensions {
    // Calls a with the delegate, only when one is set.
    public static void toDelegate<T>( this IDelegator<T> d , Action<T> a ) {
      if ( d.@delegate != null )
        a( d.@delegate );
    }

    // Runs a on each change of property; the returned token is the handler, for off.
    public static object on( this INotifyPropertyChanged o , string property , Action a ) {
      PropertyChangedEventHandler handler = ( s , e ) => {
        if ( e.PropertyName == property )
          a();
      };
      o.PropertyChanged += handler;
      return handler;
    }

    public static void off( this INotifyPropertyChanged o , object token ) {
      o.PropertyChanged -= (PropertyChangedEventHandler)token;
    }

    // 0 for null.
    public static int count<T>( this IEnumerable<T> e ) {
      return e == null ? 0 : e.Count();
    }
  }
}
