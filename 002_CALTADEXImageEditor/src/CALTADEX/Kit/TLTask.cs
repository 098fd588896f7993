using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALTADEX.Kit {
  /// <summary>
  /// Runs work on a scheduler and continues with its result on another.
  /// </summary>
  public static class TLTask {
    // The UI thread's scheduler, set by the app at start.
    public static TaskScheduler uiThread { get; set; }

    // Starts f on scheduler (the default one when null).
    public static Task<T> run<T>( Func<T> f , TaskScheduler scheduler ) {
      return Task.Factory.StartNew( f , CancellationToken.None , TaskCreationOptions.None , scheduler ?? TaskScheduler.Default );
    }

    // Calls a with the task's result on scheduler once the task is done.
    public static void continue_on<T>( this Task<T> task , TaskScheduler scheduler , Action<T> a ) {
      task.ContinueWith( t => a( t.Result ) , scheduler );
    }
  }
}
