using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALTADEX.Kit.Deprecated {
  /// <summary>
  /// A queue over a task scheduler: runs actions on it now or after a delay.
  /// </summary>
  public class TLThread {
    public TLThread( TaskScheduler scheduler ) {
      this.TaskScheduler = scheduler;
    }

    public TaskScheduler TaskScheduler { get; private set; }

    public void DispatchAsync( Action a ) {
      Task.Factory.StartNew( a , CancellationToken.None , TaskCreationOptions.None , this.TaskScheduler );
    }

    // Waits ms on waitOn, then runs a on this queue.
    public void DispatchAfter( int ms , TaskScheduler waitOn , Action a ) {
      Task.Factory.StartNew( () => Thread.Sleep( ms ) , CancellationToken.None , TaskCreationOptions.None , waitOn )
        .ContinueWith( t => a() , this.TaskScheduler );
    }
  }

  /// <summary>
  /// The app's two queues: the UI thread (set by the app) and the default scheduler.
  /// </summary>
  public static class TLDispatch {
    public static TLThread MainQueue { get; set; }

    public static TLThread DefaultQueue { get; } = new TLThread( TaskScheduler.Default );
  }
}
