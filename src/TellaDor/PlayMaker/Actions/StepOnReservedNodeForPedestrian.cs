/*
 * Sends sendInfractionEvent to eventTarget whenever the main vehicle's perception reports it has
 * stepped on a pedestrian crossing. With no Finish call, it checks on entry and then every frame
 * while the state is active. Checks are skipped until the vehicle-ready callback registered at
 * injection supplies the perception controller.
 */
using HutongGames.PlayMaker;
using Perception;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when it has stepped on reserved node for one pedestrian")]
    public class StepOnReservedNodeForPedestrian : FsmStateAction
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
            // Reads HasSteppedOnPedestrianCrossing; the event is sent on each check that finds it
            // set.
            if (ObjectUtil.IsNotNull(vehiclePerception) && vehiclePerception.HasSteppedOnPedestrianCrossing)
            {
                Fsm.Event(eventTarget, sendInfractionEvent);
            }
        }
    }
}
