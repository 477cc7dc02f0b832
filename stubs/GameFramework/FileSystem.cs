// Working replacement of GameFramework's FileSystem namespace, as far as the files import it: they
// name the namespace and use nothing in it.
namespace GameFramework.FileSystem
{
    public partial interface IFileSystem
    {
    }
}
