using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TriggerActionsViewer.Communication;
using TriggerActionsViewer.Draw;

namespace TriggerActionsViewer
{
    /// <summary>
    /// Joins the toolbar, the zoomed page canvas, the drawing manager and the window messages to
    /// the player preview and the authoring program.
    /// </summary>
    public partial class MainWindow : Window
    {
        private WMCommunication wmCommunication;
        private DrawingManager drawingManager;
        /// <summary>
        /// The close prompt while it is shown, otherwise null.
        /// </summary>
        private CustomMessageBox closeMessageBox = null;
        private bool bCloseConfirmed = false;

        public MainWindow()
        {
            InitializeComponent();

            wmCommunication = new WMCommunication();
            // The canvas size is set in the XAML, before the pages are created and laid out.
            drawingManager = new DrawingManager(mainCanvas);
            drawingManager.SendMessageToPlayer += wmCommunication.CreateCopyDataStructAndSendMsgToPlayer;
            // Null when no content file was loaded; building it also builds each page's own menu.
            mainCanvas.ContextMenu = drawingManager.CreateContextMenu();

            mainToolBar.ZoomValueChangedHandle += MainToolBar_ZoomValueChanged;
            mainToolBar.PlayerPreviewOn += MainToolBar_PlayerPreviewOn;
            mainToolBar.AutoArrange += MainToolBar_AutoArrange;
            mainToolBar.FitToScreen += MainToolBar_FitToScreen;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            mainToolBar.SetZoomValueByFitToScreen();
        }

        private void MainToolBar_ZoomValueChanged(double z)
        {
            mainCanvasScale.ScaleX = z;
            mainCanvasScale.ScaleY = z;
            drawingManager.SetZoomValue(z);
            // The menu opens in its own popup, outside the zoomed canvas, so it is scaled here.
            if (mainCanvas.ContextMenu != null)
            {
                mainCanvas.ContextMenu.LayoutTransform = new ScaleTransform(z, z);
            }
        }

        private void MainToolBar_PlayerPreviewOn()
        {
            if (drawingManager.pageCompMgr == null)
            {
                return;
            }
            wmCommunication.PostOpenMessageByBroadCast(drawingManager.pageCompMgr.GetSelectedPageIndex());
        }

        private void MainToolBar_AutoArrange()
        {
            if (drawingManager.pageCompMgr == null)
            {
                return;
            }
            drawingManager.UpdateLines();
        }

        /// <summary>
        /// The zoom at which the page cards, with the same margin on the far side as on the near
        /// side, fill the visible area. With no cards the zoom stays as it is.
        /// </summary>
        private double MainToolBar_FitToScreen()
        {
            if (drawingManager.pageCompMgr == null || drawingManager.pageCompMgr.GetPageCompList().Count == 0)
            {
                return mainCanvasScale.ScaleX;
            }
            Point minPos = drawingManager.GetMinPosOfPageComponents();
            Point maxPos = drawingManager.GetMaxPosOfPageComponents();
            return Math.Min(mainScrollViewer.ViewportWidth / (maxPos.X + minPos.X), mainScrollViewer.ViewportHeight / (maxPos.Y + minPos.Y));
        }

        private void MainScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            mainToolBar.ZoomInAndOutWithMouseWheel(e);
            // With Ctrl the wheel zooms, so the view does not scroll as well.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// With unsent edits the window stays open and asks first; the answer arrives in
        /// CloseMessageBox_SendMessageToMainWindow.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!bCloseConfirmed && drawingManager.CheckEditingTriggerActionEvent())
            {
                e.Cancel = true;
                if (closeMessageBox == null)
                {
                    closeMessageBox = new CustomMessageBox(null,
                        Application.Current.FindResource("MIA_SID_TOOLBAR_EDIT_EVENT").ToString(),
                        Application.Current.FindResource("COM_SID_SAVE_CHANGES_Q").ToString());
                    closeMessageBox.SendMessageToMainWindow += CloseMessageBox_SendMessageToMainWindow;
                    Grid.SetRow(closeMessageBox, 1);
                    mainGrid.Children.Add(closeMessageBox);
                    mainToolBar.SetEnableMouseEvent(false);
                }
                return;
            }
            wmCommunication.PostCloseMessageByBroadCast(0);
        }

        /// <summary>
        /// 1 sends the edit records to the authoring program and closes, 0 closes without sending,
        /// 2 removes the prompt and keeps the window open.
        /// </summary>
        private void CloseMessageBox_SendMessageToMainWindow(int i)
        {
            if (i == 2)
            {
                mainGrid.Children.Remove(closeMessageBox);
                closeMessageBox = null;
                mainToolBar.SetEnableMouseEvent(true);
                return;
            }
            if (i == 1)
            {
                wmCommunication.CreateCopyDataStructAndSendMsgToAuthor(drawingManager.CreateEditDataList());
            }
            bCloseConfirmed = true;
            Close();
        }
    }
}
