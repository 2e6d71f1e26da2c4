// The project's core services: context, flow orchestration, coroutines, game-object creation, results and the start.
using System;
using System.Collections.Generic;
using TellaDor.Configuration;
using TellaDor.Services.Audio;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.TrainingManager;
using UnityEngine;
using Zenject;

namespace TellaDor.Services
{
    /// <summary>
    /// ServicesInstaller binds each service as one shared instance and binds the
    /// ProductConfiguration it is given as IConfiguration, so everything resolved from a container
    /// shares one context store, one orchestrator and one coroutine runner. ContextService stores
    /// any value by name, Orchestrator calls its subscribers in subscription order, and
    /// CoroutineService drives IEnumerator&lt;float&gt; routines whose yielded floats are delays in
    /// seconds.
    /// </summary>
    public interface IContextService
    {
        T GetVariableValue<T>(string name);
        void SetVariableValue<T>(string name, T value);
    }

    public class ContextService : IContextService
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// A missing name gives default(T), such as 0 for int. A stored value of another type
        /// throws InvalidCastException on the unboxing cast; for example, an int that is stored and
        /// read back as long throws.
        /// </summary>
        public T GetVariableValue<T>(string name) => values.TryGetValue(name, out var value) ? (T) value : default;

        /// <summary>
        /// Setting a name that already exists overwrites it, so the last write wins.
        /// </summary>
        public void SetVariableValue<T>(string name, T value) => values[name] = value;
    }

    public interface IInitializeInScene
    {
        void InitializeInScene();
    }

    public interface IFinalizeInExercise
    {
        void FinalizeInExercise();
    }

    public interface IOrchestrator
    {
        void SubscribeInitializeInScene(IInitializeInScene s);
        void SubscribeFinalizeInExercise(IFinalizeInExercise s);
        void InitializeInScene();
        void FinalizeInExercise();
    }

    public class Orchestrator : IOrchestrator
    {
        private readonly List<IInitializeInScene> initializers = new List<IInitializeInScene>();
        private readonly List<IFinalizeInExercise> finalizers = new List<IFinalizeInExercise>();

        public void SubscribeInitializeInScene(IInitializeInScene s) => initializers.Add(s);

        public void SubscribeFinalizeInExercise(IFinalizeInExercise s) => finalizers.Add(s);

        /// <summary>
        /// Subscribers are called from a copy of the list, so one that subscribes another during
        /// the call does not change this pass, and the new subscriber runs from the next call on.
        /// An object that is subscribed twice is called twice.
        /// </summary>
        public void InitializeInScene() => new List<IInitializeInScene>(initializers).ForEach(s => s.InitializeInScene());

        public void FinalizeInExercise() => new List<IFinalizeInExercise>(finalizers).ForEach(s => s.FinalizeInExercise());
    }

    public interface IService
    {
        bool IsServiceReady { get; }
        event Action<IService> OnServiceReady;
    }

    public interface ICoroutineService
    {
        IEnumerator<float> StartCoroutine(object owner, IEnumerator<float> routine);
        void StopCoroutine(object owner, IEnumerator<float> routine);
    }

    /// Runs each routine's next step once the seconds it yielded have passed.
    public class CoroutineService : MonoBehaviour, ICoroutineService
    {
        /// <summary>
        /// Maps each running routine to the Time.time at which its next step is due; once a routine
        /// is removed, it is no longer stepped.
        /// </summary>
        private readonly Dictionary<IEnumerator<float>, float> dueTimes = new Dictionary<IEnumerator<float>, float>();

        /// <summary>
        /// The first step runs at once inside this call, and owner is not used. A routine that ends
        /// on that first step is never stored. If a routine yields 0.5 at Time.time 10, its next
        /// step is due at 10.5.
        /// </summary>
        public IEnumerator<float> StartCoroutine(object owner, IEnumerator<float> routine)
        {
            Step(routine);
            return routine;
        }

        /// <summary>
        /// Routines are stopped by identity only, and stopping a routine that is not running does
        /// nothing.
        /// </summary>
        public void StopCoroutine(object owner, IEnumerator<float> routine) => dueTimes.Remove(routine);

        private void Update()
        {
            // The entries are copied first because Step changes dueTimes, and a foreach over a
            // Dictionary that changes throws. The ContainsKey check skips a routine that was
            // stopped earlier in the same pass.
            foreach (var entry in new List<KeyValuePair<IEnumerator<float>, float>>(dueTimes))
            {
                if (entry.Value <= Time.time && dueTimes.ContainsKey(entry.Key))
                    Step(entry.Key);
            }
        }

        private void Step(IEnumerator<float> routine)
        {
            // A routine that yields 0 is due at once but takes its next step on the next Update,
            // so each routine takes at most one step per frame.
            if (routine.MoveNext())
                dueTimes[routine] = Time.time + routine.Current;
            else
                dueTimes.Remove(routine);
        }
    }

    public interface IInputService
    {
        void SubscribeButtonPressed(Action<InputEventData> handler, int action);
        void SubscribeButtonReleased(Action<InputEventData> handler, int action);
        void UnsubscribeButtonPressed(Action<InputEventData> handler, int action);
        void UnsubscribeButtonReleased(Action<InputEventData> handler, int action);
        bool GetButton(int action);
    }

    public class InputEventData
    {
    }

    public interface IVehicleLightsController
    {
        bool IsReady { get; }
        event Action OnReady;
        bool GetLightStatus(VehicleLightsController.LightID id);
        void SetLightEnabled(VehicleLightsController.LightID id, bool enabled);
    }

    public interface IGameObjectCreationService
    {
        void CreateGameObject(GameObject prefab, Action<GameObject> onCreated);
    }

    public class GameObjectCreationService : IGameObjectCreationService
    {
        /// <summary>
        /// The clone is handed to the callback synchronously, inside this call.
        /// </summary>
        public void CreateGameObject(GameObject prefab, Action<GameObject> onCreated) => onCreated(UnityEngine.Object.Instantiate(prefab));
    }

    public interface ITrafficService
    {
    }

    public class ExerciseResult : ScriptableObject, Domain2.IExerciseResult
    {
        public List<ExerciseGoal> Goals;
        public float StartingPoints;
        public float EndPoints;
        public int ExerciseCalification;
    }

    [Serializable]
    public class ExerciseGoal
    {
        public string Achieved;
    }

    public class VehicleSoundsFactory : IFactory<GameObject, bool, VehicleSounds>
    {
        /// <summary>
        /// isMainVehicle is not used, and every call adds a new VehicleSounds component to owner.
        /// </summary>
        public VehicleSounds Create(GameObject owner, bool isMainVehicle) => owner.AddComponent<VehicleSounds>();
    }

    /// The start: binds the project's services and the configuration it is given.
    public class ServicesInstaller : MonoInstaller
    {
        public ProductConfiguration configuration;

        public override void InstallBindings()
        {
            Container.Bind<IContextService>().To<ContextService>().AsSingle();
            Container.Bind<IOrchestrator>().To<Orchestrator>().AsSingle();
            Container.Bind<ICoroutineService>().To<CoroutineService>().AsSingle();
            Container.Bind<IEnvironmentService>().To<SceneEnvironmentService>().AsSingle();
            Container.Bind<ITrainingManagerGlobalService>().To<TrainingManagerGlobalService>().AsSingle();
            Container.Bind<IGameObjectCreationService>().To<GameObjectCreationService>().AsSingle();
            // The configuration field has to be assigned before InstallBindings runs, because
            // whatever it holds at that moment becomes IConfiguration.
            Container.Bind<IConfiguration>().FromInstance(configuration);
        }
    }
}
