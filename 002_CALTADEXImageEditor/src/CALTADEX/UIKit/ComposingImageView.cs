/*
 * Renders a set of image components as one bitmap inside this Border. Setting imageComponents
 * triggers a rebuild through the property-change callback. The rebuild passes the components to
 * ImageMemoryRenderer and sizes the control to the bitmap's pixel size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CALTADEX.ImageKit;
using CALTADEX.Kit;

namespace CALTADEX.UIKit
{
    // Presents a composed image from its components
    public sealed class ComposingImageView : Border
    {
        public ComposingImageView()
        {
        }

        /// <summary>
        /// Registered with a change callback, so each assignment of a new collection re-renders.
        /// Changes made inside an existing collection do not.
        /// </summary>
        public static readonly DependencyProperty imageComponentsProperty = DependencyProperty.Register("imageComponents", typeof(IEnumerable<MultiplexedImageComponent>), typeof(ComposingImageView), new FrameworkPropertyMetadata(onimagesChanged));
        public IEnumerable<MultiplexedImageComponent> imageComponents
        {
            get { return (IEnumerable<MultiplexedImageComponent>)GetValue(imageComponentsProperty); }
            set { SetValue(imageComponentsProperty, value); }
        }

        static void onimagesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ComposingImageView)sender).renderImage();
        }

        void renderImage()
        {
            // A null collection renders like an empty one.
            var comps = (imageComponents ?? Enumerable.Empty<MultiplexedImageComponent>()).Select(i => i.imageComponent).ToArray();

            if (comps.Length > 0)
            {
                // The output width and height are read from the first component's memory only, and
                // every component is rendered at that size.
                var mem = comps[0].imageMemory;
                var src = ImageMemoryRenderer.bitmapSource(mem.Width, mem.Height, comps);

                Child = new Image {Source = src};
                // Sizing uses pixel counts: a 512 by 384 bitmap makes the control 512 wide and 384
                // high, whatever the bitmap's DPI.
                Width = src.PixelWidth;
                Height = src.PixelHeight;
            }
            else
            {
                // With no components a crimson Border fills the control, while Width and Height
                // keep whatever the last render set.
                Child = new Border {Background = Brushes.Crimson};
            }
        }
    }
}
