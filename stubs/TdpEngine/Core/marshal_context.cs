// Stand-in for msclr::interop::marshal_context of the Microsoft C++ support library: the engines
// only create and drop it; strings are marshalled by the engines themselves.
namespace msclr.interop
{
    internal sealed class marshal_context
    {
    }
}
