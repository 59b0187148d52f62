// Stand-in for the binder returned by DeclareSignal: a signal with no subscriber is ignored when fired.
namespace Zenject
{
    public class SignalDeclarationBinder
    {
        public SignalDeclarationBinder OptionalSubscriber()
        {
            return this;
        }
    }
}
