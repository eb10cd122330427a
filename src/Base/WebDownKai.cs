using System;
using System.Net;

namespace Base
{
    /// <summary>
    /// WebClient whose requests each get a 20-second timeout and a 20-second read/write timeout.
    /// </summary>
    internal class WebDownKai : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest objWebRequest = ((HttpWebRequest)(base.GetWebRequest(address)));
            objWebRequest.Timeout = 20000;
            objWebRequest.ReadWriteTimeout = 20000;
            return objWebRequest;
        }
    }
}
