/*
 * Loads the trigger configuration XML once, at construction, into three in-memory lists: action
 * definitions, the actions each element supports and the triggers each element supports.
 * LoadConfig reads the EventTriggerConfig root and hands each section present to its own loader; a
 * missing section leaves its list empty. The element loaders first find the entry named "Common",
 * then build every element's list, putting Common's items ahead of the element's own except for
 * items the element marks as not supported. Lookups search the lists for a name, and the element
 * lookups fall back to the Common entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TriggerActionsViewer.Data.EventTriggerConfig
{
    public class EventTriggerConfigManager
    {
        // 액션 정보
        private List<ActionInfo> _actionList;

        // 특정 Element에서 지원하는 액션 정보
        private List<ElementActionInfo> _elementActionList;

        // 특정 Element에서 지원하는 트리거 정보
        private List<ElementTriggerInfo> _elementTriggerList;

        /// <summary>
        /// The lists are created before loading, so lookups still work, returning null, when
        /// sections are missing. Errors from XDocument.Load, such as a missing or malformed file,
        /// propagate out of the constructor.
        /// </summary>
        public EventTriggerConfigManager(String path)
        {
            _actionList = new List<ActionInfo>();
            _elementActionList = new List<ElementActionInfo>();
            _elementTriggerList = new List<ElementTriggerInfo>();

            LoadConfig(path);
        }

        // 액션별 정보를 반환
        public ActionInfo GetActionInfo(String actionType )
        {
            // Case-sensitive exact match returning the first action with that name, or null if
            // none.
            ActionInfo info = _actionList.Find(c => c.GetName().Equals(actionType));
            return info;
        }

        // 액션 정보 추가
        private void AddAction(ActionInfo action)
        {
            _actionList.Add(action);
        }



        // Element 에 따른 지원 액션 정보 반환
        public ElementActionInfo GetElementActionInfo(String elementType)
        {
            // An element type with no entry of its own gets the Common entry. The result is null
            // only when neither exists.
            ElementActionInfo info =_elementActionList.Find(c => c.GetName().Equals(elementType));
            if( info == null)
            {
                info = _elementActionList.Find(c => c.GetName().Equals("Common"));
            }
            return info;
        }

        // 액션 Element 정보 추가
        private void AddElementActionInfo(ElementActionInfo info)
        {
            _elementActionList.Add(info);
        }


        // Element 에 따른 지원 트리거 정보 반환
        public ElementTriggerInfo GetElementTriggerInfo(String elementType)
        {
            // Same fallback as for actions: the element's own entry first, then the Common entry,
            // then null.
            ElementTriggerInfo info = _elementTriggerList.Find(c => c.GetName().Equals(elementType));
            if( info == null)
            {
                info = _elementTriggerList.Find(c => c.GetName().Equals("Common"));
            }
            return info;
        }

        // 트리거 Element 정보 추가
        private void AddElementTriggerInfo(ElementTriggerInfo info)
        {
            _elementTriggerList.Add(info);
        }


        private void LoadConfig(String path)
        {
            XDocument doc = XDocument.Load(path);

            // If the root element has another name, nothing is loaded and all three lists stay
            // empty.
            var configItem = doc.Element("EventTriggerConfig");
            if(configItem != null)
            {
                // ActionInfo 파싱
                var actionInfo = configItem.Element("ActionInfo");
                if( actionInfo != null)
                {
                    LoadActionInfo(actionInfo);
                }
                // ElementActionInfo 파싱
                var elementActionInfo = configItem.Element("ElementActionInfo");
                if(elementActionInfo != null)
                {
                    LoadElementActionInfo(elementActionInfo);

                }

                // ElementTriggerInfo 파싱
                var elementTriggerInfo = configItem.Element("InternalTriggerInfo");
                if (elementTriggerInfo != null)
                {
                    LoadElementTriggerInfo(elementTriggerInfo);
                }

            }


        }

        /// <summary>
        /// Builds one ActionInfo for each Action child, in document order. An Action without a Name
        /// element gets a null name.
        /// </summary>
        private void LoadActionInfo( XElement actionInfoElement)
        {
            IEnumerable<XElement> elements = actionInfoElement.Elements("Action");
            foreach(XElement e in elements)
            {
                String name = null;
                if(e.Element("Name") != null)
                {
                    name = e.Element("Name").Value;
                }

                String animStr = null;
                // The animation flag is read from an attribute on the Name element, not on Action
                // itself.
                if( e.Element("Name") != null && e.Element("Name").Attribute("animation") != null)
                {
                    animStr = e.Element("Name").Attribute("animation").Value;
                    
                }
                bool anim = false;
                if( !String.IsNullOrEmpty(animStr))
                {
                    // Only "True", in any letter case, enables animation. "true" gives true, while
                    // "yes" or "1" give false.
                    anim = animStr.Equals("True", StringComparison.OrdinalIgnoreCase);
                }

                List<ActionParams> actionParams = null ;
                // With a Params element present, the result is a list, which is empty if Params
                // has no Param children. Without Params, the action gets a null list.
                if (e.Element("Params") != null && e.Element("Params").Elements("Param") != null)
                {
                    // Each missing child element of a Param becomes a null argument, so for
                    // example a Param lacking Maximum gets a null maximum.
                    actionParams = e.Element("Params").Elements("Param")
                        .Select(p =>  new ActionParams(p.Element("Name") != null ? p.Element("Name").Value : null,
                                                p.Element("InputType") != null ? p.Element("InputType").Value : null,
                                                p.Element("Unit") != null ? p.Element("Unit").Value : null,
                                                p.Element("Minimum") != null ? p.Element("Minimum").Value : null,
                                                p.Element("Maximum") != null ? p.Element("Maximum").Value : null)).ToList();

                }

                ActionInfo actionInfo = new ActionInfo(name, actionParams ,anim);
                AddAction(actionInfo);
            }
        }


        /// <summary>
        /// Runs two passes over the same Element children: the first finds Common, the second
        /// builds an entry for every element, Common and Page included.
        /// </summary>
        private void LoadElementActionInfo( XElement elementActionInfo)
        {

            if (elementActionInfo == null)
            {
                return;
            }

            // 먼저 Common 부터 파싱
            IEnumerable<XElement> elements = elementActionInfo.Elements("Element");
            
            XElement commonItem = null;
            if(elements != null)
            {
                foreach (XElement e in elements)
                {
                    // The first element whose Name is exactly "Common" wins, and any later ones
                    // are treated as ordinary elements.
                    if (e.Element("Name") != null && e.Element("Name").Value != null && e.Element("Name").Value.Equals("Common"))
                    {
                        commonItem = e;
                        break;
                    }

                }

                List<String> commonActionList = null;
                if (commonItem != null && commonItem.Element("ActionItems") != null && commonItem.Element("ActionItems").Elements("Action") != null)
                {
                    // Common's actions in document order. This list stays null when there is no
                    // Common element or it lacks ActionItems.
                    commonActionList = commonItem.Element("ActionItems").Elements("Action").Select(p => p.Value).ToList();

                }

                foreach (XElement e in elements)
                {
                    String name = null;
                    if (e.Element("Name") != null)
                    {
                        name = e.Element("Name").Value;
                    }
                    // Element 별로 지원하는 액션 파싱
                    List<String> actionList = null;
                    if (e.Element("ActionItems") != null && e.Element("ActionItems").Elements("Action") != null)
                    {
                        actionList = e.Element("ActionItems").Elements("Action").Select(p => p.Value).ToList();

                    }

                    // An element without ActionItems gets an empty list, never null.
                    if (actionList == null)
                    {
                        actionList = new List<String>();
                    }

                    // Common, Page and nameless elements keep only their own actions. Every other
                    // element also receives Common's actions.
                    if (name != null && !name.Equals("Common")&&!name.Equals("Page"))
                    {

                        List<String> notSupportedActionList = null;
                        // The tag is matched with this exact spelling, with a lowercase i in
                        // items.
                        if (e.Element("NotSupportedActionitems") != null && e.Element("NotSupportedActionitems").Elements("Action") != null)
                        {
                            notSupportedActionList = e.Element("NotSupportedActionitems").Elements("Action").Select(p => p.Value).ToList();
                        }


                        if (commonActionList != null)
                        {
                            // Walking Common backwards while inserting at index 0 keeps Common's
                            // order ahead of the element's own actions. For example, Common
                            // [A,B,C], own [X] and not supported [B] give [C,X], then B is
                            // skipped, then [A,C,X]. An action listed both in Common and by the
                            // element appears twice.
                            for (int i = commonActionList.Count - 1; i >= 0; i--)
                            {
                                string ca = commonActionList[i];

                                if (notSupportedActionList != null)
                                {
                                    if (!notSupportedActionList.Contains(ca))
                                    {
                                        actionList.Insert(0, ca);
                                    }
                                }
                                else
                                {
                                    actionList.Insert(0, ca);
                                }
                                
                                
                            }
                        }

                    }

                    // ElementAction객체 생성
                    ElementActionInfo info = new ElementActionInfo(name, actionList);

                    // ElementAction 정보 추가
                    AddElementActionInfo(info);
                }
            }




        }

        /// <summary>
        /// Same two-pass merge as the action loader, applied to TriggerItems, and it also reads
        /// each element's trigger input type.
        /// </summary>
        private void LoadElementTriggerInfo(XElement elementTriggerInfo)
        {

            if (elementTriggerInfo == null)
            {
                return;
            }

            // 먼저 Common 부터 파싱
            IEnumerable<XElement> elements = elementTriggerInfo.Elements("Element");

            XElement commonItem = null;
            if (elements != null)
            {
                foreach (XElement e in elements)
                {
                    if (e.Element("Name") != null && e.Element("Name").Value != null && e.Element("Name").Value.Equals("Common"))
                    {
                        commonItem = e;
                        break;
                    }

                }

                List<String> commonTriggerList = null;

                if (commonItem != null && commonItem.Element("TriggerItems") != null && commonItem.Element("TriggerItems").Elements("Trigger") != null)
                {
                    commonTriggerList = commonItem.Element("TriggerItems").Elements("Trigger").Select(p => p.Value).ToList();

                }

                foreach (XElement e in elements)
                {
                    String name = null;
                    if (e.Element("Name") != null)
                    {
                        name = e.Element("Name").Value;
                    }
                    // Element 별 트리거 입력 방식 파싱
                    String inputType = null;
                    if (e.Element("TriggerInputType") != null)
                    {
                        // Stored as raw text, or null when TriggerInputType is absent. Common's
                        // input type is not inherited by other elements.
                        inputType = e.Element("TriggerInputType").Value;
                    }

                    // Element 별로 지원하는 트리거 파싱
                    List<String> triggerList = null;
                    if (e.Element("TriggerItems") != null && e.Element("TriggerItems").Elements("Trigger") != null)
                    {
                        triggerList = e.Element("TriggerItems").Elements("Trigger").Select(p => p.Value).ToList();

                    }

                    // An element without TriggerItems gets an empty list, never null.
                    if (triggerList == null)
                    {
                        triggerList = new List<String>();
                    }

                    // As with actions, only elements other than Common, Page and nameless ones get
                    // Common's triggers merged in.
                    if (name != null && !name.Equals("Common")&&!name.Equals("Page"))
                    {


                        List<String> notSupportedTriggerList = null;
                        // Matched with this exact spelling. When the element exists, its Trigger
                        // children form the exclusion list, which may be empty.
                        if (e.Element("NotSupportedTriggeritems") != null)
                        {
                            notSupportedTriggerList = e.Element("NotSupportedTriggeritems").Elements("Trigger").Select(p => p.Value).ToList();
                        }


                        if (commonTriggerList != null)
                        {
                            // Backward walk with insertion at index 0 puts Common's triggers first
                            // in their original order. For example, Common [T1,T2] and own [T3]
                            // give [T1,T2,T3].
                            for (int i = commonTriggerList.Count - 1; i >= 0; i--)
                            {
                                string ca = commonTriggerList[i];
                                // A trigger is added when there is no exclusion list or the list
                                // does not name it.
                                if (notSupportedTriggerList == null || !notSupportedTriggerList.Contains(ca))
                                {
                                    triggerList.Insert(0, ca);
                                }
                            }
                        }

                    }

                    // ElementTrigger 객체 생성
                    ElementTriggerInfo info = new ElementTriggerInfo(name , inputType , triggerList);

                    // ElementTrigger 정보 추가
                    AddElementTriggerInfo(info);
                }
            }




        }
    }
}
