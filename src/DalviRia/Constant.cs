// The project's own constants: which procedure ProcedureChange goes on to (0 main menu, 1 game).
namespace DalviRia
{
    public static class Constant
    {
        public static class ProcedureData
        {
            public static int ProdedureId;
        }
    }
}
