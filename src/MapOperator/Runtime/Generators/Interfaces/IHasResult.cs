/*
 * Exposes one produced value of type T, covariantly.
 */
namespace MapOperator.Runtime.Generators.Interfaces
{
    public interface IHasResult<out T>
    {
        T GetResult();
    }
}
