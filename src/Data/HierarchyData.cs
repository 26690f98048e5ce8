/*
 * Plain data holders. ElementData groups an element's type, type ID, name and the trigger-action
 * records attached to it. TriggerActionData holds one record: event, trigger and action names,
 * source and target page and element, action parameters and optional animation settings. Neither
 * class validates anything. Lists are stored and returned as the same objects, so a change made
 * through a returned list also changes the holder.
 */
using System.Collections.Generic;

namespace TriggerActionsViewer.Data
{   
    class ElementData
    {
        private string Ele_type;
        private string Ele_typeID;
        private string Ele_Name;
       
        /// <summary>
        /// Starts empty in the constructor. After SetTriggerActionDataList it is whatever list the
        /// caller passed, and AddTriggerActionData then appends to that caller's list.
        /// </summary>
        private List<TriggerActionData> Ele_triggerActionDataList;

        public ElementData(string type, string typeID, string name)
        {
            Ele_type = type;
            Ele_typeID = typeID;
            Ele_Name = name;

            Ele_triggerActionDataList = new List<TriggerActionData>();
        }

        public string GetElementType()
        {
            return Ele_type;
        }
        public string GetElementTypeID()
        {
            return Ele_typeID;
        }
        public string GetElementName()
        {
            return Ele_Name;
        }

        public List<TriggerActionData> GetTriggerActionDataList()
        {
            return Ele_triggerActionDataList;
        }

        /// <summary>
        /// A null argument is stored as is, after which AddTriggerActionData throws
        /// NullReferenceException.
        /// </summary>
        public void SetTriggerActionDataList(List<TriggerActionData> tad)
        {
            Ele_triggerActionDataList = null;

            Ele_triggerActionDataList = tad;
        }
        public void AddTriggerActionData(TriggerActionData ta)
        {
            Ele_triggerActionDataList.Add(ta);
        }
    }

    /// <summary>
    /// TriggerActionComponent reads the trigger type from this record to choose its icon and
    /// editor, and reads and writes triggerName as its label.
    /// </summary>
    class TriggerActionData
    {
        private string eventType;
        private string eventName;
        private string triggerActionName;
        private string triggerActionType;
        private string sourcePageName;
        private string sourceElementName;
        private string sourceElementType;
        private string targetPageName;
        private string targetElementName;
        private bool bDataReceived;
        private List<string> actionParams;
        private string triggerName;
        private string actionName;

        private bool bAnimation;
        private double ani_Duration;
        private string ani_Easing;

        /// <summary>
        /// The third argument is the trigger-action type and the fourth its name. Omitted animation
        /// arguments store false, -1 and null. The action-parameter list is kept by reference.
        /// </summary>
        public TriggerActionData(string Etype, string Ename, string triType, string triName, string srcPageName, 
                string srcEleName, string srcEleType, string tarPageName, string tarEleName, bool bdataRecv, 
                List<string> actParams,string tri, string act, bool bAni = false, double aniDura = -1, string aniEasing = null)
        {
            eventType = Etype;
            eventName = Ename;
            triggerActionName = triName;
            triggerActionType = triType;
            sourcePageName = srcPageName;
            sourceElementName = srcEleName;
            sourceElementType = srcEleType;
            targetPageName = tarPageName;
            targetElementName = tarEleName;
            bDataReceived = bdataRecv;
            actionParams = actParams;

            triggerName = tri;
            actionName = act;

            bAnimation = bAni;
            ani_Duration = aniDura;
            ani_Easing = aniEasing;
        }

        public string GetEventType()
        {
            return eventType;
        }
        public void SetEventType(string t)
        {
            eventType = t;
        }

        public string GetEventName()
        {
            return eventName;
        }

        public void SetEventName(string n)
        {
            eventName = n;
        }

        /// <summary>
        /// triggerActionName has no setter, so it keeps the value given to the constructor.
        /// </summary>
        public string GetTriggerActionName()
        {
            return triggerActionName;
        }

        public string GetTriggerActionType()
        {
            return triggerActionType;
        }
        public void SetTriggerActionType(string type)
        {
            triggerActionType = type;
        }

        public string GetSourcePageName()
        {
            return sourcePageName;
        }

        public void SetSourcePageName(string name)
        {
            sourcePageName = name;
        }

        public string GetSourceElementName()
        {
            return sourceElementName;
        }

        public void SetSourceElementName(string name)
        {
            sourceElementName = name;
        }

        public string GetSourceElementType()
        {
            return sourceElementType;
        }
        public void SetSourceElementType(string type)
        {
            sourceElementType = type;
        }

        public string GetTargetPageName()
        {
            return targetPageName;
        }
        public void SetTargetPageName(string name)
        {
            targetPageName = name;
        }

        public string GetTargetElementName()
        {
            return targetElementName;
        }
        public void SetTargetElementName(string name)
        {
            targetElementName = name;
        }

        public bool GetbDataReceived()
        {
            return bDataReceived;
        }

        public void SetbDataReceived(bool bDataRecv)
        {
            bDataReceived = bDataRecv;
        }

        /// <summary>
        /// Returns 0 for a null list, so callers can size loops without a null check;
        /// GetActionParams itself may still return null.
        /// </summary>
        public int GetActionParamsCount()
        {
            int cnt = 0;
            if (actionParams != null)
                cnt = actionParams.Count;

            return cnt;
        }

        public List<string> GetActionParams()
        {
            return actionParams;
        }

        public void SetActionParams(List<string> actParams)
        {
            actionParams = actParams;
        }

        public string GetTriggerName()
        {
            return triggerName;
        }
        public void SetTriggerName(string name)
        {
            triggerName = name;
        }

        public string GetActionName()
        {
            return actionName;
        }
        public void SetActionName(string name)
        {
            actionName = name;
        }

        public bool GetbAnimation()
        {
            return bAnimation;
        }

        public void SetbAnimation(bool bAni)
        {
            bAnimation = bAni;
        }

        public double GetAnimationDuration()
        {
            return ani_Duration;
        }

        public void SetAnimationDuration(double dura)
        {
            ani_Duration = dura;
        }

        public string GetAnimationEasing()
        {
            return ani_Easing;
        }

        public void SetAnimationEasing(string ea)
        {
            ani_Easing = ea;
        }
    }

}
