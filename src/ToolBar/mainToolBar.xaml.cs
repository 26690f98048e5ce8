/*
 * Builds a 34-pixel toolbar strip in code as a one-row Grid, with the preview, arrange, zoom-out,
 * slider, zoom-in, zoom-text and fit controls each in its own column. The zoom field and the
 * slider are kept in step: each zoom action computes a new zoom and writes it to the slider. The
 * slider's ValueChanged handler then copies the value back into zoom and raises
 * ZoomValueChangedHandle, which is how listeners learn about zoom changes. Preview, arrange and
 * fit-to-screen work is passed to subscribers of the matching events, and the fit subscriber
 * returns the desired zoom. bEnableMouseEvt gates each button handler and the wheel handler.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using TriggerActionsViewer.Utils;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace TriggerActionsViewer.ToolBar
{
    /// <summary>
    /// Interaction logic for mainToolBar.xaml
    /// </summary>
    public partial class mainToolBar : Grid
    {
        /// <summary>
        /// Holds the zoom range 0.25 to 1.5, and its Value is the zoom that listeners receive.
        /// </summary>
        private Slider zoomSlider;

        public delegate void ZoomValueChangedHandler(double z);
        public delegate void PlayerPreviewOnHandler();
        public delegate void AutoArrangeHandler();
        /// <summary>
        /// Subscribers return the zoom that fits the content; when there are several subscribers,
        /// C# uses only the return value of the last one.
        /// </summary>
        public delegate double FitToScreenHandler();
        private ZoomValueChangedHandler zoomValueChangedHandle;
        private PlayerPreviewOnHandler PlayerPreviewOnHandle;
        private AutoArrangeHandler AutoArrangeHandle;
        private FitToScreenHandler FitToScreenHandle;
        /// <summary>
        /// Starts at the slider's 0.8; setting the slider in CreateZoomSlider runs before
        /// ValueChanged is attached, so it does not update zoom itself.
        /// </summary>
        private double zoom = 0.8;
        /// <summary>
        /// When false, the image click handlers and the wheel handler return without doing
        /// anything.
        /// </summary>
        private bool bEnableMouseEvt = true;

        public mainToolBar()
        {
            InitializeComponent();
            // The columns must exist before the Create methods place their controls into them by
            // index.
            SetBaseGridProperty();
            CreatePlayerPreviewImage();
            CreateAutoArrangeImage();
            CreateZoomOutImage();
            CreateZoomSlider();
            CreateZoomInImage();
            CreateFitToScreenImage();

        }
        /// <summary>
        /// True enables and false disables the toolbar buttons, the wheel zoom and the slider.
        /// </summary>
        public void SetEnableMouseEvent(bool b)
        {
            bEnableMouseEvt = b;
            // The slider is disabled directly because dragging it raises ValueChanged without
            // going through the bEnableMouseEvt checks.
            zoomSlider.IsEnabled = b;
        }
        private void SetBaseGridProperty()
        {
            this.Width = double.NaN; // Auto
            this.Height = 34; // 높이는 34로 고정
            var converter = new BrushConverter();
            this.Background = (Brush)converter.ConvertFrom("#c7cace");

            var spacerColumn = new System.Windows.Controls.ColumnDefinition();
            spacerColumn.Width = new GridLength(1, GridUnitType.Star); // 열 spacerColumn (여백)
            var previewColumn = new System.Windows.Controls.ColumnDefinition();
            // Each fixed width equals the control's width plus its right margin: a 22-pixel image
            // with an 18 margin fills 40, the zoom-out image 22 + 8 = 30, the slider 116 + 8 = 124
            // and the zoom-in image 22 + 12 = 34.
            previewColumn.Width = new GridLength(40);
            var arrangeColumn = new System.Windows.Controls.ColumnDefinition();
            arrangeColumn.Width = new GridLength(40);
            var zoomOutColumn = new System.Windows.Controls.ColumnDefinition();
            zoomOutColumn.Width = new GridLength(30);
            var sliderColumn = new System.Windows.Controls.ColumnDefinition();
            sliderColumn.Width = new GridLength(124);
            var zoomInColumn = new System.Windows.Controls.ColumnDefinition();
            zoomInColumn.Width = new GridLength(34);
            var zoomTextColumn = new System.Windows.Controls.ColumnDefinition();
            // Auto width sizes this column to whatever occupies column 6, such as the zoom text
            // block, and it has no width while the column is empty.
            zoomTextColumn.Width = GridLength.Auto;
            var fitColumn = new System.Windows.Controls.ColumnDefinition();
            fitColumn.Width = new GridLength(40);
            this.ColumnDefinitions.Add(spacerColumn);
            this.ColumnDefinitions.Add(previewColumn);
            this.ColumnDefinitions.Add(arrangeColumn);
            this.ColumnDefinitions.Add(zoomOutColumn);
            this.ColumnDefinitions.Add(sliderColumn);
            this.ColumnDefinitions.Add(zoomInColumn);
            this.ColumnDefinitions.Add(zoomTextColumn);
            this.ColumnDefinitions.Add(fitColumn);
            var row = new System.Windows.Controls.RowDefinition();
            row.Height = new GridLength(34);
            this.RowDefinitions.Add(row);
        }
        private void CreatePlayerPreviewImage()
        {
            Image i = new Image();
            UtilsFile.SetImageSource(i, UtilsFile.GetResourcesPath("Resources/Images/btn_preview.png", null));
            i.Stretch = System.Windows.Media.Stretch.Fill;
            i.Width = 22;
            i.Height = 22;
            i.Margin = new Thickness(0, 0, 18, 0);
            i.MouseLeftButtonDown += PlayerPreview_MouseDown;
            // FindResource throws when a key is missing, so each tooltip key used here must exist
            // in reachable resources.
            i.ToolTip = this.FindResource("COM_SID_PREVIEW");
            this.Children.Add(i);
            Grid.SetRow(i, 0);
            Grid.SetColumn(i, 1);
        }
        private void PlayerPreview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            // The delegate is invoked without a null check, so PlayerPreviewOn must have a
            // subscriber before the image is clicked.
            PlayerPreviewOnHandle();
        }

        private void CreateAutoArrangeImage()
        {
            Image i = new Image();
            UtilsFile.SetImageSource(i, UtilsFile.GetResourcesPath("Resources/Images/btn_arrange.png", null));
            i.Stretch = System.Windows.Media.Stretch.Fill;
            i.Margin = new Thickness(0, 0, 18, 0);
            i.Width = 22;
            i.Height = 22;
            i.MouseLeftButtonDown += AutoArrange_MouseDown;
            i.ToolTip = this.FindResource("MIA_SID_TOOLBAR_ARRANGE_ITEMS");
            this.Children.Add(i);
            Grid.SetRow(i, 0);
            Grid.SetColumn(i, 2);
        }
        private void AutoArrange_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            // The same rule applies here: AutoArrange needs a subscriber before this image is
            // clicked.
            AutoArrangeHandle();
        }
        private void CreateZoomOutImage()
        {
            Image i = new Image();
            UtilsFile.SetImageSource(i, UtilsFile.GetResourcesPath("Resources/Images/btn_minus.png", null));
            i.Width = 22;
            i.Height = 22;
            i.Margin = new Thickness(0, 0, 8, 0);
            i.MouseLeftButtonDown += ZoomOut_MouseDown;
            i.ToolTip = this.FindResource("COM_MRMS_CON_MENU_COLLAPSE");
            this.Children.Add(i);
            Grid.SetRow(i, 0);
            Grid.SetColumn(i, 3);
        }
        private void CreateZoomSlider()
        {
            this.zoomSlider = new Slider();
            zoomSlider.Margin = new Thickness(0, 0, 8, 0);
            zoomSlider.Width = 116;
            zoomSlider.Height = 22;
            // Zoom is a scale factor, so 0.25 is a quarter of full size and 1.5 is 150 percent.
            zoomSlider.Minimum = 0.25;
            zoomSlider.Maximum = 1.5;
            zoomSlider.TickFrequency = 0.1;
            // Set before the handler is attached below, so listeners do not see the initial 0.8;
            // zoom starts at the same value.
            zoomSlider.Value = 0.8;

            // ZoomSlider_MouseLeftButtonUp searches the template set by this style for PART_Track
            // and thumbEllipse, and that handler changes nothing if those named parts are absent.
            Style style = this.FindResource("Horizontal_Slider") as Style;
            zoomSlider.Style = style;

            zoomSlider.ValueChanged += ZoomSlider_ValueChanged;
            // The tunnelling Preview mouse-up reaches the slider before its thumb can mark the
            // bubbling event handled, so the handle image is restored after each drag or click.
            zoomSlider.PreviewMouseLeftButtonUp += ZoomSlider_MouseLeftButtonUp;
            this.Children.Add(zoomSlider);
            Grid.SetRow(zoomSlider, 0);
            Grid.SetColumn(zoomSlider, 4);
        }
        private void CreateZoomInImage()
        {
            Image i = new Image();
            UtilsFile.SetImageSource(i, UtilsFile.GetResourcesPath("Resources/Images/btn_plus.png", null));

            i.Margin = new Thickness(0, 0, 12, 0);
            i.Width = 22;
            i.Height = 22;
            i.MouseLeftButtonDown += ZoomIn_MouseDown;
            i.ToolTip = this.FindResource("COM_SID_ZOOM_IN");
            this.Children.Add(i);
            Grid.SetRow(i, 0);
            Grid.SetColumn(i, 5);
        }
        private void ZoomIn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            // For example, zoom 0.8 becomes 0.88, but at 1.4 the product 1.54 reaches the maximum,
            // so zoom is set to exactly 1.5 instead.
            if (zoom * 1.1 < this.zoomSlider.Maximum)
            {
                zoom *= 1.1;
                // Writing Value raises ValueChanged when the value differs, which reassigns zoom
                // and notifies listeners.
                zoomSlider.Value = zoom;
            }
            else if (zoom * 1.1 >= this.zoomSlider.Maximum)
            {
                zoom = this.zoomSlider.Maximum;
                zoomSlider.Value = zoom;
            }


        }
        private void ZoomSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Get it from its ControlTemplate, it will be an instance of Track
            Track track = this.zoomSlider.Template.FindName("PART_Track", this.zoomSlider) as Track;
            // Now get the thumb from the track
            if (track != null)
            {
                // thumbEllipse is looked up by name in the thumb's template, and if that template
                // has no such Rectangle the fill is left alone.
                Rectangle thumbEllipse = track.Thumb.Template.FindName("thumbEllipse", track.Thumb) as Rectangle;
                if (thumbEllipse != null)
                {
                    // Puts the normal handle image back after the mouse is released.
                    thumbEllipse.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/slider_handle_nor.png", null)));
                }
            }
        }
        public double GetMinimumOfZoomSlider()
        {
            // Returns the slider's lower bound, which is 0.25 as set in CreateZoomSlider.
            return zoomSlider.Minimum;
        }
        public event ZoomValueChangedHandler ZoomValueChangedHandle
        {
            add
            {
                zoomValueChangedHandle += value;
            }
            remove
            {
                zoomValueChangedHandle -= value;
            }
        }
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // zoom follows every slider change, including user drags, so the button and wheel
            // steps continue from the dragged value.
            zoom = e.NewValue;
            // The delegate is invoked without a null check, so ZoomValueChangedHandle needs a
            // subscriber before the slider value changes after construction.
            zoomValueChangedHandle(zoom);
        }

        private void CreateZoomTextBlock()
        {
            TextBlock t = new TextBlock();
            t.Margin = new Thickness(0, 0, 12, 0);
            t.Width = 48;
            t.Height = 22;
            t.FontSize = 14;
            t.FontFamily = new FontFamily("Tahoma");
            t.TextAlignment = TextAlignment.Center;
            t.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
            // The text is bound to the slider's Value with the P0 format, so 0.8 appears as 80
            // percent and the text follows each slider change without further code.
            Binding b = new Binding("Value");
            b.Source = zoomSlider;
            b.StringFormat = "{0:P0}";
            BindingOperations.SetBinding(t, TextBlock.TextProperty, b);

            this.Children.Add(t);
            Grid.SetRow(t, 0);
            Grid.SetColumn(t, 6);
        }
        private void CreateFitToScreenImage()
        {
            Image i = new Image();
            UtilsFile.SetImageSource(i, UtilsFile.GetResourcesPath("Resources/Images/btn_fittoscreen.png", null));
            i.Margin = new Thickness(0, 0, 18, 0);
            i.Width = 22;
            i.Height = 22;
            i.MouseLeftButtonDown += Fit_MouseDown;
            i.ToolTip = this.FindResource("COM_IDS_IMG_RATIO_FULL_KR_MIS20"); //Fit To Screen 대신 화면비 100%;
            this.Children.Add(i);
            Grid.SetRow(i, 0);
            Grid.SetColumn(i, 7);
        }
        private void Fit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            SetZoomValueByFitToScreen();
        }
        public void SetZoomValueByFitToScreen()
        {
            // The fit result is capped at 1.0 so that fitting never enlarges beyond 100 percent:
            // for example, 1.3 becomes 1.0 while 0.6 passes through unchanged.
            zoom = FitToScreenHandle();
            if (zoom > 1.0)
            {
                zoom = 1.0;
            }
            // The Slider coerces a result under 0.25 to its minimum, and when the value changes
            // the ValueChanged handler copies 0.25 into zoom.
            zoomSlider.Value = zoom;
        }
        private void ZoomOut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            // For example, 0.8 / 1.1 is about 0.727, but at 0.27 the quotient 0.245 falls below
            // 0.25, so zoom is clamped to 0.25.
            if (zoom / 1.1 > this.zoomSlider.Minimum)
            {
                zoom /= 1.1;
                zoomSlider.Value = zoom;
            }
            else if (zoom / 1.1 <= this.zoomSlider.Minimum)
            {
                zoom = this.zoomSlider.Minimum;
                zoomSlider.Value = zoom;
            }
        }
        public event PlayerPreviewOnHandler PlayerPreviewOn
        {
            add
            {
                PlayerPreviewOnHandle += value;
            }
            remove
            {
                PlayerPreviewOnHandle -= value;
            }
        }
        public event AutoArrangeHandler AutoArrange
        {
            add
            {
                AutoArrangeHandle += value;
            }
            remove
            {
                AutoArrangeHandle -= value;
            }
        }
        public event FitToScreenHandler FitToScreen
        {
            add
            {
                FitToScreenHandle += value;
            }
            remove
            {
                FitToScreenHandle -= value;
            }
        }

        /// <summary>
        /// Acts only on wheel events that the caller passes in, since the toolbar does not
        /// subscribe to the wheel itself.
        /// </summary>
        public void ZoomInAndOutWithMouseWheel(MouseWheelEventArgs e)
        {
            if (!bEnableMouseEvt)
            {
                return;
            }
            // Zooming needs Ctrl to be held, and without it the wheel does nothing here.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // 120 is one standard wheel notch, so smaller high-resolution deltas between -120
                // and 120 are ignored.
                if (e.Delta >= 120)
                {
                    // Unlike the zoom-in button, there is no clamp here: at 1.4 the step to 1.54
                    // is refused and zoom stays at 1.4, so the wheel can stop short of the
                    // maximum.
                    if (zoom * 1.1 < this.zoomSlider.Maximum)
                    {
                        zoom *= 1.1;
                        zoomSlider.Value = zoom;
                    }
                }
                else if (e.Delta <= -120)
                {
                    // Landing exactly on the minimum is allowed, but at 0.27 the step to 0.245 is
                    // refused and zoom stays at 0.27.
                    if (zoom / 1.1 >= this.zoomSlider.Minimum)
                    {
                        zoom /= 1.1;
                        zoomSlider.Value = zoom;
                    }
                }
            }
        }
        private void thumbEllipse_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle rec = sender as Rectangle;
            if (rec != null)
            {
                // Shows the pressed handle image on the rectangle that raised the event;
                // ZoomSlider_MouseLeftButtonUp sets the normal image again.
                rec.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/slider_handle_pre.png", null)));
            }
        }
    }
}
