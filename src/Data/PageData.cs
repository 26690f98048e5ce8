/*
 * Reads a page-and-trigger content file into PageData objects. PageDataManager's constructor skips
 * paths ending in ".xml"; any other path is read as XML with DTDs ignored, and must have a
 * "Content" root whose player type and version are kept. Each Page node becomes one PageData keyed
 * by its Name/KeyFrame text. That PageData holds the page's own event items as trigger actions,
 * plus a flat list of ElementData for its groups and elements, each with its own trigger actions.
 * Event items missing an event, target page or action are dropped, and MovePage actions take their
 * target from their first parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections;

using TriggerActionsViewer.Utils;
using System.Windows;

using System.IO;

namespace TriggerActionsViewer.Data
{
    /// <summary>
    /// Plain holder for one page; its lists start empty and are filled by PageDataManager during
    /// parsing.
    /// </summary>
    class PageData
    {
        string pageName;
        string pageType;
        int pageIndex;
        List<TriggerActionData> triggerActionDataList;
        List<ElementData> elementDataList;
        /// <summary>
        /// Defaults to false; in the code here, only its getter and setter touch it.
        /// </summary>
        bool bEdited;

        /* CONSTRUCTOR ----------------------------------------------------------------------start */
        public PageData(string name, string type, int index)
        {
            pageName = name;
            pageType = type;
            pageIndex = index;
            triggerActionDataList = new List<TriggerActionData>();
            elementDataList = new List<ElementData>();
        }
        /* CONSTRUCTOR ------------------------------------------------------------------------------end */

        /* INTERFACE METHODs ----------------------------------------------------------------------start */
        #region
        public string GetPageName()
        {
            return pageName;
        }

        public string GetPageType()
        {
            return pageType;
        }

        public int GetPageIndex()
        {
            return pageIndex;
        }

        public List<TriggerActionData> GetTriggerActionDataList()
        {
            return triggerActionDataList;
        }

        /// <summary>
        /// Replaces the list with the caller's own list, not a copy. After a null,
        /// GetTriggerActionDataList returns null, which the component manager's null checks allow
        /// for.
        /// </summary>
        public void SetTriggerActionDataList(List<TriggerActionData> tad)
        {
            triggerActionDataList = null;
            triggerActionDataList = tad;
        }
        public void AddTriggerActionData(TriggerActionData ta)
        {
            triggerActionDataList.Add(ta);
        }

        public List<ElementData> GetElementDataList()
        {
            return elementDataList;
        }

        /// <summary>
        /// Appends in call order; parsing adds each group before its nested groups and elements, so
        /// the list is a flattened tree.
        /// </summary>
        public void AddElementData(ElementData ed)
        {
            elementDataList.Add(ed);
        }

        public bool GetbEdited()
        {
            return bEdited;
        }

        public void SetbEdited(bool b)
        {
            bEdited = b;
        }

        #endregion
        /* INTERFACE METHODs ------------------------------------------------------------------------------end */
    }

    internal class PageDataManager
    {
        /// <summary>
        /// Filled once by the constructor, and empty when the file is skipped, missing or has no
        /// Content root.
        /// </summary>
        private List<PageData> pageDataList;
        private string playerType = null;
        private string playerVersion = null;
        /* INTERFACE METHODs ----------------------------------------------------------------------start */
        #region

        public PageDataManager(string path)
        {
            pageDataList = new List<PageData>();

            // Path.GetExtension returns null only for a null path; a path with no extension gives
            // an empty string and still goes to LoadLFDFile.
            string ext = Path.GetExtension(path);
            if (ext != null)
            {
                // The comparison is exact and case-sensitive, so a ".XML" path is loaded as a
                // content file while ".xml" leaves the list empty.
                if (ext.Equals(".xml"))
                {
                    return;
                }
                else
                    LoadLFDFile(path);
            }
        }
        #endregion


        /* INTERFACE METHODs ------------------------------------------------------------------------------end */
        /* METHODs ----------------------------------------------------------------------start */
        #region


        private void LoadLFDFile(string path)
        {
            // A missing file is logged and leaves the list empty rather than throwing.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                UserLog.GetInstance().ErrorLog("PageDataManager - LoadLFDFile() : Failed !! The LFD file does not exist.");
                return;
            }

            // DTDs are skipped and no resolver is set, so no external entities or DTDs are fetched
            // while reading.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XDocument xDocument;
            using (XmlReader reader = XmlReader.Create(path, readerSettings))
            {
                // Malformed XML throws from XDocument.Load; nothing here catches it, so the
                // exception reaches whoever called the constructor.
                xDocument = XDocument.Load(reader);
            }
            if (xDocument == null)
                return;

            // Element on the document returns the root only when it is named "Content"; any other
            // root leaves the list empty.
            XElement package = xDocument.Element("Content");
            if (package == null)
                return;

            playerType = UtilsString.GetElementString(package, "PlayerType", false);
            playerVersion = UtilsString.GetElementString(package, "PlayerTypeVersion", false);

            // Player info is read before the pages but does not change how they are parsed.
            ReadPageList(package);
        }

        private void ReadPageList(XElement package)
        {
            IEnumerable<XElement> pageList = package.Elements("Page");

            if (pageList == null) return;

            XElement name;
            string type, indexText;
            int index = 0;

            // Pages are handled in document order; Count() and ElementAt each walk the child nodes
            // again.
            for (int i = 0; i < pageList.Count(); i++)
            {
                XElement page = pageList.ElementAt(i);
                type = UtilsString.GetAttributeString(page, "type");
                indexText = UtilsString.GetAttributeString(page, "index");
                // A missing or non-numeric index makes TryParse set index to 0, so such a page
                // gets 0 rather than the previous page's value.
                int.TryParse(indexText, out index);

                name = page.Element("Name");
                ReadEventAndElementList(page, type, index, name);
            }
        }

        private void ReadEventAndElementList(XElement page, string type, int index, XElement name)
        {
            bool bnew = false;
            string pageName = UtilsString.GetElementString(name, "KeyFrame", false);

            // Pages with the same name merge: a second Page node named "A" appends its events and
            // elements to the first one, and its own type and index are ignored.
            PageData pd = pageDataList.Find(c => c.GetPageName() == pageName);
            if (pd == null)
            {
                pd = new PageData(pageName, type, index);
                bnew = true;
            }

            // 1. 페이지가 가지는 InternalEvent 리스트
            CreateEventList(page, "InternalEvent", pageName, null, "Page", pd);

            // 2. 페이지가 가지는 ExternalEvent 리스트
            CreateEventList(page, "ExternalEvent", pageName, null, "Page", pd);

            // 3. Page 하위에 GroupElement 읽기
            pd = ReadGroupElementList(page, pageName, pd);

            // 4. Page 하위에 Element 읽기
            pd = ReadElementList(page, pageName, pd);

            // A new page is added only after all of its children are read; a merged page is
            // already in the list.
            if (bnew)
            {
                pageDataList.Add(pd);
            }
        }

        // Element 안에 있는 Group Element 읽기
        private PageData ReadGroupElementList(XElement xEle, string pageName, PageData pd)
        {
            // Each group becomes an ElementData of type "Group" with no type id and is added
            // before its children. The page's element list therefore runs depth first: group, its
            // nested groups, then its elements. Triggers inside nested groups still record the
            // page as their source page.
            IEnumerable<XElement> GroupList = xEle.Elements("Group");
            for (int i = 0; i < GroupList.Count(); i++)
            {
                XElement Group = GroupList.ElementAt(i);
                if (Group != null)
                {
                    string type = "Group";
                    string name = UtilsString.GetElementString(Group.Element("Name"), "KeyFrame", false);

                    ElementData ed = new ElementData(type, null, name);
                    // 1. 엘리멘트가 가지는 InternalEvent 리스트
                    CreateEventList(Group, "InternalEvent", pageName, name, type, ed);

                    // 2. 엘리멘트가 가지는 ExternalEvent 리스트
                    CreateEventList(Group, "ExternalEvent", pageName, name, type, ed);

                    pd.AddElementData(ed);

                    // 3. Element 하위에 있는 GroupElement 읽기
                    pd = ReadGroupElementList(Group, pageName, pd);

                    // 4. Element 하위에 있는 Element 읽기
                    pd = ReadElementList(Group, pageName, pd);
                }
            }
            return pd;
        }

        // Element Element 읽기
        private PageData ReadElementList(XElement xEle, string pageName, PageData pd)
        {
            // Reads only the direct Element children; unlike inside a Group, no Group or Element
            // nodes nested inside an Element are visited.
            IEnumerable<XElement> ElementList = xEle.Elements("Element");
            for (int i = 0; i < ElementList.Count(); i++)
            {
                XElement Element = ElementList.ElementAt(i);
                if (Element != null)
                {
                    string type = UtilsString.GetAttributeString(Element, "type");
                    string typeid = UtilsString.GetAttributeString(Element, "typeid");

                    string name = UtilsString.GetElementString(Element.Element("Name"), "KeyFrame", false);

                    ElementData ed = new ElementData(type, typeid, name);

                    // 1. 엘리멘트가 가지는 InternalEvent 리스트
                    CreateEventList(Element, "InternalEvent", pageName, name, type, ed);

                    // 2. 엘리멘트가 가지는 ExternalEvent 리스트
                    CreateEventList(Element, "ExternalEvent", pageName, name, type, ed);

                    pd.AddElementData(ed);
                }
            }
            return pd;
        }

        /// <summary>
        /// element must be the PageData when srcEleType is "Page" and the ElementData otherwise,
        /// because it is cast on that basis below.
        /// </summary>
        private void CreateEventList(XElement ele, string eventType, string srcPageName, string srcEleName, string srcEleType, object element)
        {
            string eventName = null;
            string eventListName = null;
            // Only these two event kinds map to XML names, and both callers pass one of them.
            if (eventType == "ExternalEvent")
            {
                eventName = "ExternalEvent";
                eventListName = "ExternalEventItem";

            }
            else if (eventType == "InternalEvent")
            {
                eventName = "InternalEvent";
                eventListName = "InternalEventItem";
            }

            IEnumerable<XElement> EventList = ele.Elements(eventName);

            for (int i = 0; i < EventList.Count(); i++)
            {
                XElement Event = EventList.ElementAt(i);
                string eventName_attr = UtilsString.GetAttributeString(Event, "Name");
                string category_attr = UtilsString.GetAttributeString(Event, "type");

                IEnumerable<XElement> elementItemList = Event.Elements(eventListName);

                for (int j = 0; j < elementItemList.Count(); j++)
                {
                    XElement elementItem = elementItemList.ElementAt(j);
                    string name_attr = UtilsString.GetAttributeString(elementItem, "Name");        // Event 리스트 안에 있는 ExternalEventItem 중에 Name 속성
                    string key_textevent = UtilsString.GetElementString(elementItem, "Event", false);

                    string target_textTargetPage = UtilsString.GetElementString(elementItem.Element("Target"), "TargetPage", false);
                    string target_textTargetElement = UtilsString.GetElementString(elementItem.Element("Target"), "TargetElement", false);

                    string action_textAction = UtilsString.GetElementString(elementItem, "Action", true);
                    XElement actionElement = elementItem.Element("Action");

                    // These defaults hold when there is no Action node, its animation attribute is
                    // false, or it has no Animation child: no animation, duration −1 and a null
                    // easing.
                    bool action_AnimationBool = false;
                    double action_AnimationDuration = -1;
                    string action_AnimationEasing = null;
                    if (actionElement != null)
                    {
                        action_AnimationBool = UtilsBool.GetAttributeBool(actionElement, "animation", false);
                        if (action_AnimationBool == true)
                        {
                            XElement animationElement = actionElement.Element("Animation");
                            if (animationElement != null)
                            {
                                action_AnimationDuration = UtilsDouble.GetElementDouble(actionElement.Element("Animation"), "Duration");
                                action_AnimationEasing = UtilsString.GetElementString(actionElement.Element("Animation"), "Easing", false);
                            }
                        }
                    }
                    XElement paramsElement = elementItem.Element("Params");
                    bool paramsDataRecvBool = false;

                    // Always a list, empty when there is no Params node, holding each Param's text
                    // in document order.
                    List<string> params_param_textParam = new List<string>();
                    IEnumerable<XElement> paramList = null;
                    if (paramsElement != null)
                    {
                        paramsDataRecvBool = UtilsBool.GetAttributeBool(paramsElement, "dataRecv", false);
                        paramList = paramsElement.Elements("Param");
                    }
                    if (paramList != null)
                    {
                        for (int k = 0; k < paramList.Count(); k++)
                        {
                            XElement param = paramList.ElementAt(k);
                            string param_textParam = param.Value;
                            params_param_textParam.Add(param_textParam);
                        }
                    }

                    // Items missing the event, target page or action text are dropped entirely.
                    // For MovePage, the target page must be present here even though it is
                    // replaced below.
                    if (!string.IsNullOrEmpty(key_textevent) && !string.IsNullOrEmpty(target_textTargetPage) && !string.IsNullOrEmpty(action_textAction))
                    {
                        // movePage에서 map-page에 연결되어 있는 target-page의 실제 이름 가져오기
                        if (action_textAction.Equals("MovePage", StringComparison.OrdinalIgnoreCase))
                        {
                            string res = null;
                            if (params_param_textParam != null && params_param_textParam.Count > 0)
                            {
                                // Every '#' is removed from the first parameter, so "#Intro#"
                                // becomes "Intro", and that name replaces the target page; an
                                // empty first parameter gives an empty target name.
                                res = params_param_textParam[0].Replace("#", "");
                            }
                            if (res != null)
                            {
                                target_textTargetPage = res;
                            }
                        }

                        // Page-level triggers record a null source element name and type.
                        if (srcEleType == "Page")
                        {
                            TriggerActionData ta = new
                                TriggerActionData(eventName, eventName_attr, category_attr, name_attr, srcPageName, null, null,
                                              target_textTargetPage, target_textTargetElement,
                                              paramsDataRecvBool, params_param_textParam,
                                              key_textevent, action_textAction, action_AnimationBool, action_AnimationDuration, action_AnimationEasing);
                            ((PageData)element).AddTriggerActionData(ta);
                        }
                        else
                        {
                            // Group and element triggers record the element's name and type, with
                            // "Group" as the type for groups.
                            TriggerActionData ta = new
                                TriggerActionData(eventName, eventName_attr, category_attr, name_attr, srcPageName, srcEleName, srcEleType,
                                              target_textTargetPage, target_textTargetElement,
                                              paramsDataRecvBool, params_param_textParam,
                                              key_textevent, action_textAction, action_AnimationBool, action_AnimationDuration, action_AnimationEasing);
                            ((ElementData)element).AddTriggerActionData(ta);
                        }
                    }
                }
            }
        }


        public string GetPlayerType()
        {
            return playerType;
        }

        public string GetPlayerVersion()
        {
            return playerVersion;
        }

        /// <summary>
        /// Returns the live internal list, which PageComponentManager then keeps and scans.
        /// </summary>
        public List<PageData> GetPageDataList()
        {
            return pageDataList;
        }

        #endregion
        /* METHODs ------------------------------------------------------------------------------end */
    }
}
