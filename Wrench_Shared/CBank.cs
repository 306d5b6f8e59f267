using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Wrench_Shared
{
    /// <summary>
    /// A bank of texts shipped in an assembly: lines of module, number and text separated by tabs ("#" starts a comment).
    /// </summary>
    public class CBank
    {
        private readonly Dictionary<string, string> moTexts = new Dictionary<string, string>();

        public CBank(Assembly oAssembly, string sResourceName)
        {
            using (StreamReader oReader = new StreamReader(oAssembly.GetManifestResourceStream(sResourceName)))
            {
                string sLine;
                while ((sLine = oReader.ReadLine()) != null)
                {
                    string[] sParts = sLine.Split('\t');
                    if (sParts.Length == 3 && !sLine.StartsWith("#"))
                        moTexts[sParts[0] + "." + sParts[1]] = sParts[2];
                }
            }
        }

        /// <summary>
        /// The text of a module by number, or null when the bank does not hold it.
        /// </summary>
        public string Get(CEnumerator.Modules eModule, int iNumber)
        {
            string sText;
            moTexts.TryGetValue(eModule.ToString() + "." + iNumber.ToString(), out sText);
            return sText;
        }

        /// <summary>
        /// Puts the values into the places {0}, {1}, ... of a text; a place without a value is left empty.
        /// </summary>
        public static string Fill(string sText, List<string> lstValues)
        {
            for (int i = 0; sText.Contains("{" + i + "}"); i++)
                sText = sText.Replace("{" + i + "}", lstValues != null && i < lstValues.Count ? lstValues[i] : string.Empty);
            return sText;
        }
    }
}
