/*
 * Returns a URL's response text, either fetched or after posting a body string.
 */
namespace Obrinix.Common.Utility
{
    public interface IHttpClient
    {
        string GetString(string url);

        string PostAndGetString(string url, string bodyString);
    }
}
