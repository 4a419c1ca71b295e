/*
 * Posts the OnMaskMsg notification with this component's Msg value and an open or close flag,
 * which MaskAction's OnMaskMsg handler receives.
 */
using UnityEngine;
using CommonScripts.Common;

namespace CommonScripts.Utility
{
    public class SendMaskMsg : MonoBehaviour
    {
        public MaskAction.MaskMsg Msg = MaskAction.MaskMsg.LobbyPanel;
        public void SendMsg(bool isOpen)
        {
            NotifyCenter.SendNotifyEvent(MaskAction.MaskMsg.OnMaskMsg,Msg,isOpen);
        }
    }
}
