/*
 * Fetches an XML geolocation reply from a URL and keeps the region, city and country text it
 * contains in three fields exposed as properties. The fields start as empty strings and keep their
 * earlier values for anything a call does not find. AddNewUser calls GetGeoCity and then reads
 * City. Every failure, from network errors to malformed XML, is swallowed, so callers cannot tell
 * a failed lookup from an empty one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Net;
using System.Xml;

namespace TormeVik.Database_Access_Layer
{
    public class GetCity
    {
        string city = String.Empty;
        string state = String.Empty;
        string country = String.Empty;

        public string City
        {
            get
            {
                return city;
            }
            set
            {
                city = value;
            }
        }
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }
        public string Country
        {
            get
            {
                return country;
            }
            set
            {
                country = value;
            }
        }


        public void GetGeoCity(string url)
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
                XmlNodeList nodelistc;
                // Each loop keeps only the last matching node, so a reply with several query
                // elements yields the values from the last one.
                XmlNodeList nodelists = elem.SelectNodes("//query/regionName");
                foreach (XmlNode node in nodelists)
                {

                    state = ReplaceReservedChars(node.InnerXml);
                }


                nodelists = elem.SelectNodes("//query/city");
                foreach (XmlNode node in nodelists)
                {

                    city = ReplaceReservedChars(node.InnerXml);
                }


                nodelistc = elem.SelectNodes("//query/country");
                foreach (XmlNode node in nodelistc)
                {

                    country = ReplaceReservedChars(node.InnerXml);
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
        /// Strips every listed character, then drops the first five characters of what remains. For
        /// a CDATA-wrapped value, &lt;![CDATA[Oslo]]&gt; loses its brackets and '!' to become
        /// CDATAOslo, and removing five characters leaves Oslo. A value under five characters after
        /// stripping makes Remove throw ArgumentOutOfRangeException, which GetGeoCity's catch
        /// absorbs, leaving the later fields unset.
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
