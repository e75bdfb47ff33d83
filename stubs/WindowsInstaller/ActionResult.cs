// Stands in for Windows Installer: the result a custom action gives back, and the mark of an entry point.
namespace Microsoft.Deployment.WindowsInstaller
{
    using System;

    /// <summary>
    /// Windows Installer's own ActionResult has more values than these two, such as UserExit.
    /// </summary>
    public enum ActionResult
    {
        Success,
        Failure
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CustomActionAttribute : Attribute
    {
    }
}
