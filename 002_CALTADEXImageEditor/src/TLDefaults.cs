/*
 * Holds the app's user defaults, loaded once, and saves them under the same name they were loaded
 * from.
 */
using CALTADEX.ImageKit;
using CALTADEX.Kit;

namespace CALTADEX.ImageEditor {
  public static class TLDefaults {
    public static readonly TLDict user = TLDefaultsDict.loadAppDefaults( "ImageBill" );

    public static void save() {
      TLDefaultsDict.saveAppDefaults( user , "ImageBill" );
    }
  }
}
