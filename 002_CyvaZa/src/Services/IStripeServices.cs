using CyvaZa.entity;

namespace CyvaZa.Services
{
    public interface IStripeServices
    {
        /// <summary>
        /// Converts card details to a token string synchronously; Android registers StripeServices
        /// for it.
        /// </summary>
        string CardToToken(CreditCard creditCard);
    }
}
