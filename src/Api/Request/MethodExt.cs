/*
 * Maps each METHOD value to its verb text by indexing an array kept in declaration order.
 */
using System;

namespace ConferenceER_Reception.Api.Request
{
    public static class MethodExt
    {
        public static String toString(this METHOD method)
        {
            String[] arr = {
                "GET", "POST", "DELETE", "PUT", "HEAD"
            };
            return arr[(int)method];
        }
    }
}
