/*
 * Holds the application-wide state for building a portable install on a USB drive, along with the
 * calls that fill that state. A licence key goes through IsValidLicenceKey, which queries the key
 * server once per entry of ProductNames until one accepts it. It then sets ProductCodename,
 * ProductDisplayName and ProductOperatingSystem, and GetDownloadLink uses ProductCodename to pick
 * an entry from a remote XML list. The path properties derive every install location from
 * USBDriveRootPath plus those product fields, so their results depend on a key having been
 * validated first. Unhandled dispatcher exceptions are logged with their whole inner-exception
 * chain and marked handled, so WPF does not shut the application down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using USBCreator.Helpers;
using USBCreator.Models;
using OperatingSystem = USBCreator.Helpers.OperatingSystem;

namespace USBCreator
{
    public partial class App : Application
    {
        public App()
        {
            // Subscribing in the constructor covers exceptions raised on the UI thread from
            // startup onwards; exceptions thrown on other threads do not reach this event.
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logging.Log("OnDispatcherUnhandledException Exception:\n" + ToFullDisplayString(e.Exception));
            // Setting Handled stops WPF from terminating the process, so the error ends up only in
            // the log.
            e.Handled = true;
        }

        /// <summary>
        /// Handles an exception the same way as the constructor-wired handler, with its own log
        /// prefix so the two sources can be told apart in the log.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logging.Log("Application_DispatcherUnhandledException Exception:\n" + ToFullDisplayString(e.Exception));
            e.Handled = true;
        }

        /// <summary>
        /// Walks the InnerException chain lazily from the first inner exception down to the
        /// deepest. The exception passed in is not itself yielded, and one without an inner
        /// exception yields nothing.
        /// </summary>
        private static IEnumerable<Exception> GetNestedExceptionList(Exception exception)
        {
            Exception inner = exception.InnerException;
            while (inner != null)
            {
                yield return inner;
                inner = inner.InnerException;
            }
        }

        /// <summary>
        /// Builds one log text: the outer exception's block, a line break, then each inner
        /// exception between start and end markers. For an exception wrapping A, which wraps B, the
        /// result holds three detail blocks in the order outer, A, B.
        /// </summary>
        private static string ToFullDisplayString(Exception ex)
        {
            var builder = new StringBuilder();
            WriteExceptionDetail(builder, ex);
            builder.Append(Environment.NewLine);
            foreach (Exception inner in GetNestedExceptionList(ex))
            {
                builder.AppendFormat("Inner Exception Start {0}", Environment.NewLine);
                WriteExceptionDetail(builder, inner);
                builder.AppendFormat("Inner Exception End {0}{0}", Environment.NewLine);
            }
            return builder.ToString();
        }

        /// <summary>
        /// AppendFormat renders null arguments as empty text, so a missing HelpLink, Source or
        /// stack trace leaves its label with nothing after it rather than failing.
        /// </summary>
        private static void WriteExceptionDetail(StringBuilder builder, Exception ex)
        {
            builder.AppendFormat("Message: {0}{1}", ex.Message, Environment.NewLine);
            builder.AppendFormat(" ", Environment.NewLine);
            builder.AppendFormat("Type: {0}{1}", ex.GetType(), Environment.NewLine);
            builder.AppendFormat("HelpLink: {0}{1}", ex.HelpLink, Environment.NewLine);
            builder.AppendFormat("Source: {0}{1}", ex.Source, Environment.NewLine);
            builder.AppendFormat("TargetSite: {0}{1}", ex.TargetSite, Environment.NewLine);
            builder.AppendFormat("Data: {0}", Environment.NewLine);
            // Data entries are written with a tab before each and no line break between them, so
            // several entries share one line.
            foreach (DictionaryEntry entry in ex.Data)
            {
                builder.AppendFormat("\t{0} : {1}", entry.Key, entry.Value);
            }
            builder.AppendFormat("StackTrace: {0}{1}\n", ex.StackTrace, Environment.NewLine);
        }

        /// <summary>
        /// Tried in this order by IsValidLicenceKey; the first name whose server response has no
        /// notValid element decides the product, so earlier entries take precedence.
        /// </summary>
        public static string[] ProductNames = new[]
        {
            "TalsatecRead",
            "TalsatecRead Pro 7",
            "TalsatecRead Plus 7",
            "TalsatecRead Standard 7",
            "TalsatecRead SE 7",
            "WordRead Plus 7",
            "TalsatecView",
            "ScreenRuler"
        };

        /// <summary>
        /// Upper-case product code taken from the server's productName and normalised in
        /// IsValidLicenceKey, then compared with the constants below. It is cleared at the start of
        /// each validation.
        /// </summary>
        public static string ProductCodename = "";

        /// <summary>
        /// Each code here is matched exactly against the normalised ProductCodename and maps to one
        /// display name and one operating system in IsValidLicenceKey.
        /// </summary>
        public const string CLAROREAD_SE_USB = "CLAROREAD SE";
        public const string CLAROREAD_STANDARD_USB = "CLAROREAD STANDARD";
        public const string CLAROREAD_PLUS_USB = "CLAROREAD PLUS";
        public const string CLAROREAD_PRO_USB = "CLAROREAD PRO";
        public const string CLAROREAD_10_USB = "CLAROREAD";
        public const string CLAROREAD_SE_MAC_USB = "CLAROREAD SE FOR MAC";
        public const string CLAROREAD_STANDARD_MAC_USB = "CLAROREAD STANDARD FOR MAC";
        public const string CLAROREAD_PLUS_MAC_USB = "CLAROREAD PLUS FOR MAC";
        public const string SCREENRULER_USB = "SCREENRULER";
        public const string CLAROVIEW_USB = "CLAROVIEW";
        public const string WORDREAD_USB = "WORDREAD PLUS";

        /// <summary>
        /// Application-level taskbar progress state, starting in the Normal state with a value of
        /// zero.
        /// </summary>
        public static System.Windows.Shell.TaskbarItemProgressState ProgressState =
            System.Windows.Shell.TaskbarItemProgressState.Normal;
        public static double ProgressValue = 0.0;

        public static string UserSelectedLanguageCode = "en-GB";

        // Talsatec's list of languages
        public static readonly string[] TALSATEC_LANGUAGE_NAMES = new string[]
        {
            "ca-ES",
            "cs-CZ",
            "da-DK",
            "nl-BE",
            "nl-NL",
            "en-GB",
            "en-US",
            "fi-FI",
            "fr-CA",
            "fr-FR",
            "de-DE",
            "it-IT",
            "nn-NO",
            "pl-PL",
            "pt-PT",
            "es-MX",
            "es-ES",
            "sv-SE",
        };

        public static XmlDocument LinksDoc;

        /// <summary>
        /// 2000000000 bytes is 2 GB in decimal units, which is about 1.86 GiB.
        /// </summary>
        public const int MINIMUM_USB_FREE_SPACE = 2000000000; // Pretty sure it's not calculated as accurately as this number implies

        /// <summary>
        /// Empty by default; Path.Combine with an empty root returns the second part unchanged, so
        /// InstallPath is then a relative folder name.
        /// </summary>
        public static string USBDriveRootPath { get; set; } = "";

        static string productDisplayName;
        /// <summary>
        /// Every occurrence of " Standard" is removed on read, so the value read back can differ
        /// from the value assigned.
        /// </summary>
        public static string ProductDisplayName
        {
            get
            {
                return productDisplayName.Replace(" Standard", "");
            }
            set => productDisplayName = value;
        }

        public static OperatingSystem ProductOperatingSystem { get; set; }
        public static Version ProductVersion { get; set; }

        public static InstallState? InstallState { get; set; }

        public static LicenceKeyState? LicenceKeyState { get; set; }

        public static string LicenceKey = "";

        public static List<USBCreator.Models.Voice> Voices;

        /// <summary>
        /// Fixed folder directly under the drive root that holds every product's files,
        /// installed.xml and, on macOS, the voices.
        /// </summary>
        public static string InstallPath
        {
            get
            {
                return Path.Combine(USBDriveRootPath, "TalsatecRead Files");
            }
        }

        /// <summary>
        /// On macOS, voices sit beside the app bundle in InstallPath. For any other platform value,
        /// they go inside the product's own install folder.
        /// </summary>
        public static string VoiceInstallPath
        {
            get
            {
                if (ProductOperatingSystem == OperatingSystem.MacOS)
                    return InstallPath;

                return ProductInstallLocation;
            }
        }

        /// <summary>
        /// The subfolder name depends on the platform: Voices on macOS, speech otherwise.
        /// </summary>
        public static string VoiceInstallFolder
        {
            get
            {
                if (ProductOperatingSystem == OperatingSystem.MacOS)
                    return Path.Combine(VoiceInstallPath, "Voices");

                return Path.Combine(VoiceInstallPath, "speech");
            }
        }

        /// <summary>
        /// Strips edition and platform suffixes from the display name. For example, "Name Plus for
        /// Mac" becomes "Name Plus", and "Name for Mac" becomes "Name".
        /// </summary>
        public static string ProductFolderName
        {
            get { return ProductDisplayName.Replace(" Standard for Mac", "").Replace(" Standard", "").Replace(" for Mac", ""); }
        }

        /// <summary>
        /// Only Windows gets a plain folder; every other platform value gets a bundle folder. For
        /// example, a folder name of "Name Plus" on macOS gives InstallPath\Name Plus USB.app.
        /// </summary>
        public static string ProductInstallLocation
        {
            get
            {
                if (ProductOperatingSystem == OperatingSystem.Windows)
                    return Path.Combine(App.InstallPath, ProductFolderName);
                else
                    return Path.Combine(App.InstallPath, ProductFolderName + " USB.app");
            }
        }

        /// <summary>
        /// installed.xml sits at the InstallPath level, not inside a product folder.
        /// </summary>
        public static string InstalledXMLPath
        {
            get
            {
                return Path.Combine(App.InstallPath, "installed.xml");
            }
        }

        public static InstalledProducts InstalledProducts { get; set; }

        /// <summary>
        /// Loads the remote download list synchronously and builds the id by removing spaces and
        /// then every "FOR" from the product code. For example, "ABC PLUS FOR MAC" gives
        /// "ABCPLUSMAC". Load errors are not caught and propagate to the caller.
        /// </summary>
        public static void GetDownloadLink()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new Uri("https://www.vendorsite.example/downloads/usb.xml").AbsoluteUri);
            string id = App.ProductCodename.Replace(" ", "").Replace("FOR", "");
            if (id.Contains(App.CLAROVIEW_USB))
            {
                // TalsatecView includes ScreenRuler...
                id = App.SCREENRULER_USB;
            }
            // SelectSingleNode returns null when no download element has that id, so DownloadLink
            // is null in that case.
            DownloadLink = doc.DocumentElement.SelectSingleNode("download[@id='" + id + "']");
        }

        public static XmlNode DownloadLink { get; set; }

        /// <summary>
        /// The parameter shadows the static LicenceKey field, which this method does not write. The
        /// display name and code are cleared first, so a key that fails leaves them empty, while
        /// ProductOperatingSystem keeps its previous value.
        /// </summary>
        public static bool IsValidLicenceKey(string LicenceKey)
        {
            ProductDisplayName = "";
            ProductCodename = "";
            XmlDocument doc = new XmlDocument();
            // The wait cursor covers the blocking requests, and every return path below restores
            // the arrow.
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Wait);
            bool isProduct = false;
            foreach (string product in ProductNames)
            {
                try
                {
                    // doc is reused on each pass, so after the loop it holds the response that
                    // ended the search.
                    doc.Load(
                        "http://www.keyserver.example/partner/productxml/productfromkey/findProduct.php?key="
                            + LicenceKey
                            + "&product="
                            + product
                            + "&v=2"
                    );
                }
                catch (WebException ex)
                {
                    // A WebException is treated as lost connectivity: it is logged and shown to
                    // the user, and validation stops without trying the remaining product names.
                    Logging.Log(ToFullDisplayString(ex));
                    MessageBox.Show(
                        "No network connection! Please check you are online and try again.",
                        Application.Current.MainWindow.Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation
                    );
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                    return false;
                }
                catch
                {
                    // Any other load failure, such as a response that is not well-formed XML, ends
                    // validation with false and no message.
                    System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                    return false;
                }
                // A notValid child of the root element marks this product name as rejected for the
                // key.
                if (doc.DocumentElement.SelectNodes("notValid").Count > 0)
                    // this product is not valid, so go on to the next product
                    continue;
                // We should have a valid key at this point
                isProduct = true;
                break;
            }
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
            if (!isProduct)
                return false;
            // We have at least decided which product the key is for
            ProductCodename = doc.DocumentElement.SelectSingleNode("productName").InnerText;
            // " 7" is removed before upper-casing and the other suffixes after it. For example,
            // "Name Plus 7 usb" becomes "Name Plus usb", then "NAME PLUS USB", then "NAME PLUS".
            ProductCodename = ProductCodename.Replace(" 7", "").ToUpperInvariant();
            // Strip off 'USB', if present
            ProductCodename = ProductCodename.Replace(" USB", "");
            // Strip off 'V5' or 'V6', if present
            ProductCodename = ProductCodename.Replace(" V5", "");
            ProductCodename = ProductCodename.Replace(" V6", "");
            // Trimming removes stray whitespace from the server text, because the switch below
            // compares exact strings.
            ProductCodename = ProductCodename.Trim();
            if (ProductCodename == App.CLAROREAD_10_USB)
                // Between Msi4.7 Msi5 and TalsatecRead 10, 'TalsatecRead Pro' became renamed to 'TalsatecRead'. Don't rely on this forever though.
                ProductCodename = App.CLAROREAD_PRO_USB;
            // Exact match on the normalised code; each case sets the display name and platform
            // that the path properties read later. An unknown code returns false even though the
            // server accepted the key, leaving ProductCodename set but ProductDisplayName empty.
            switch (ProductCodename)
            {
                case App.CLAROREAD_SE_USB:
                    ProductDisplayName = "TalsatecRead SE";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.CLAROREAD_STANDARD_USB:
                    ProductDisplayName = "TalsatecRead";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.CLAROREAD_PLUS_USB:
                    ProductDisplayName = "TalsatecRead Plus";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.CLAROREAD_PRO_USB:
                    ProductDisplayName = "TalsatecRead Pro";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.CLAROREAD_SE_MAC_USB:
                    ProductDisplayName = "TalsatecRead SE for Mac";
                    ProductOperatingSystem = OperatingSystem.MacOS;
                    break;
                case App.CLAROREAD_STANDARD_MAC_USB:
                    ProductDisplayName = "TalsatecRead for Mac";
                    ProductOperatingSystem = OperatingSystem.MacOS;
                    break;
                case App.CLAROREAD_PLUS_MAC_USB:
                    ProductDisplayName = "TalsatecRead Plus for Mac";
                    ProductOperatingSystem = OperatingSystem.MacOS;
                    break;
                case App.SCREENRULER_USB:
                    ProductDisplayName = "ScreenRuler";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.CLAROVIEW_USB:
                    ProductDisplayName = "TalsatecView";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                case App.WORDREAD_USB:
                    ProductDisplayName = "WordRead Plus";
                    ProductOperatingSystem = OperatingSystem.Windows;
                    break;
                default:
                    // This product is not programmed to support USB installation
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the key's activation count synchronously and hands the whole response document
        /// to ActivationCount. Network and parse errors are not caught and reach the caller.
        /// </summary>
        public static ActivationCount GetKeyUsage(string LicenceKey)
        {
            string requestURL =
                "http://www.keyserver.example/licensing/activationcount.php?key=" + LicenceKey;
            XmlDocument doc = new XmlDocument();
            doc.Load(requestURL);
            return new ActivationCount(doc);
        }

        /// <summary>
        /// Any load failure, whether network or malformed XML, maps to NetworkError. Only a result
        /// text of TOO MANY USES in any letter case yields TooManyUses, and any other result text
        /// counts as OK.
        /// </summary>
        public static ActivationResult ActivateWithThisKey(string LicenceKey)
        {
            // Returns one of the three enumeration values
            XmlDocument doc = new XmlDocument();
            Random random = new Random();
            // The fingerprint is a new random non-negative integer on each call. The language is
            // the current culture's name, for example en-GB.
            string requestURL = "http://www.keyserver.example/licensing/license1.php?language=" + CultureInfo.CurrentCulture.Name + "&fingerprint=" + random.Next() + "&key=" + LicenceKey;
            try
            {
                doc.Load(requestURL);
            }
            catch
            {
                return ActivationResult.NetworkError;
            }
            if (doc.DocumentElement.SelectSingleNode("result").InnerText.ToUpperInvariant() == "TOO MANY USES")
                return ActivationResult.TooManyUses;
            return ActivationResult.OK;
        }
    }
}
