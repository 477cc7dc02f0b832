// The project's own base of its procedures: the framework's procedure with the scene's loading screen.
namespace DalviRia
{
    public abstract class ProcedureBase : GameFramework.Procedure.ProcedureBase
    {
        protected LoadForm loadForm;
    }
}
