/*
 * Returns a separate string instance with the same text, and passes null through as null.
 */
namespace FormatDefinition.Data
{
    public class Utility
    {
        public static string Clone(string str)
        {
            if (str == null)
            {
                return null;
            }
            else
            {
                return string.Copy(str);
            }
        }
    }
}
