/*
 * Declares an attribute as a name and value, both strings.
 */
namespace IPPLib.Interfaces
{
    public interface IAttribute
    {
        string Name { get; set; }

        string Value { get; set; }
    }
}
