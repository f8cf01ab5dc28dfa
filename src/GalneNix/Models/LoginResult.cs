/*
 * Login outcome holding a success flag and a reason; it converts implicitly to bool, so it can be
 * tested directly in a condition.
 */
namespace GalneNix.Models
{
    public struct LoginResult
    {
        public bool Success
        {
            get;
            private set;
        }

        public string Reason
        {
            get;
            private set;
        }

        public LoginResult(bool success, string reason) : this()
        {
            this.Success = success;
            this.Reason = reason;
        }

        public static implicit operator bool(LoginResult result)
        {
            return result.Success;
        }
    }
}
