using System;
using System.Collections.Generic;
using CALTADEX.ImageKit;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor {
  /// <summary>
  /// Where the editor gets its images from and saves them to; each result comes back through its
  /// completion.
  /// </summary>
  public interface ImageEditorDataSource {
    void imageBillDataSource_selectGuideImage( ImageEditorViewController imagebill , Action<string , ImageMemory> completion );
    void imageBillDataSource_selectMainImage( ImageEditorViewController imagebill , Action<string , MultiplexedImage> completion );
    void imageBillDataSource_createMultiplexImage( ImageEditorViewController imagebill , Action<string , MultiplexedImage , MultiplexedImageComponent[]> completion );
    void imageBillDataSource_selectComponentImages( ImageEditorViewController imagebill , Action<MultiplexedImageComponent[]> completion );
    void imageBillDataSource_saveImage( ImageEditorViewController imagebill , MultiplexedImage image );
    void imageBillDataSource_spawnNew( ImageEditorViewController oldc , ImageEditorViewController newc );
    IDictionary<string , bool> imageBillDataSource_supportedFeatures( ImageEditorViewController c );
  }

  /// <summary>
  /// An editor mode: its overlay over the image, its sidebar (null for none), the image it works
  /// on, and the changes it holds until they are applied.
  /// </summary>
  public interface IBMode {
    TLViewController viewController { get; }
    TLViewController sidebarViewController { get; }
    MultiplexedImage image { get; set; }
    void applyInflightChanges();
    bool gotInFlightChanges { get; }
    void mainImageDidResize( int w , int h );
  }
}
