/*
 * Sends sendEvent to eventTarget when the main vehicle's perception reports a stop sign whose
 * status is Seen. It checks once on entry, or on every frame when everyFrame is set. The
 * perception controller comes from the vehicle-ready callback registered at injection; until it
 * arrives, each check is skipped.
 */
using HutongGames.PlayMaker;
using Perception;
using Perception.Stimulus;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when exists a stop")]
    public class HasStop : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;
        
        [Tooltip("The event to send.")]
        [RequiredField]
        public FsmEvent sendEvent;
        
        [Tooltip("Repeat every frame.")]
        public bool everyFrame;
        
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

        public override void OnEnter()
        {
            base.OnEnter ();
            CheckStop ();
            // Without everyFrame the state gets one check at entry and no updates after Finish.
            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            CheckStop();
        }

        private void CheckStop()
        {
            // A stop that is present but not yet Seen sends nothing.
            if (ObjectUtil.IsNotNull (vehiclePerception) 
                && vehiclePerception.HasStop
                && vehiclePerception.CurrentStopStatus == PrioritySignalStimulus.IntersectionStatus.Seen)
            {
                Fsm.Event (eventTarget, sendEvent);
            }
        }
    }
}
