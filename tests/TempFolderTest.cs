/*
 * Base class for the custom-action tests. Each instance creates a folder with a random name under
 * the temp path, helpers build sessions holding a property or CustomActionData and write or read
 * files under that folder, and Dispose deletes the folder with everything in it.
 */
namespace ReplaceSqlCustomAction.Tests
{
    using System;
    using System.IO;
    using Microsoft.Deployment.WindowsInstaller;
    using Newtonsoft.Json.Linq;

    // Each test gets its own application folder, and sessions made as the installer host makes them.
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        protected static Session WithProperty(string name, string value)
        {
            var session = new Session();
            session[name] = value;
            return session;
        }

        protected static Session WithData(string customActionData) => WithProperty("CustomActionData", customActionData);

        /// <summary>
        /// Parent directories are created first, so nested paths such as wwwroot/img/... work; the
        /// full path is returned for later reads.
        /// </summary>
        protected string Write(string relativePath, string content)
        {
            var path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        protected JObject ReadAppSettings() => JObject.Parse(File.ReadAllText(Path.Combine(Folder, "appsettings.json")));

        public void Dispose() => Directory.Delete(Folder, true);
    }
}
