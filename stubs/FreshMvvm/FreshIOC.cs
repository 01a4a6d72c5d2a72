// Stand-in for the FreshMvvm package (not served here): FreshIOC, the container the app and
// Rg.Forms.FreshMvvm register into and resolve from. The work is handed to Unity's container.
using Unity;
using Unity.Lifetime;

namespace FreshMvvm
{
    /// <summary>
    /// The container. A later registration of the same type (and name) replaces the earlier one;
    /// concrete types resolve without registration, their constructors' parameters resolved in turn.
    /// </summary>
    public interface IFreshIOC
    {
        void Register<RegisterType>(RegisterType instance) where RegisterType : class;

        void Register<RegisterType>(RegisterType instance, string name) where RegisterType : class;

        IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType;

        ResolveType Resolve<ResolveType>() where ResolveType : class;

        ResolveType Resolve<ResolveType>(string name) where ResolveType : class;
    }

    public interface IRegisterOptions
    {
        IRegisterOptions AsSingleton();
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new UnityFreshIOC();
    }

    internal class UnityFreshIOC : IFreshIOC
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            Register(instance, null);
        }

        public void Register<RegisterType>(RegisterType instance, string name) where RegisterType : class
        {
            // A factory handing back the instance: a later registration replaces it without disposing
            // it, as the same instance can be registered again (and pages stay in use).
            _container.RegisterFactory<RegisterType>(name, container => instance);
        }

        public IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            _container.RegisterType<RegisterType, RegisterImplementation>();
            return new RegisterOptions(() => _container.RegisterType<RegisterType, RegisterImplementation>(new ContainerControlledLifetimeManager()));
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            return _container.Resolve<ResolveType>();
        }

        public ResolveType Resolve<ResolveType>(string name) where ResolveType : class
        {
            return _container.Resolve<ResolveType>(name);
        }

        private class RegisterOptions : IRegisterOptions
        {
            private readonly System.Action _asSingleton;

            public RegisterOptions(System.Action asSingleton)
            {
                _asSingleton = asSingleton;
            }

            public IRegisterOptions AsSingleton()
            {
                _asSingleton();
                return this;
            }
        }
    }
}
