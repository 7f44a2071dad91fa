/*
 * Declares an empty class with no members in this namespace.
 */
namespace RenriNor.Enums
{
    public class Enums
    {
    }
}
