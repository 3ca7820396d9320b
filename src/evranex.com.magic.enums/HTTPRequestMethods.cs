/*
 * The two HTTP verbs, GET (0) and POST (1).
 */
namespace evranex.com.magic.enums
{
    public enum HTTPRequestMethods
    {
        GET,
        POST
    }
}
