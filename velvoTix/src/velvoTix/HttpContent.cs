/*
 * Declares an internal class that only has an empty parameterless constructor.
 */
namespace velvoTix
{
    class HttpContent
    {
        public HttpContent()
        {
        }
    }
}
