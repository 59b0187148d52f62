// Stand-in for Rewired's Keyboard: keyboard helpers.
namespace Rewired
{
    public sealed class Keyboard
    {
        public static bool ModifierKeyFlagsContain(ModifierKeyFlags flags, ModifierKey key)
        {
            return key != ModifierKey.None && (flags & (ModifierKeyFlags)(1 << ((int)key - 1))) != 0;
        }
    }
}
