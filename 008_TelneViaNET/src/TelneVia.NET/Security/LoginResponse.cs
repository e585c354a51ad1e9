/*
 * Pairs a success flag with an EnumLoginResponse. The parameterless constructor leaves both at
 * their defaults: false and the enum's zero value.
 */
namespace TelneVia.Security
{
    public class LoginResponse
    {
        public bool loginSuccess { get; set; }
        public EnumLoginResponse loginResponse { get; set; }

        public LoginResponse() { }

        public LoginResponse(bool loginSuccess, EnumLoginResponse loginResponse)
        {
            this.loginSuccess = loginSuccess;
            this.loginResponse = loginResponse;
        }
    }
}
