/*
 * Defines two gender values; by enum default Male is 0 and Female is 1.
 */
namespace CyvaZa.Services
{
    public enum UserGender
    {
        Male,
        Female
    }
}
