/*
 * Integer layer constants. NonMapBg equals ~MapBg (-513 == ~512) and ReboundArea is 1024, while
 * UI, Default and UIModel are small integers.
 */
namespace DalviRia
{
    public class Layer
    {
        public const int MapBg                 = 512;
        public const int NonMapBg              = -513;
        public const int ReboundArea           = 1024;
        public const int UI                    = 5;
        public const int Default               = 0;
        public const int UIModel               = 12;
    }
}
