// Plain stand-in: the namespace of the ProCamera2D package, which two game files import but do not use.
namespace Com.LuisPedroFonseca.ProCamera2D
{
    internal class Unused
    {
    }
}
