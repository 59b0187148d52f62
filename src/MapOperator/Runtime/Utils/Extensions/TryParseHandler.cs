/*
 * A parse attempt that returns success and gives the parsed value out.
 */
namespace MapOperator.Runtime.Utils.Extensions
{
    public delegate bool TryParseHandler<T>(string text, out T value);
}
