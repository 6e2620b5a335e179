/* IState.cs */

namespace DalviLia.Framework.Runtime.StateMachine {
    public interface IState {
        /* Called when the context enters this state */
        void OnEnter(CContext context);

        /* Called when the context leaves this state */
        void OnExit(CContext context);

        /* Called every frame */
        void OnUpdate(CContext context);

        /* Called every physics step */
        void OnFixedUpdate(CContext context);
    }
}
