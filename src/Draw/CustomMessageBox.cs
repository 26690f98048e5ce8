/*
 * Builds a fixed 200 by 120 white confirmation box on a Canvas, with an optional icon, a title, a
 * close button, a message line and Yes and No buttons, each placed at absolute Canvas coordinates.
 * The constructor adds the border first and then calls each Set method once, so the later children
 * are drawn over the border. A click is reported through the SendMessageToMainWindow event as an
 * integer: 1 for Yes, 0 for No and 2 for the close button. A subscriber must be attached before
 * any button is clicked, because the private delegate is invoked without a null check.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TriggerActionsViewer.Utils;

namespace TriggerActionsViewer.Draw
{
    /// <summary>
    /// Derives from Canvas so every child can be positioned with Canvas.SetLeft and Canvas.SetTop
    /// instead of layout panels.
    /// </summary>
    public class CustomMessageBox : Canvas
    {
        Border border = new Border();
        Image iconImage = new Image();
        TextBlock titleTextBlock = new TextBlock();
        Button closeButtonImage = new Button();
        TextBlock msgText = new TextBlock();
        Button yesButtonImage = new Button();
        Button noButtonImage = new Button();

        /// <summary>
        /// Receives the result code of the clicked button; the click handlers below define the
        /// values.
        /// </summary>
        public delegate void SendMessageToMainWindowHandler(int i);
        /// <summary>
        /// Backing delegate of the SendMessageToMainWindow event; the click handlers call it
        /// directly.
        /// </summary>
        private SendMessageToMainWindowHandler SendMessageToMainWindowHandle;

        public event SendMessageToMainWindowHandler SendMessageToMainWindow
        {
            add
            {
                SendMessageToMainWindowHandle += value;
            }
            remove
            {
                SendMessageToMainWindowHandle -= value;
            }
        }

        /// <summary>
        /// path may be null to leave out the icon; title and msg are shown as given.
        /// </summary>
        public CustomMessageBox(string path, string title, string msg)
        {
            this.Width = 200;
            this.Height = 120;
            this.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            this.Cursor = Cursors.Arrow;
            // The border has the same size as the canvas, so its 1-pixel black line frames the
            // whole box.
            border.Width = 200;
            border.Height = 120;
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.Black;
            Children.Add(border);
            SetIconImage(path);
            SetTitle(title);
            SetCloseButtonImage();
            SetMSGText(msg);
            SetYesButtonImage();
            SetNoButtonImage();
        }

        private void SetIconImage(String path)
        {
            // With a null path nothing is added, but the title still starts at x = 30, so the
            // 30-pixel icon slot stays blank.
            if (path != null)
            {
                iconImage.Width = 30;
                iconImage.Height = 30;
                UtilsFile.SetImageSource(iconImage, UtilsFile.GetResourcesPath(path, null));
                iconImage.Stretch = System.Windows.Media.Stretch.Fill;
                Canvas.SetLeft(iconImage, 0);
                Canvas.SetTop(iconImage, 0);
                // The Contains check keeps the element from being added twice if this method runs
                // again, since WPF throws when an element that already has a parent is added a
                // second time.
                if (Children.Contains(iconImage) == false)
                {
                    Children.Add(iconImage);
                }
            }
        }

        private void SetTitle(String t)
        {
            // Being 140 wide and starting at x = 30, the title ends at x = 170, where the close
            // button begins.
            titleTextBlock.Width = 140;
            titleTextBlock.Height = 30;
            titleTextBlock.FontSize = 20;
            titleTextBlock.FontFamily = new FontFamily("Tahoma");
            titleTextBlock.TextAlignment = TextAlignment.Left;
            titleTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            Canvas.SetLeft(titleTextBlock, 30.0);
            Canvas.SetTop(titleTextBlock, 0.0);
            titleTextBlock.Text = t;
            if (Children.Contains(titleTextBlock) == false)
            {
                Children.Add(titleTextBlock);
            }
        }

        private void SetCloseButtonImage()
        {
            closeButtonImage.Width = 20;
            closeButtonImage.Height = 20;
            closeButtonImage.BorderThickness = new Thickness(0);
            closeButtonImage.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            closeButtonImage.Content = "X";
            // Its 20-pixel width puts the right edge at x = 190, which is 10 pixels inside the
            // 200-wide box.
            Canvas.SetLeft(closeButtonImage, 170);
            Canvas.SetTop(closeButtonImage, 5.0);
            closeButtonImage.Click += CloseButtonImage_Click;

            if (Children.Contains(closeButtonImage) == false)
            {
                Children.Add(closeButtonImage);
            }

        }

        // 익명 메서드로도 가능이지만,  병합 환경에서 코드 자동 정리에 의해서 추가한 메서드가 사라질 수 있기 때문에 함수로  따로 만들어서 
        // 이벤트들을 처리 
        private void CloseButtonImage_Click(object sender, RoutedEventArgs e)
        {
            // Code 2 tells the listener that the box was closed without choosing Yes or No.
            SendMessageToMainWindowHandle(2);
        }
        private void SetMSGText(String t)
        {
            // The message spans the full 200-pixel width at y = 50 with centred text, below the
            // 30-pixel title row.
            msgText.Width = 200;
            msgText.Height = 50;
            msgText.FontFamily = new FontFamily("Tahoma");
            msgText.TextAlignment = TextAlignment.Center;
            msgText.HorizontalAlignment = HorizontalAlignment.Center;
            Canvas.SetLeft(msgText, 0);
            Canvas.SetTop(msgText, 50.0);
            msgText.Text = t;
            if (Children.Contains(msgText) == false)
            {
                Children.Add(msgText);
            }
        }

        private void SetYesButtonImage()
        {
            yesButtonImage.Width = 75;
            yesButtonImage.Height = 22;
            // Yes spans x = 20 to 95 and No spans x = 105 to 180, which leaves 20 pixels at each
            // side and a 10-pixel gap between the buttons.
            Canvas.SetLeft(yesButtonImage, 20);
            Canvas.SetTop(yesButtonImage, 90);
            // FindResource throws when the application resources lack this key, so IDS_BTN_YES and
            // IDS_BTN_NO must both be defined.
            yesButtonImage.Content = Application.Current.FindResource("IDS_BTN_YES").ToString();
            if (Children.Contains(yesButtonImage) == false)
            {
                Children.Add(yesButtonImage);
            }
            yesButtonImage.Click += YesButtonImage_Click;

        }

        private void YesButtonImage_Click(object sender, RoutedEventArgs e)
        {
            SendMessageToMainWindowHandle(1);
        }

        private void SetNoButtonImage()
        {
            noButtonImage.Width = 75;
            noButtonImage.Height = 22;
            Canvas.SetLeft(noButtonImage, 105);
            Canvas.SetTop(noButtonImage, 90);
            noButtonImage.Content = Application.Current.FindResource("IDS_BTN_NO").ToString();
            if (Children.Contains(noButtonImage) == false)
            {
                Children.Add(noButtonImage);
            }
            noButtonImage.Click += NoButtonImage_Click;

        }

        private void NoButtonImage_Click(object sender, RoutedEventArgs e)
        {
            SendMessageToMainWindowHandle(0);
        }
    }
}
