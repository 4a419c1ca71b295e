/*
 * Turns Unity EventSystem callbacks on a UI object into C# events that outside code can subscribe
 * to. GetListener fetches or adds the component. Each overridden handler raises its event with the
 * sending GameObject and the event data, and does nothing without subscribers. The overrides don't
 * call the base methods, so entries in the inherited EventTrigger triggers list are not run.
 * ClearAllEvents and ClearEvents use reflection to remove subscribed handlers by name.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CommonScripts.Common
{
    /// <summary>
    /// 添加用来监听事件的接口
    /// </summary>
    public class EventTriggerListener : EventTrigger
    {

        #region 事件声明delegate Definition

        /// <summary>
        /// Every delegate takes the GameObject first, so one handler can serve many listeners and
        /// still tell them apart.
        /// </summary>
        public delegate void PointerEventDelegate( GameObject go,   PointerEventData eventData);
        public delegate void BaseEventDelegate( GameObject go,  BaseEventData eventData);
        /// <summary>
        /// Axis data carries the navigation direction and is used only by onMove.
        /// </summary>
        public delegate void AxisEventDelegate( GameObject go, AxisEventData eventData);

        #endregion Action Executor type

        #region 事件综合列表

        #region 鼠标事件
        /// <summary>  
        /// 鼠标光标移动进入UI范围内触发事件    
        /// </summary>  
        public event PointerEventDelegate onPointerEnter;
        /// <summary> 
        /// 鼠标光标移动离开UI范围内触发事件 
        ///  </summary> 
        public event PointerEventDelegate onPointerExit;
        /// <summary>
        ///  鼠标点击UI触发事件  
        ///  </summary> 
        public event PointerEventDelegate onPointerDown;
        /// <summary>  
        ///  鼠标长按UI触发事件   
        /// </summary>  
        public event PointerEventDelegate onPointerUp;
        /// <summary>
        ///  鼠标点击并释放UI再触发事件   
        /// </summary>  
        public event PointerEventDelegate onPointerClick;

        #endregion

        #region 拖拽
        /// <summary>
        /// 表示拖拽前触发事件   
        /// </summary>  
        public event PointerEventDelegate onInitializePotentialDrag;
        /// <summary>  
        /// 表示拖拽开始触发事件   
        /// </summary>
        public event PointerEventDelegate onBeginDrag;
        /// <summary> 
        /// 拖拽过程触发事件   
        /// </summary>
        public event PointerEventDelegate onDrag;
        /// <summary>
        ///  拖拽结束触发事件   
        ///  </summary>
        public event PointerEventDelegate onEndDrag;
        /// <summary> 
        /// 拖拽到新对象上 再松开鼠标触发事件    
        /// </summary>
        public event PointerEventDelegate onDrop;
        /// <summary>
        ///  鼠标滚轮触发事件   
        ///  </summary> 
        public event PointerEventDelegate onScroll;

        #endregion

        #region BaseEvent

        /// <summary>
        /// 选中对象触发事件
        /// </summary>
        public event BaseEventDelegate onUpdateSelected;
        /// <summary>  
        /// 选择对象触发事件     
        /// </summary> 
        public event BaseEventDelegate onSelect;
        /// <summary>  
        /// 选择对象结束触发事件  
        /// </summary> 
        public event BaseEventDelegate onDeselect;
        /// <summary>  
        /// 轴向移动触发事件  
        /// </summary>  
        public event AxisEventDelegate onMove;
        /// <summary>
        ///  点击SUBMIT按键触发事件  
        /// </summary>  
        public event BaseEventDelegate onSubmit;
        /// <summary> 
        /// 点击CANCEL按键触发事件 
        /// </summary>  
        public event BaseEventDelegate onCancel;
        #endregion

        #endregion

        #region 外部调用

        /// <summary>  
        /// 获取监听接口,调用就是绑定  
        /// </summary>  
        /// <param name="go"></param>  
        /// <returns></returns>  
        public static EventTriggerListener GetListener(GameObject go)
        {
            // Reusing an existing component keeps earlier subscriptions, so repeated calls add to
            // the same events.
            EventTriggerListener listener = go.GetComponent<EventTriggerListener>();

            if (listener == null)
            { 
                listener = go.AddComponent<EventTriggerListener>();
            }

            return listener;
        }

        #region ClearAllEvents

        /// <summary>
        /// 清理对象上所有已经注册事件
        /// </summary>
        /// <param name="objectHasEvents">对象</param>
        public static void ClearAllEvents(object objectHasEvents)
        {
            // Only public events are listed, including inherited ones.
            System.Reflection.EventInfo[] events = objectHasEvents.GetType().GetEvents();
            if (events == null || events.Length < 1)
                return;
            foreach (System.Reflection.EventInfo item in events)
            {
                // Each event is cleared by name, which depends on the field lookup in
                // GetObjectEventList finding a field of that name.
                ClearEvents(objectHasEvents, item.Name);
            }
        }

        /// <summary>  
        /// 清理对象上某个事件所有注册列表  
        /// </summary>  
        /// <param name="objectHasEvents"></param>  
        /// <param name="eventName"></param> 
        public static void ClearEvents(object objectHasEvents, string eventName)
        {
            if (objectHasEvents == null)
                return;
            Type tp = objectHasEvents.GetType();
            // Null when there is no such field or nobody is subscribed, in which case nothing is
            // removed.
            System.Delegate[] delegates = GetObjectEventList(objectHasEvents, eventName);
            if (delegates == null)
                return;
            foreach (var item in delegates)
            {
                // Handlers go out one at a time through the event's remove accessor; a handler
                // subscribed twice appears twice in the list, so every copy is removed.
                tp.GetEvent(eventName).RemoveEventHandler(objectHasEvents, item);
            }
        }


        /// <summary>  
        /// 获取对象的某个事件的已经注册的委托列表  
        /// </summary>  
        /// <param name="p_Object"></param>  
        /// <param name="p_EventName"></param>  
        /// <returns></returns>  
        static System.Delegate[] GetObjectEventList(object p_Object, string p_EventName)
        {
            // A field-like event stores its handlers in a private field named after the event.
            // GetField searches only the runtime type, so private fields declared on a base class
            // are not found.
            System.Reflection.FieldInfo _Field = p_Object.GetType().GetField(p_EventName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (_Field == null)
                return null;
            object _FieldValue = _Field.GetValue(p_Object);
            if (_FieldValue != null && _FieldValue is System.Delegate)
            {
                System.Delegate _Delegate = (System.Delegate)_FieldValue;
                // GetInvocationList returns a new array, so the removals in ClearEvents don't
                // disturb the loop over it.
                return _Delegate.GetInvocationList();
            }
            return null;
        }
        #endregion

        #endregion

        #region 内部调用
        /// <summary>
        /// Unity calls this when the pointer enters the object's area; like every handler here, it
        /// forwards gameObject and the data only when subscribed.
        /// </summary>
        public  override void OnPointerEnter(PointerEventData eventData)
        {
            if (onPointerEnter != null)
            {
                onPointerEnter(gameObject, eventData);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            if (onPointerExit != null)
            {
                onPointerExit(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called on the object under the pointer when a button is pressed.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            if (onPointerDown != null)
            {
                onPointerDown(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called on the object that took the press when the button is released, even if the
        /// pointer has left it.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            if (onPointerUp != null)
            {
                onPointerUp(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called when the press and the release both happen on this object.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called when a drag handler is found under a press, before the drag threshold is passed.
        /// </summary>
        public override void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (onInitializePotentialDrag != null)
            {
                onInitializePotentialDrag(gameObject, eventData);
            }
        }

        /// <summary>
        /// Starts once the pointer passes the drag threshold; onDrag then fires on each move, and
        /// onEndDrag fires on release.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null)
            {
                onBeginDrag(gameObject, eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag(gameObject, eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag(gameObject, eventData);
            }
        }

        /// <summary>
        /// Sent to the object under the pointer when a drag ends over it, not to the dragged
        /// object.
        /// </summary>
        public override void OnDrop(PointerEventData eventData)
        {
            if (onDrop != null)
            {
                onDrop(gameObject, eventData);
            }
        }

        /// <summary>
        /// The wheel amount is in eventData.scrollDelta.
        /// </summary>
        public override void OnScroll(PointerEventData eventData)
        {
            if (onScroll != null)
            {
                onScroll(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called every frame while this object is selected.
        /// </summary>
        public override void OnUpdateSelected(BaseEventData eventData)
        {
            if (onUpdateSelected != null)
            {
                onUpdateSelected(gameObject, eventData);
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (onSelect != null)
            {
                onSelect(gameObject, eventData);
            }
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (onDeselect != null)
            {
                onDeselect(gameObject, eventData);
            }
        }

        /// <summary>
        /// Fired by navigation input such as arrow keys or a stick, with the direction in
        /// eventData.moveDir.
        /// </summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (onMove != null)
            {
                onMove(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called on the selected object when the Submit input fires.
        /// </summary>
        public override void OnSubmit(BaseEventData eventData)
        {
            if (onSubmit != null)
            {
                onSubmit(gameObject, eventData);
            }
        }

        /// <summary>
        /// Called on the selected object when the Cancel input fires.
        /// </summary>
        public override void OnCancel(BaseEventData eventData)
        {
            if (onCancel != null)
            {
                onCancel(gameObject, eventData);
            }
        }
        #endregion

    }
}
