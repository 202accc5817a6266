/*
 * Reads a one-character country flag from country.xml in the application base folder and caches it
 * in a static field. On any read or parse error it logs the exception and falls back to "0". Only
 * a non-blank cached value skips the file read.
 */
namespace JALREVAN.Config.CountryConfig
{
    using System;
    using System.IO;

    public class CountryLogo
    {
        private static string contryLogo = string.Empty;

        public static string GetCountryLogo()
        {
            if (!string.IsNullOrWhiteSpace(contryLogo))
            {
                return contryLogo;
            }
            else
            {
                string country = "0";
                try
                {
                    country = File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\country.xml");

                    // Skips the 7 letters of "ischina" plus one more character: for text
                    // <ischina>1</ischina>, if the match starts at 20, index is 28, the '1'.
                    int index = country.IndexOf("ischina") + 8;

                    country = country.Substring(index, 1);

                }
                catch (Exception ex)
                {
                    DotNet.Log4Net.LogBuilder.Logger.Info("JALREVAN Get CountryLogo Error:" + ex.ToString());
                    country = "0";
                }

                contryLogo = country;

                return country;
            }
        }
    }
}
