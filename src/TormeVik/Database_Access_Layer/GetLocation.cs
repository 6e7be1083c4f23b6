/*
 * Fetches an XML geolocation reply from a URL and keeps the lat and lon values of its query
 * element as strings in two properties, both initially empty. It follows the same request, parse
 * and swallow-every-error pattern as GetCity, so a failed call leaves earlier values in place and
 * is never reported.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Net;
using System.Xml;

namespace TormeVik.Database_Access_Layer
{
    public class GetLocation
    {
        string latitude = string.Empty;
        string longitude = string.Empty;

        public string Longitude
        {
            get
            {
                return longitude;
            }
            set
            {
                longitude = value;
            }
        }
        public string Latitude
        {
            get
            {
                return latitude;
            }
            set
            {
                latitude = value;
            }
        }


        public void GetGeoLocation(string url)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            XmlDocument xd = null;
            XmlTextReader xtr = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "GET";
                request.ContentType = "text/xml; encoding='utf-8'";

                response = (HttpWebResponse)request.GetResponse();

                xd = new XmlDocument();
                xtr = new XmlTextReader(response.GetResponseStream());

                xd.Load(xtr);

                XmlElement elem = xd.DocumentElement;
                // Only the last matching lat node is kept, and it is stored through the Latitude
                // setter.
                XmlNodeList nodelistlat = elem.SelectNodes("//query/lat");
                foreach (XmlNode node in nodelistlat)
                {
                    Latitude = ReplaceReservedChars(node.InnerXml);
                }


                XmlNodeList nodelistlon = elem.SelectNodes("//query/lon");
                foreach (XmlNode node in nodelistlon)
                {

                    Longitude = ReplaceReservedChars(node.InnerXml);
                }

            }
            catch (Exception)
            {


            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }


        }


        /// <summary>
        /// Same cleanup as GetCity.ReplaceReservedChars: &lt;![CDATA[-33.87]]&gt; loses the listed
        /// characters to become CDATA-33.87, and removing the first five leaves -33.87, since '-'
        /// and '.' are not stripped. A value shorter than five characters after stripping throws,
        /// and because latitude is cleaned first, such a failure also leaves Longitude unset.
        /// </summary>
        public string ReplaceReservedChars(string strValue)
        {
            char[] reservedChars = new char[] { '/', ':', '*', '?', '\"', '<', '>', '|', '!', '@', '#', '$', '%', '^', '&', '(', ')', '{', '}', '[', ']', '\\', ';', '+', '_', '=', '~', '`' };
            foreach (char c in reservedChars)
            {
                strValue = strValue.Replace(c.ToString(), String.Empty);
            }


            StringBuilder sb = new StringBuilder(strValue);
            sb.Remove(0, 5);
            strValue = sb.ToString();
            return strValue;
        }



    }

}
