// Stands in for Windows Installer: the session's properties, its CustomActionData and its log.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Collections.Generic;

    public class Session
    {
        internal readonly SortedDictionary<string, string> Properties = new SortedDictionary<string, string>();

        public string this[string property]
        {
            get { return Properties.TryGetValue(property, out var value) ? value : string.Empty; }
            set { Properties[property] = value; }
        }

        public CustomActionData CustomActionData => new CustomActionData(this["CustomActionData"]);

        /// <summary>
        /// Messages go to the console in this stub; Windows Installer writes them to the
        /// installation log.
        /// </summary>
        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }
    }

    public class CustomActionData
    {
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public CustomActionData(string keyValueList)
        {
            foreach (var pair in keyValueList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = pair.Split(new[] { '=' }, 2);
                data[keyValue[0]] = keyValue.Length == 2 ? keyValue[1] : string.Empty;
            }
        }

        public string this[string key] => data.TryGetValue(key, out var value) ? value : null;
    }
}
