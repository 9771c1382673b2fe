// Stands in for the desktop client's hidden numbers: each one is its own key.
namespace Finkit.ManicTime.Common.Core
{
    public static class ConstantProvider
    {
        public static int GetValue(int key)
        {
            return key;
        }
    }
}
