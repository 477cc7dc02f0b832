// The project's own result of an asynchronous load: LoadInfoSuccess or LoadInfoFail.
namespace DalviRia
{
    public abstract class LoadInfo
    {
    }
}
