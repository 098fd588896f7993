/*
 * Zoom mode: a drag-select overlay with a magnifier cursor, no sidebar and no pending changes, and
 * nothing to do when the main image resizes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor {

  public class ZoomMode : IBMode {
    private DragSelectOverlayViewController _viewController;

    public TLViewController viewController {
      get {
        if ( _viewController == null ) {
          _viewController = new DragSelectOverlayViewController();
          // If the cursor resource fails to load, the overlay keeps its default cursor.
          try {
            var r = Application.GetResourceStream( new Uri( "/assets/cursors/magnify.cur" , UriKind.Relative ) );
            _viewController.view.Cursor = new Cursor( r.Stream );
          } catch {

          }
        }
        return _viewController;
      }
    }

    public TLViewController sidebarViewController {
      get { return null; }
    }

    public void applyInflightChanges() {
      throw new NotSupportedException();
    }

    public bool gotInFlightChanges {
      get { return false; }
    }

    public void mainImageDidResize(int w , int h) {
            
    }
    public MultiplexedImage image { get; set; }
  }
}
