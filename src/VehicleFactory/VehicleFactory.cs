/*
 * Defines what vehicle factories expose: a motor factory, trailer factories, and each factory's
 * lights descriptor. VehiclePiece hands its own GameObject to a creation service and records the
 * instance it gets back. GlobalPieceCollection indexes every live VehiclePiece held in a field of
 * the collection, keyed by field name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TellaDor.Services;
using UnityEngine;

// Vehicle factories and the pieces a vehicle is spawned from.
namespace VehicleFactory
{
    public interface IVehicleFactoryService
    {
        IVehicleFactory MotorVehicleFactory { get; }
        IVehicleFactory[] TrailerFactories { get; }
    }

    public interface IVehicleFactory
    {
        VehicleLightsDescriptor InstantiateLights();
    }

    public class VehiclePiece : MonoBehaviour
    {
        public GameObject Spawned { get; private set; }

        public void SetSpawnServiceAndLoad(IGameObjectCreationService service, Action<VehiclePiece> onLoaded)
        {
            // Spawned is set before onLoaded runs, so the callback already sees the new instance.
            service.CreateGameObject(gameObject, instance =>
            {
                Spawned = instance;
                onLoaded(this);
            });
        }

        public void Dispose()
        {
            Destroy(Spawned);
        }
    }

    [Serializable]
    public class GlobalPieceCollection
    {
        protected Dictionary<string, VehiclePiece> allPieces;
        protected List<VehiclePiece> remainingPiecesToBeLoaded;

        protected void RegisterAllPieces()
        {
            allPieces = new Dictionary<string, VehiclePiece>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Walking up through base types with DeclaredOnly also reaches private fields of base
            // classes. The bool test skips null and destroyed pieces. Because the derived type is
            // visited first, a base field with the same name overwrites the derived entry.
            for (Type type = GetType(); type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(flags))
                    if (field.GetValue(this) is VehiclePiece piece && piece)
                        allPieces[field.Name] = piece;
        }
    }

    public class TrafficVehicleInfo
    {
        public enum Id
        {
            Car
        }
    }
}
