/*
 * Builds and runs one draggable WPF card for a page: a Canvas holding a three-part background
 * image, a white events panel, a thumbnail, a name bar with a fold icon, one row per trigger
 * action, and element rows that are added on demand. The constructor picks the card colour from
 * PageComponentManager.ColorList by page index and then builds the visuals in a fixed order. The
 * card height is recomputed from the layout constants and the row heights whenever rows are added,
 * removed, restacked or folded. Mouse handlers on the thumbnail drag the card within the bounds
 * given to SetMainCanvasWidthAndHeight, and hover and selection are reported through registered
 * delegates. The first edit of a trigger row puts a new list holding the page's trigger data into
 * the page data, and deletions then act on that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Controls;

using TriggerActionsViewer.Data;
using TriggerActionsViewer.Utils;

namespace TriggerActionsViewer.Component
{
	internal class PageComponent
	{
		/// <summary>
		/// Layout sizes shared by every card. They are public static and mutable, so a change
		/// affects every card and every height sum below. With these values a card with 2 trigger
		/// rows and no elements is 10+120+36+8+60+0+8+16 = 258 high in AdjustBackgroundHeight.
		/// </summary>
		public static double nameAreaHeight = 36.0;
		public static double nameAreaMarginBottom = 8.0;
		public static double triggerObjAreaHeight = 30.0;
		public static double triggerEventsMarginBottom = 8.0;
		public static double elementCollapseMargin = 2.0;

		public static double pagePaddingLeft = 12.0;
		public static double pagePaddingRight = 12.0;
		public static double pagePaddingTop = 10.0;
		public static double pagePaddingBottom = 16.0;
		public static double thumbnailAreaWidth = 160.0;
		public static double thumbnailAreaHeight = 120.0;

		/// <summary>
		/// Side of the input-point ellipse. The coloured rectangle drawn inside it is 4 smaller on
		/// each side (16).
		/// </summary>
		public static double inputRectWidth = 20.0;

		public static double expandImgWidth = 20;


		//---------------------------------------

		private PageData linkedPageData;
		/// <summary>
		/// Used only to build the per-page thumbnail file name in CreateThumbnailImage.
		/// </summary>
		private string loadedFileName;

		/// <summary>
		/// Stays null until the first edit of a trigger row (SetPageEditMode). After that it is the
		/// list the page data holds, and DeleteTriggerObject removes entries from it.
		/// </summary>
		private List<TriggerActionData> triggerActionDataList_Edit;

		/// <summary>
		/// Trigger rows in display order. Row i sits at index i, and SetPageEditMode relies on that
		/// order matching the page's trigger data list.
		/// </summary>
		private List <TriggerActionComponent> triggerActionCompList;
		private List <ElementComponent> elementComponentList;

        private Canvas baseCanvas;

		private Rectangle baseCanvasBGTop;
		private Rectangle baseCanvasBGCenter;
		private Rectangle baseCanvasBGBottom;

		private Canvas eventsBGCanvas;

		private Rectangle thumbnail_BorderRect;

		private Rectangle pageNameBG;
		private Canvas pageNameCanvas;

		public double xPos;
		public double yPos;

        public int _refNum;

        public Vector v1 = new Vector(0, 0);

		/// <summary>
		/// Cleared on thumbnail mouse down and set again on mouse up, so it is false only while a
		/// press or drag on the thumbnail is in progress.
		/// </summary>
		public bool autoUpdate = true;

		public bool bSelectedPageComp;
		/// <summary>
		/// Set on mouse down and cleared as soon as a move step exceeds 0.5 on either axis. Mouse
		/// up reports a selection only while it is still set.
		/// </summary>
		private bool bClick;

		/// <summary>
		/// Replaced in the constructor by an entry of PageComponentManager.ColorList. It colours
		/// the name bar, the input point, the selection frame and every row.
		/// </summary>
		private Color pageColor = Colors.Transparent;
		/// <summary>
		/// Grey used by the Targeted and Dim statuses in place of the page colour.
		/// </summary>
		private Color defaultColor = (Color)ColorConverter.ConvertFromString("#a0a0a0");

		/// <summary>
		/// When true, the card is sized without its trigger and element rows (190 high with the
		/// current constants) and the icon shows the ungroup image. When false, the rows are
		/// counted in the height.
		/// </summary>
		private bool bExpandedEventBox = false;

		/// <summary>
		/// Cleared by SetEditMode(true). While it is false, the mouse handlers and the expand button
		/// return at once.
		/// </summary>
		private bool bEnabled = true;
		

		/// <summary>
		/// Both stay null until CreateInputPoint runs, which is why the status colouring and
		/// RemoveInputPoint check them for null.
		/// </summary>
		private Ellipse inputEllipse;
		private Rectangle inputRect;

		/// <summary>
		/// Called with the "add page" menu item each time a context menu is built, so the
		/// registered owner can attach its own click handling.
		/// </summary>
		public delegate void AddPageComponentHandler(MenuItem mi);
		private AddPageComponentHandler addPageComponentHandler;

		/// <summary>
		/// Normal paints the name bar and input point in the page colour. Targeted greys only the
		/// name bar. Dim greys both.
		/// </summary>
		private enum PageComponentStatus
		{
			Normal = 0, 
			Targeted,
			Dim,
		}

		//---------------------------

		public PageComponent(PageData pd, string fileName)
		{
			this.linkedPageData = pd;
			loadedFileName = fileName;

			// The modulo wraps the page index onto the palette. With 5 colours, page index 7 gets
			// colour 2, so pages further apart than the palette size share colours.
			int colorIndex = linkedPageData.GetPageIndex() % PageComponentManager.ColorList.Count;
			this.pageColor = PageComponentManager.ColorList[colorIndex];

			// Both lists must exist before CreateBaseCanvas, because CreateTriggerObj fills the
			// trigger list and AdjustBackgroundHeight reads both lists.
			triggerActionCompList = new List<TriggerActionComponent>();
			elementComponentList = new List<ElementComponent>();

			CreateBaseCanvas();
		}
		
		public void CreateBaseCanvas()
		{
			baseCanvas = new Canvas();
			baseCanvas.Background = Brushes.Transparent;

			// At this point baseCanvas has no Width or Height yet (NaN), so both calls take the
			// NaN branch: they log an error and place the card at 0.
			SetBackgroundLeft(0);
			SetBackgroundTop(0);
			baseCanvas.MouseEnter += new MouseEventHandler(baseCanvas_MouseEnter);
			baseCanvas.MouseLeave += new MouseEventHandler(baseCanvas_MouseLeave);

			// Order matters. Children added later draw on top of earlier ones, so the background
			// goes first. CreatePageNameCanvas colours pageNameBG, which must exist before
			// SetBackgroundWidth resizes it. The trigger rows must exist before
			// AdjustBackgroundHeight counts them.
			CreateBaseCanvasBG();
			CreateEventsBGCanvas();
			CreateThumbnailImage();
			CreateTriggerObj();
			CreatePageNameCanvas();

			// 12 + 160 + 12 = 184 wide. The same width is pushed to the background pieces, the
			// name bar and (minus the paddings) the events panel.
			SetBackgroundWidth(pagePaddingLeft + thumbnailAreaWidth + pagePaddingRight);
			AdjustBackgroundHeight();
		}

		public void AdjustBackgroundHeight()
		{
			// Element rows are stacked below the trigger rows, so their summed height is added
			// after trigger count × 30. For example, 1 trigger and elements of 40 and 60 give
			// 10+120+36+8+30+100+8+16 = 328.
			double elementsHeight = GetElementsHeight();
			SetBackgroundHeight(
				pagePaddingTop +
				thumbnailAreaHeight +
				nameAreaHeight +
				nameAreaMarginBottom +
				triggerActionCompList.Count * triggerObjAreaHeight +
				elementsHeight +
				nameAreaMarginBottom +
				pagePaddingBottom);
		}

		public PageData GetLinkedPageData()
		{
			return linkedPageData;
		}

		public int GetLinkedPageCompIndex()
		{
			return linkedPageData.GetPageIndex();
		}

		/// <summary>
		/// The background is three stretched images. The top piece has a fixed height of
		/// 10+120+36+8 = 174, covering padding, thumbnail and name bar. The bottom piece is fixed
		/// at 16. SetBackgroundHeight gives the centre piece the remainder and moves the bottom
		/// piece under it.
		/// </summary>
		private void CreateBaseCanvasBG()
		{
			baseCanvasBGTop = new Rectangle();
			baseCanvasBGTop.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("/Resources/Images/event_bg_1.png")));
			baseCanvasBGTop.Opacity = 0.7;
			Canvas.SetLeft(baseCanvasBGTop, 0);
			Canvas.SetTop(baseCanvasBGTop, 0);
			baseCanvasBGTop.Stretch = Stretch.Fill;

			baseCanvasBGTop.Height = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight + PageComponent.nameAreaHeight + PageComponent.nameAreaMarginBottom;

			baseCanvas.Children.Add(baseCanvasBGTop);

			baseCanvasBGCenter = new Rectangle();
			baseCanvasBGCenter.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("/Resources/Images/event_bg_2.png")));
			baseCanvasBGCenter.Opacity = 0.7;
			Canvas.SetLeft(baseCanvasBGCenter, 0);
			Canvas.SetTop(baseCanvasBGCenter, baseCanvasBGTop.Height);
			baseCanvasBGCenter.Stretch = Stretch.Fill;

			baseCanvas.Children.Add(baseCanvasBGCenter);

			baseCanvasBGBottom = new Rectangle();
			baseCanvasBGBottom.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("/Resources/Images/event_bg_3.png")));
			baseCanvasBGBottom.Stretch = Stretch.Fill;
			baseCanvasBGBottom.Opacity = 0.7;
			Canvas.SetLeft(baseCanvasBGBottom, 0);

			// 8 + 8 = 16. The bottom piece gets no Top here; SetBackgroundHeight places it.
			baseCanvasBGBottom.Height = PageComponent.nameAreaMarginBottom + PageComponent.nameAreaMarginBottom;

			baseCanvas.Children.Add(baseCanvasBGBottom);
		}

		private void CreateEventsBGCanvas()
		{
			eventsBGCanvas = new Canvas();
			// White panel at 60% opacity, inset by the paddings. SetBackgroundWidth and
			// SetBackgroundHeight keep it 24 narrower and 26 shorter than the card.
			eventsBGCanvas.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
			eventsBGCanvas.Opacity = 0.6;
			Canvas.SetLeft(eventsBGCanvas, PageComponent.pagePaddingLeft);
			Canvas.SetTop(eventsBGCanvas, PageComponent.pagePaddingTop);
			baseCanvas.Children.Add(eventsBGCanvas);
		}

		private void CreateThumbnailImage()
		{
			Canvas canvas = new Canvas();
			canvas.Background = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
			canvas.Width = PageComponent.thumbnailAreaWidth;
			canvas.Height = PageComponent.thumbnailAreaHeight;

			Canvas.SetLeft(canvas, PageComponent.pagePaddingLeft);
			Canvas.SetTop(canvas, PageComponent.pagePaddingTop);

			// The thumbnail canvas is the drag handle. Its down, move and up handlers move the
			// whole card and decide whether the press was a click.
			canvas.MouseLeftButtonDown += new MouseButtonEventHandler(Thumbnail_Canvas_MouseDown);
			canvas.MouseMove += new MouseEventHandler(Thumbnail_Canvas_MouseMove);
			canvas.MouseLeftButtonUp += new MouseButtonEventHandler(Thumbnail_Canvas_MouseUp);
			
			thumbnail_BorderRect = new Rectangle();
			// The frame shape comes from the image used as OpacityMask, and its colour from Fill.
			// A transparent Fill hides the frame, and SetThumbnailBorderColor shows it in a
			// colour. At 200×175 and offset (-20,-19), it surrounds the 160×120 thumbnail.
			thumbnail_BorderRect.Fill = Brushes.Transparent;
			thumbnail_BorderRect.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/select_thumbnail_red.png")));
			thumbnail_BorderRect.Width = PageComponent.thumbnailAreaWidth + 40 ;
			thumbnail_BorderRect.Height = PageComponent.thumbnailAreaHeight + 40 + 15;
			
			Canvas.SetLeft(thumbnail_BorderRect, -(40 / 2));
			Canvas.SetTop(thumbnail_BorderRect, -19);

			Image image = new Image();
			RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);

			// Looks for a cached image in the user's roaming application-data folder named
			// "<loadedFileName>.<pageIndex>.png" (file "a", page 3 gives "a.3.png"). Otherwise the
			// default thumbnail resource is used.
			string thumbPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EventTriggerViewer\\" + loadedFileName + "." + linkedPageData.GetPageIndex() + ".png";
			if(System.IO.File.Exists(thumbPath) == false)
			{
				thumbPath = UtilsFile.GetResourcesPath("Resources/Images/default_thumbnail.png");
			}
			UtilsFile.SetImageSource(image, thumbPath);
			
			// Uniform keeps the image's aspect ratio inside the 160×120 box. It is added after the
			// frame, so it covers the frame's centre.
			image.Stretch = Stretch.Uniform;
			Canvas.SetLeft(image, 0);
			Canvas.SetTop(image, 0);
			image.Width = PageComponent.thumbnailAreaWidth;
			image.Height = PageComponent.thumbnailAreaHeight;

			canvas.Children.Add(thumbnail_BorderRect);
			canvas.Children.Add(image);

			baseCanvas.Children.Add(canvas);
		}
		
		private void SetThumbnailBorderColor(Color c)
		{
			thumbnail_BorderRect.Fill = new SolidColorBrush(c);
		}

		public void SetSelectedThumbnail(bool b)
		{
			// Selected cards show the frame in their own page colour; unselected cards hide it
			// with a transparent fill.
			bSelectedPageComp = b;
			
			if (bSelectedPageComp)
				SetThumbnailBorderColor(pageColor);
			else
				SetThumbnailBorderColor(Colors.Transparent);
		}

		private void SetElementListColor(Color c)
		{
			foreach (ElementComponent el in elementComponentList)
			{
				el.SetElementColor(c);
			}
		}

		private void SetBackgroundColorByStatus(PageComponentStatus state)
		{
			switch (state)
			{				
				case PageComponentStatus.Normal:

					// Null checks are needed because CreatePageNameCanvas sets this status as soon
					// as pageNameBG exists, before any input point has been created.
					if (pageNameBG != null)
						pageNameBG.Fill = new SolidColorBrush(pageColor);
						
					if (inputRect != null)
						inputRect.Fill = new SolidColorBrush(pageColor);
					break;

				case PageComponentStatus.Targeted:

					if (pageNameBG != null)
						pageNameBG.Fill = new SolidColorBrush(defaultColor);

					if (inputRect != null)
						inputRect.Fill = new SolidColorBrush(pageColor);
					break;



				case PageComponentStatus.Dim:
					if (pageNameBG != null)
						pageNameBG.Fill = new SolidColorBrush(defaultColor);

					if (inputRect != null)
						inputRect.Fill = new SolidColorBrush(defaultColor);

					break;
			}
		}
		
		public Color GetPageColor()
		{
			return pageColor;
		}

		public void SetPageComponentStatusNormal()
		{
			SetBackgroundColorByStatus(PageComponentStatus.Normal);
		}

		public void SetPageComponentStatusTargeted()
		{
			SetBackgroundColorByStatus(PageComponentStatus.Targeted);
		}

		public void SetPageComponentStatusDim()
		{
			SetBackgroundColorByStatus(PageComponentStatus.Dim);
		}

		public bool GetSelectedThumbnail()
		{
			return bSelectedPageComp;
		}

		public void RemoveInputPoint()
		{
			// Only the visuals are taken off the name canvas. The fields keep pointing at them, so
			// later status changes still recolour the detached rectangle until CreateInputPoint
			// replaces both.
			if (inputEllipse != null && inputRect != null)
			{
				pageNameCanvas.Children.Remove(inputEllipse);
				pageNameCanvas.Children.Remove(inputRect);
			}
		}

		public void CreateInputPoint(bool bSamePage = false)
		{
			// The input point straddles the left edge of the name bar. The 20×20 ellipse sits at
			// (-10,8) and the 16×16 rectangle at (-8,10), which centres the rectangle in the
			// ellipse with 2 on each side.
			inputEllipse = new Ellipse();
			inputEllipse.Fill = Brushes.White;
			inputEllipse.Width = inputRectWidth;
			inputEllipse.Height = inputRectWidth;
			pageNameCanvas.Children.Add(inputEllipse);

			inputRect = new Rectangle();
			inputRect.Fill = new SolidColorBrush(pageColor);
			inputRect.OpacityMask = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath("Resources/Images/event_input_dim.png")));
			inputRect.Width = inputRectWidth - 4;
			inputRect.Height = inputRectWidth - 4;

			Canvas.SetLeft(inputRect, -8);
			Canvas.SetTop(inputRect, 10);
			pageNameCanvas.Children.Add(inputRect);

			Canvas.SetLeft(inputEllipse, -10);
			Canvas.SetTop(inputEllipse, 8);
			Canvas.SetLeft(inputRect, -8);
			Canvas.SetTop(inputRect, 10);

		}

		public void CreatePageCompContextMenu()
		{
			// The menu reflects the elements shown at this moment. ElementOfMenuItem_Click builds
			// a new one after each addition, so shown elements drop out of the submenu.
			baseCanvas.ContextMenu = CreateContextMenu();
		}
		
		public void SetZoomValue(double z)
		{
			// The scale is applied only to the menu attached now. Rows forward the same zoom
			// through their own SetZoomValue.
			if(baseCanvas.ContextMenu != null)
			{
				baseCanvas.ContextMenu.LayoutTransform = new ScaleTransform(z, z);
			}
			

			if(triggerActionCompList != null)
			{
				foreach (TriggerActionComponent tac in triggerActionCompList)
				{
					tac.SetZoomValue(z);
				}
			}

			
			if(elementComponentList != null)
			{
				foreach (ElementComponent el in elementComponentList)
				{
					el.SetZoomValue(z);
				}
			}
		}

		private void CreatePageNameCanvas()
		{		
			pageNameCanvas = new Canvas();
			pageNameCanvas.Width = PageComponent.thumbnailAreaWidth;
			pageNameCanvas.Height = PageComponent.nameAreaHeight;

			Canvas.SetLeft(pageNameCanvas, PageComponent.pagePaddingLeft);
			// Placed directly under the thumbnail, at (12, 130) in card coordinates.
			Canvas.SetTop(pageNameCanvas, PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight);
			
			pageNameBG = new Rectangle();
			SetPageComponentStatusNormal();
			pageNameBG.OpacityMask = new ImageBrush(
				UtilsFile.CreateBitmapImageFromPath(
				UtilsFile.GetResourcesPath("Resources/Images/event_title_bg_dim.png")));
			pageNameBG.Width = PageComponent.pagePaddingLeft + PageComponent.thumbnailAreaWidth + PageComponent.pagePaddingRight;
			pageNameBG.Height = PageComponent.nameAreaHeight;

			// Shifting back by pagePaddingLeft lets the bar span the full card width, while the text
			// and icon keep the padded coordinates.
			Canvas.SetLeft(pageNameBG, -pagePaddingLeft);
			Canvas.SetTop(pageNameBG, 0);
			pageNameCanvas.Children.Add(pageNameBG);

			TextBlock textBlock = new TextBlock();
			// The 98-wide text box trims long names with an ellipsis. The tooltip set below
			// carries the full name.
			textBlock.Width = 98;
			textBlock.Height = 20;
			textBlock.Text = linkedPageData.GetPageName();
			
			textBlock.FontFamily = new System.Windows.Media.FontFamily("Tahoma");
			textBlock.TextAlignment = System.Windows.TextAlignment.Left;
			textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
			textBlock.FontSize = 16;
			textBlock.Foreground = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#ffffff"));
			Canvas.SetLeft(textBlock, 22);
			Canvas.SetTop(textBlock, 8);

			pageNameCanvas.Children.Add(textBlock);
			pageNameCanvas.ToolTip = textBlock.Text;

			Image image = new Image();
			
			UtilsFile.SetImageSource(image, UtilsFile.GetResourcesPath("Resources/Images/event_ic_group.png"));
			// The fold icon at x = 144 toggles the rows through ExpandImg_MouseDown.
			Canvas.SetLeft(image, 144);
			Canvas.SetTop(image, 8);
			image.Width = expandImgWidth;
			image.Height = expandImgWidth;
			image.MouseLeftButtonDown += new MouseButtonEventHandler(ExpandImg_MouseDown);
			pageNameCanvas.Children.Add(image);

			baseCanvas.Children.Add(pageNameCanvas);
		}
		
		public void RegisterAddPageComponentHandler(AddPageComponentHandler method)
		{
			// Removing before adding keeps a method from being subscribed twice when it is
			// registered more than once. The other Register methods below follow the same pattern.
			this.addPageComponentHandler -= method;
			this.addPageComponentHandler += method;
		}

		private ContextMenu CreateContextMenu()
		{
			ContextMenu cm = new ContextMenu();

			MenuItem addPage = new MenuItem();
			TextBlock addPageText = new TextBlock();
			addPageText.Text = Application.Current.FindResource("COM_MIV_SID_PAGEADD").ToString();
			addPageText.TextTrimming = TextTrimming.CharacterEllipsis;
			addPageText.ToolTip = addPageText.Text;
			addPage.Header = addPageText;
			
			cm.Items.Add(addPage);
			
			// The handler is called while the menu is being built, so it must be registered before
			// CreatePageCompContextMenu is called to affect the add-page item.
			if(addPageComponentHandler != null)
			{
				addPageComponentHandler(addPage);
			}
			
			MenuItem addElement = new MenuItem();
			TextBlock addElementText = new TextBlock();
			addElementText.Text = Application.Current.FindResource("MIA_SID_TRIGGERING_ADD_DESIGN_ELEMENT").ToString();
			addElementText.TextTrimming = TextTrimming.CharacterEllipsis;
			addElementText.ToolTip = addElementText.Text;
			addElement.Header = addElementText;
			cm.Items.Add(addElement);
			
			// Lists the page's elements that have no row yet, matched by name only. Two data
			// entries with the same name are both listed until a row with that name exists.
			foreach (ElementData ed in linkedPageData.GetElementDataList())
			{
				ElementComponent findElement = elementComponentList.Find((c) => c.GetElementName() == ed.GetElementName());
				if (findElement == null)
				{
					MenuItem element = new MenuItem();
					TextBlock elementName = new TextBlock();
					elementName.Width = 100;
					elementName.Height = 20;
					elementName.Text = ed.GetElementName();
					elementName.FontFamily = new System.Windows.Media.FontFamily("Tahoma");
					elementName.TextAlignment = System.Windows.TextAlignment.Left;
					elementName.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
					elementName.FontSize = 16;
					elementName.TextTrimming = TextTrimming.CharacterEllipsis;
					elementName.ToolTip = elementName.Text;

					element.Header = elementName;
					element.Click += new RoutedEventHandler(ElementOfMenuItem_Click);

					addElement.Items.Add(element);
				}
			}
						
			return cm;
		}

		private void ElementOfMenuItem_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			if(mi != null)
			{
                // The element is identified by the header TextBlock's text. Every ElementData with
                // that name gets a row, so duplicate names produce several rows in one click.
                string selectedEle = ((TextBlock)mi.Header).Text;
				foreach(ElementData ed in linkedPageData.GetElementDataList())
				{
					if(selectedEle != null && selectedEle == ed.GetElementName())
					{
						CreateElement(ed);
					}

				}
				baseCanvas.ContextMenu = CreateContextMenu();
			}
		}

		private void ExpandImg_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(bEnabled == false)
				return;

			Image image = sender as Image;

			if(image == null)
				return;
            
            // Toggles the folded state and swaps the icon between the group and ungroup images to
            // match.
            if (bExpandedEventBox)
			{
				bExpandedEventBox = false;
				UtilsFile.SetImageSource(image, UtilsFile.GetResourcesPath("Resources/Images/event_ic_group.png"));
			}
			else
			{
				bExpandedEventBox = true;
				UtilsFile.SetImageSource(image, UtilsFile.GetResourcesPath("Resources/Images/event_ic_ungroup.png"));
			}
			
            foreach (TriggerActionComponent tac in triggerActionCompList)
            {
				// Each trigger row receives the folded flag and 130 (padding + thumbnail), the top
				// of the name bar.
				tac.ShowHideAnimation(bExpandedEventBox, pagePaddingTop + thumbnailAreaHeight);
            }
			
			// Element tops are re-accumulated from 0 in list order, so heights of 40 and 60 give
			// offsets 0 and 40 below the trigger rows.
			double curElementTop = 0;

            for (int i = 0; i < elementComponentList.Count; i++)
			{
				ElementComponent ec = elementComponentList[i];

				ec.UpdateBaseCanvasTop(
					linkedPageData.GetTriggerActionDataList().Count,
					curElementTop);

                curElementTop += elementComponentList[i].GetElementHeight();

				ec.ShowHideAnimation(bExpandedEventBox, thumbnailAreaHeight);
			}

			double elementsHeight = GetElementsHeight();
			
			if(!bExpandedEventBox)
			{
				// Unfolded height includes the rows. For example, 2 triggers and 100 of elements
				// give 10+120+36+8+60+100+16 = 350.
				SetBackgroundHeight(pagePaddingTop + thumbnailAreaHeight + nameAreaHeight + nameAreaMarginBottom + triggerActionCompList.Count * triggerObjAreaHeight + elementsHeight + pagePaddingBottom);
			}
			else
			{
				// Folded height leaves the rows out: 10+120+36+8+16 = 190.
				SetBackgroundHeight(pagePaddingTop + thumbnailAreaHeight + nameAreaHeight + nameAreaMarginBottom + pagePaddingBottom);
			}
			
		}

		private void CreateTriggerObj()
		{
			for (int i = 0; i < linkedPageData.GetTriggerActionDataList().Count; ++i)
			{
				TriggerActionComponent tac = new TriggerActionComponent(linkedPageData.GetTriggerActionDataList()[i], pageColor);
				tac.SetBaseCanvasWidth(PageComponent.thumbnailAreaWidth);
				tac.SetBaseCanvasHeight(PageComponent.triggerObjAreaHeight);

				tac.xPos = PageComponent.pagePaddingLeft;
				// Row i is placed 174 + 30·i from the card top, directly under the name bar and
				// its margin. Row 0 is at 174 and row 2 at 234.
				tac.yPos = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight + PageComponent.nameAreaHeight
					+ PageComponent.nameAreaMarginBottom + PageComponent.triggerObjAreaHeight * i;

				tac.UpdateCanvasLeft();
				tac.UpdateBaseCanvasTop();
				// Deletions and edits raised by a row come back to DeleteTriggerObject and
				// EditTriggerObject on this card.
				tac.RegisterDeleteTriggerObjectHandler(DeleteTriggerObject);
				tac.RegisterEditTriggerObjectHandler(EditTriggerObject);
				triggerActionCompList.Add(tac);
				baseCanvas.Children.Add(tac.GetTriggerObject());

			}
		}

		/// <summary>
		/// Each new row is placed at the current total element height, so it stacks under the
		/// existing rows. It must be added to the list before AdjustBackgroundHeight for the card
		/// to grow by its height.
		/// </summary>
		public void CreateElement(ElementData ed)
		{
			if (ed == null)
				return;

			int triggerActionCount = linkedPageData.GetTriggerActionDataList().Count;

			ElementComponent ec = new ElementComponent(ed, baseCanvas, triggerActionCount, GetElementsHeight(), pageColor);
			ec.RegisterUpdateElementPositionHandler(UpdateElementsPosition);
			ec.RegisterUpdateMouseEnterElementComponentHandler(UpdateElementMouseEnter);
			ec.RegisterUpdateMouseLeaveElementComponentHandler(UpdateElementMouseLeave);
			elementComponentList.Add(ec);

			baseCanvas.Children.Add(ec.GetElementCanvas());
			AdjustBackgroundHeight();
		}

		/// <summary>
		/// Creates rows for all elements, or only those named eleName. Each row is offset by the
		/// current total element height, so rows stack. Unlike CreateElement, it does not resize
		/// the card, so a caller has to do that.
		/// </summary>
		private void CreateElements(string eleName = null)
		{
			foreach (ElementData ed in linkedPageData.GetElementDataList())
			{
				if (ed != null)
				{
					if (eleName != null && eleName != ed.GetElementName())
					{
						continue;
					}

					int triggerActionCount = linkedPageData.GetTriggerActionDataList().Count;

					ElementComponent ec = new ElementComponent(ed, baseCanvas, triggerActionCount, GetElementsHeight(), pageColor);
					ec.RegisterUpdateElementPositionHandler(UpdateElementsPosition);
					ec.RegisterUpdateMouseEnterElementComponentHandler(UpdateElementMouseEnter);
					ec.RegisterUpdateMouseLeaveElementComponentHandler(UpdateElementMouseLeave);
					elementComponentList.Add(ec);

					baseCanvas.Children.Add(ec.GetElementCanvas());
				}
			}
		}

		/// <summary>
		/// Restacks every element row in list order from offset 0 using current heights, then
		/// resizes the card by the same two formulas as the fold toggle. Both parameters are not
		/// read here.
		/// </summary>
		private void UpdateElementsPosition(ElementComponent srcEle, bool bShow)
		{
			double elementCanvasTop = 0;
            for (int i = 0; i < elementComponentList.Count; i++)
			{
				ElementComponent ec = elementComponentList[i];
			
				ec.UpdateBaseCanvasTop(linkedPageData.GetTriggerActionDataList().Count, elementCanvasTop);

				elementCanvasTop += elementComponentList[i].GetElementHeight();
			}

			double elementsHeight = GetElementsHeight();

			if (!bExpandedEventBox)
			{
				SetBackgroundHeight(
				pagePaddingTop + thumbnailAreaHeight + nameAreaHeight + nameAreaMarginBottom + triggerActionCompList.Count * triggerObjAreaHeight + elementsHeight + pagePaddingBottom);
			}
			else
			{
				SetBackgroundHeight(pagePaddingTop + thumbnailAreaHeight + nameAreaHeight + nameAreaMarginBottom + pagePaddingBottom);
			}
		}

		/// <summary>
		/// Hovering an element row keeps that row and its trigger rows at Normal. It dims every
		/// other element row with its trigger rows, and it dims all of this card's own trigger
		/// rows.
		/// </summary>
		private void UpdateElementMouseEnter(ElementComponent enteredEc)
		{
			if (elementComponentList != null)
			{
				foreach(ElementComponent ec in elementComponentList)
				{
					if (ec == enteredEc)
					{
						ec.SetElementStatusNormal();
						if (ec.GetTriggerActionCompList() != null)
						{
							foreach (TriggerActionComponent tac in ec.GetTriggerActionCompList())
							{
								tac.SetTriggerStatusNormal();
							}
						}
					}
					else
					{
						ec.SetElementStatusDim();
						if (ec.GetTriggerActionCompList() != null)
						{
							foreach (TriggerActionComponent tac in ec.GetTriggerActionCompList())
							{
								tac.SetTriggerStatusDim();
							}
						}
					}

				}
			}

			if (triggerActionCompList != null)
			{
				foreach (TriggerActionComponent tac in triggerActionCompList)
				{
					tac.SetTriggerStatusDim();
				}
			}
		}

		private void UpdateElementMouseLeave(ElementComponent leftEc)
		{
			// Leaving an element row returns all element rows, their trigger rows and this card's
			// trigger rows to Normal.
			foreach (ElementComponent ec in elementComponentList)
			{
				ec.SetElementStatusNormal();
				if (ec.GetTriggerActionCompList() != null)
				{
					foreach (TriggerActionComponent tac in ec.GetTriggerActionCompList())
					{
                        tac.SetTriggerStatusNormal();
					}
				}
				
			}
			
			if (triggerActionCompList != null)
			{
				foreach (TriggerActionComponent tac in triggerActionCompList)
				{
					tac.SetTriggerStatusNormal();
				}
			}

            // The card is then reported through the mouse-enter delegate, the same one
            // baseCanvas_MouseEnter uses, and set to Normal last.
            if (updateMouseEnterPageComponentHandler != null)
            {
                updateMouseEnterPageComponentHandler.Invoke(this);
            }
			SetPageComponentStatusNormal();
		}

		/// <summary>
		/// Sums the heights of the rows before ec in the list. With null, every row is summed. With
		/// heights 40, 60 and 30 and ec being the third row, the result is 100. An ec not in the
		/// list also gives the full total.
		/// </summary>
		private double GetElementsHeight(ElementComponent ec = null)
		{
			double height = 0;
			for (int i = 0; i < elementComponentList.Count; i++)
			{
				ElementComponent el = elementComponentList[i];
				if (el == ec)
				{
					return height;
				}

				height += el.GetElementHeight();
			}

			return height;
		}

		public void SetPageEditMode(TriggerActionComponent to)
		{
			// The page is marked edited on every call. The list is created only once: when the row
			// reports GetSaveEditMode() true and no edit list exists yet.
			bool isFirstEditTrigger = to.GetSaveEditMode();
			linkedPageData.SetbEdited(true);

			if (isFirstEditTrigger && triggerActionDataList_Edit == null)
			{
				triggerActionDataList_Edit = new List<TriggerActionData>();
				// The new list holds the same TriggerActionData objects, not copies. Row i is
				// relinked to entry i, so this assumes the row list and the data list have the
				// same length and order.
				for (int i = 0; i < linkedPageData.GetTriggerActionDataList().Count; ++i)
				{
					triggerActionDataList_Edit.Add(linkedPageData.GetTriggerActionDataList()[i]);
					triggerActionCompList[i].SetLinkedTriggerAction(triggerActionDataList_Edit[i]);
				}

				linkedPageData.SetTriggerActionDataList(triggerActionDataList_Edit);
			}
		}

		private void DeleteTriggerObject(TriggerActionComponent to)
		{
			if (to == null)
				return;

			// Called first so that the edit list exists and is the list the page holds before an
			// entry is removed from it.
			SetPageEditMode(to);
			
			TriggerActionData tad = to.GetLinkedTriggerAction();
			if(tad == null)
				return;
			
			// The data entry, the row visual and the row component are all removed, then the
			// remaining rows close the gap.
			triggerActionDataList_Edit.Remove(tad);
			baseCanvas.Children.Remove(to.GetTriggerObject());
			triggerActionCompList.Remove(to);
			UpdatePositionOfTriggerObjectList();

		}

		/// <summary>
		/// Editing only needs the page switched to its editable trigger list; the row changes its
		/// own data.
		/// </summary>
		private void EditTriggerObject(TriggerActionComponent to)
		{
			SetPageEditMode(to);
		}

						
		/// <summary>
		/// Passing true (edit mode elsewhere) disables this card and its rows, then dims it. If
		/// either row list is null, the method returns early and the card is not dimmed.
		/// </summary>
		public void SetEditMode(bool bEdit)
		{
			bEnabled = !bEdit;
			if(triggerActionCompList == null)
				return;

			foreach(TriggerActionComponent tc in triggerActionCompList)
			{
				tc.SetEditMode(bEdit);
			}

			if(elementComponentList == null)
				return;

			foreach(ElementComponent ec in elementComponentList)
			{
				ec.SetEditMode(bEdit);
			}

			SetPageComponentStatusDim();
		}
		
		/// <summary>
		/// Trigger rows are reindexed contiguously after a removal, so no gap is left. The card
		/// height follows the expand state.
		/// </summary>
		private void UpdatePositionOfTriggerObjectList()
		{
			for (int i = 0; i < triggerActionCompList.Count; ++i)
			{
				TriggerActionComponent tac = triggerActionCompList[i];

				tac.xPos = PageComponent.pagePaddingLeft;
				tac.yPos = PageComponent.pagePaddingTop + PageComponent.thumbnailAreaHeight + PageComponent.nameAreaHeight
					+ PageComponent.nameAreaMarginBottom + PageComponent.triggerObjAreaHeight * i;

				tac.UpdateCanvasLeft();
				tac.UpdateBaseCanvasTop();
			}

			// Elements are restacked and the card sized as after an element changes height.
			UpdateElementsPosition(null, bExpandedEventBox);
		}

		public List<TriggerActionComponent> GetTriggerObjectList()
		{
			return triggerActionCompList;
		}

		public List<ElementComponent> GetElementComponentList()
		{
			return elementComponentList;
		}

		public void RemoveTriggerObjectList(TriggerActionComponent tac)
		{
			// Unlike DeleteTriggerObject, this removes only the visual and the component. The
			// page's trigger data is left as it is.
			if (triggerActionCompList == null)
				return;

            if (triggerActionCompList.Contains(tac))
			{
                baseCanvas.Children.Remove(tac.GetTriggerObject());
				triggerActionCompList.Remove(tac);

				UpdatePositionOfTriggerObjectList();
			}
		}

		public Canvas GetBackgroundCanvas()
		{
			return baseCanvas;
		}

		public Rectangle GetPageNameBackground()
		{
			return pageNameBG;
		}

		public Canvas GetPageNameCanvas()
		{
			return pageNameCanvas;
		}

		public string GetLinkedCompName()
		{
			return linkedPageData.GetPageName();
		}
		
		public double GetBackgroundWidth()
		{
			return baseCanvas.Width;
		}

		public void SetBackgroundWidth(double w)
		{
			// All full-width parts follow the card width. The events panel stays inset, so 184
			// gives a 160-wide panel.
			baseCanvas.Width = w;
			baseCanvasBGTop.Width = w;
			baseCanvasBGCenter.Width = w;
			baseCanvasBGBottom.Width = w;
			pageNameBG.Width = w;
			eventsBGCanvas.Width = w - pagePaddingLeft - pagePaddingRight;
		}

		public double GetBackgroundHeight()
		{
			return baseCanvas.Height;
		}

		public void SetBackgroundHeight(double h)
		{
			baseCanvas.Height = h;
			// The centre piece takes whatever the fixed top (174) and bottom (16) pieces leave.
			// For h = 258, the centre is 68 high and the bottom moves to 242. The smallest height
			// set in this class, 190 for a folded card, gives a centre of 0.
			baseCanvasBGCenter.Height = h - (baseCanvasBGTop.Height + baseCanvasBGBottom.Height);

			Canvas.SetTop(baseCanvasBGBottom, Canvas.GetTop(baseCanvasBGCenter) + baseCanvasBGCenter.Height);

			// For h = 258 the events panel is 232 high.
			eventsBGCanvas.Height = h - pagePaddingTop - pagePaddingBottom;

		}

		public double GetBackgroundLeft()
		{
			return Canvas.GetLeft(baseCanvas);
		}

		public void SetMainCanvasWidthAndHeight(double w, double h)
		{
			// Bounds used to clamp the card position. Until this is called, both are 0 and every
			// position clamps to 0.
			mainCanvasWidth = w;
			mainCanvasHeight = h;
		}
		public void SetBackgroundLeft(double l)
		{
			if(Double.IsNaN(baseCanvas.Width) == false)
			{
				// The right edge is clamped first, then the left. With a main width of 1000 and a
				// card width of 184, l = 900 becomes 816. If the card is wider than the main
				// canvas, the final check puts it at 0.
				if (l + baseCanvas.Width > mainCanvasWidth)
				{
					l = mainCanvasWidth - baseCanvas.Width;
				}
			}
			else
			{
				l = 0.0f;
				UserLog.GetInstance().ErrorLog("PageComponent - SetBackgroundLeft() : Width of baseCanvas is NaN ! ");
			}


			if (l < 0)
			{
				l = 0;
			}

			Canvas.SetLeft(baseCanvas, l);
		}


		public double GetBackgroundTop()
		{
			return Canvas.GetTop(baseCanvas);
		}
		public void SetBackgroundTop(double t)
		{
			// Same clamping vertically: with a main height of 600 and a card height of 258, t =
			// 500 becomes 342. A NaN height forces 0 and logs an error.
			if(Double.IsNaN(baseCanvas.Height) == false)
			{
				if (t + baseCanvas.Height > mainCanvasHeight)
				{
					t = mainCanvasHeight - baseCanvas.Height;
				}
			}
			else
			{
				t = 0.0f;
				UserLog.GetInstance().ErrorLog("PageComponent - SetBackgroundTop() : Height of baseCanvas is NaN ! ");
			}
			
			if (t < 0)
			{
				t = 0;
			}

			Canvas.SetTop(baseCanvas, t);
		}

		public delegate void UpdateMouseLeavePageComponentHandler();
		private UpdateMouseLeavePageComponentHandler updateMouseLeavePageComponentHandler;
		public void RegisterUpdateMouseLeavePageComponentHandler(UpdateMouseLeavePageComponentHandler method)
		{
			this.updateMouseLeavePageComponentHandler -= method;
			this.updateMouseLeavePageComponentHandler += method;
		}
		private void baseCanvas_MouseLeave(object sender, MouseEventArgs e)
		{
			if(bEnabled == false)
				return;

			// Marked handled and reported only while the card is enabled.
			e.Handled = true;
			if (updateMouseLeavePageComponentHandler != null)
			{
				updateMouseLeavePageComponentHandler();
			}
		}

		public delegate void UpdateMouseEnterPageComponentHandler(PageComponent pc);
		private UpdateMouseEnterPageComponentHandler updateMouseEnterPageComponentHandler;
		public void RegisterUpdateMouseEnterPageComponentHandler(UpdateMouseEnterPageComponentHandler method)
		{
			this.updateMouseEnterPageComponentHandler -= method;
			this.updateMouseEnterPageComponentHandler += method;
		}
		private void baseCanvas_MouseEnter(object sender, MouseEventArgs e)
		{
			if(bEnabled == false)
				return;

			// The card is reported to the owner first, and Normal is then applied, so Normal is
			// the last status this event sets on the card.
			baseCanvas.Cursor = Cursors.Arrow;
			
			if (updateMouseEnterPageComponentHandler != null)
			{
				updateMouseEnterPageComponentHandler(this);
			}
			SetPageComponentStatusNormal();
		}
				
		/// <summary>
		/// Invoked from thumbnail mouse up, and only when the press did not turn into a drag.
		/// </summary>
		public delegate void UpdateSelectedPageComponentHandler(PageComponent cb);
		private UpdateSelectedPageComponentHandler updateSelectedPageComponentHandler;
		public void RegisterUpdateSelectedPageComponentHandler(UpdateSelectedPageComponentHandler method)
		{
			this.updateSelectedPageComponentHandler -= method;
			this.updateSelectedPageComponentHandler += method;
		}

		public delegate void UpdateCubicCurveHandler();
		/// <summary>
		/// Invoked after every drag step, once the card has been moved to its new clamped position.
		/// </summary>
		private UpdateCubicCurveHandler updateCubicCurveHandler;
		public void RegisterUpdateCubicCurveHandler(UpdateCubicCurveHandler method)
		{
			this.updateCubicCurveHandler -= method;
			this.updateCubicCurveHandler += method;
		}

		private void Thumbnail_Canvas_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if(bEnabled == false)
				return;

			Canvas canvas = sender as Canvas;
			if (canvas == null)
				return;

			// Ends the capture taken on mouse down, so move events from other presses are no
			// longer routed here.
			canvas.ReleaseMouseCapture();

			autoUpdate = true;

			if(updateSelectedPageComponentHandler != null && bClick)
			{
				updateSelectedPageComponentHandler(this);
			}
		}

		private void Thumbnail_Canvas_MouseMove(object sender, MouseEventArgs e)
		{
			if(bEnabled == false)
				return;

			// Moves are handled only while some element holds the mouse capture, which mouse down
			// takes on the thumbnail canvas.
			if(Mouse.Captured == null)
				return;

			if (e.LeftButton == MouseButtonState.Pressed)
			{
				Canvas parentCanvas = baseCanvas.Parent as Canvas;
				
				// The delta is taken in the parent canvas's coordinates, so moving the card does
				// not shift the reference. With start (100,50) and a current position of (103,50),
				// the diff is (3,0), the card moves 3 right, and the press stops counting as a
				// click.
				diff.X = e.GetPosition(parentCanvas).X - start_Pos.X;
				diff.Y = e.GetPosition(parentCanvas).Y - start_Pos.Y;
				
				if(Math.Abs(diff.X) > 0.5 || Math.Abs(diff.Y) > 0.5)
				{
					bClick = false;
				}

				// The reference is reset every step, so each diff is incremental rather than
				// measured from the original press.
				start_Pos = e.GetPosition(parentCanvas);


				current.X = GetBackgroundLeft();
				current.Y = GetBackgroundTop();

				SetBackgroundLeft(current.X + diff.X);
				SetBackgroundTop(current.Y + diff.Y);
				
				if(updateCubicCurveHandler != null)
				{
					updateCubicCurveHandler();
				}
			}
		}
		/// <summary>
		/// Drag state shared by the thumbnail handlers: the last pointer position, the last delta
		/// and the card position read before applying it.
		/// </summary>
		private Point diff;
		private Point current;
		/// <summary>
		/// Bounds for SetBackgroundLeft and SetBackgroundTop, set through
		/// SetMainCanvasWidthAndHeight.
		/// </summary>
		private double mainCanvasWidth;
		private double mainCanvasHeight;
		private Point start_Pos;
		private void Thumbnail_Canvas_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(bEnabled == false)
				return;

			// Handling the event here keeps the press from bubbling further. The start position is
			// recorded in the parent's coordinates to match MouseMove.
			e.Handled = true;
			autoUpdate = false;

			bClick = true;

			Canvas parentCanvas = baseCanvas.Parent as Canvas;
			start_Pos = e.GetPosition(parentCanvas);

			Canvas canvas = sender as Canvas;
			if (canvas == null)
				return;

			// Capturing keeps move and up events coming to the thumbnail even when a fast drag
			// leaves its bounds.
			canvas.CaptureMouse();
		}
				
	}
}
