/*
 * Window code-behind that binds to an ImageEditorViewController and turns routed commands,
 * shortcut keys and zoom-overlay clicks into calls on that controller and on the scroll view
 * hosting the image. The constructor wires everything: the controller becomes DataContext, the
 * image is templated into the scroll view's canvas, and viewport moves are forwarded to the active
 * mode. Handlers attached here are detached on Unloaded. Content size follows the guide image when
 * one is set, else the display image. Opened or created images fill this window only while it is
 * empty; otherwise a new controller is presented.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CALTADEX.ImageKit;
using CALTADEX.Kit;
using CALTADEX.Kit.Deprecated;
using CALTADEX.UIKit;

namespace CALTADEX.ImageEditor
{
    public partial class ImageEditorWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only once the templated image content has loaded, so copy and hover tracking depend
        /// on that load having happened.
        /// </summary>
        FrameworkElement _imageViewContent;

        public ImageEditorWindow(ImageEditorViewController controller)
        {
            // The controller is stored and made DataContext before InitializeComponent, so XAML
            // bindings built there already see it.
            c = controller;
            DataContext = c;
            InitializeComponent();

            _imageViewScrollview.ContentCanvas.Children.Add(new ContentControl {Content = c, ContentTemplate = (DataTemplate)FindResource("imageContentTemplate")});

            // zoomScale and zoomScalePercent are computed from Scale rather than stored, so both
            // are re-announced on every viewport move.
            _imageViewScrollview.ViewportDidMove += (s, e) =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("zoomScale"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("zoomScalePercent"));
                sendViewportToModeViews();
            };

            Loaded += (_, __) =>
            {
                // On each mode change the viewport push is deferred through
                // TLDispatch.MainQueue.DispatchAfter with 250 rather than run at once.
                var modeChange = c.on("mode", () => {
                    TLDispatch.MainQueue.DispatchAfter(250, TLDispatch.DefaultQueue.TaskScheduler, () => sendViewportToModeViews());
                });

                _imageViewScrollview.zoomToFit();

                // Registered inside Loaded so the subscription token from c.on is in scope for
                // c.off.
                Unloaded += (___, ____) =>
                {
                    c.off(modeChange);
                };
            };

            // The zoom mode's view controller must be a DragSelectOverlayViewController. Otherwise
            // this yields null and the callback assignments below throw NullReferenceException.
            var zoomViewController = c.zoomMode.mode.viewController as DragSelectOverlayViewController;

            c.PropertyChanged += onPropertyChanged;
            // A mode's shortcut key switches to it, except while typing or with a modifier held.
            KeyDown += (_, e) =>
            {
                // If several modes share a key, the first in c.modes wins. Keys are ignored while
                // the image is empty, a TextBox has focus, or any modifier is held.
                var m = c.modes.FirstOrDefault(i => i.shortcutKey == e.Key);
                if (m != null && !c.empty && !(e.OriginalSource is TextBox) && Keyboard.Modifiers == ModifierKeys.None)
                    c.mode = m;
            };
            zoomViewController.didClick = (Point point) =>
            {
                // A left click doubles the scale around the point, for example 0.5 becomes 1.0.
                _imageViewScrollview.zoomAtPoint(point, _imageViewScrollview.Scale * 2);
            };

            zoomViewController.didDragRect = (Rect rect) =>
            {
                _imageViewScrollview.zoomToRect(rect);
            };

            zoomViewController.didRightClick = (Point point) =>
            {
                // A right click halves it, for example 1.0 becomes 0.5.
                _imageViewScrollview.zoomAtPoint(point, _imageViewScrollview.Scale / 2);
            };

            // Clearing the callbacks drops the overlay's references to this window's scroll view.
            Unloaded += (_, __) =>
            {
                c.PropertyChanged -= onPropertyChanged;

                zoomViewController.didClick = null;
                zoomViewController.didDragRect = null;
                zoomViewController.didRightClick = null;
            };

            // Only an image present at construction is sized and fitted here; later images are
            // sized through the displayImage change notification.
            if (c.image != null)
            {
                setImageViewContentSizeFromImage();
                zoomToFit();
            }
        }

        void zoomToFit()
        {
            _imageViewScrollview.zoomToFit();
        }

        public ImageEditorViewController c { get; private set; }

        void sendViewportToModeViews()
        {
            // The visible area and scale go to the mode and to its view controller, each only if
            // it implements TLScrollView.Delegate, so either, both or neither may receive them.
            var r = _imageViewScrollview.VisibleArea;
            var s = _imageViewScrollview.Scale;
            if (c.mode.mode is TLScrollView.Delegate) (c.mode.mode as TLScrollView.Delegate).TLScrollView_viewportDidMoveToPosition(r, s);
            if (c.mode.mode.viewController is TLScrollView.Delegate) (c.mode.mode.viewController as TLScrollView.Delegate).TLScrollView_viewportDidMoveToPosition(r, s);
        }

        void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "displayImage")
            {
                setImageViewContentSizeFromImage();
            }
        }

        void setImageViewContentSizeFromImage()
        {
            // A guide image takes precedence over the display image. Without one, displayImage
            // must be non-null. Sizes are truncated to int, so 640.7 becomes 640.
            if (c.guideImage != null)
            {
                _imageViewScrollview.ContentSize = new Sizei((int)c.guideImage.Width, (int)c.guideImage.Height);
            }
            else
            {
                _imageViewScrollview.ContentSize = new Sizei((int)c.displayImage.Width, (int)c.displayImage.Height);
            }
        }

        void onImageViewContentLoaded(object sender, RoutedEventArgs e)
        {
            // Keeps the loaded element so the copy command can render it later.
            _imageViewContent = (FrameworkElement)sender;

            _imageViewContent.MouseMove += (_, me) =>
            {
                // Coordinates are relative to the content element and truncated, so 12.9 reads as
                // pixel 12.
                int x = (int)me.GetPosition(_imageViewContent).X, y = (int)me.GetPosition(_imageViewContent).Y;

                hoverData = String.Format("{0}, {1}", x, y);
                    
                // The processed image is preferred, giving text such as "12, 34 - name = value",
                // with one " - name = value" part per component.
                var img = c.processedImage ?? c.image;
                for (int i = 0; i < img.components.Length; i ++)
                {
                    hoverData += String.Format(" - {0} = {1}", img.components[i].name, img.components[i].imageMemory.GetPixelValueS(x, y));
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("hoverData"));
            };
            _imageViewContent.MouseLeave += (_, __) =>
            {
                // Leaving the element clears the readout to an empty string and notifies bindings.
                hoverData = "";
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("hoverData"));
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public static void selectImageFileWithCompletion(string dlgtitle, Action<string> completion)
        {
            // Produces "Images|<patterns>|All Files|*.*", so the dialog offers the supported types
            // first.
            var filter = String.Format("Images|{0}|All Files|*.*", MultiplexedImageLoader.FilenameFilterForSupportedImageTypes());
            var dlg = new Microsoft.Win32.OpenFileDialog {Filter = filter, RestoreDirectory = true, Title = dlgtitle};

            // The completion runs only when the dialog returns true; cancelling does nothing.
            if (dlg.ShowDialog() == true)
            {
                completion(dlg.FileName);
            }
        }

        void onOpenCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // An empty editor takes the chosen image itself; otherwise it opens in a new editor
            // sharing this data source and defaults.
            c.dataSource.imageBillDataSource_selectMainImage(c, (string name, MultiplexedImage img) => {
                if (c.empty)
                {
                    c.image = img;
                }
                else
                {
                    TLViewControllerPresenter.present(new ImageEditorViewController(c.defaults) {dataSource = c.dataSource, image = img}, null, null);
                }
            });
        }

        void onCreateMultiplexCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.dataSource.imageBillDataSource_createMultiplexImage(c, (string name, MultiplexedImage img, MultiplexedImageComponent[] components) => {
                // Colours continue from the existing component count and wrap around defCols. With
                // 2 existing components and 3 default colours, new ones get defCols[2],
                // defCols[0], defCols[1].
                var mi = img.components.Length;
                foreach (var comp in components)
                {
                    var ic = comp.imageComponent;
                    ic.colorSpectrum = colorSpectrum_t.simple(MultiplexedImageLoader.defCols[mi ++ % MultiplexedImageLoader.defCols.Length]);
                    // Written back through the setter so the new spectrum lands on comp whether
                    // imageComponent hands out a value or a reference.
                    comp.imageComponent = ic;
                }

                if (c.empty)
                {
                    c.image = img;
                    // The image is set before its components are incorporated, in both branches.
                    c.incorporateImageComponents(components);
                }
                else
                {
                    var mainVc = new ImageEditorViewController(c.defaults) {dataSource = c.dataSource, image = img};
                    mainVc.incorporateImageComponents(components);
                    TLViewControllerPresenter.present(mainVc, null, null);
                }
            });
        }

        void onSaveCommandCanExecute(object a, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !c.empty;
        }

        void onSaveCommandExecuted(object a, ExecutedRoutedEventArgs __)
        {
            if (c.mode.mode.gotInFlightChanges)
            {
                // Cancel aborts the save, Yes applies pending changes first, and No saves without
                // them.
                var result = MessageBox.Show("Apply changes before saving?", "Image Editor", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.Cancel)
                    return;
                if (result == MessageBoxResult.Yes)
                    c.mode.mode.applyInflightChanges();
            }

            // The processed image is saved, and then a milestone is marked on the controller.
            var img = c.processImage(true);
            c.dataSource.imageBillDataSource_saveImage(c, img);
            c.markMilestone();
        }

        void onCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Renders the image content at scale 1.0. This needs _imageViewContent to be loaded.
            Clipboard.SetImage(_imageViewContent.renderViewIntoBitmap(1.0d));
        }

        void onUndoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Undo and redo stay disabled while there is no recipe, whatever the undo stack holds.
            e.CanExecute = (c.recipe != null && c.undo.canUndo);
        }

        void onUndoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.undo.undo();
        }

        void onRedoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (c.recipe != null && c.undo.canRedo);
        }

        void onRedoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.undo.redo();
        }

        void onImageBasedCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !c.empty;
        }

        void onInvertCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.mod_toggleInvert();
        }

        void onFlipXCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.mod_toggleFlipX();
        }

        void onFlipYCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.mod_toggleFlipY();
        }

        void onRotateClockwiseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.mod_rotateClockwise();
        }

        void onRotateAntiClockwiseCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.mod_rotateAnticlockwise();
        }

        void onMultiplexImageAddChannelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.dataSource.imageBillDataSource_selectComponentImages(c, (MultiplexedImageComponent[] components) => {
                // The same colour cycling as multiplex creation, counted from the current image's
                // components.
                var mi = c.image.components.Length;
                foreach (var comp in components)
                {
                    var ic = comp.imageComponent;
                    ic.colorSpectrum = colorSpectrum_t.simple(MultiplexedImageLoader.defCols[mi ++ % MultiplexedImageLoader.defCols.Length]);
                    comp.imageComponent = ic;
                }

                c.incorporateImageComponents(components);
            });
        }

        void onSetViewMode(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a UIMode, including null, selects the select mode.
            c.mode = (e.Parameter as UIMode ?? c.selectMode);
        }

        void onZoomToFit(object sender, RoutedEventArgs e)
        {
            zoomToFit();
        }

        void onZoomOut(object sender, RoutedEventArgs e)
        {
            _imageViewScrollview.zoomOut();
        }

        void onZoomIn(object sender, RoutedEventArgs e)
        {
            _imageViewScrollview.zoomIn();
        }

        public double zoomScale 
        { 
            get
            {
                // Before the scroll view exists this reads 0, while zoomScalePercent reads 100.
                return _imageViewScrollview?.Scale ?? 0;
            }

            set
            {
                _imageViewScrollview.Scale = value;
            }
        }
        public int zoomScalePercent 
        { 
            get
            {
                // Truncates, so a scale of 1.5 gives 150 and 0.333 gives 33.
                return (int)((_imageViewScrollview?.Scale ?? 1)*100);
            }

            set
            {
                // Divides by 100.0 to avoid integer division, so 150 sets a scale of 1.5.
                _imageViewScrollview.Scale = value/100.0;
            }
        }

        public string hoverData { get; private set; }

        void onNewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var imageVc = new ImageEditorViewController(c.defaults) {dataSource = c.dataSource};
            // The new controller is handed to the data source rather than presented here.
            c.dataSource.imageBillDataSource_spawnNew(c, imageVc);
        }

        void onRemoveChannelCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removal needs at least two components, so the last one can never be removed.
            e.CanExecute = (c.image != null && c.image.components.count() > 1);
        }

        void onMultiplexImageRemoveChannelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var mux = (e.Parameter as MultiplexedImageComponent);
            c.removeChannel(mux);
        }

        void onShowBrightnessContrastExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var img = c.processedImage ?? c.image;
            // The popup works on the processed image's components when there is one, matching what
            // is displayed.
            var contrastVc = new ContrastViewController(c.defaults) {imageComponents = img.components.Select(i => i.imageComponent).ToArray()};
            contrastVc.didChangeLevels = () =>
            {
                c.contrastView_didApplyNewValues(contrastVc);
            };
            TLViewControllerPopupPresenter.popup(contrastVc, e.OriginalSource as UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom, false);
        }

        void onChangeChannelColorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var comp = (MultiplexedImageComponent)e.Parameter;
            // The current colour is the last notch of the component's spectrum, shown fully
            // opaque.
            var u = comp.imageComponent.colorSpectrum.notches.Last().c;

            TLViewControllerPopupPresenter.popup(new ColorPickerViewController
            {
                color = System.Windows.Media.Color.FromArgb(255, u.r, u.g, u.b),
                didSelectColor = (System.Windows.Media.Color col) =>
                {
                    c.setDisplayColor(comp, col);
                }
            }, e.OriginalSource as UIElement, System.Windows.Controls.Primitives.PlacementMode.Bottom, true);
        }

        void onChooseGuideImage(object sender, RoutedEventArgs e)
        {
            c.dataSource.imageBillDataSource_selectGuideImage(c, (string name, ImageMemory mem) =>
            {
                // Resizing and fitting wait for loadGuideImage's completion, so they see the new
                // guide image.
                c.loadGuideImage(name, mem, delegate
                {
                    setImageViewContentSizeFromImage();
                    zoomToFit();
                });
            });
        }

        void onClearGuideImage(object sender, RoutedEventArgs e)
        {
            c.clearGuideImage();
            // After clearing, the content size falls back to the display image's size.
            setImageViewContentSizeFromImage();
            zoomToFit();
        }

        void onRevealGuideImage(object sender, RoutedEventArgs e)
        {
            var absPath = c.guideImagePath;
            // Opens Explorer with the guide image file selected; the path is quoted so spaces
            // survive.
            Process.Start("explorer", "/select,\"" + absPath + "\"");
        }

        void onToggleGuideImageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            c.toggleGuideImageOpacity();
        }

        void onCanToggleGuideImageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (c.guideImage != null);
        }

        void canExecuteIfOpenImagesSupported(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = c.supportsOpenImage;
        }

        void canChooseGuideImageExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Choosing a guide image needs both support from the controller and a non-empty
            // editor.
            e.CanExecute = (c.supportsGuideImage && !c.empty);
        }
    }
}
