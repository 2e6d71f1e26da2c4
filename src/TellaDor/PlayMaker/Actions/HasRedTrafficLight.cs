/*
 * Sends sendEvent to eventTarget when the main vehicle's perception reports a traffic light that
 * is red or yellow and whose intersection status is Seen. It checks once on entry and finishes, or
 * keeps checking each frame when everyFrame is set. The perception controller is captured from the
 * vehicle-ready callback subscribed at injection; before that, checks do nothing.
 */
using HutongGames.PlayMaker;
using Perception;
using Perception.Stimulus;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when exists a red or yellow traffic light")]
    public class HasRedTrafficLight : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;
        
        [RequiredField]
        [Tooltip("The event to send.")]
        public FsmEvent sendEvent;

        [Tooltip("Repeat every frame.")]
        public bool everyFrame;
        
        private IVehicleService vehicleService;
        private IVehiclePerceptionController vehiclePerception;
        
        [Inject]
        public void PostInject(IVehicleService _vehicleService)
        {
            vehicleService = _vehicleService;
            // The callback may fire after this action first runs, so vehiclePerception can still
            // be null during early checks.
            vehicleService.SubscribeVehicleReady(onServiceReady);
        }
        
        private void onServiceReady()
        {
            vehiclePerception = vehicleService.MainVehicle.PerceptionController;
        }

        /// <summary>
        /// Editor defaults: no target, no event, single check.
        /// </summary>
        public override void Reset()
        {
            eventTarget = null;
            sendEvent = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            base.OnEnter ();
            CheckTrafficLight ();
            if (!everyFrame) {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            CheckTrafficLight();
        }

        private void CheckTrafficLight()
        {
            // Green lights, and red or yellow lights not yet at status Seen, send nothing.
            if (ObjectUtil.IsNotNull (vehiclePerception) 
                && vehiclePerception.HasTrafficLight
                && (vehiclePerception.TrafficLightColor == TSTrafficLight.LightType.Red || vehiclePerception.TrafficLightColor == TSTrafficLight.LightType.Yellow)
                && vehiclePerception.CurrentTrafficLightStatus == PrioritySignalStimulus.IntersectionStatus.Seen) 
            {
                Fsm.Event (eventTarget, sendEvent);
            }
        }
    }
}
