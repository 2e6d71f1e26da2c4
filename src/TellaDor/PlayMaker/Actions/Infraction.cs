/*
 * Forwards the isInfraction flag to the InfractionFSM component on the owning GameObject, once on
 * entry or on every frame when everyFrame is set.
 */
using HutongGames.PlayMaker;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("Infraction")]
    public class Infraction : FsmStateAction
    {
        private InfractionFSM infractionFsm;
        
        public FsmBool isInfraction;
        
        [Tooltip("Repeat every frame.")]
        public bool everyFrame;
        
        public override void Awake() {
            // Looked up once in Awake, so the component must already be on the owner at that
            // point.
            infractionFsm = Owner.GetComponent<InfractionFSM>();
        }

        public override void OnEnter()
        {
            DoSetInfraction();
            
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            DoSetInfraction();
        }

        private void DoSetInfraction()
        {
            infractionFsm.SetInfraction(isInfraction.Value);
        }
    }
}
