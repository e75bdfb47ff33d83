/*
 * Install-time custom actions that rebrand an installed web application when the
 * BelmevelMobileWarehouse value in CustomActionData is true. Each action gets the install folder
 * and the flag through CustomActionHelper and then edits files in place: the Enabled setting in
 * appsettings.json, image and icon files under wwwroot, the page title in index.html, and matching
 * words in release-note text files. A desktop Internet shortcut is also written, with a name, icon
 * and URL chosen by the flag. Exceptions raised inside each action's try block are logged or
 * printed, and the action still returns Success.
 */
namespace ReplaceSqlCustomAction
{
using System;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public class BelmevelMobileWarehouseCustomActions
{
    /// <summary>
    /// Shell notification function, called with SHCNE_ASSOCCHANGED after the shortcut is written so
    /// the shell reloads associations and icons; the two constants below are its event and flag
    /// arguments.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("shell32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = false)]
    private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    private const uint SHCNE_ASSOCCHANGED = 0x08000000;
    private const uint SHCNF_IDLIST = 0x0000;
    
    /// <summary>
    /// Writes the normalized flag into BelmevelMobileWarehouse.Enabled in appsettings.json. The
    /// value is assigned as a C# string, so the file ends up with "Enabled": "true" (a JSON string)
    /// rather than a boolean. If the file is missing, nothing is written. A parse or write error is
    /// logged, and the action still returns Success.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult ModifyAppSettingsJson(Session session)
    {
        try
        {
            var path = CustomActionHelper.GetApplicationDirectory(session);
            var belmevel = CustomActionHelper.GetIsBelmevelMobileWarehouseEnabledString(session);
            
            // The helper already lowercases the value, so "True" passes this check; anything else,
            // including the empty string the helper returns for a null value, becomes "false".
            if (belmevel != "true" && belmevel != "false")
            {
                belmevel = "false";
            }
            
            var fileName = path + "\\appsettings.json";
            session.Log(fileName);
            
            if (!File.Exists(fileName))
            {
                return ActionResult.Success;
            }
            
            JObject jsonData = JObject.Parse(File.ReadAllText(fileName));
            // SelectToken returns null when either the section or the key is absent, and the check
            // below treats a whitespace-only value the same as a missing one.
            string enabled = jsonData.SelectToken("BelmevelMobileWarehouse.Enabled")?.ToString();

            // Update or add the 'Enabled' value
            if (string.IsNullOrWhiteSpace(enabled))
            {
                // If the object doesn't exist, set a new object; then set the value, keeping the object's other settings
                jsonData["BelmevelMobileWarehouse"] = jsonData["BelmevelMobileWarehouse"] as JObject ?? new JObject();
                jsonData["BelmevelMobileWarehouse"]["Enabled"] = belmevel;
            }
            else
            {
                // Update the existing 'Enabled' value
                jsonData["BelmevelMobileWarehouse"]["Enabled"] = belmevel;
            }

            // Write changes back to file
            File.WriteAllText(fileName, jsonData.ToString());
        }
        catch (Exception ex)
        {
            session.Log(ex.ToString());
        }
        
        return ActionResult.Success;
    }
    
    
    /// <summary>
    /// When the flag is true, swaps each standard image or icon for its branded counterpart, so the
    /// branded artwork is served under the standard file name. Each directory string ends in a
    /// backslash because ReplaceFile joins it to file names by plain concatenation. A pair whose
    /// branded file is absent is skipped. If a standard file is missing, its move throws, the swaps
    /// after it in this list are not done, and the error is logged.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult RenamePngFileNames(Session session)
    {
        try
        {
            var path = CustomActionHelper.GetApplicationDirectory(session);
            var belmevel = CustomActionHelper.GetIsBelmevelMobileWarehouseEnabledString(session);
            
            if (belmevel != "true" && belmevel != "false")
            {
                belmevel = "false";
            }
            
            var wwwrootDirectory = path + "\\wwwroot\\";
            var imgDirectory = wwwrootDirectory + "img\\";
            
            var oldIconFile = "icon-512.png";
            var newIconFile = "belmevel-vertical.png";
            
            var oldTalveVexSpaced = "talveVex_spaced.png";
            var newTalveVexSpaced = "belmevel-horizontal.png";
            
            var oldTalveVexWhite = "talveVex_white.png";
            var newTalveVexWhite= "belmevel-white.png";
            
            var oldFavicon16 = "favicon-16x16.png";
            var newFavicon16 = "belmevel-favicon-16x16.png";
            
            var oldFavicon32 = "favicon-32x32.png";
            var newFavicon32 = "belmevel-favicon-32x32.png";
            
            var oldFaviconAppleTouch = "apple-touch-icon.png";
            var newFaviconAppleTouch = "belmevel-apple-touch-icon.png";
            
            var oldChrome = "android-chrome-192x192.png";
            var newChrome = "belmevel-android-chrome-192x192.png";
            
            var oldFavicon = "favicon.ico";
            var newFavicon = "belmevel-favicon.ico";

            if(belmevel == "true")
            {
                CustomActionHelper.ReplaceFile(oldIconFile, newIconFile, wwwrootDirectory);
                
                CustomActionHelper.ReplaceFile(oldTalveVexSpaced, newTalveVexSpaced, imgDirectory);
                CustomActionHelper.ReplaceFile(oldTalveVexWhite, newTalveVexWhite, imgDirectory);
                
                CustomActionHelper.ReplaceFile(oldFavicon16, newFavicon16, wwwrootDirectory);
                CustomActionHelper.ReplaceFile(oldFavicon32, newFavicon32, wwwrootDirectory);
                CustomActionHelper.ReplaceFile(oldFaviconAppleTouch, newFaviconAppleTouch, wwwrootDirectory);
                CustomActionHelper.ReplaceFile(oldChrome, newChrome, wwwrootDirectory);
                CustomActionHelper.ReplaceFile(oldFavicon, newFavicon, wwwrootDirectory);
            }

            
        }
        catch (Exception ex)
        {
            session.Log(ex.ToString());
        }
        
        return ActionResult.Success;
    }
    
    /// <summary>
    /// When the flag is true, replaces the exact default title tag in wwwroot\index.html. The match
    /// is literal and case-sensitive, so a title that differs in spacing or text is left as it is.
    /// A missing index.html throws, and the error is only logged.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult RenameIndexFileTitle(Session session)
    {
        try
        {
            var path = CustomActionHelper.GetApplicationDirectory(session);
            var belmevel = CustomActionHelper.GetIsBelmevelMobileWarehouseEnabledString(session);
            
            if (belmevel != "true" && belmevel != "false")
            {
                belmevel = "false";
            }
            
            if (belmevel == "true")
            {
                var htmlPath = path + "\\wwwroot\\index.html";
                var fileData = File.ReadAllText(htmlPath);
                fileData = fileData.Replace("<title>talveVex 8</title>", "<title>BELMEVEL Mobile Warehouse</title>");
                File.WriteAllText(htmlPath, fileData);
            }

            
        }
        catch (Exception ex)
        {
            session.Log(ex.ToString());
        }
        
        return ActionResult.Success;
    }
    
    /// <summary>
    /// Rewrites release-note files in the application folder when the flag is true. The flag is
    /// checked before the try block, so an error while reading it is not caught here.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult ReplaceTextInReleaseNotes(Session session)
    {
        
        if (!CustomActionHelper.IsBelmevelMobileWarehouseEnabled(session))
        {
            return ActionResult.Success;
        }
        
        
        try
        {
        var path = CustomActionHelper.GetApplicationDirectory(session);
        // With this pattern, Directory.GetFiles searches only the top-level folder, not
        // subfolders.
        var fileToReplace = "*.x.txt";
        // Matches the whole word in any letter case, except where it is followed by one whitespace
        // character and 6. For example, with X standing for that word, the text "X 8 and X 6" has
        // only its first X replaced.
        var wordToReplace = @"\btalvevex\b(?!\s6)"; // Regex pattern

        
        // Replace with the word you want
        var theWordToReplaceWith = "BELMEVEL Mobile Warehouse";



        // Check if folder location exists
        if (Directory.Exists(path)) 
        {
            // Read all the file names into a string array
            string[] filePaths = Directory.GetFiles(path, fileToReplace);
                // Read each file (filePaths) and replace the 'wordToReplace' the 'theWordToReplaceWith'
                foreach(string filePath in filePaths) // filePath is the individual file path
                {
                    string content = File.ReadAllText(filePath);
                    content = Regex.Replace(content, wordToReplace, theWordToReplaceWith, RegexOptions.IgnoreCase);
                    File.WriteAllText(filePath, content);
                }
        } 

        }
        catch (Exception ex)
        {
            // Errors here go to standard output, not to the installer log that session.Log writes
            // to.
            Console.WriteLine(ex.Message);
        }
        
        return ActionResult.Success;
    }
    
    /// <summary>
    /// Writes an Internet shortcut into the Desktop folder of the account running the action. When
    /// the flag is true, the branded name, icon and localhost URL replace the defaults. An existing
    /// file with the same name is overwritten, because StreamWriter truncates it.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult CreateInternetShortcuts(Session session)
    {
        var path = CustomActionHelper.GetApplicationDirectory(session);
        // Define the Internet Shortcut file content
        string shortcutName = "talveVex 8.url";
        string shortcutIcon = path + "\\rSIcon.ico";
        string url = "http://localhost:8309/";
        
        if (CustomActionHelper.IsBelmevelMobileWarehouseEnabled(session))
        {
            shortcutName = "BELMEVEL Mobile Warehouse.url";
            shortcutIcon = path + "\\belmevelIcon.ico";
            url = "http://localhost:8409/";
        }
        
        

        try
        {
            // Define the file path for the shortcut
            string shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), shortcutName);

            // Write the Internet Shortcut file
            using (StreamWriter writer = new StreamWriter(shortcutPath))
            {
                // These lines follow the INI-style .url layout: a section header, the target URL,
                // and the icon file with index 0 selecting its first image.
                writer.WriteLine("[InternetShortcut]");
                writer.WriteLine($"URL={url}");
                writer.WriteLine($"IconFile={shortcutIcon}");
                writer.WriteLine("IconIndex=0");
            }

            // Notify the system that the file association has changed
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        
        

        return ActionResult.Success;
    }
}
}
