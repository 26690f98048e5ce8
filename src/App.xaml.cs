/*
 * Sets up two application-wide choices at start-up: the page index requested on the command line
 * and the language of the UI strings. Application_Startup stores the first argument in
 * Application.Current.Properties["SelectedPageIndex"] when it parses as an integer, and -1
 * otherwise. It then reads Locale and SubLocale from a registry key under HKEY_CLASSES_ROOT.
 * SetLanguageDictionary maps that pair to one string-resource XAML file and merges it into the
 * application's resources, and each decision is written to the user log.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using TriggerActionsViewer.Utils;

namespace TriggerActionsViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Only the first command-line argument is read; any further ones are ignored.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // -1 stays in place when no argument is passed.
            Application.Current.Properties["SelectedPageIndex"] = -1;
            if (e.Args.Count() > 0)
            {
                int selectedPageIndex = 0;
                // TryParse accepts a sign and surrounding white space, so "3" stores 3 and "-2"
                // stores -2, while "abc" or "2.5" store -1 and log an error.
                if (Int32.TryParse(e.Args[0], out selectedPageIndex))
                {
                    Application.Current.Properties["SelectedPageIndex"] = selectedPageIndex;
                    UserLog.GetInstance().InfLog("Received_MSG_SelectedPageIndex : " + selectedPageIndex);
                }
                else
                {
                    Application.Current.Properties["SelectedPageIndex"] = -1;
                    UserLog.GetInstance().ErrorLog("Received_MSG_SelectedPageIndex : Failed");
                }
            }

            /* Read Language Info */

            string subKey = "Software\\MagicInfo-i\\MagicInfo-i Premium Author";
            // Both stay 0 when the key or a value is missing; (0, 0) matches no branch in
            // SetLanguageDictionary and so loads the US English default.
            int locale = 0;
            int subLocale = 0;
            // OpenSubKey opens the key read-only and returns null when it does not exist; the
            // using block releases the handle after both reads.
            using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey(subKey))
            {
                if (rk != null)
                {
                    // Convert.ToInt32 maps a missing value (null) to 0; a string value that is not
                    // a number throws FormatException.
                    locale = Convert.ToInt32(rk.GetValue("Locale"));
                    subLocale = Convert.ToInt32(rk.GetValue("SubLocale"));
                }
            }


            SetLanguageDictionary(locale, subLocale);

        }

        /// <summary>
        /// Chooses by exact match on both numbers, in the listed order, and any unmatched pair such
        /// as (17, 2) falls through to the US English file. The dictionary is appended to
        /// MergedDictionaries, and WPF looks keys up from the last merged dictionary first, so its
        /// strings override same-named keys in dictionaries merged earlier.
        /// </summary>
        private void SetLanguageDictionary(int locale, int subLocale)
        {
            // Setting Source loads the XAML at that URI right away, so a resource absent from the
            // assembly throws in the branch that names it.
            ResourceDictionary dict = new ResourceDictionary();

            /* MagicInfo-i Premium Std. */

            /* JPN */
            if (locale == 17 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Jpn.xaml"), System.UriKind.RelativeOrAbsolute);
                // Each branch logs the raw pair and the label it chose, which is how an unexpected
                // registry value shows up in the log.
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: JPN");
            }
            /* CHI */
            else if (locale == 4 && subLocale == 2)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Chi.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: CHI");
            }
            /* KOR */
            else if (locale == 18 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Kor.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: KOR");
            }
            /* RUS */
            else if (locale == 25 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Rus.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: RUS");
            }
            /* DEU */
            else if (locale == 7 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Deu.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: DEU");
            }
            /* US */
            else if (locale == 9 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.EngUS.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: US");
            }
            /* SPA */
            else if (locale == 10 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Spa.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: SPA");
            }
            /* FRA */
            else if (locale == 12 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Fra.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: FRA");
            }
            /* ITA */
            else if (locale == 16 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Ita.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: ITA");
            }
            /* SWE */
            else if (locale == 29 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Swe.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: SWE");
            }
            /* POR */
            else if (locale == 22 && subLocale == 2)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Por.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: POR");
            }
            /* TUR */
            else if (locale == 31 && subLocale == 1)
            {
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Tur.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: TUR");
            }
            /* TPE HG */
            else if (locale == 4 && subLocale == 1)
            {
                // Locale 4 selects this file with subLocale 1 and the CHI file with 2, so here the
                // second number alone decides.
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.Tpe.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: TPE");
            }
            /* DEFAULT US */
            else
            {
                // An absent key, giving (0, 0), lands here and is logged as DEFAULT, though it
                // loads the same file as the (9, 1) branch.
                dict.Source = new Uri(UtilsFile.GetResourcesPath(@"Resources/Languages/StringResources.EngUS.xaml"), System.UriKind.RelativeOrAbsolute);
                UserLog.GetInstance().InfLog($"Read_MSG_Locale : {locale}, Read_MSG_SubLocale :{subLocale}:: DEFAULT");
            }

            /* Add Current Language Dictionary to Merge Dictionaries */
            this.Resources.MergedDictionaries.Add(dict);
        }
    }
}
