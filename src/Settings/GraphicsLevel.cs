/*
 * Graphics presets from VeryLow to Ultra, with Custom last.
 */
namespace Settings
{
    public enum GraphicsLevel
    {
        VeryLow,
        Low,
        Medium,
        High,
        VeryHigh,
        Ultra,
        Custom
    }
}
