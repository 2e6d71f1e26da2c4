/*
 * Sends sendEvent to eventTarget on every frame in which the main vehicle's perception reports it
 * is in the correct lane; the action never finishes. The perception controller is set by the
 * vehicle-ready callback registered at injection, and checks are skipped until then.
 */
using HutongGames.PlayMaker;
using Perception;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when vehicle is in a correct lane")]
    public class UsingCorrectLane : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;
        
        [RequiredField]
        [Tooltip("The event to send.")]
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
        /// Entry runs no check, so the first test happens on the first update.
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
            // UsingLaneReserved tests the same flag negated.
            if (ObjectUtil.IsNotNull(vehiclePerception) && vehiclePerception.IsInCorrectLane)
            {
                Fsm.Event(eventTarget, sendEvent);
            }
        }
    }
}
