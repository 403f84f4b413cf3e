namespace CyvaZa.Helpers
{
    /// <summary>
    /// Outcome of a sign-up; declaration order gives the values 0, 1 and 2.
    /// </summary>
    public enum SignUpResultType
    {
        SignUpped,
        UserExists,
        BadResponse
    }
}
