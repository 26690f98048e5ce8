/*
 * Draws one trigger entry as a WPF Canvas: a highlight rectangle, a type icon for serial and
 * network triggers, a start-point marker, the trigger name and a divider line, with a Delete/Edit
 * context menu. Mouse and menu events recolour the parts and forward to callbacks the owner
 * registers. The callbacks receive this component or its canvas and linked TriggerActionData.
 * Renaming is a two-step cycle: CreateEditTrigger lays a TextBox or ComboBox over the name.
 * SetEditedTriggerName then writes the choice into the label and the data, or
 * RemoveEditedTriggerName drops it. The owner sets xPos/yPos and applies them through
 * UpdateCanvasLeft/UpdateBaseCanvasTop or ShowHideAnimation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using TriggerActionsViewer.Utils;
using TriggerActionsViewer.Data;
using TriggerActionsViewer.Data.EventTriggerConfig;

namespace TriggerActionsViewer.Component
{
    class TriggerActionComponent
    {
        /// <summary>
        /// Shared by every instance: these sizes fix the name label and the edit TextBox, and the
        /// icon width is used for both of the icon's sides.
        /// </summary>
        public static double triggerInputWidth = 82;
        public static double triggerInputHeight = 25;
        public static double triggerTypeIconWidth = 16;

        /// <summary>
        /// Each Register method below removes the given method before adding it, so registering the
        /// same method twice still leaves a single subscription.
        /// </summary>
        public delegate void EditTriggerObjectHandler(TriggerActionComponent to); // Edit handler
        public delegate void DeleteTriggerObjectHandler(TriggerActionComponent to); // Delete handler
        public delegate void UpdateMouseDownTriggerObjectHandler(Canvas c, TriggerActionData ta);  // Mouse down handler
        public delegate void UpdateMouseLeaveTriggerObjectHandler();  // Mouse leave handler
        public delegate void UpdateTriggerObjectHandler(); // Trigger Component size changed handler
        public delegate void UpdateMouseEnterTriggerObjectHandler(Canvas c, TriggerActionData ta); // Mouse enter handler

        /// <summary>
        /// SetColorByStatus maps each state to the colours of the icon, label and start marker.
        /// </summary>
        private enum TriggerObjStatus
        {
            Normal,
            MouseEnter,
            Dim
        }

        private TriggerActionData linkedTriggerAction;

        private Canvas baseCanvas;

        private Rectangle backgroundRect;
        private TextBlock triggerTextBlock;
        private Rectangle triggerTypeIcon;
        private Rectangle startP;
        /// <summary>
        /// These hold the editor created by the last CreateEditTrigger call; SetEditedTriggerName
        /// and RemoveEditedTriggerName act on whichever is non-null.
        /// </summary>
        private TextBox edit_ext_triggerTextBox; // EXT
        private ComboBox edit_int_triggerComboBox; // INT_COMBO
        private TextBox edit_int_triggerTextBox; // INT_TEXT

        /// <summary>
        /// Grey used for the icon and label in the Normal and Dim states.
        /// </summary>
        private Color defaultColor = (Color)ColorConverter.ConvertFromString("#a0a0a0");

        /// <summary>
        /// Public and set by the owner; a change shows only after UpdateCanvasLeft or
        /// UpdateBaseCanvasTop. yPos is also an end point of ShowHideAnimation.
        /// </summary>
        public double xPos;
        public double yPos;

        private Color pageColor;
        /// <summary>
        /// When false, all four mouse handlers return immediately, so no highlight, capture or
        /// callback happens.
        /// </summary>
        private bool bEnabled = true;

        /// <summary>
        /// Delete sets this to true and Edit sets it to false; the owner reads it through
        /// GetSaveEditMode.
        /// </summary>
        private bool bSaveEditing = false;

        private ContextMenu ctm;
        private MenuItem mi_Delete;
        private MenuItem mi_Edit;

        private EditTriggerObjectHandler editTriggerObjectHandler;
        private DeleteTriggerObjectHandler deleteTriggerObjectHandler;
        private UpdateMouseDownTriggerObjectHandler updateMouseDownTriggerObjectHandler;
        private UpdateMouseLeaveTriggerObjectHandler updateMouseLeaveTriggerObjectHandler;
        private UpdateTriggerObjectHandler updateTriggerObjectHandler;
        private UpdateMouseEnterTriggerObjectHandler updateMouseEnterTriggerObjectHandler;

        /// <summary>
        /// The Create calls add children in this order, and later children draw over earlier ones.
        /// The highlight rectangle is therefore created first, so it stays behind everything else.
        /// </summary>
        public TriggerActionComponent(TriggerActionData ta, Color c)
        {
            linkedTriggerAction = ta;

            pageColor = c;

            baseCanvas = new Canvas();

            CreateBackgroundRect();
            CreateTriggerTypeIconImage();
            CreateStartPointOfTriggerObj();
            CreateTextBlockOfTriggerObj(linkedTriggerAction.GetTriggerName());
            CreateDivisionLine();

            baseCanvas.MouseEnter += new MouseEventHandler(BaseCanvas_MouseEnter);
            baseCanvas.MouseLeave += new MouseEventHandler(BaseCanvas_MouseLeave);
            baseCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(BaseCanvas_MouseDown);
            baseCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(BaseCanvas_MouseUp);

            CreateContextMenu();
        }

        /// <summary>
        /// True (editing) disables mouse feedback and removes the context menu, and false restores
        /// both. Either way the item ends in the dim colours, even when it is being re-enabled.
        /// </summary>
        public void SetEditMode(bool bEdit)
        {
            bEnabled = !bEdit;

            // Removing the menu during editing stops a right-click Delete or Edit from starting
            // while a name editor is open.
            if (bEdit)
                baseCanvas.ContextMenu = null;
            else
                baseCanvas.ContextMenu = ctm;

            SetTriggerStatusDim();
        }

        private void CreateContextMenu()
        {
            ctm = new ContextMenu();
            mi_Delete = new MenuItem();
            // Headers come from application resources; FindResource throws if the key is missing.
            mi_Delete.Header = Application.Current.FindResource("COM_SID_DELETE").ToString();
            mi_Delete.Click += new RoutedEventHandler(mi_Delete_Click);
            ctm.Items.Add(mi_Delete);

            mi_Edit = new MenuItem();
            mi_Edit.Header = Application.Current.FindResource("MIA_SID_TOOLBAR_EDIT_EVENT").ToString();
            mi_Edit.Click += new RoutedEventHandler(Mi_Edit_Click);
            ctm.Items.Add(mi_Edit);

            baseCanvas.ContextMenu = ctm;
        }

        /// <summary>
        /// Scales only the context menu, e.g. z = 1.5 draws it at 150 %, so it matches the zoom of
        /// the surface holding the canvas.
        /// </summary>
        public void SetZoomValue(double z)
        {
            if (ctm != null)
            {
                ctm.LayoutTransform = new ScaleTransform(z, z);
            }
        }

        /// <summary>
        /// Inverted flag: passing true disables the Edit item.
        /// </summary>
        public void EnableEditMenuItem(bool bEditMode)
        {
            mi_Edit.IsEnabled = !bEditMode;
        }

        public void RegisterEditTriggerObjectHandler(EditTriggerObjectHandler method)
        {
            editTriggerObjectHandler -= method;
            editTriggerObjectHandler += method;
        }

        /// <summary>
        /// Serial and network triggers get a free-text box. Other triggers get a ComboBox of names
        /// taken from the config entry for the source element type, and only when that entry's
        /// input type is "0". Any other input type, or a missing entry, leaves no editor. The old
        /// editor fields are cleared first, so the finish methods only see this call's editor.
        /// </summary>
        public void CreateEditTrigger(string eventType, EventTriggerConfigManager etc)
        {
            edit_ext_triggerTextBox = null;
            edit_int_triggerComboBox = null;
            edit_int_triggerTextBox = null;

            double orgX;
            double orgY;

            if (eventType == "EXT_EVT_SERIAL" || eventType == "EXT_EVT_NETWORK")
            {
                edit_ext_triggerTextBox = new TextBox();
                edit_ext_triggerTextBox.Width = triggerInputWidth;
                edit_ext_triggerTextBox.Height = triggerInputHeight;
                edit_ext_triggerTextBox.Select(edit_ext_triggerTextBox.Text.Length, 0);
                edit_ext_triggerTextBox.FontSize = 12;

                // The editor takes the label's position (22, 7) so it covers the name it replaces.
                orgX = Canvas.GetLeft(triggerTextBlock);
                orgY = Canvas.GetTop(triggerTextBlock);

                Canvas.SetLeft(edit_ext_triggerTextBox, orgX);
                Canvas.SetTop(edit_ext_triggerTextBox, orgY);

                baseCanvas.Children.Add(edit_ext_triggerTextBox);

                // Subscribing before setting Text lets the assignment raise TextChanged, so the
                // tooltip starts as the current name.
                edit_ext_triggerTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(Edit_ext_triggerTextBox_TextChanged);
                edit_ext_triggerTextBox.Text = linkedTriggerAction.GetTriggerName();
            }

            else
            {
                string orgSourceElementType = null;

                if (linkedTriggerAction.GetSourceElementType() == null)
                    orgSourceElementType = "Page";
                else
                    orgSourceElementType = linkedTriggerAction.GetSourceElementType();

                ElementTriggerInfo eti = etc.GetElementTriggerInfo(orgSourceElementType);

                if (eti == null)
                    return;

                if (eti.GetInputType() == "0")
                {
                    edit_int_triggerComboBox = new ComboBox();
                    edit_int_triggerComboBox.Width = 100;
                    edit_int_triggerComboBox.Height = triggerInputHeight;
                    edit_int_triggerComboBox.FontSize = 10;

                    orgX = Canvas.GetLeft(triggerTextBlock);
                    orgY = Canvas.GetTop(triggerTextBlock);

                    Canvas.SetLeft(edit_int_triggerComboBox, orgX);
                    Canvas.SetTop(edit_int_triggerComboBox, orgY);

                    // Subscribed before the items are filled, so the selection set in the loop
                    // below also sets the combo's tooltip.
                    edit_int_triggerComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Edit_int_triggerComboBox_SelectionChanged);
                    baseCanvas.Children.Add(edit_int_triggerComboBox);

                    /*
                     * Create Trigger List
                     */
                    SetEditingTriggerComboBoxItem(eti);

                    // EXT_EVT_INTERNAL
                    // Search item and set default
                    for (int i = 0; i < edit_int_triggerComboBox.Items.Count; i++)
                    {
                        // Items are matched by Name, which SetEditingTriggerComboBoxItem sets to
                        // the trigger string. If no item matches, nothing is selected; if several
                        // match, the last one wins.
                        string triggerName = ((ComboBoxItem)edit_int_triggerComboBox.Items[i]).Name;

                        if (triggerName == linkedTriggerAction.GetTriggerName())
                            edit_int_triggerComboBox.SelectedItem = edit_int_triggerComboBox.Items[i];

                    }
                }
            }
        }

        /// <summary>
        /// Keeps the canvas tooltip equal to the text while it is typed.
        /// </summary>
        private void Edit_ext_triggerTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            if (tb == null)
                return;

            baseCanvas.ToolTip = tb.Text;
        }
        void Edit_int_triggerComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null)
                return;

            // Content and Name hold the same trigger string, so the tooltip shows the name that
            // would be saved.
            combo.ToolTip = ((ComboBoxItem)combo.SelectedItem).Content.ToString();
        }

        /// <summary>
        /// Rebuilds the list from scratch. A null triggerInfo leaves an empty combo.
        /// </summary>
        private void SetEditingTriggerComboBoxItem(ElementTriggerInfo triggerInfo)
        {
            if (edit_int_triggerComboBox == null)
                return;

            edit_int_triggerComboBox.Items.Clear();

            // Get trigger list
            if (triggerInfo == null)
                return;

            List<string> triggerList = triggerInfo.GetTriggerList();

            for (int i = 0; i < triggerList.Count; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Width = 200;
                item.Height = 30;
                // FrameworkElement.Name only accepts valid element names, so a trigger string that
                // is not one throws here.
                item.Name = triggerList[i];
                item.Content = triggerList[i];

                edit_int_triggerComboBox.Items.Add(item);
            }
        }

        /// <summary>
        /// Resets the flag, then passes this component to the owner, which decides how editing
        /// starts.
        /// </summary>
        private void Mi_Edit_Click(object sender, RoutedEventArgs e)
        {
            bSaveEditing = false;

            if (editTriggerObjectHandler != null)
                editTriggerObjectHandler(this);
        }

        public void RegisterDeleteTriggerObjectHandler(DeleteTriggerObjectHandler method)
        {
            deleteTriggerObjectHandler -= method;
            deleteTriggerObjectHandler += method;
        }

        private void mi_Delete_Click(object sender, RoutedEventArgs e)
        {
            bSaveEditing = true;

            if (deleteTriggerObjectHandler != null)
                deleteTriggerObjectHandler(this);
        }

        public bool GetSaveEditMode()
        {
            return bSaveEditing;
        }

        /// <summary>
        /// Normal: grey icon and label, page-coloured marker. MouseEnter: all three in page colour.
        /// Dim: all three grey. The label's initial #333333 is replaced the first time any state is
        /// applied.
        /// </summary>
        private void SetColorByStatus(TriggerObjStatus state)
        {
            Color normal = new Color();
            Color baseColor = new Color();

            switch (state)
            {
                case TriggerObjStatus.Normal:
                    normal = defaultColor;
                    baseColor = pageColor;
                    break;

                case TriggerObjStatus.MouseEnter:
                    normal = pageColor;
                    baseColor = pageColor;
                    break;

                case TriggerObjStatus.Dim:
                    normal = defaultColor;
                    baseColor = defaultColor;
                    break;
            }

            triggerTypeIcon.Fill = new SolidColorBrush(normal);
            triggerTextBlock.Foreground = new SolidColorBrush(normal);
            startP.Fill = new SolidColorBrush(baseColor);
        }

        public Color GetTriggerActionCompColor()
        {
            return pageColor;
        }

        public void SetTriggerStatusNormal()
        {
            SetColorByStatus(TriggerObjStatus.Normal);
        }

        public void SetTriggerStatusMouseEnter()
        {
            SetColorByStatus(TriggerObjStatus.MouseEnter);
        }

        /*
         * Disable state
         */
        public void SetTriggerStatusDim()
        {
            SetColorByStatus(TriggerObjStatus.Dim);
        }

        /// <summary>
        /// Clears the highlight and releases the capture taken in BaseCanvas_MouseDown.
        /// </summary>
        private void BaseCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {

            if (!bEnabled)
                return;

            SetBackgroundRectColor(Colors.Transparent);

            baseCanvas.ReleaseMouseCapture();
        }

        public void RegisterUpdateMouseDownTriggerObjectHandler(UpdateMouseDownTriggerObjectHandler method)
        {
            updateMouseDownTriggerObjectHandler -= method;
            updateMouseDownTriggerObjectHandler += method;
        }

        /// <summary>
        /// Marking the event handled stops it bubbling to parent elements. Capturing the mouse
        /// makes the matching MouseUp arrive here even if the button is released outside the
        /// canvas.
        /// </summary>
        private void BaseCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!bEnabled)
                return;

            e.Handled = true;

            baseCanvas.CaptureMouse();

            SetBackgroundRectColor(pageColor);

            if (updateMouseDownTriggerObjectHandler != null)
            {
                updateMouseDownTriggerObjectHandler(baseCanvas, linkedTriggerAction);
                // The parts take the page colour only when a mouse-down callback is registered.
                ChangeColorByStatus(pageColor);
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
            if (!bEnabled)
                return;

            // Leaving with the left button held keeps the highlight and skips the callback, so a
            // press-and-drag does not clear the selection.
            if (updateMouseLeaveTriggerObjectHandler != null && Mouse.LeftButton != MouseButtonState.Pressed)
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
            if (!bEnabled)
                return;

            if (updateMouseEnterTriggerObjectHandler != null)
                updateMouseEnterTriggerObjectHandler(baseCanvas, linkedTriggerAction);
        }

        public TriggerActionData GetLinkedTriggerAction()
        {
            return linkedTriggerAction;
        }
        public void SetLinkedTriggerAction(TriggerActionData tad)
        {
            linkedTriggerAction = tad;
        }

        /// <summary>
        /// The owner places this canvas in its own layout; every visual part of the entry is a
        /// child of it.
        /// </summary>
        public Canvas GetTriggerObject()
        {
            return baseCanvas;
        }

        /// <summary>
        /// The highlight is 28 wider than the canvas and starts at x = -14, so it overhangs by 14
        /// on each side. For example, w = 150 gives a width of 178 spanning -14 to 164.
        /// </summary>
        public void SetBaseCanvasWidth(double w)
        {
            baseCanvas.Width = w;
            backgroundRect.Width = w + 28;
        }

        /// <summary>
        /// The highlight is 23 taller and starts at y = -13, so it overhangs 13 above and 10 below.
        /// For example, h = 30 spans -13 to 40.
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

        /// <summary>
        /// Paints all three parts in one colour, with no per-state mapping.
        /// </summary>
        private void ChangeColorByStatus(Color c)
        {
            triggerTypeIcon.Fill = new SolidColorBrush(c);
            triggerTextBlock.Foreground = new SolidColorBrush(c);
            startP.Fill = new SolidColorBrush(c);
        }

        /// <summary>
        /// Animates Canvas.Top between yPos and hidePosition over 0.25 s. Hiding uses
        /// FillBehavior.Stop, so at the end the local Top value, normally yPos, takes effect again.
        /// Showing holds at hidePosition, which overrides later UpdateBaseCanvasTop calls until the
        /// animation is removed.
        /// </summary>
        public void ShowHideAnimation(bool bShow, double hidePosition)
        {
            SineEase ease = new SineEase();
            ease.EasingMode = EasingMode.EaseInOut;

            DoubleAnimation da = new DoubleAnimation();
            // CurrentTimeInvalidated fires as the clock advances, so the update callback runs on
            // each frame of the movement. The owner can use it to keep dependent visuals in step.
            da.CurrentTimeInvalidated += new EventHandler(Da_CurrentTimeInvalidated);
            da.Completed += new EventHandler(Da_Completed);

            da.EasingFunction = ease;
            da.Duration = new Duration(TimeSpan.FromSeconds(0.25));

            if (!bShow)   //  hide
            {
                da.FillBehavior = FillBehavior.Stop;
                da.From = hidePosition;
                da.To = yPos;
            }
            else         // show
            {
                da.FillBehavior = FillBehavior.HoldEnd;
                da.From = yPos;
                da.To = hidePosition;
            }

            baseCanvas.BeginAnimation(Canvas.TopProperty, da);
        }

        void Da_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            if (updateTriggerObjectHandler != null)
                updateTriggerObjectHandler();
        }

        /// <summary>
        /// Runs the update callback once more after the last frame, so listeners see the final Top.
        /// </summary>
        void Da_Completed(object sender, EventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;

            if (updateTriggerObjectHandler != null)
                updateTriggerObjectHandler();
        }

        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (updateTriggerObjectHandler != null)
                updateTriggerObjectHandler();
        }

        private void CreateTriggerTypeIconImage()
        {
            // The icon is tinted by using the PNG only as an opacity mask over a solid fill, so
            // recolouring means changing Fill.
            triggerTypeIcon = new Rectangle();
            triggerTypeIcon.Fill = new SolidColorBrush(pageColor);
            

            string triggerActionType = linkedTriggerAction.GetTriggerActionType();

            if (triggerActionType == "EXT_EVT_SERIAL")
            {
                triggerTypeIcon.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_ic_serial_nor.png")));
            }
            else if (triggerActionType == "EXT_EVT_NETWORK")
            {
                triggerTypeIcon.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_ic_network_nor.png")));
            }
            else
                return;

            triggerTypeIcon.Width = triggerTypeIconWidth;
            triggerTypeIcon.Height = triggerTypeIconWidth;

            // Layout along the top row: label from x 22 to 104, icon at 113, start marker at 135.
            // The divider runs from x 22 to 138 at y 29.
            Canvas.SetLeft(triggerTypeIcon, 113);
            Canvas.SetTop(triggerTypeIcon, 7);

            baseCanvas.Children.Add(triggerTypeIcon);
        }

        private void CreateStartPointOfTriggerObj()
        {
            startP = new Rectangle();
            startP.Fill = new SolidColorBrush(pageColor);

            // Same mask technique as the icon: the marker's colour comes only from Fill.
            startP.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/trigger_01.png")));
            startP.Width = 14;
            startP.Height = 14;

            Canvas.SetLeft(startP, 135);
            Canvas.SetTop(startP, 8);

            baseCanvas.Children.Add(startP);
        }

        private void CreateTextBlockOfTriggerObj(string n)
        {
            triggerTextBlock = new TextBlock();
            triggerTextBlock.Width = triggerInputWidth;
            triggerTextBlock.Height = triggerInputHeight;
            // The text is read from linkedTriggerAction, which is where the constructor also got
            // n.
            triggerTextBlock.Text = linkedTriggerAction.GetTriggerName();
            triggerTextBlock.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
            triggerTextBlock.TextAlignment = TextAlignment.Left;
            triggerTextBlock.FontFamily = new FontFamily("Tahoma");
            triggerTextBlock.FontSize = 12;
            // Names longer than the 82-wide label are cut with an ellipsis; the tooltip set below
            // keeps the full name.
            triggerTextBlock.TextTrimming = System.Windows.TextTrimming.CharacterEllipsis;
            Canvas.SetLeft(triggerTextBlock, 22);
            Canvas.SetTop(triggerTextBlock, 7);
            baseCanvas.Children.Add(triggerTextBlock);

            baseCanvas.ToolTip = triggerTextBlock.Text;

        }

        /// <summary>
        /// Commits whichever editor CreateEditTrigger made to both the label and
        /// linkedTriggerAction, then removes it from the canvas. A ComboBox with no selection keeps
        /// the old name, but the combo is still removed.
        /// </summary>
        public void SetEditedTriggerName()
        {
            if (edit_int_triggerComboBox != null)
            {
                if (edit_int_triggerComboBox.SelectedItem != null)
                {
                    string triggerName = ((ComboBoxItem)edit_int_triggerComboBox.SelectedItem).Name;

                    triggerTextBlock.Text = triggerName;
                    linkedTriggerAction.SetTriggerName(triggerName);
                }

                baseCanvas.Children.Remove(edit_int_triggerComboBox);
            }

            if (edit_ext_triggerTextBox != null)
            {
                linkedTriggerAction.SetTriggerName(edit_ext_triggerTextBox.Text);
                triggerTextBlock.Text = edit_ext_triggerTextBox.Text;

                baseCanvas.Children.Remove(edit_ext_triggerTextBox);
            }

            if (edit_int_triggerTextBox != null)
            {
                linkedTriggerAction.SetTriggerName(edit_int_triggerTextBox.Text);
                triggerTextBlock.Text = edit_int_triggerTextBox.Text;

                baseCanvas.Children.Remove(edit_int_triggerTextBox);
            }
            // Resets the tooltip that the editor's change handlers overwrote while editing.
            baseCanvas.ToolTip = triggerTextBlock.Text;
        }

        /// <summary>
        /// Cancels editing: the editors are removed and the tooltip returns to the unchanged label.
        /// linkedTriggerAction is not touched.
        /// </summary>
        public void RemoveEditedTriggerName()
        {
            if (edit_int_triggerComboBox != null)
                baseCanvas.Children.Remove(edit_int_triggerComboBox);

            if (edit_ext_triggerTextBox != null)
                baseCanvas.Children.Remove(edit_ext_triggerTextBox);
            
            if (edit_int_triggerTextBox != null)
                baseCanvas.Children.Remove(edit_int_triggerTextBox);

            baseCanvas.ToolTip = triggerTextBlock.Text;
        }

        private void CreateDivisionLine()
        {
            Line line = new Line();
            line.StrokeThickness = 1;
            line.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#d7d7d7"));
            line.X1 = 22;
            line.X2 = 138;
            line.Y1 = 29;
            line.Y2 = 29;
            baseCanvas.Children.Add(line);
        }

        private void CreateBackgroundRect()
        {
            backgroundRect = new Rectangle();
            // The highlight ignores hit tests so clicks reach the canvas. A Transparent
            // background, unlike a null one, makes the whole canvas area receive mouse events.
            backgroundRect.IsHitTestVisible = false;
            baseCanvas.Background = new SolidColorBrush(Colors.Transparent);
            backgroundRect.Fill = System.Windows.Media.Brushes.Transparent;
            // Starts transparent; SetBackgroundRectColor supplies the visible colour, and this PNG
            // mask gives it its shape.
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
