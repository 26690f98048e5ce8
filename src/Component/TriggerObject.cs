/*
 * Builds one WPF Canvas that draws a linked TriggerAction as a highlight rectangle, a type icon, a
 * start-point marker, a name label and a divider line, and turns mouse and animation events on it
 * into recoloring plus calls to caller-registered callbacks. Callers place it by setting xPos and
 * yPos and then calling UpdateCanvasLeft and UpdateBaseCanvasTop. The Normal, MouseEnter and Dim
 * status setters recolor the icon, label and marker. ShowHideAnimation slides the canvas's top and
 * calls the update callback on each tick and again when the animation finishes.
 */
using System;
using System.Windows.Controls;
using TriggerActionsViewer.Data;
using TriggerAction = TriggerActionsViewer.Data.TriggerAction;
using System.Windows.Shapes;
using System.Windows.Media;
using TriggerActionsViewer.Utils;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Input;

namespace TriggerActionsViewer.Component
{
    class TriggerObject
    {
        enum TriggerObjStatus
        {
            Normal, MouseEnter, Dim
        }

        public delegate void UpdateTriggerObjectHandler();
        /// <summary>
        /// Mouse-enter and mouse-down callbacks receive this object's canvas and its linked
        /// TriggerAction, so the listener can tell which item was used.
        /// </summary>
        public delegate void UpdateMouseEnterTriggerObjectHandler(Canvas c, TriggerAction ta);
        public delegate void UpdateMouseDownTriggerObjectHandler(Canvas c, TriggerAction ta);
        public delegate void UpdateMouseLeaveTriggerObjectHandler();

        /// <summary>
        /// Used both as the width and height of the square type icon and as the height of the name
        /// label.
        /// </summary>
        public static double triggerTypeIconWidth = 16;
        TriggerAction linkedTriggerAction;
        Canvas baseCanvas;
        Rectangle backgroundRect;
        Rectangle triggerTypeIcon;
        TextBlock triggerObjTB;
        Rectangle startP;

        /// <summary>
        /// Public position that callers write; it takes effect only when UpdateCanvasLeft or
        /// UpdateBaseCanvasTop runs, and yPos is also one end of the slide in ShowHideAnimation.
        /// </summary>
        public double xPos;
        public double yPos;
        Color defaultColor = (Color)ColorConverter.ConvertFromString("#a0a0a0");
        Color pageColor;

        UpdateMouseDownTriggerObjectHandler updateMouseDownTriggerObjectHandler;
        UpdateMouseLeaveTriggerObjectHandler updateMouseLeaveTriggerObjectHandler;
        UpdateTriggerObjectHandler updateTriggerObjectHandler;
        UpdateMouseEnterTriggerObjectHandler updateMouseEnterTriggerObjectHandler;

        public TriggerObject(TriggerAction ta, Color c)
        {
            linkedTriggerAction = ta;
            pageColor = c;
            // Creation order sets drawing order: the background rectangle is added first, so it is
            // painted behind the icon, marker, label and line added after it.
            baseCanvas = new Canvas();
            CreateBackgroundRect();
            CreateTriggerTypeIconImage();
            CreateStartPointOfTriggerObj();
            CreateTextBlockOfTriggerObj(linkedTriggerAction.GetTriggerName());
            CreateDivisionLine();

            baseCanvas.MouseEnter += BaseCanvas_MouseEnter;
            baseCanvas.MouseLeave += BaseCanvas_MouseLeave;
            baseCanvas.MouseLeftButtonDown += BaseCanvas_MouseDown;
            baseCanvas.MouseLeftButtonUp += BaseCanvas_MouseUp;
        }

        /// <summary>
        /// Normal paints the icon and label gray and the marker in the page color; MouseEnter
        /// paints all three in the page color; Dim paints all three gray. Every enum value is
        /// handled, so the empty default colors are always replaced.
        /// </summary>
        private void SetColorByStatus(TriggerObjStatus state)
        {
            Color backgroundColor = new Color();
            Color lineColor = new Color();

            switch (state)
            {
                case TriggerObjStatus.Normal:
                    backgroundColor = defaultColor;
                    lineColor = pageColor;
                    break;
                case TriggerObjStatus.MouseEnter:
                    backgroundColor = pageColor;
                    lineColor = pageColor;
                    break;
                case TriggerObjStatus.Dim:
                    backgroundColor = defaultColor;
                    lineColor = defaultColor;
                    break;
            }
            triggerTypeIcon.Fill = new SolidColorBrush(backgroundColor);
            triggerObjTB.Foreground = new SolidColorBrush(backgroundColor);
            startP.Fill = new SolidColorBrush(lineColor);
        }

        public void SetTriggerStatusNormal()
        {
            SetColorByStatus(TriggerObjStatus.Normal);
        }

        public void SetTriggerStatusMouseEnter()
        {
            SetColorByStatus(TriggerObjStatus.MouseEnter);
        }

