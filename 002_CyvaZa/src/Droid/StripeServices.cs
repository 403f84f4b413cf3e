/*
 * Implements IStripeServices on Android; CardToToken returns a constant string without reading the
 * card.
 */
using Android.Webkit;
using CyvaZa.entity;
using CyvaZa.Services;

namespace CyvaZa.Droid
{
    public class StripeServices : IStripeServices
    {
        public string CardToToken(CreditCard creditCard)
        {
            return "test";
        }
    }
}
