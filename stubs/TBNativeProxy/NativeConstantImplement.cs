// Stand-in for the terminal's TBNativeProxy: the native constant table (only named by an alias here).
namespace TBNativeProxy
{
    public static class NativeConstantImplement
    {
    }
}
