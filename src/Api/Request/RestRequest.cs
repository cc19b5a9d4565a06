/*
 * Collects the HTTP verb, named parameters and cookies for one outgoing call, and turns the
 * parameters into either a URL query string or an ASCII form body. Cookies are shared between
 * instances through the WPF application's Properties store. Setting Cookies writes there, and each
 * new RestRequest reads them back in its constructor, so cookies from one response carry over to
 * later requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace ConferenceER_Reception.Api.Request
{
    public class RestRequest
    {
        /// <summary>
        /// Key under which the shared cookies live in Application.Current.Properties.
        /// </summary>
        public const String KEY_COOKIES = "cookies";

        Dictionary<String, String> parameter;
        METHOD method;
        CookieCollection cookies;

        public CookieCollection Cookies
        {
            get { return cookies; }
            set
            {
                cookies = value;
                // Stored app-wide so later instances start with these cookies; assigning null
                // clears the shared entry too.
                Application.Current.Properties[KEY_COOKIES] = value;
                if (value != null)
                {
                    // Logs each cookie's attributes to the console with its value masked.
                    foreach (Cookie oRespCookie in value)
                    {
                        Console.WriteLine("Cookie:");
                        Console.WriteLine("{0} = ***", oRespCookie.Name);
                        Console.WriteLine("Domain: {0}", oRespCookie.Domain);
                        Console.WriteLine("Path: {0}", oRespCookie.Path);
                        Console.WriteLine("Port: {0}", oRespCookie.Port);
                        Console.WriteLine("Secure: {0}", oRespCookie.Secure);

                        Console.WriteLine("When issued: {0}", oRespCookie.TimeStamp);
                        Console.WriteLine("Expires: {0}(expired? {1})", oRespCookie.Expires, oRespCookie.Expired);
                    }
                }
            }
        }

        public RestRequest(METHOD method)
        {
            parameter = new Dictionary<string, string>();
            this.method = method;
            cookies = null;

            // Reads null when nothing has been stored yet, leaving cookies null.
            CookieCollection cookiesOri = (CookieCollection)Application.Current.Properties[KEY_COOKIES];
            // An empty stored collection is ignored, so cookies stays null rather than empty.
            if (cookiesOri != null && cookiesOri.Count > 0) {
                cookies = cookiesOri;
            }
        }

        public void addParam(String key, String val)
        {
            // Dictionary.Add throws on a duplicate or null key instead of overwriting.
            parameter.Add(key, val);
        }

        public CookieContainer getCookieContainer()
        {
            var cookieContainer = new CookieContainer();
            // Builds a new container on every call, so changes to it never reach this request.
            if (cookies != null) {
                cookieContainer.Add(cookies);
            }
            return cookieContainer;
        }

        public string getMethod()
        {
            return method.toString();
        }

        public void setMethod(METHOD method)
        {
            this.method = method;
        }

        /// <summary>
        /// Example: a="x y" and b="1" give "?a=x+y&amp;b=1", in the dictionary's enumeration order.
        /// </summary>
        public string getParamAsQuery()
        {
            if (parameter.Count > 0)
            {
                StringBuilder strB = new StringBuilder("?");
                int idx = 0;
                foreach (var item in parameter)
                {
                    if (idx != 0)
                    {
                        strB.Append('&');
                    }
                    // Keys and values are URL-encoded, as in getParamsAsBytes.
                    strB.Append(WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(item.Value));
                    ++idx;
                }
                return strB.ToString();
            }
            // Returning an empty string lets callers append the result to a URL without checking
            // it.
            return String.Empty;
        }

        public Byte[] getParamsAsBytes()
        {
            if (parameter.Count > 0)
            {
                StringBuilder strB = new StringBuilder();
                int idx = 0;
                foreach (var item in parameter)
                {
                    if (idx != 0)
                    {
                        strB.Append('&');
                    }
                    String encodedKey = WebUtility.UrlEncode(item.Key);
                    String encodedVal = WebUtility.UrlEncode(item.Value);
                    strB.Append(encodedKey + "=" + encodedVal);
                    ++idx;
                }
                var str = strB.ToString();

                // ASCII is enough here because UrlEncode output holds only ASCII characters.
                return Encoding.ASCII.GetBytes(str);
            }
            // Returns null, not an empty array, when there are no parameters, so callers must
            // check for it.
            return null;
        }
    }
}
