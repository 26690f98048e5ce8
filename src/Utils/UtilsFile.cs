/*
 * Builds WPF image sources from a path or URI, and turns a path inside an assembly into a pack
 * URI.
 */
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace TriggerActionsViewer.Utils
{
    class UtilsFile
    {
        public static BitmapImage CreateBitmapImageFromPath(string path)
        {
            BitmapImage newImage = new BitmapImage();
            newImage.BeginInit();
            newImage.UriSource = new System.Uri(path, System.UriKind.RelativeOrAbsolute);
            // OnLoad reads the whole image during EndInit, so the file is not held open
            // afterwards. IgnoreImageCache makes a path loaded before be read again, so a changed
            // file shows its new content.
            newImage.CacheOption = BitmapCacheOption.OnLoad;
            newImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            newImage.EndInit();

            return newImage;
        }

        public static void SetImageSource(Image img, string path)
        {
            BitmapImage newImage = new BitmapImage();
            newImage.BeginInit();
            newImage.UriSource = new System.Uri(path, System.UriKind.RelativeOrAbsolute);
            newImage.CacheOption = BitmapCacheOption.OnLoad;
            newImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            newImage.EndInit();

            img.Source = newImage;
        }

        public static string GetResourcesPath(string pathInApplication, Assembly assembly = null)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }

            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }

            return @"pack://application:,,,/" + assembly.GetName().Name + @";component/" + pathInApplication;
        }
    }
}
