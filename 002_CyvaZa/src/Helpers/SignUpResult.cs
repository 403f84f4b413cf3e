/*
 * Sign-up outcome with three cases, each picked by its factory. SignUpped carries UserInfo,
 * UserExists carries nothing else, and BadResponse carries Message. Fields that a case does not
 * set stay null.
 */
using System;
using CyvaZa.Services;

namespace CyvaZa.Helpers
{
    public sealed class SignUpResult
    {
        public string Message { get; private set; }

        public SignUpResultType Type { get; private set; }

        public UserInfo UserInfo { get; private set; }

        private SignUpResult() { }

        public static SignUpResult SignUpped(UserInfo userInfo) => new SignUpResult { UserInfo = userInfo, Type = SignUpResultType.SignUpped };
        public static SignUpResult UserExists() => new SignUpResult { Type = SignUpResultType.UserExists };
        public static SignUpResult BadResponse(string message) => new SignUpResult { Message = message, Type = SignUpResultType.BadResponse };
    }
}
