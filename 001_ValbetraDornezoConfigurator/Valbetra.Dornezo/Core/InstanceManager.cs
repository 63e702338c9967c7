using Unity;

namespace Valbetra.Dornezo.Core
{
    /// <summary>
    /// The program's one container: the start registers the real classes in it and every part
    /// resolves them from here.
    /// </summary>
    public static class InstanceManager
    {
        private static readonly IUnityContainer container = new UnityContainer();

        public static IUnityContainer Container
        {
            get { return container; }
        }
    }
}
