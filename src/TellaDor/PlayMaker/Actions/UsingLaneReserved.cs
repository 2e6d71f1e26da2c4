/*
 * Sends sendEvent to eventTarget on every frame in which the main vehicle's perception reports it
 * is not in the correct lane, the opposite test of UsingCorrectLane; the action never finishes.
 * Until the vehicle-ready callback registered at injection supplies the perception controller,
 * nothing is sent.
 */
using HutongGames.PlayMaker;
using Perception;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when vehicle is in an incorrect lane")]
    public class UsingLaneReserved : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;
        
        [Tooltip("The event to send.")]
        [RequiredField]
        public FsmEvent sendEvent;

        private IVehicleService vehicleService;
        private IVehiclePerceptionController vehiclePerception;
    
        [Inject]
        public void PostInject(IVehicleService _vehicleService)
        {
            vehicleService = _vehicleService;
            vehicleService.SubscribeVehicleReady(onServiceReady);
        }

        private void onServiceReady()
        {
            vehiclePerception = vehicleService.MainVehicle.PerceptionController;
        }

        /// <summary>
        /// No check on entry; the first test runs on the first update.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnUpdate()
        {
            CheckLane();
        }

        private void CheckLane()
        {
            // A missing perception controller sends nothing rather than counting as a wrong lane.
            if (ObjectUtil.IsNotNull(vehiclePerception) && !vehiclePerception.IsInCorrectLane)
            {
                Fsm.Event(eventTarget, sendEvent);
            }
        }
    }
}
