using System;
using System.Collections.Generic;

namespace CALTADEX.Kit {
  /// <summary>
  /// A history of states: mark appends one, undo and redo step through them and hand the state
  /// reached to restore.
  /// </summary>
  public class TLUndoManager<T> {
    readonly List<T> _states = new List<T>();
    readonly Action<T> _restore;
    int _current = -1;

    public TLUndoManager( Action<T> restore ) {
      this._restore = restore;
    }

    // Appends state after the current one, dropping the states that redo would reach; the current
    // state itself is not marked again.
    public void mark( T state ) {
      if ( this._current >= 0 && EqualityComparer<T>.Default.Equals( this._states[ this._current ] , state ) )
        return;
      this._current++;
      this._states.RemoveRange( this._current , this._states.Count - this._current );
      this._states.Add( state );
    }

    public bool canUndo {
      get { return this._current > 0; }
    }

    public bool canRedo {
      get { return this._current < this._states.Count - 1; }
    }

    public void undo() {
      this._current--;
      this._restore( this._states[ this._current ] );
    }

    public void redo() {
      this._current++;
      this._restore( this._states[ this._current ] );
    }
  }
}
