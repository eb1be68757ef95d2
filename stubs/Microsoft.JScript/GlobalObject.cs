// Stands in for Microsoft.JScript.GlobalObject: escape as ECMAScript defines it.
using System.Text;

namespace Microsoft.JScript
{
    public class GlobalObject
    {
        // Letters, digits and @*_+-./ stay; other characters below 256 become %XX, the rest %uXXXX.
        public static string escape(string @string)
        {
            var result = new StringBuilder();
            foreach (char c in @string)
                if (c < 128 && (char.IsLetterOrDigit(c) || "@*_+-./".IndexOf(c) >= 0))
                    result.Append(c);
                else
                    result.Append(c < 256 ? "%" + ((int)c).ToString("X2") : "%u" + ((int)c).ToString("X4"));
            return result.ToString();
        }
    }
}
