/*
 * Watches the main vehicle's perception and sends sendEvent to eventTarget while an emergency
 * vehicle is behind it within the distance variable. It never finishes, so it checks on entry and
 * on every frame. The perception controller arrives through the vehicle-ready callback registered
 * at injection, and until then every check is skipped.
 */
using HutongGames.PlayMaker;
using Perception;
using VehicleDynamics;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Traffic Infractions")]
    [Tooltip("Gets feedback when exists a emergency vehicle behind user vehicle at a distance")]
    public class HasEmergencyVehicle : FsmStateAction
    {
        [Tooltip("Where to send the event.")]
        public FsmEventTarget eventTarget;
    	
        [Tooltip("The event to send.")]
        [RequiredField]
        public FsmEvent sendEvent;
        
        [RequiredField]
        [Tooltip("Distance from which the vehicle user must away from the lane")]
        public float thresholdDistance;
        
        public FsmFloat distance;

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
            base.OnEnter();
            // A zero or negative threshold falls back to 200: a threshold of 0 becomes 200, and a
            // vehicle 150 behind then triggers the event.
            if(ObjectUtil.IsNull(thresholdDistance) || thresholdDistance <= 0f)
                thresholdDistance = 200f;
            // Copied on every entry, so the comparison uses the effective threshold from this
            // entry on.
            distance.Value = thresholdDistance;
            CheckEmergencyVehicle();
        }
        
        public override void OnUpdate()
        {
            CheckEmergencyVehicle();
        }
        
        private void CheckEmergencyVehicle()
        {
            if (ObjectUtil.IsNotNull(vehiclePerception) 
                && vehiclePerception.HasEmergencyVehicleBehind
                && vehiclePerception.EmergencyVehicleDistance <= distance.Value)
            {
                Fsm.Event(eventTarget, sendEvent);
            }
        }
    }
}
