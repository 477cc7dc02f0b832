/*
 * Names the form data arrives in: text, a byte array or a stream.
 */
namespace GameFramework
{
    public enum LoadType
    {
        Text,
        Bytes,
        Stream,
    }
}
