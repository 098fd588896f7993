using System.Collections.Generic;
using System.ComponentModel;

namespace CALTADEX.Kit {
  /// <summary>
  /// String-keyed bag of values that reports each change by key through PropertyChanged.
  /// </summary>
  public class TLDict : INotifyPropertyChanged {
    internal readonly Dictionary<string , object> items = new Dictionary<string , object>();

    public event PropertyChangedEventHandler PropertyChanged;

    // The stored value, or null when the key is absent; setting it notifies the key.
    public dynamic this[ string key ] {
      get {
        object value;
        return this.items.TryGetValue( key , out value ) ? value : null;
      }
      set {
        this.items[ key ] = value;
        this.emit( key );
      }
    }

    // The value under key when it is a T, otherwise default(T).
    public T objectForKey<T>( string key ) {
      object value;
      return this.items.TryGetValue( key , out value ) && value is T ? (T)value : default( T );
    }

    // The nested dict under key, created and stored on first use.
    public TLDict sub( string key ) {
      var dict = this.objectForKey<TLDict>( key );
      if ( dict == null ) {
        dict = new TLDict();
        this[ key ] = dict;
      }
      return dict;
    }

    public void emit( params string[] props ) {
      foreach ( var prop in props )
        this.PropertyChanged?.Invoke( this , new PropertyChangedEventArgs( prop ) );
    }
  }
}
