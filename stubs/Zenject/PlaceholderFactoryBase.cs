// Stand-in for Zenject's PlaceholderFactoryBase: calls the function its container gave it to make an object.
using System;

namespace Zenject
{
    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        private Func<object[], object> _creator;

        Func<object[], object> IPlaceholderFactory.Creator
        {
            set => _creator = value;
        }

        protected TValue CreateInternal(params object[] args)
        {
            if (_creator == null)
            {
                throw new ZenjectException($"Factory '{GetType()}' was not bound with BindFactory");
            }
            return (TValue)_creator(args);
        }
    }
}
