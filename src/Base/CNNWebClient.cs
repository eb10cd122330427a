using System.Net;

namespace Base
{
    public class CNNWebClient : WebClient
    {
    }
}
