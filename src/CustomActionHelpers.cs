/*
 * Shared helpers for the custom actions. They read the install folder and the lowercased flag from
 * CustomActionData, swap a file for a replacement in the same folder, and show an error message
 * only when ShouldShowMessageBox is set.
 */
namespace ReplaceSqlCustomAction
{
    using System;
    using System.Windows.Forms;
    using Microsoft.Deployment.WindowsInstaller;

    public static class CustomActionHelper
    {
        public static bool ShouldShowMessageBox { get; set; }
        
        public static string GetIsBelmevelMobileWarehouseEnabledString(Session session)
        {
            // Lowercasing makes "True" and "TRUE" equal "true", and a null value becomes the empty
            // string.
            return session.CustomActionData["BelmevelMobileWarehouse"]?.ToLower() ?? string.Empty;
        }
        
        public static bool IsBelmevelMobileWarehouseEnabled(Session session)
        {
            return GetIsBelmevelMobileWarehouseEnabledString(session) == "true";
        }
        
        public static string GetApplicationDirectory(Session session)
        {
            return session.CustomActionData["Fileloc"];
        }
        
        /// <summary>
        /// Puts newFile's content under oldFile's name. For example, with path C:\w\, a.png is
        /// moved to old_a.png, b.png is moved to a.png, and old_a.png is deleted. path must end
        /// with a separator. Nothing happens when newFile is absent.
        /// </summary>
        public static void ReplaceFile(string oldFile, string newFile, string path)
        {
            var tempName = path + "old_" + oldFile;
            oldFile = path + oldFile;
            newFile = path + newFile;
            
            if (System.IO.File.Exists(newFile))
            {
                System.IO.File.Move(oldFile, tempName);
                System.IO.File.Move(newFile, oldFile);
                System.IO.File.Delete(tempName);
            }
        }
        
        public static void ShowMessageBox(string message)
        {
            // ShouldShowMessageBox starts false, so this returns without showing anything until
            // the flag is set.
            if (!ShouldShowMessageBox)
            {
                return;
            }
            
            MessageBox.Show(message);
        }
    }
}
