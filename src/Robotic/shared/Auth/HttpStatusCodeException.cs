/*
 * Exception carrying an HTTP status code. HttpStatusCodeFilter turns it into that status on the
 * response.
 */
using System;
using System.Net;

namespace Leader.Services
{
    public class HttpStatusCodeException : Exception
    {
        /// <summary>
        /// http status code.
        /// </summary>
        public HttpStatusCode Code { get; private set; }

        public HttpStatusCodeException(HttpStatusCode code, string message = null) : base(message)
        {
            Code = code;
        }
    }
}
