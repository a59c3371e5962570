using System.Net;
using Leader.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Xunit;

namespace Security.Tests
{
    public class HttpStatusCodeFilterTests
    {
        static int OnException(Exception exception)
        {
            var context = new ExceptionContext(new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>())
            {
                Exception = exception
            };
            ((IExceptionFilter)new HttpStatusCodeFilter()).OnException(context);
            return ((StatusCodeResult)context.Result).StatusCode;
        }

        [Fact]
        public void AnswersWithTheExceptionsCode()
        {
            Assert.Equal(403, OnException(new HttpStatusCodeException(HttpStatusCode.Forbidden)));
            Assert.Equal(500, OnException(new InvalidOperationException()));
        }
    }
}
