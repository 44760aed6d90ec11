// Stand-in for Zenject (dependency injection): bindings, singletons, constructor and method
// injection, as far as the installers of src/ use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class InjectAttribute : Attribute
    {
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly List<Binder> bindings = new List<Binder>();
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public Binder Bind<TContract>()
        {
            return Add(new Binder(typeof(TContract)));
        }

        /// <summary>Binds T and each interface it implements.</summary>
        public Binder BindInterfacesAndSelfTo<T>()
        {
            return Add(new Binder(typeof(T), typeof(T).GetInterfaces()));
        }

        public Binder BindInstance<T>(T instance)
        {
            return Add(new Binder(typeof(T)) { Instance = instance, HasInstance = true });
        }

        /// <summary>Nothing more: signals are not fired by the stand-in.</summary>
        public void DeclareSignal<T>()
        {
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        /// <summary>Calls the [Inject] methods of the object, base types first, with resolved arguments.</summary>
        public void Inject(object target)
        {
            var types = new List<Type>();
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                types.Insert(0, t);
            }
            foreach (MethodInfo method in types.SelectMany(t => t.GetMethods(Members | BindingFlags.DeclaredOnly)))
            {
                if (method.IsDefined(typeof(InjectAttribute), false))
                {
                    method.Invoke(target, Arguments(method, target.GetType()));
                }
            }
        }

        internal void ResolveNonLazy()
        {
            foreach (Binder binding in bindings.Where(b => b.IsNonLazy).ToList())
            {
                Create(binding);
            }
        }

        private Binder Add(Binder binding)
        {
            bindings.Add(binding);
            return binding;
        }

        private object Resolve(Type type, Type neededBy)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (Binder binding in bindings.Where(b => b.Contracts.Contains(item)))
                {
                    list.Add(Create(binding));
                }
                return list;
            }
            List<Binder> found = bindings.Where(b => b.Contracts.Contains(type)).ToList();
            if (found.Count != 1)
            {
                throw new InvalidOperationException("Zenject: " + (found.Count == 0 ? "no binding" : found.Count + " bindings")
                    + " for " + type.Name + (neededBy == null ? string.Empty : ", needed by " + neededBy.Name)
                    + (found.Count == 0 ? "." : "; inject List<" + type.Name + "> to get them all."));
            }
            return Create(found[0]);
        }

        private object Create(Binder binding)
        {
            if (binding.HasInstance)
            {
                return binding.Instance;
            }
            if (binding.IsSingle && singletons.TryGetValue(binding.Concrete, out object existing))
            {
                return existing;
            }
            object created;
            if (binding.OnNewGameObject)
            {
                var go = new GameObject(binding.Concrete.Name);
                go.SetActive(false);
                go.transform.SetParent(binding.Parent, false);
                created = go.AddComponent(binding.Concrete);
            }
            else
            {
                ConstructorInfo[] all = binding.Concrete.GetConstructors(Members);
                ConstructorInfo constructor = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
                    ?? all.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
                if (constructor == null)
                {
                    throw new InvalidOperationException("Zenject: " + binding.Concrete.Name + " has no public constructor.");
                }
                created = constructor.Invoke(Arguments(constructor, binding.Concrete));
            }
            if (binding.IsSingle)
            {
                singletons[binding.Concrete] = created;
            }
            Inject(created);
            (created as Component)?.gameObject.SetActive(true);
            return created;
        }

        private object[] Arguments(MethodBase method, Type neededBy)
        {
            return method.GetParameters().Select(p => Resolve(p.ParameterType, neededBy)).ToArray();
        }
    }

    /// <summary>One binding and the chain that sets it up.</summary>
    public class Binder
    {
        internal Binder(Type contract, params Type[] more)
        {
            Contracts = new List<Type> { contract };
            Contracts.AddRange(more);
            Concrete = contract;
        }

        internal List<Type> Contracts { get; private set; }
        internal Type Concrete { get; private set; }
        internal object Instance { get; set; }
        internal bool HasInstance { get; set; }
        internal bool OnNewGameObject { get; private set; }
        internal Transform Parent { get; private set; }
        internal bool IsSingle { get; private set; }
        internal bool IsNonLazy { get; private set; }

        public Binder To<TConcrete>()
        {
            Concrete = typeof(TConcrete);
            return this;
        }

        /// <summary>A new game object named after the type, with that component added.</summary>
        public Binder FromNewComponentOnNewGameObject()
        {
            OnNewGameObject = true;
            return this;
        }

        public Binder UnderTransform(Transform parent)
        {
            Parent = parent;
            return this;
        }

        /// <summary>One instance per concrete type, shared by every binding to it.</summary>
        public Binder AsSingle()
        {
            IsSingle = true;
            return this;
        }

        /// <summary>Created when installing ends.</summary>
        public Binder NonLazy()
        {
            IsNonLazy = true;
            return this;
        }
    }
}
