using Leader.Controllers;

namespace Example
{
    /// <summary>
    /// the app's controller: its inherited POST /Login signs a stored ticket in or signs out.
    /// </summary>
    public class AuthController : AuthControllerBase
    {
    }
}
