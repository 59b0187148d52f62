// Stand-in for Zenject's InjectContext: tells an OnInstantiated callback which container made the object.
namespace Zenject
{
    public class InjectContext
    {
        public InjectContext(DiContainer container)
        {
            Container = container;
        }

        public DiContainer Container { get; }
    }
}
