/*
 * Loads a traffic vehicle's registered pieces through a creation service and reports back when
 * they have all finished loading. Setup registers the pieces, copies them into a pending list and
 * starts each load with OnPieceLoaded as its callback. Each callback removes its piece from the
 * list, and once the list is empty the stored callback receives this collection.
 */
using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;
using UnityEngine.AI;
using VehicleFactory;

[System.Serializable]
public class TrafficVehiclePieceCollection : GlobalPieceCollection
{
    [SerializeField] private TrafficVehicleInfo.Id _id;
    [SerializeField] protected VehiclePiece _rootPrefab;
    [SerializeField] protected VehiclePiece _physicsPrefab;
    [SerializeField] protected VehiclePiece _model3DPrefab;

    public TrafficVehicleInfo.Id Id => _id;
    public VehiclePiece RootPrefab => _rootPrefab;
    public VehiclePiece PhysicsPrefab => _physicsPrefab;
    public VehiclePiece Model3DPrefab => _model3DPrefab;

    private System.Action<TrafficVehiclePieceCollection> onVehicleLoaded;


    public void Setup(
    IGameObjectCreationService gameObjectCreationService,
    System.Action<TrafficVehiclePieceCollection> onVehicleLoaded
    )
    {
        RegisterAllPieces();

        // The pending list is filled before any load starts, so a piece that finishes inside
        // SetSpawnServiceAndLoad is already tracked.
        remainingPiecesToBeLoaded = new List<VehiclePiece>(allPieces.Values);
        this.onVehicleLoaded = onVehicleLoaded;

        foreach (var piece in allPieces.Values)
        {
            piece.SetSpawnServiceAndLoad(gameObjectCreationService, OnPieceLoaded);
        }

    }

    public void Dispose()
    {
        // When allPieces is null, Dispose does nothing.
        if (allPieces == null)
            return;

        foreach (var piece in allPieces.Values)
        {
            piece.Dispose();
        }
    }

    private void OnPieceLoaded(VehiclePiece piece)
    {
        if (remainingPiecesToBeLoaded.Contains(piece))
            remainingPiecesToBeLoaded.Remove(piece);

        if (remainingPiecesToBeLoaded.Count <= 0 && ObjectUtil.IsNotNull(onVehicleLoaded))
            onVehicleLoaded(this);
    }
}
