namespace MapOperator.Runtime.Generators.Interfaces
{
    /// <summary>
    /// A generator that runs after all ordinary generators have finished.
    /// </summary>
    public abstract class LateGenerator : Generator
    {
    }
}
