/*
 * Custom actions that read and rewrite the database connection string in the application's
 * appsettings.json. FindExistingConnectionString reads APPDIR as a session property rather than
 * from CustomActionData. It copies the server, database, user and password of an existing file
 * into SERVER_PROP, DATABASE_PROP, USERNAME_PROP and PASSWORD_PROP. ReplaceSql takes the new
 * values from CustomActionData and passes them to UpdateConnectionString, which merges them into
 * the existing string and writes the file back. CopyFile copies one file to a new name inside a
 * folder given by CustomActionData.
 */
namespace ReplaceSqlCustomAction
{
using Microsoft.Deployment.WindowsInstaller;
using ReplaceSqlCustomAction.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

public class CustomActions
{
    [CustomActionAttribute]
    public static ActionResult FindExistingConnectionString(Session session)
    {
        try
        {
            session.Log("Begin Find Existing Connection String");
            var path = session["APPDIR"];
            session.Log(path);
            var fileName = path + "\\appsettings.json";
            session.Log(fileName);


            if (!File.Exists(fileName))
            {
                return ActionResult.Success;
            }

            var dataFromJson = JsonConvert.DeserializeObject<appsettings>(File.ReadAllText(fileName));
            
            
            // DatabaseInformation.ConnectionString is preferred over
            // ConnectionStrings.DefaultConnection. If neither is set, the empty string gives a
            // builder whose four values are empty, so the four properties are set to empty.
            var fullConnectionString = dataFromJson.DatabaseInformation?.ConnectionString ?? dataFromJson?.ConnectionStrings?.DefaultConnection ?? string.Empty;


            var builder = new SqlConnectionStringBuilder(fullConnectionString);
            session["SERVER_PROP"] = builder.DataSource;
            session["DATABASE_PROP"] = builder.InitialCatalog;
            session["USERNAME_PROP"] = builder.UserID;
            session["PASSWORD_PROP"] = builder.Password;
            return ActionResult.Success;
        }
        catch (Exception ex)
        {
            session.Log(ex.Message);
            session.Log(ex.StackTrace);
            return ActionResult.Success;
        }
    }
    
    /// <summary>
    /// Reads the new connection values from CustomActionData and writes them into appsettings.json.
    /// Exceptions from UpdateConnectionString are not caught here; they propagate to the caller.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult ReplaceSql(Session session)
    {
        session.Log("Begin SQL Update Custom Action");

            
        var path = CustomActionHelper.GetApplicationDirectory(session);
        var server = session.CustomActionData["Server"];
        var database = session.CustomActionData["Database"];
        var un = session.CustomActionData["Username"];
        var pwd = session.CustomActionData["Password"];
        var trustedConnectionString = session.CustomActionData["TrustedConnection"];
        var trustedConnection = false;
        // bool.TryParse accepts "true" or "false" in any letter case. Missing or unparseable text
        // leaves trustedConnection false.
        if (bool.TryParse(trustedConnectionString, out var parsedTrustedConnection))
        {
            trustedConnection = parsedTrustedConnection;
        }
        
        session.Log(path);
        var fileName = path + "\\appsettings.json";
        session.Log(fileName);
        
        UpdateConnectionString(fileName,  server,  database,  un,  pwd, trustedConnection);

        return ActionResult.Success;
    }

    /// <summary>
    /// Merges the given values into ConnectionStrings.DefaultConnection and writes the result
    /// there. It also writes the result to DatabaseInformation.ConnectionString when that section
    /// exists. ConnectionStrings.DefaultConnection must already exist. The whole file is rewritten
    /// in Json.NET's indented format.
    /// </summary>
    private static void UpdateConnectionString(string filePath, string server, string database, string username, string pwd, bool trustedConnection)
    {
        var replacements = new Dictionary<string, string>
        {
            { "server", server },
            { "database", database },
            { "user id", username },
            { "password", pwd },
            { "trusted_connection", trustedConnection.ToString() }
        };

        // Load and parse JSON data
        var jsonData = JObject.Parse(File.ReadAllText(filePath));
        var connectionString = (string)jsonData["ConnectionStrings"]["DefaultConnection"];

        // Split connection string into key-value pairs
        var connectionStringPairs = connectionString.Split(';');
        
        // Use a case-insensitive dictionary to store the connection string key-value pairs
        var connectionStringDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        foreach (var pair in connectionStringPairs)
        {
            // Splitting into at most two parts keeps any '=' that appears inside a value. Segments
            // without '=', such as the empty one after a trailing ';', are dropped.
            var keyValue = pair.Split(new[] { '=' }, 2);
            if (keyValue.Length == 2)
            {
                connectionStringDict[keyValue[0]] = keyValue[1];
            }
        }

        // Update the dictionary with the values from the replacements
        foreach (var replacement in replacements)
        {
            // Because the dictionary ignores case, an existing "Server" entry is updated in place
            // and keeps its spelling, while keys not yet present are added. Example:
            // "Server=a;Database=b;" ends with Server, Database, user id, password and
            // trusted_connection entries, the last holding "True" or "False".
            connectionStringDict[replacement.Key] = replacement.Value;
        }

        // Rebuild the connection string
        var updatedConnectionString = string.Join(";", connectionStringDict.Select(kvp => kvp.Key + "=" + kvp.Value));
        
        // Update the JSON data
        jsonData["ConnectionStrings"]["DefaultConnection"] = updatedConnectionString;
        // If the DatabaseInformation section is absent, indexing the null token throws and the
        // exception is ignored, so only ConnectionStrings is updated.
        try
        {
            jsonData["DatabaseInformation"]["ConnectionString"] = updatedConnectionString;
        }
        catch (Exception)
        {
        }

        // Save the updated JSON data
        File.WriteAllText(filePath, jsonData.ToString());
    }


    /// <summary>
    /// Copies OldFileName to NewFileName inside Path and overwrites any existing target.
    /// Path.Combine discards Path when a file name is absolute. A missing source file throws out of
    /// the action.
    /// </summary>
    [CustomActionAttribute]
    public static ActionResult CopyFile(Session session)
    {
        session.Log("Begin SQL Update Custom Action");

        var path = session.CustomActionData["Path"];
        var oldFileName = session.CustomActionData["OldFileName"];
        var newFileName = session.CustomActionData["NewFileName"];



        session.Log(path);
        var oldPath = Path.Combine(path, oldFileName);
        session.Log(oldPath);
        var newPath = Path.Combine(path, newFileName);
        session.Log(newPath);

        File.Copy(oldPath, newPath, true);

        return ActionResult.Success;
    }
}
}
