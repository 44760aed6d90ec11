// Stand-in for Zenject (dependency injection): installers and the scene context that runs them
// and injects the scene's behaviours.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class ScriptableObjectInstaller : ScriptableObject
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    /// <summary>Put first in the scene: its Awake installs the bindings and injects the scene.</summary>
    public class SceneContext : MonoBehaviour
    {
        [SerializeField]
        private List<MonoInstaller> monoInstallers = new List<MonoInstaller>();

        [SerializeField]
        private List<ScriptableObjectInstaller> scriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        private void Awake()
        {
            // Taken first, so objects the container makes (and injects itself) are not injected twice.
            MonoBehaviour[] sceneBehaviours = FindObjectsOfType<MonoBehaviour>();
            var container = new DiContainer();
            foreach (MonoInstaller installer in monoInstallers)
            {
                if (installer != null)
                {
                    installer.Install(container);
                }
            }
            foreach (ScriptableObjectInstaller installer in scriptableObjectInstallers)
            {
                if (installer != null)
                {
                    installer.Install(container);
                }
            }
            container.ResolveNonLazy();
            foreach (MonoBehaviour behaviour in sceneBehaviours)
            {
                if (behaviour != null)
                {
                    container.Inject(behaviour);
                }
            }
        }
    }
}
