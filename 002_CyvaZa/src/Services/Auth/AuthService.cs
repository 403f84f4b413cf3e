/*
 * Handles sign-in, sign-up, password reset and verification codes by posting anonymous objects as
 * JSON through the IApiClient. That client is resolved from the Xamarin.Forms DependencyService in
 * the constructor, so IApiClient must be registered before an AuthService is created. Each method
 * builds its body with the key names the server expects, posts it to a fixed UrlConstant URL, and
 * maps the HTTP status to a result object. Successful sign-in, sign-up and code submission all
 * read a JSON object whose "user" property holds the UserInfo.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyvaZa.Helpers;
using CyvaZa.net;
using Xamarin.Forms;
using DewCore.Xamarin.Localization;
using CyvaZa.Services.Api;

namespace CyvaZa.Services.Auth
{
    internal sealed class AuthService : IAuthService
    {

        private readonly IApiClient _apiClient;

        public AuthService()
        {
            _apiClient = DependencyService.Get<IApiClient>();
        }

        public async Task<AuthResult> SignInAsync(string email, string password)
        {
            // Anonymous-type property names become the JSON keys exactly as written, giving
            // {"email":…,"password":…}.
            var body = new
            {
                email,
                password
            };

            // ConfigureAwait(false) lets the rest of the method continue off the captured context,
            // so code after this point must not touch UI objects.
            var response = await _apiClient.PostAsync(new Uri(UrlConstant.LOGIN_ACCOUNT_URL), body).ConfigureAwait(false);
            var responseStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                // The success body is read as a dictionary of UserInfo values. If the body has no
                // "user" key, the indexer throws KeyNotFoundException.
                var responseData = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, UserInfo>>(responseStr);
                return AuthResult.Success(responseData["user"]);
            }

            // Error bodies are tried as AuthError first. Only malformed JSON falls back to an
            // Unknown failure with the localized "LoginFailed" text.
            try
            {
                var error = JsonConvert.DeserializeObject<AuthError>(responseStr);
                return AuthResult.Failure(error);
            }
            catch (JsonException)
            {
                return AuthResult.Failure(AuthResult.ErrorType.Unknown, _.GetString("LoginFailed"));
            }

        }

        public async Task<Result> ResetPasswordAsync(string email)
        {
            var body = new
            {
                email
            };

            // Only the status code decides the result here; the response body is never read.
            var response = await _apiClient.PostAsync(new Uri(UrlConstant.PASSWORD_RESET_URL), body).ConfigureAwait(true);

            return response.IsSuccessStatusCode ? Result.Success() : Result.Failure("Reset Password Failed");
        }

        public async Task<SignUpResult> SignUpAsync(string firstName, string lastName, string email, string password, string confirmedPassword, string phoneNumber, string schoolCode)
        {

            // The snake_case keys are spelled out in the anonymous type because the body is
            // serialized without any naming strategy.
            var body = new
            {
                first_name = firstName,
                last_name = lastName,
                email,
                password,
                confirm_password = confirmedPassword,
                phone = phoneNumber,
                school_code = schoolCode
            };

            var response = await _apiClient.PostAsync(new Uri(UrlConstant.REGISTER_ACCOUNT_URL), body).ConfigureAwait(true);

            var responseStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // Status mapping: 200 returns the user; 400 and 500 carry the server's detail text;
            // 422 means the account already exists. Any other code, including other 2xx codes,
            // becomes a generic bad response.
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    var responseData = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, UserInfo>>(responseStr);
                    return SignUpResult.SignUpped(responseData["user"]);
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.InternalServerError:
                    var obj = JsonConvert.DeserializeObject<SignupPage.ErrObj>(responseStr);
                    return SignUpResult.BadResponse(obj.detail);
                case HttpStatusCode.UnprocessableEntity:
                    return SignUpResult.UserExists();
                default:
                    return SignUpResult.BadResponse("Unknown status code.");
            }


        }

        public async Task<Result<VerificationResult>> RequestVerificationCode(string email, string method)
        {
            var body = new
            {
                email,
                method
            };

            var response = await _apiClient.PostAsync(new Uri(UrlConstant.REQUEST_VERIFICATION_CODE), body).ConfigureAwait(false);
            var responseStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                return Result<VerificationResult>.Failure("Something went wrong.");
            }
            else
            {
                // The body is parsed to a JToken and converted to VerificationResult using a
                // default serializer.
                var verificationResult = JToken.Parse(responseStr).ToObject<VerificationResult>();
                return Result<VerificationResult>.Success(verificationResult);
            }
        }

        public async Task<Result<UserInfo>> SubmitVerificationCode(string verificationId, string code)
        {
            // The verificationId argument is sent under the JSON key "token".
            var body = new
            {
                token = verificationId,
                code,
            };

            var response = await _apiClient.PostAsync(new Uri(UrlConstant.SUBMIT_VERIFICATION_CODE), body).ConfigureAwait(false);
            var responseStr = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Every non-success status yields the same fixed message; the body read above is
            // ignored in that case.
            if (!response.IsSuccessStatusCode)
            {
                return Result<UserInfo>.Failure("Something went wrong.");
            }
            else
            {
                var responseData = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, UserInfo>>(responseStr);
                return Result<UserInfo>.Success(responseData["user"]);
            }
        }

    }
}
