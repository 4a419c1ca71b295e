/*
 * Raises one of two inspector events when a mask message arrives: the open event for true and the
 * close event for false. Awake registers the handler through MethodCache, passing this component's
 * Mark.
 */
using UnityEngine;
using CommonScripts.Common;
using UnityEngine.Events;

namespace CommonScripts.Utility
{
    public class MaskAction : MonoBehaviour
    {
        public MaskMsg Mark = MaskMsg.LobbyPanel;
        public UnityEvent OnOpenMaskEvent;
        public UnityEvent OnCloseMaskEvent;

        void Awake()
        {
            MethodCache.BindMethods(this,Mark);
        }

        [MsgEnum]
        public enum MaskMsg
        {
            /// <summary>
            /// OnMaskMsg is the message that SendMaskMsg posts, together with a MaskMsg value and a
            /// bool.
            /// </summary>
            OnMaskMsg = 0, LobbyPanel
        }

        [DelegateReg(DelegateRegAttribute.InitType.AWAKE, MaskMsg.OnMaskMsg)]
        void OnMaskMsg(bool isOpen)
        {
            if (isOpen)
            {
                if (OnOpenMaskEvent != null)
                {
                    OnOpenMaskEvent.Invoke();
                }
            }
            else
            {
                if (OnCloseMaskEvent != null)
                {
                    OnCloseMaskEvent.Invoke();
                }
            }
        }
    }
}
