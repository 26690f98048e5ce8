/*
 * Builds and lays out a WPF card for one element on a canvas: a header with the element name and a
 * fold icon, then one stacked row per trigger action in the element data, plus an optional input
 * point on the header's left edge. The constructor stores the data, layout inputs and lightened
 * colour first, because CreateBaseCanvas reads all of them to place the card below the page header
 * and to size it from the row count. Pointer enter and leave, fold clicks and row deletions raise
 * registered callbacks so the owner can restyle or reposition neighbouring cards. When a row is
 * first deleted or edited, the element's action list is copied into a separate edit list that
 * replaces the original in the element data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using TriggerActionsViewer.Data;
using System.Windows.Shapes;
using TriggerActionsViewer.Utils;
using System.Windows;
using System.Windows.Media.Animation;

namespace TriggerActionsViewer.Component
{
    class ElementComponent
    {

        /// <summary>
        /// Shared layout constants in device-independent units. With the values shown, a card with
        /// n rows is 10 + 36 + 10 + 30n + 10 = 66 + 30n tall, and row i starts at 46 + 30i.
        /// </summary>
        public static double namePaddingTop = 10;
        public static double namePaddingBottom = 10;
        public static double eleWidth = 160;
        public static double inputRectWidth = 20;
        public static double expandImgWidth = 20;
        public static double nameAreaHeight = 36;
        public static double nameAreaMarginBottom = 8;
        public static double triggerObjAreaHeight = 30;
        Canvas baseCanvas;
        Image expandImg;
        /// <summary>
        /// Grey used for the header in Targeted and Dim status and for the input point in Dim
        /// status.
        /// </summary>
        private Color defaultColor = (Color)ColorConverter.ConvertFromString("#a0a0a0");
        /// <summary>
        /// Holds the lightened colour computed in the constructor, not the colour passed in.
        /// </summary>
        private Color elementColor = Colors.Black;

        int eventCountOfPage;
        double eleCompsHeight;

        double xPos, yPos;
        /// <summary>
        /// True while the rows are folded away, which is when the ungroup icon shows and the card
        /// is shortened to its header.
        /// </summary>
        bool bExpandedEvents = false;
        string eleType;
        string eleTypeID;
        string eleName;
        /// <summary>
        /// Only written through SetEventTriggerCountOfPageComp, separately from eventCountOfPage,
        /// which positions the card.
        /// </summary>
        int EventCountOfPageComp;

        Canvas nameCanvas;
        Rectangle nameBG;
        ElementData eleData;
        /// <summary>
        /// Stays null until SetElementEditMode first copies the element's list; once made, it is
        /// never rebuilt.
        /// </summary>
        List<TriggerActionData> triggerActionDataList_Edit;
        List<TriggerActionComponent> triggerActionCompList;

        public delegate void UpdateMouseLeaveElementComponentHandler(ElementComponent ec);
        UpdateMouseLeaveElementComponentHandler updateMouseLeaveElementComponentHandler;

        public delegate void UpdateMouseEnterElementComponentHandler(ElementComponent ec);
        UpdateMouseEnterElementComponentHandler updateMouseEnterElementComponentHandler;

        /// <summary>
        /// Cleared by SetEditMode(true); while false, hover and fold clicks are ignored.
        /// </summary>
        private bool bEnabled = true;

        public delegate void UpdateElementPositionHandler(ElementComponent ec, bool bShow);
        UpdateElementPositionHandler updateElementPositionHandler;

        public ElementComponent(
            ElementData ed,
            Canvas c,
            int evtCountOfPage,
            double top,
            Color color
            )
        {
            eleData = ed;
            eleType = ed.GetElementType();
            eleTypeID = ed.GetElementTypeID();
            eleName = ed.GetElementName();
           
            eventCountOfPage = evtCountOfPage;
            eleCompsHeight = top;

            // Must run before CreateBaseCanvas, because the rows built there take their colour
            // from elementColor.
            elementColor = GetElementColor(color);

            triggerActionCompList = new List<TriggerActionComponent>();
            CreateBaseCanvas();
        }

        /// <summary>
        /// Color is a struct, so only the local copy changes. Each channel is raised by 50 and
        /// clamped at 255: (100, 220, 30) becomes (150, 255, 80).
        /// </summary>
        private Color GetElementColor(Color c)
        {
            c.R = ConvertElementColor(c.R);
            c.G = ConvertElementColor(c.G);
            c.B = ConvertElementColor(c.B);
            return c;
        }
        private byte ConvertElementColor(byte b)
        {
            // The sum is computed as an int, so a channel of 230 gives 280 and is clamped instead
            // of wrapping around.
            if (b + 50 > 255)
                b = 255;
            else
                b += 50;

            return b;
        }

        enum ElementComponentStatus
        {
            Normal,
            Targeted,
            Dim
        }
        /// <summary>
        /// Normal shows the element colour on both the header and the input point. Targeted greys
        /// only the header. Dim greys both. The null checks cover calls made before the header or
        /// the input point exists.
        /// </summary>
        private void SetBackgroundColorByStatus(ElementComponentStatus state)
        {
            if (state == ElementComponentStatus.Normal)
            {
                if (nameBG != null)
                    nameBG.Fill = new SolidColorBrush(elementColor);

                if (inputRect != null)
                    inputRect.Fill = new SolidColorBrush(elementColor);
            }
            else if(state == ElementComponentStatus.Targeted)
            {
                if (nameBG != null)
                    nameBG.Fill = new SolidColorBrush(defaultColor);

                if (inputRect != null)
                    inputRect.Fill = new SolidColorBrush(elementColor);
            }
            else if (state == ElementComponentStatus.Dim)
            {
                if(nameBG != null)
                    nameBG.Fill = new SolidColorBrush(defaultColor);

                if (inputRect != null)
                    inputRect.Fill = new SolidColorBrush(defaultColor);
            }
        }

        private void BaseCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!bEnabled)
                return;

            if(updateMouseLeaveElementComponentHandler != null)
                updateMouseLeaveElementComponentHandler(this);
        }
        private void BaseCanvas_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!bEnabled)
                return;

            // Entering the card restores Normal colouring before the owner is notified, so any
            // Targeted or Dim status is cleared.
            SetElementStatusNormal();

            if (updateMouseEnterElementComponentHandler != null)
                updateMouseEnterElementComponentHandler(this);
        }

        public void SetElementStatusNormal()
        {
            SetBackgroundColorByStatus(ElementComponentStatus.Normal);
        }
        public void SetElementStatusTargeted()
        {
            SetBackgroundColorByStatus(ElementComponentStatus.Targeted);
        }

        public void SetElementStatusDim()
        {
            SetBackgroundColorByStatus(ElementComponentStatus.Dim);
        }

        public void SetEventTriggerCountOfPageComp(int c)
        {
            EventCountOfPageComp = c;
        }

        public string GetElementName()
        {
            return eleName;
        }
        public string GetElementType()
        {
            return eleType;
        }
        public Canvas GetElementCanvas()
        {
            return baseCanvas;
        }

        public double GetElementHeight()
        {
            return baseCanvas.Height;
        }

        public void SetElementWidth(double w)
        {
            baseCanvas.Width = w;
        }
        public void SetElementHeight(double h)
        {
            baseCanvas.Height = h;
        }

        public void UpdateBaseCanvasLeft(double left = 0)
        {
            // xPos is kept for the layout but is not read by the animation, which moves only Top.
            xPos = PageComponent.pagePaddingLeft + left;
            
            Canvas.SetLeft(baseCanvas, xPos);
        }
        public void UpdateBaseCanvasTop(int evtsOfPage, double elementsHeight)
        {
            // PageComponent.nameAreaMarginBottom is added twice, once before and once after the
            // rows of page-level events. For example, evtsOfPage = 2 contributes 60 and is
            // followed by elementsHeight, the total height of the cards above. yPos is also the
            // resting Top that ShowHideAnimation returns to.
            yPos = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight + PageComponent.nameAreaHeight + PageComponent.nameAreaMarginBottom +
                evtsOfPage * triggerObjAreaHeight + elementsHeight + PageComponent.nameAreaMarginBottom;
            Canvas.SetTop(baseCanvas, yPos);
        }

        public void SetElementColor(Color c)
        {
            elementColor = c;
        }

        public Color GetEleColor()
        {
            return elementColor;
        }

        public List<TriggerActionComponent> GetTriggerActionCompList()
        {
            return triggerActionCompList;
        }

        /// <summary>
        /// Removes only the row's visual and component. Unlike DeleteTriggerObject, it leaves the
        /// data lists unchanged. A component that is not in the list is ignored.
        /// </summary>
        public void RemoveTriggerActionComponent(TriggerActionComponent tac)
        {
            if (triggerActionCompList == null)
                return;

            if (triggerActionCompList.Contains(tac))
            {
                baseCanvas.Children.Remove(tac.GetTriggerObject());
                triggerActionCompList.Remove(tac);
                
                UpdatePositionOfTriggerObjectList();
            }
        }

        /// <summary>
        /// Order matters here. Rows are created before the header, and the height is set last from
        /// the finished row count, so an element with no action list gets a 66-unit card.
        /// </summary>
        public void CreateBaseCanvas()
        {
            baseCanvas = new Canvas();
            baseCanvas.Background = Brushes.Transparent;
            UpdateBaseCanvasLeft(0);

            UpdateBaseCanvasTop(eventCountOfPage, eleCompsHeight);

            baseCanvas.MouseEnter += BaseCanvas_MouseEnter;
            baseCanvas.MouseLeave += BaseCanvas_MouseLeave;

            CreateTriggerActionComp();
            CreateElementNameCanvas();

            SetElementWidth(eleWidth);
            SetElementHeight(namePaddingTop + nameAreaHeight + ElementComponent.namePaddingTop + (triggerActionCompList.Count * triggerObjAreaHeight) + namePaddingBottom);
        }

        public void RegisterUpdateMouseLeaveElementComponentHandler(UpdateMouseLeaveElementComponentHandler method)
        {
            // Removing before adding keeps a method subscribed once, however often it is
            // registered.
            updateMouseLeaveElementComponentHandler -= method;
            updateMouseLeaveElementComponentHandler += method;
        }

        public void RegisterUpdateMouseEnterElementComponentHandler(UpdateMouseEnterElementComponentHandler method)
        {
            updateMouseEnterElementComponentHandler -= method;
            updateMouseEnterElementComponentHandler += method;
        }

        Rectangle inputRect = null; 
        Ellipse inputEllipse = null;
        private void CreateElementNameCanvas()
        {
            nameCanvas = new Canvas();
            nameCanvas.Width = eleWidth;
            nameCanvas.Height = nameAreaHeight;
            Canvas.SetLeft(nameCanvas, 0);
            Canvas.SetTop(nameCanvas, 0);
            
            nameBG = new Rectangle();
            SetElementStatusNormal();
                // The image is used as an opacity mask, so the visible shape comes from the image
                // and its colour comes from the Fill set by SetElementStatusNormal. The rectangle
                // is 184 wide and starts at -12, so it reaches past both sides of the 160-wide
                // header.
                nameBG.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_title_bg_dim.png")));
                nameBG.Width = 184;
                nameBG.Height = nameCanvas.Height;
                Canvas.SetLeft(nameBG, -12);
                Canvas.SetTop(nameBG, 0);
                nameCanvas.Children.Add(nameBG);
            //elementName
            TextBlock name = new TextBlock();
            name.Width = 98;
            name.Height = 20;
            name.Text = eleName;
            name.FontFamily = new FontFamily("Tahoma");
            name.TextAlignment = TextAlignment.Left;
            name.HorizontalAlignment = HorizontalAlignment.Left;
            name.FontSize = 16;
            name.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            name.TextTrimming = TextTrimming.CharacterEllipsis;
            Canvas.SetLeft(name, 22);
            Canvas.SetTop(name, 8);

            // The tooltip shows the full name, because the 98-wide text block trims long names
            // with an ellipsis.
            nameCanvas.ToolTip = name.Text;

            nameCanvas.Children.Add(name);

            expandImg = new Image();
            UtilsFile.SetImageSource(expandImg, UtilsFile.GetResourcesPath("Resources/Images/event_ic_group.png"));
            Canvas.SetLeft(expandImg, 144);
            Canvas.SetTop(expandImg, 8);
            expandImg.Width = expandImgWidth;
            expandImg.Height = expandImgWidth;
            expandImg.MouseLeftButtonDown += ExpandImg_MouseDown;
            nameCanvas.Children.Add(expandImg);

            baseCanvas.Children.Add(nameCanvas);
        }

        public Canvas GetElementNameCanvas()
        {
            return nameCanvas;
        }

        private void CreateTriggerActionComp()
        {
            if (eleData.GetTriggerActionDataList() == null)
                return;
            
            // Each row takes its data item's index, so row i is placed at 30i + 46, below the
            // 10-unit top padding and the 36-unit header.
            for (int i = 0; i < eleData.GetTriggerActionDataList().Count; i++)
            {
                TriggerActionComponent tac = new TriggerActionComponent(eleData.GetTriggerActionDataList()[i], elementColor);
                    tac.SetBaseCanvasWidth(PageComponent.thumbnailAreaWidth);
                    tac.SetBaseCanvasHeight(triggerObjAreaHeight);
                    tac.xPos = 0;
                    tac.yPos = triggerObjAreaHeight * i + namePaddingTop + nameAreaHeight;
                    tac.UpdateCanvasLeft();
                    tac.UpdateBaseCanvasTop();

                tac.RegisterDeleteTriggerObjectHandler(DeleteTriggerObject);
                tac.RegisterEditTriggerObjectHandler(EditTriggerObject);

                triggerActionCompList.Add(tac);
                baseCanvas.Children.Add(tac.GetTriggerObject());
            }
        }

        private void DeleteTriggerObject(TriggerActionComponent to)
        {
            if (to == null)
                return;

            // Switching to edit mode first makes sure triggerActionDataList_Edit exists and has
            // replaced the element's list, so the Remove below changes the list that the element
            // data now holds.
            SetElementEditMode(to);
            
            TriggerActionData tad = to.GetLinkedTriggerAction();
            if (tad == null)
                return;

            triggerActionDataList_Edit.Remove(tad);
            
            baseCanvas.Children.Remove(to.GetTriggerObject());
            triggerActionCompList.Remove(to);
            
            // Repacking closes the gap, shrinks the card by one row height and tells the owner to
            // reflow the cards below.
            UpdatePositionOfTriggerObjectList();
        }
        private void EditTriggerObject(TriggerActionComponent to)
        {
            SetElementEditMode(to);
        }

        public void SetEditMode(bool bEdit)
        {
            // Entering edit mode disables this card's hover and fold handling. The entries
            // themselves receive the edit flag unchanged.
            bEnabled = !bEdit;

            if (triggerActionCompList == null)
                return;

            foreach(TriggerActionComponent tac in triggerActionCompList)
                tac.SetEditMode(bEdit);

            // Status becomes Dim whichever way the flag goes; the next MouseEnter while enabled
            // restores Normal.
            SetElementStatusDim();
        }

        private void UpdatePositionOfTriggerObjectList()
        {
            for (int i = 0; i < triggerActionCompList.Count; i++)
            {
                TriggerActionComponent tac = triggerActionCompList[i];
                    tac.xPos = 0;
                    tac.yPos = triggerObjAreaHeight * i + namePaddingTop + nameAreaHeight;
                    tac.UpdateCanvasLeft();
                    tac.UpdateBaseCanvasTop();
            }

            // Uses the same 66 + 30n formula as the constructor, so removing one of three rows
            // shrinks the card from 156 to 126.
            SetElementHeight(namePaddingTop + nameAreaHeight + namePaddingTop + (triggerActionCompList.Count * triggerObjAreaHeight) + namePaddingBottom);

            if (updateElementPositionHandler != null)
                updateElementPositionHandler(this, true);
        }

        /// <summary>
        /// The copy is made only when the row reports save-edit mode and no copy exists yet. The
        /// loop relinks row i to item i, which relies on the rows still being in the same order as
        /// the element's list, as CreateTriggerActionComp left them.
        /// </summary>
        public void SetElementEditMode(TriggerActionComponent to)
        {
            bool bEdit = to.GetSaveEditMode();

            if (bEdit && triggerActionDataList_Edit == null)
            {
                if (eleData.GetTriggerActionDataList() != null)
                {
                    triggerActionDataList_Edit = new List<TriggerActionData>();

                    for (int i = 0; i < eleData.GetTriggerActionDataList().Count; i++)
                    {
                        triggerActionDataList_Edit.Add(eleData.GetTriggerActionDataList()[i]);
                        triggerActionCompList[i].SetLinkedTriggerAction(triggerActionDataList_Edit[i]);
                    }

                    // After this, the element data holds the copy, so later deletions change what
                    // the element reports.
                    eleData.SetTriggerActionDataList(triggerActionDataList_Edit);
                }
            }
        }

        public void RegisterUpdateElementPositionHandler(UpdateElementPositionHandler method)
        {
            updateElementPositionHandler -= method;
            updateElementPositionHandler += method;
        }

        private void ExpandImg_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!bEnabled)
                return;

            // Folding shrinks the card to 10 + 36 + 10 + 10 = 66, dropping the rows' height.
            // Unfolding restores 66 + 30n. The rows animate toward 0 with the new flag, and the
            // owner gets the same flag so it can move the cards below.
            if (bExpandedEvents)
            {
                bExpandedEvents = false;
                UtilsFile.SetImageSource(expandImg, UtilsFile.GetResourcesPath("Resources/Images/event_ic_group.png"));
                SetElementHeight(namePaddingTop + ElementComponent.nameAreaHeight + ElementComponent.namePaddingTop + (triggerActionCompList.Count * ElementComponent.triggerObjAreaHeight) +
                    namePaddingBottom);
            }
            else
            {
                bExpandedEvents = true;
                UtilsFile.SetImageSource(expandImg, UtilsFile.GetResourcesPath("Resources/Images/event_ic_ungroup.png"));
                SetElementHeight(namePaddingTop + ElementComponent.nameAreaHeight + ElementComponent.namePaddingTop + ElementComponent.namePaddingBottom);
            }

            foreach (TriggerActionComponent to in triggerActionCompList)
                to.ShowHideAnimation(bExpandedEvents, 0);

            if (updateElementPositionHandler != null)
                updateElementPositionHandler(this, bExpandedEvents);
        }

        /// <summary>
        /// A true bShow hides the card: Top animates from yPos to hidePosition and holds there, and
        /// the canvas is collapsed at once. A false bShow makes it visible and animates Top back to
        /// yPos; FillBehavior.Stop then lets Top fall back to the value set by UpdateBaseCanvasTop.
        /// </summary>
        public void ShowHideAnimation(bool bShow, double hidePosition)
        {
            SineEase ease = new SineEase();
            ease.EasingMode = EasingMode.EaseInOut;

            DoubleAnimation da = new DoubleAnimation();
            da.Completed += Da_Completed;
            da.EasingFunction = ease;
            da.Duration = new Duration(TimeSpan.FromSeconds(0.25));

            if (!bShow)
            {
                da.FillBehavior = FillBehavior.Stop;
                da.From = hidePosition;
                da.To = yPos;
                baseCanvas.Visibility = Visibility.Visible;
            }
            else
            {
                da.FillBehavior = FillBehavior.HoldEnd;
                da.From = yPos;
                da.To = hidePosition;
                baseCanvas.Visibility = Visibility.Collapsed;
            }

            baseCanvas.BeginAnimation(Canvas.TopProperty, da);
            
            foreach (TriggerActionComponent to in triggerActionCompList)
            {
                // When revealing, each row gets bExpandedEvents instead of false, so rows the user
                // folded stay folded when the card comes back.
                if (!bShow)
                    bShow = bExpandedEvents;

                to.ShowHideAnimation(bShow, ElementComponent.namePaddingTop);
            }
        }

        private void Da_Completed(object sender, EventArgs e)
        {
        }

        public void RemoveInputPoint()
        {
            // Both shapes must exist, because CreateInputPoint always makes them as a pair.
            if (inputEllipse != null && inputRect != null)
            {
                // The fields are cleared, so a later CreateInputPoint makes and adds new shapes.
                nameCanvas.Children.Remove(inputEllipse);
                nameCanvas.Children.Remove(inputRect);
                inputEllipse = null;
                inputRect = null;
            }
            
        }
        /// <summary>
        /// Each missing shape is created separately, and both are repositioned on every call. The
        /// 16-unit rectangle at (-8, 10) sits centred in the 20-unit white circle at (-10, 8),
        /// which hangs half outside the header's left edge. The rectangle is added after the
        /// circle, so it is drawn above it.
        /// </summary>
        public void CreateInputPoint(bool bSamePage = false)
        {
            if (inputEllipse == null)
            {
                inputEllipse = new Ellipse();
                inputEllipse.Fill = Brushes.White;
                inputEllipse.Width = inputRectWidth;
                inputEllipse.Height = inputRectWidth;
                nameCanvas.Children.Add(inputEllipse);
            }
            if (inputRect == null)
            {
                inputRect = new Rectangle();
                inputRect.Fill = new SolidColorBrush(elementColor);
                inputRect.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_input_dim.png")));
                inputRect.Width = inputRectWidth - 4;
                inputRect.Height = inputRectWidth - 4;
                nameCanvas.Children.Add(inputRect);
            }
            Canvas.SetLeft(inputEllipse, -10);
            Canvas.SetTop(inputEllipse, 8);
            Canvas.SetLeft(inputRect, -8);
            Canvas.SetTop(inputRect, 10);
        }

        /// <summary>
        /// The zoom value is passed to the rows only; the card's own header and size do not change.
        /// </summary>
        public void SetZoomValue(double z)
        {
            if (triggerActionCompList != null)
            {
                foreach (TriggerActionComponent to in triggerActionCompList)
                    to.SetZoomValue(z);
            }
        }

    }
}
