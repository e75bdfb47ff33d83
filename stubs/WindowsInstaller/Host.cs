// Stands in for Windows Installer: calls one custom action of a dll with a session made from NAME=VALUE properties.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;
    using System.Linq;
    using System.Reflection;

    public static class Host
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Microsoft.Deployment.WindowsInstaller.exe <custom-action dll> <ActionName> [NAME=VALUE ...]");
                return 2;
            }

            // Windows Installer runs the custom action that the package's CustomAction table
            // names; this stub instead takes the first public static method with that name that
            // carries CustomAction.
            var action = Assembly.LoadFrom(args[0]).GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(method => method.Name == args[1] && method.IsDefined(typeof(CustomActionAttribute)));
            if (action == null)
            {
                Console.Error.WriteLine("No custom action " + args[1] + " in " + args[0]);
                return 2;
            }

            var session = new Session();
            foreach (var property in args.Skip(2))
            {
                var nameValue = property.Split(new[] { '=' }, 2);
                session[nameValue[0]] = nameValue.Length == 2 ? nameValue[1] : string.Empty;
            }

            var result = (ActionResult)action.Invoke(null, new object[] { session });
            Console.WriteLine(args[1] + " returned " + result);
            foreach (var property in session.Properties)
            {
                Console.WriteLine(property.Key + "=" + property.Value);
            }

            return result == ActionResult.Success ? 0 : 1;
        }
    }
}
