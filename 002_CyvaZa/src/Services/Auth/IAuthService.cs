using System.Threading.Tasks;
using CyvaZa.Helpers;

namespace CyvaZa.Services.Auth
{
    public interface IAuthService
    {
        Task<AuthResult> SignInAsync(string email, string password);
        Task<Result> ResetPasswordAsync(string email);
        Task<SignUpResult> SignUpAsync(string firstName, string lastName, string email, string password, string confirmedPassword, string phoneNumber, string schoolCode);
        Task<Result<VerificationResult>> RequestVerificationCode(string email, string method);
        /// <summary>
        /// Pairs a verification id with the code the user received; the result carries UserInfo.
        /// </summary>
        Task<Result<UserInfo>> SubmitVerificationCode(string verificationId, string code);
    }
}
