/*
 * Turns a raw code into localized text by building a resource key from a prefix, a type and the
 * value; for example, Status("Client", 0) looks up Lang.Status.Client.0.
 */
using Client.Base.Data;
using System;

namespace Client.Base.Utils
{
    public class ResourceUtils
    {
        public static string Status(string type, object value)
        {
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    return Language.Get("Lang.Status." + type + "." + value);
                }
                else
                    return value as string;
            }
            catch (Exception)
            {
                // If the lookup fails, the result is value as string, which is null for a
                // non-string value such as the int 2, not "2"; null and DBNull also give null.
                return value as string;
            }
        }

        public static string Enum(string type, object value)
        {
            try
            {
                if (value != null && value != DBNull.Value)
                {
                    return Language.Get("Lang.Enum." + type + "." + value);
                }
                else
                    return value as string;
            }
            catch (Exception)
            {
                return value as string;
            }
        }
    }
}
