/* IContext.cs */

namespace DalviLia.Framework.Runtime.StateMachine {
    public interface IContext {
        /* Called by CStateMachinesManager every frame */
        void Update();

        /* Called by CStateMachinesManager every physics step */
        void FixedUpdate();
    }
}
