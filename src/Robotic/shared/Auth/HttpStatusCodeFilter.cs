/*
 * MVC filter that turns exceptions thrown from actions into bare status code responses. An
 * HttpStatusCodeException supplies its own code, and every other exception becomes 500. The action
 * hooks do nothing.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Leader.Services
{
    public class HttpStatusCodeFilter : IActionFilter, IExceptionFilter
    {
        void IActionFilter.OnActionExecuted(ActionExecutedContext context)
        {
        }

        void IActionFilter.OnActionExecuting(ActionExecutingContext context)
        {
        }

        void IExceptionFilter.OnException(ExceptionContext context)
        {
            if (context.Exception is HttpStatusCodeException ex)
            {
                // Assigning Result marks the exception as handled. The response carries only the
                // status and no message body.
                context.Result = new StatusCodeResult((int)ex.Code);
            }
            else
            {
                context.Result = new StatusCodeResult(StatusCodes.Status500InternalServerError);
            }
        }
    }
}
