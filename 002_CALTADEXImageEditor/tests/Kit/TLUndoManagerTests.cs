using System.Collections.Generic;
using CALTADEX.Kit;
using Xunit;

namespace CALTADEX.Kit.Tests {
  /// <summary>
  /// Undo and redo walk the marked states in order.
  /// </summary>
  public class TLUndoManagerTests {
    [Fact]
    public void undoAndRedoWalkTheHistory() {
      var restored = new List<string>();
      var undo = new TLUndoManager<string>( restored.Add );
      undo.mark( "a" );
      Assert.False( undo.canUndo );
      Assert.False( undo.canRedo );
      undo.mark( "b" );
      undo.mark( "c" );
      undo.undo();
      undo.undo();
      Assert.False( undo.canUndo );
      Assert.True( undo.canRedo );
      undo.redo();
      undo.redo();
      Assert.False( undo.canRedo );
      Assert.Equal( new[] { "b" , "a" , "b" , "c" } , restored );

      // A mark after an undo drops the redo states; marking the current state again adds none.
      undo.undo();
      undo.mark( "d" );
      undo.mark( "d" );
      Assert.False( undo.canRedo );
      undo.undo();
      undo.undo();
      Assert.False( undo.canUndo );
      Assert.Equal( new[] { "b" , "a" , "b" , "c" , "b" , "b" , "a" } , restored );
    }
  }
}
