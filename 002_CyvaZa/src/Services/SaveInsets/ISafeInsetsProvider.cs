/*
 * Declares ISafeInsetsProvider, a service contract with no members to implement.
 */
namespace CyvaZa.Services.SaveInsets
{
    public interface ISafeInsetsProvider
    {
    }
}
