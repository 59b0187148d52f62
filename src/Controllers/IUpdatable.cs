/*
 * Contract for objects updated through a CustomUpdate call.
 */
namespace Controllers
{
    public interface IUpdatable
    {
        void CustomUpdate();
    }
}
