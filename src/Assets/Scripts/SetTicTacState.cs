/*
 * Applies a fixed TicTac state or sub-state when the matching message fires; both messages are
 * registered at Start and released at OnDestroy.
 */
using UnityEngine;

public class SetTicTacState : MonoBehaviour
{
    public TicTacStates m_state;
    public TicTacSubStates m_subState;
    public Message m_setStateMessage = null;
    public Message m_setSubStateMessage = null;
    
    void Start()
    {
        m_setStateMessage.register(setTicTacState);
        m_setSubStateMessage.register(setTicTacSubState);        
    }

    void OnDestroy()
    {
        m_setStateMessage.unregister();
        m_setSubStateMessage.unregister();
    }

    void setTicTacState()
    {
        TicTacManager.getInstance().setState(m_state);
    }

    void setTicTacSubState()
    {
        TicTacManager.getInstance().setSubState(m_subState);
    }
}
