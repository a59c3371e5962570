/*
 * Body and reply of the /Login endpoint. A missing body means logout, and a null or empty
 * SessionId makes the login fail.
 */
namespace Leader.Models
{
    public class LoginRequest
    {
        public string SessionId { get; set; }
    }
    public class LoginResponse
    {
        public bool Success { get; set; }
    }
}
