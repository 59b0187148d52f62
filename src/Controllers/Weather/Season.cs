/*
 * Lists the seasons, with None as the first value.
 */
namespace Controllers.Weather
{
    public enum Season
    {
        None, Summer, Autumn, Winter, Spring
    }
}