        public void SetTriggerStatusDim()
        {
            SetColorByStatus(TriggerObjStatus.Dim);
        }

        private void BaseCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetBackgroundRectColor(Colors.Transparent);
            baseCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Removing before adding means registering the same method twice still leaves one
        /// subscription, so it runs once per event. The other Register methods follow the same
        /// rule.
        /// </summary>
        public void RegisterUpdateMouseDownTriggerObjectHandler(UpdateMouseDownTriggerObjectHandler method)
        {
            updateMouseDownTriggerObjectHandler -= method;
            updateMouseDownTriggerObjectHandler += method;
        }

        /// <summary>
        /// Marking the event handled keeps the press from bubbling to parent elements. Capturing
        /// the mouse makes the canvas receive the button-up even if the pointer has moved off it,
        /// so the highlight is cleared there.
        /// </summary>
        private void BaseCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            baseCanvas.CaptureMouse();
            Color lineColor = pageColor;
            SetBackgroundRectColor(lineColor);
            if (updateMouseDownTriggerObjectHandler != null)
            {
                updateMouseDownTriggerObjectHandler(baseCanvas, linkedTriggerAction);
                // This runs after the callback, so any recoloring the callback applies to this
                // object is replaced by the page color. Without a registered callback, only the
                // highlight changes.
                ChangeColorByStatus(lineColor);
            }
        }

        public void RegisterUpdateMouseLeaveTriggerObjectHandler(UpdateMouseLeaveTriggerObjectHandler method)
        {
            updateMouseLeaveTriggerObjectHandler -= method;
            updateMouseLeaveTriggerObjectHandler += method;
        }

        public void RegisterUpdateTriggerObjectHandler(UpdateTriggerObjectHandler method)
        {
            updateTriggerObjectHandler -= method;
            updateTriggerObjectHandler += method;
        }

