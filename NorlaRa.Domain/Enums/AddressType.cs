/*
 * Defines the address kinds, stored as explicit values 1 and 2.
 */
namespace NorlaRa.Domain.Enums
{
    public enum AddressType
    {
        Home = 1,
        Office = 2
    }
}
