// Stand-in for the host's shared library, Common.Utils.UserPermition: the logged-in user's tags.
using System.Linq;
using System.Windows;

namespace Common.Utils
{
    public static class UserPermition
    {
        /// <summary>True when the tag is one of the comma-separated Application.Current.Properties["Permission"].</summary>
        public static bool HasPermition(string tag)
        {
            var permission = Application.Current?.Properties["Permission"] as string;
            return permission != null && permission.Split(',').Any(item => item.Trim() == tag);
        }
    }
}
