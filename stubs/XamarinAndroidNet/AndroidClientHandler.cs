// Stands in for Xamarin.Android.Net: AndroidClientHandler, here the plain .NET HttpClientHandler.
using System.Net.Http;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
    }
}
