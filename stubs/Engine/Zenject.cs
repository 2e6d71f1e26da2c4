// Stand-in for the Zenject dependency-injection package: a small working container with only the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Limited to fields and methods here, unlike Zenject, whose attribute also marks constructors,
    /// properties and parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface IFactory<TParam1, TParam2, TValue>
    {
        TValue Create(TParam1 p1, TParam2 p2);
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container;

        public abstract void InstallBindings();
    }

    public class Binder
    {
        internal Type Concrete;
        internal GameObject Prefab;
        internal object Instance;
        internal bool Single;
    }

    public class Binder<T> : Binder
    {
        public Binder<T> To<U>() where U : T
        {
            Concrete = typeof(U);
            return this;
        }

        public Binder<T> FromPrefab(GameObject prefab)
        {
            Prefab = prefab;
            return this;
        }

        public Binder<T> FromInstance(T instance)
        {
            Instance = instance;
            return this;
        }

        public void AsSingle() => Single = true;
    }

    public class FactoryBinder<TParam1, TParam2, TContract>
    {
        internal Binder B;

        public void FromFactory<F>() where F : IFactory<TParam1, TParam2, TContract>
        {
            B.Concrete = typeof(F);
            B.Single = true;
        }
    }

    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly List<(Type Contract, Binder B)> bindings = new List<(Type, Binder)>();
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();

        public Binder<T> Bind<T>() => Add(new Binder<T> { Concrete = typeof(T) }, typeof(T));

        public Binder<T> BindAllInterfaces<T>() => Add(new Binder<T> { Concrete = typeof(T) }, typeof(T).GetInterfaces());

        public FactoryBinder<TParam1, TParam2, TContract> BindIFactory<TParam1, TParam2, TContract>() =>
            new FactoryBinder<TParam1, TParam2, TContract> { B = Bind<IFactory<TParam1, TParam2, TContract>>() };

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public List<T> ResolveAll<T>() => bindings.Where(x => x.Contract == typeof(T)).Select(x => (T)Get(x.B)).ToList();

        /// <summary>
        /// Fills only [Inject] fields and methods, unlike Zenject, which also injects properties.
        /// </summary>
        public void Inject(object o)
        {
            var types = new List<Type>();
            for (var t = o.GetType(); t != null; t = t.BaseType)
                types.Insert(0, t);
            foreach (var f in types.SelectMany(t => t.GetFields(Members)).Where(f => f.IsDefined(typeof(InjectAttribute))))
                f.SetValue(o, Resolve(f.FieldType));
            foreach (var m in types.SelectMany(t => t.GetMethods(Members)).Where(m => m.IsDefined(typeof(InjectAttribute))))
                m.Invoke(o, Args(m));
        }

        Binder<T> Add<T>(Binder<T> b, params Type[] contracts)
        {
            foreach (var c in contracts)
                bindings.Add((c, b));
            return b;
        }

        object Resolve(Type t)
        {
            if (t == typeof(DiContainer))
                return this;
            // Takes the first binding when several match a contract, unlike Zenject, which throws
            // on multiple matches.
            var b = bindings.Find(x => x.Contract == t).B ?? throw new InvalidOperationException("Zenject: nothing bound to " + t);
            return Get(b);
        }

        object Get(Binder b)
        {
            if (b.Instance != null)
                return b.Instance;
            if (b.Single && singles.TryGetValue(b.Concrete, out var s))
                return s;
            var o = Create(b);
            if (b.Single)
                singles[b.Concrete] = o;
            Inject(o);
            return o;
        }

        object Create(Binder b)
        {
            var t = b.Concrete;
            if (b.Prefab != null)
                return Call(nameof(Spawn), t, b.Prefab);
            if (typeof(Component).IsAssignableFrom(t))
                return Call(nameof(NewComponent), t);
            var c = t.GetConstructors().OrderByDescending(x => x.GetParameters().Length).FirstOrDefault()
                    ?? throw new InvalidOperationException("Zenject: cannot create " + t);
            return c.Invoke(Args(c));
        }

        object[] Args(MethodBase m) => m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();

        static object Call(string name, Type t, params object[] args) =>
            typeof(DiContainer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(t).Invoke(null, args);

        static T Spawn<T>(GameObject prefab) => UnityEngine.Object.Instantiate(prefab).GetComponent<T>();

        static T NewComponent<T>() where T : Component, new() => new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
