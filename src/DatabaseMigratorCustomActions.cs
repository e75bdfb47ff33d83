/*
 * Runs the database migration step of the install. RunDatabaseMigrationApplication first updates
 * appsettings.json through ReplaceSql and ModifyAppSettingsJson. It then starts
 * DatabaseMigrations.exe from the folder of SetupDirectory, passing the application folder as the
 * only argument, and waits for it to finish. The migrator's exit code decides between Success and
 * Failure, and any exception also returns Failure.
 */
namespace ReplaceSqlCustomAction
{
    using System;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;
    using Microsoft.Deployment.WindowsInstaller;
    using ReplaceSqlCustomAction.Models;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;


    public class DatabaseMigrationsCustomActions
    {
        [CustomActionAttribute]
        public static ActionResult RunDatabaseMigrationApplication(Session session)
        {
            try
            {
                // The return values of these two calls are ignored. An exception thrown by
                // ReplaceSql reaches the catch below and fails the action.
                CustomActions.ReplaceSql(session);
                BelmevelMobileWarehouseCustomActions.ModifyAppSettingsJson(session);
                var applicationDirectory = CustomActionHelper.GetApplicationDirectory(session);
                
                // GetDirectoryName keeps only the folder part, so a value like C:\Setup\x.msi
                // gives C:\Setup.
                var fileLocation = Path.GetDirectoryName(session.CustomActionData["SetupDirectory"]);
                var databaseMigrationsApplicationLocation = Path.Combine(fileLocation, "DatabaseMigrations.exe");
                
                if (!File.Exists(databaseMigrationsApplicationLocation))
                {
                    return ActionResult.Success;
                }
                
                // Trailing backslashes are doubled so the closing quote is not read as escaped.
                // C:\App\ is passed as "C:\App\\", and the program receives C:\App\.
                var startInfo = new ProcessStartInfo
                {
                    FileName = databaseMigrationsApplicationLocation,                    
                    Arguments = "\"" + Regex.Replace(applicationDirectory ?? string.Empty, @"(\\+)$", "$1$1") + "\"",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
            
                using (var process = new Process())
                {
                    process.StartInfo = startInfo;

                    // Redirect output
                    process.OutputDataReceived += (sender, args) =>
                    {
                        if (!string.IsNullOrWhiteSpace(args.Data))
                        {
                            Console.WriteLine(args.Data);
                        }
                    };

                    // Standard error is redirected and read asynchronously but has no handler, so
                    // its lines are drained and discarded. WaitForExit without a timeout also
                    // waits for the asynchronous output to finish.
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();

                    // Check the exit code
                    if (process.ExitCode == 0)
                    {
                        return ActionResult.Success;
                    }
                    else
                    {
                        session.Log("test");
                        return ActionResult.Failure;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box appears only when ShouldShowMessageBox is set; otherwise the
                // error is neither shown nor logged.
                CustomActionHelper.ShowMessageBox(ex.ToString());
                return ActionResult.Failure;
            }
        }
    }
}