        private void BaseCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // While the left button is held, for example just after a mouse-down on this item,
            // leaving does not clear the highlight or notify the listener.
            if ((updateMouseLeaveTriggerObjectHandler != null) && Mouse.LeftButton != MouseButtonState.Pressed)
            {
                updateMouseLeaveTriggerObjectHandler();
                SetBackgroundRectColor(Colors.Transparent);
            }
        }

        public void RegisterUpdateMouseEnterTriggerObjectHandler(UpdateMouseEnterTriggerObjectHandler method)
        {
            updateMouseEnterTriggerObjectHandler -= method;
            updateMouseEnterTriggerObjectHandler += method;
        }

        private void BaseCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            if (updateMouseEnterTriggerObjectHandler != null)
            {
                updateMouseEnterTriggerObjectHandler(baseCanvas, linkedTriggerAction);
            }
        }

        public TriggerAction GetLinkedTriggerAction()
        {
            return linkedTriggerAction;
        }

        public Canvas GetTriggerObject()
        {
            return baseCanvas;
        }

        /// <summary>
        /// The highlight rectangle is placed at left -14, so adding 28 lets it extend 14 pixels
        /// past each side: a width of 160 gives a 188-wide rectangle from -14 to 174.
        /// </summary>
        public void SetBaseCanvasWidth(double w)
        {
            baseCanvas.Width = w;
            backgroundRect.Width = w + 28;
        }

        /// <summary>
        /// With its top at -13, adding 23 makes the highlight start 13 above the canvas and end 10
        /// below it: a height of 40 gives a rectangle from -13 to 50.
        /// </summary>
        public void SetBaseCanvasHeight(double h)
        {
            baseCanvas.Height = h;
            backgroundRect.Height = h + 23;
        }

        public void UpdateCanvasLeft()
        {
            Canvas.SetLeft(baseCanvas, xPos);
        }

        public void UpdateBaseCanvasTop()
        {
            Canvas.SetTop(baseCanvas, yPos);
        }

        private void ChangeColorByStatus(Color c)
        {
            triggerTypeIcon.Fill = new SolidColorBrush(c);
            triggerObjTB.Foreground = new SolidColorBrush(c);
            startP.Fill = new SolidColorBrush(c);
        }

        /**
         * Animation during page show/hide toggle
         */
        public void ShowHideAnimation(bool bShow)
        {
            // The slide takes a quarter second with sine easing at both ends. Showing moves the
            // top from yPos to pagePaddingTop plus thumbnailAreaHeight, and hiding moves it back.
            // The animation keeps its end value after finishing, so a later Canvas.SetTop from
            // UpdateBaseCanvasTop does not change the drawn position while that animation stays
            // applied.
            SineEase easingFunction = new SineEase();
            easingFunction.EasingMode = EasingMode.EaseInOut;
            DoubleAnimation moveAnimation = new DoubleAnimation();
            moveAnimation.CurrentTimeInvalidated += Da_CurrentTimeInvalidated;
            moveAnimation.Completed += Da_Completed;
            moveAnimation.EasingFunction = easingFunction;
            moveAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            if (!bShow)
            { // hide
                moveAnimation.From = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight;
                moveAnimation.To = yPos;
            }
            else
            { // show
                moveAnimation.From = yPos;
                moveAnimation.To = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight;
            }
            this.baseCanvas.BeginAnimation(Canvas.TopProperty, moveAnimation);
        }

        /// <summary>
        /// Raised each time the animation clock advances, so the update callback runs on every step
        /// while the canvas moves.
        /// </summary>
        private void Da_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            if (updateTriggerObjectHandler != null)
            {
                updateTriggerObjectHandler();
            }
        }

        /// <summary>
        /// Calls the update callback one last time so the listener sees the final position.
        /// </summary>
        private void Da_Completed(object sender, EventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            if (updateTriggerObjectHandler != null)
            {
                updateTriggerObjectHandler();
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (updateTriggerObjectHandler != null)
            {
                updateTriggerObjectHandler();
            }
        }

        private void CreateTriggerTypeIconImage()
        {
            triggerTypeIcon = new Rectangle();
            triggerTypeIcon.Fill = new SolidColorBrush(pageColor);
            // Only these two trigger object names get an icon image. Any other name leaves no
            // opacity mask, so the icon shows as a plain filled 16 by 16 square.
            string s = linkedTriggerAction.GetTriggerObjectName();
            if (s == "EXT_EVT_SERIAL")
            {
                // The image acts only as an opacity mask: its shape cuts out the icon, while the
                // Fill brush sets its color. This is why the status methods can recolor it.
                triggerTypeIcon.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_ic_serial_nor.png")));
            }
            else if (s == "EXT_EVT_NETWORK")
            {
                triggerTypeIcon.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_ic_network_nor.png")));
            }
            triggerTypeIcon.Width = triggerTypeIconWidth;
            triggerTypeIcon.Height = triggerTypeIconWidth;
            // The icon spans x 113 to 129. That places it between the label, which ends at 104,
            // and the start marker at 138.
            Canvas.SetLeft(triggerTypeIcon, 113);
            Canvas.SetTop(triggerTypeIcon, 7);
            baseCanvas.Children.Add(triggerTypeIcon);
        }

        private void CreateStartPointOfTriggerObj()
        {
            startP = new Rectangle();
            startP.Fill = new SolidColorBrush(pageColor);
            // Like the icon, the marker takes its shape from the masked image and its color from
            // Fill. It is 8 by 8 at (138, 11), so its left edge meets the divider line's right end
            // at x 138.
            startP.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/trigger_dim.png")));
            startP.Width = 8;
            startP.Height = 8;
            Canvas.SetLeft(startP, 138);
            Canvas.SetTop(startP, 11);
            baseCanvas.Children.Add(startP);
        }

        private void CreateTextBlockOfTriggerObj(string n)
        {
            triggerObjTB = new TextBlock();
            // The label is fixed at 82 wide from x 22, so it ends at 104, before the icon. Its
            // initial dark gray is replaced whenever a status setter runs.
            triggerObjTB.Text = linkedTriggerAction.GetTriggerName();
            triggerObjTB.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            triggerObjTB.TextAlignment = TextAlignment.Left;
            triggerObjTB.FontFamily = new FontFamily("Tahoma");
            triggerObjTB.FontSize = 12;
            triggerObjTB.Width = 82;
            triggerObjTB.Height = triggerTypeIconWidth;
            Canvas.SetLeft(triggerObjTB, 22);
            Canvas.SetTop(triggerObjTB, 7);
            baseCanvas.Children.Add(triggerObjTB);
        }

        private void CreateDivisionLine()
        {
            // The divider runs horizontally at y 29 from x 22 to 138, below the label and icon
            // row.
            Line l = new Line();
            l.StrokeThickness = 1;
            l.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d7d7d7"));
            l.X1 = 22;
            l.X2 = 138;
            l.Y1 = 29;
            l.Y2 = 29;
            baseCanvas.Children.Add(l);
        }

        private void CreateBackgroundRect()
        {
            backgroundRect = new Rectangle();
            // The highlight takes no hit tests, so clicks reach the canvas. A transparent brush,
            // unlike no brush, makes the canvas's empty area hit-testable, so mouse events fire
            // anywhere inside it.
            backgroundRect.IsHitTestVisible = false;
            baseCanvas.Background = new SolidColorBrush(Colors.Transparent);
            backgroundRect.Fill = Brushes.Transparent;
            // The highlight's shape comes from this masked image. It starts invisible with a
            // transparent Fill and shows only when SetBackgroundRectColor paints it. Its size is
            // set only by SetBaseCanvasWidth and SetBaseCanvasHeight.
            backgroundRect.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_list_select_red.png")));
            Canvas.SetLeft(backgroundRect, -14);
            Canvas.SetTop(backgroundRect, -13);
            baseCanvas.Children.Add(backgroundRect);
        }

        private void SetBackgroundRectColor(Color c)
        {
            backgroundRect.Fill = new SolidColorBrush(c);
        }
    }
}
