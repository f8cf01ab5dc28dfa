/*
 * Builds a LoginResult from a success flag and a reason string set by chained calls; unset values
 * reach the constructor as false and null.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class LoginResultBuilder
    {
        private bool _success;
        private string _reason;

        public LoginResult Build()
        {
            return new LoginResult(_success, _reason);
        }

        public LoginResultBuilder WithReason(string reason)
        {
            _reason = reason;
            return this;
        }

        public LoginResultBuilder WithSuccess(bool success)
        {
            _success = success;
            return this;
        }
    }
}
