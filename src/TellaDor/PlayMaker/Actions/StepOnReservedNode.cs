/*
 * Sends sendInfractionEvent to eventTarget whenever the main vehicle's perception reports it has
 * stepped on a reserved node. It never finishes, so it checks on entry and then every frame while
 * the state is active. The perception controller is captured by the vehicle-ready callback
 * registered at injection; before that, the checks are skipped.
 */
using HutongGames.PlayMaker;
using Perception;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when it has stepped on reserved node")]
    public class StepOnReservedNode : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;

        [RequiredField]
        [Tooltip("The event to send when exists infraction.")]
        public FsmEvent sendInfractionEvent;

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
        /// Editor reset leaves no target and no event.
        /// </summary>
        public override void Reset()
        {
            eventTarget = null;
            sendInfractionEvent = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            CheckYield();
        }

        public override void OnUpdate()
        {
            CheckYield();
        }

        private void CheckYield()
        {
            // The event is sent on each check that sees the flag set, not just the first.
            if (ObjectUtil.IsNotNull(vehiclePerception) && vehiclePerception.HasSteppedOnReservedNode)
            {
                Fsm.Event(eventTarget, sendInfractionEvent);
            }
        }
    }
}
