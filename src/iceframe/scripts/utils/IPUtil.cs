/*
 * Looks up this device's public IP address and location by fetching an IP-tracer web page and
 * cutting the values out of its HTML. Init only sends the request; the fields are filled later,
 * when the callback runs. Each getter therefore returns null until then, and every read of a null
 * field starts another request.
 */
using System;
using System.Text.RegularExpressions;

namespace IceEngine.Utils
{
    public sealed class IPUtil
    {
        private IPUtil() { }

        #region running methods

        private static string ip = null;
        private static string countryCode = null;
        private static string country = null;
        private static string state = null;
        private static string city = null;

        private static Action<string> ep = null;

        public static void Init()
        {
            HttpUtil.GET("http://www.ip-adress.com/ip_tracer/", (result) =>
            {
                // Keeps the text from the info table's opening cell up to the first closing table
                // tag, without CRLF; if the marker is absent, IndexOf gives -1 and Substring
                // throws inside the callback.
                result = result.Substring(result.IndexOf("<td id=\"ipinfo\" style=\"padding-right:10px;vertical-align:top;width:380px\">"));
                result = result.Remove(result.IndexOf("</table>")).Replace("\r\n", string.Empty);

                // Splitting where a header cell ends and a data cell begins leaves each label at
                // the end of one piece and its value at the start of the next, hence the values[i
                // + 1] reads.
                var values = Regex.Split(result, "</th><td>", RegexOptions.IgnoreCase);
                string line = null;
                for (int i = 0; i < values.Length; i++)
                {
                    line = values[i];
                    if (line.IndexOf("My IP address [<a href=\"/host/\" target=\"_self\"") >= 0)
                    {
                        line = values[i + 1];
                        line = line.Remove(line.IndexOf("</span>"));
                        // The address is the text after the first quote-bracket and before the
                        // closing span tag.
                        ip = line.Substring(line.IndexOf("\">") + 2).Trim();
                    }
                    if (line.IndexOf("My IP country code:") >= 0)
                    {
                        // The country code is the first two characters of the value.
                        countryCode = values[i + 1].Substring(0, 2).Trim();
                    }
                    else if (line.IndexOf("My IP address state:") >= 0)
                    {
                        line = values[i + 1];
                        state = line.Remove(line.IndexOf("</td>")).Trim();
                    }
                    else if (line.IndexOf("My IP address country:") >= 0)
                    {
                        line = values[i + 1];
                        line = line.Remove(line.IndexOf("</td>"));
                        country = line.Substring(line.IndexOf("\">") + 2).Trim();
                    }
                    else if (line.IndexOf("My IP address city:") >= 0)
                    {
                        line = values[i + 1];
                        city = line.Remove(line.IndexOf("</td>")).Trim();
                    }
                }
            });
        }

        #endregion

        #region public api

        public static string IP_Address
        {
            get
            {
                if (ip == null)
                    Init();
                return ip;
            }
        }

        public static string CountryCode
        {
            get
            {
                if (countryCode == null)
                    Init();
                return countryCode;
            }
        }

        public static string Country
        {
            get
            {
                if (country == null)
                    Init();
                return country;
            }
        }

        public static string State
        {
            get
            {
                if (state == null)
                    Init();
                return state;
            }
        }

        public static string City
        {
            get
            {
                if (city == null)
                    Init();
                return city;
            }
        }

        #endregion
    }
}
