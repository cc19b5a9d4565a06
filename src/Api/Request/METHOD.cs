/*
 * HTTP verbs a request can use; order must match MethodExt's array.
 */
namespace ConferenceER_Reception.Api.Request
{
    public enum METHOD
    {
        GET, POST, DELETE, PUT, HEAD
    }
}
