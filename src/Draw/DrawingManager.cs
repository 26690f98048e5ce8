/*
 * Loads a layout file of pages, elements and their trigger-to-action links, and draws each link as
 * a cubic curve between source and target name canvases. The user can hover, preview, retarget,
 * edit and delete these links. DrawFromFile builds the page components and the action config.
 * CreateDrawingDataAndDraw turns every resolvable trigger action into a DrawingData entry, draws
 * it, and wires the components' callbacks back into this class through RegisterEvent. An edit
 * session lives in the edit_ fields: EditTriggerObject opens a panel and a draggable target
 * marker, and SaveOrCancelEditedEvent applies or drops the choices before InitEditMode resets
 * them. Saved and deleted links collect in two lists that CreateEditDataList turns into EditData
 * records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TriggerActionsViewer.Communication;
using TriggerActionsViewer.Component;
using TriggerActionsViewer.Curve;
using TriggerActionsViewer.Data;
using TriggerActionsViewer.Data.EventTriggerConfig;
using TriggerActionsViewer.Utils;

namespace TriggerActionsViewer.Draw
{
    /// <summary>
    /// The component callbacks and the edit panel's WPF events all read and write the same fields.
    /// So drawingDataList, pageCompList, pageCompMgr and curveMgr must be in place, as
    /// CreateDrawingDataAndDraw leaves them, before any of those handlers fires.
    /// </summary>
    class DrawingManager
    {
        /// <summary>
        /// Character length of every ByValTStr field in EditData; a longer string is cut to fit
        /// when the struct is marshalled.
        /// </summary>
        const int MAX_STRING_LEN = 256;

        /// <summary>
        /// One drawn link: the trigger action plus the four framework elements its curve joins.
        /// curveMgr finds, recolours and removes a curve by these four endpoints together with
        /// count. So they must keep the values the curve was drawn with until that curve is
        /// removed.
        /// </summary>
        public struct DrawingData
        {
            public TriggerActionData triggerActionData;
            public FrameworkElement srcFwPage;
            /// <summary>
            /// Null for a page-level trigger, whose trigger object is then held in srcFwPage
            /// instead.
            /// </summary>
            public FrameworkElement srcFwElement;
            public FrameworkElement targetFwPage;
            /// <summary>
            /// Null when the link targets a page; the element's name canvas when it targets an
            /// element.
            /// </summary>
            public FrameworkElement targetFwElement;
            /// <summary>
            /// Key that keeps parallel links between the same four endpoints apart: 5 for the
            /// first, then 5 more than the highest already present, giving 5, 10, 15 and so on.
            /// </summary>
            public int count;
            public string actionNameForUser;
            /// <summary>
            /// The curve's own colour, taken from the trigger component; hover and edit code swap
            /// curves to dimC and back to this.
            /// </summary>
            public Color _color;
            /// <summary>
            /// True when source and target page names match; handed to curve drawing so same-page
            /// curves are laid out accordingly.
            /// </summary>
            public Boolean bSameSrcAndTargetPage;
        }

        /// <summary>
        /// Flat record of one saved or deleted link, laid out for unmanaged marshalling. Ints go
        /// out as 4-byte values, bools as 1-byte values, and strings as inline character buffers of
        /// MAX_STRING_LEN. CreateEditData fills it.
        /// </summary>
        public struct EditData
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int type; //Edit 1, Delete 0
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string functionName; 
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string pageName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]            
            public string elementName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string triggerName;
            /// <summary>
            /// Numeric trigger kind from GetTriggerEventType: 0, 1 or 2, or 99 for an unrecognized
            /// type string.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int triggerType;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string targetPageName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string targetElementName;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string actionName;
            /// <summary>
            /// Number of parameter slots written into actionParams; stays at its default 0 when
            /// bDataReceived is set.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I4)]
            public int actionParamCount;
            /// <summary>
            /// Parameters joined by GetActionParams, each followed by '#'; null when the data is
            /// received at run time.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string actionParams; 
            /// <summary>
            /// Duration text made with double.ToString, filled only when bAnimation is true.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string animationDuration;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = MAX_STRING_LEN)]
            public string animationEasingMode;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool bDataReceived;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            public bool bAnimation;
        }

        /// <summary>
        /// The IntPtr carries the message kind, either EXT_EVT_PROC_PAGE or EXT_EVT_PROC_EVENT in
        /// SendMessageToPlayerPreview, and the string carries the text that goes with it.
        /// </summary>
        public delegate void SendMessageToPlayerHandler(IntPtr ip, string s);
        public event SendMessageToPlayerHandler SendMessageToPlayer;

        /// <summary>
        /// Grey given to every curve that is not highlighted while hovering, clicking or editing.
        /// </summary>
        private Color dimC = (Color)ColorConverter.ConvertFromString("#a0a0a0");

        /// <summary>
        /// Links saved with changes, kept to at most one per trigger action name because
        /// AddEditedTriggerActionData replaces older entries. Stays null until the first recorded
        /// edit.
        /// </summary>
        List<TriggerActionData> EditedTriggerActionDataList; //added comp == null
        /// <summary>
        /// Links deleted so far; null until the first deletion. Recording a deletion also drops the
        /// same link from the edited list.
        /// </summary>
        List<TriggerActionData> DeletedTriggerActionDataList; //remove comp
        /// <summary>
        /// One entry per drawn curve. DrawFromFile replaces it with an empty list and
        /// CreateDrawingData fills it.
        /// </summary>
        List<DrawingData> drawingDataList = null;

        PageDataManager pageMgr = null;
        public PageComponentManager pageCompMgr;
        /// <summary>
        /// The page components held by pageCompMgr. Pages added through the context menu are
        /// appended here directly.
        /// </summary>
        List<PageComponent> pageCompList = null;

        public EventTriggerConfigManager eventTriggerConfigMgr;
       
        /// <summary>
        /// Trigger list of the page under the pointer, or null when no page is hovered.
        /// SetMouseLeaveTriggerObjectProperty uses it to bring back that page's highlight.
        /// </summary>
        private List<TriggerActionComponent> mouseEnteredTriActCompListOfPage;
        /// <summary>
        /// Trigger lists of the hovered page's elements, added by SetElementTriggerStatusNormal and
        /// cleared when the page is left. The constructor creates it before anything else, so the
        /// handlers can use it without a null check.
        /// </summary>
        private List<List<TriggerActionComponent>> mouseEnteredTriActCompListsOfElement;

        private CubicCurveManager curveMgr = null;

        Canvas mainCanvas = null;

        /// <summary>
        /// Curve being retargeted in the open edit session; null when no session is open.
        /// RepositionEditTargetRect checks it before moving the marker.
        /// </summary>
        CubicCurve edit_cc = null;
        Rectangle edit_targetRect = null;
        Canvas edit_ActionCanvas = null;
        ComboBox edit_ActionComboBox = null;
        Grid edit_ActionParamsGrid = null;
        Grid edit_ActionAnimationGrid = null;
        Canvas edit_AnimationCheckCanvas = null;
        CheckBox edit_AnimationCheckBox = null;
        TextBlock edit_OkButton = null;
        TextBlock edit_CancelButton = null;
        /// <summary>
        /// Trigger component whose link is being edited; the OK and Cancel handlers do nothing
        /// while it is null.
        /// </summary>
        TriggerActionComponent editedTAC = null;
        string edit_sourcePageName = null;
        string edit_sourceEleName = null;
        string edit_targetPageName = null;
        string edit_targetEleName = null;
        /// <summary>
        /// Element type of the target picked by dragging; it chooses which actions the combo box
        /// offers after the drop.
        /// </summary>
        string edit_targetEleType = null;
        /// <summary>
        /// Action chosen in the combo box. It stays null until the first SelectionChanged, which
        /// uses that null to load the link's stored values instead of defaults.
        /// </summary>
        string edit_actionName = null;
        bool edit_dataReceived = false;
        /// <summary>
        /// Values read back from the parameter inputs by SetEditActionParams; null until an input
        /// raises a change.
        /// </summary>
        List<string> edit_actionParams = null;
        bool edit_Animation = false;
        /// <summary>
        /// -1 means the duration box has not been changed, and CheckEditingTriggerActionComp then
        /// keeps the stored duration.
        /// </summary>
        double edit_AniDuration = -1.0;
        string edit_AniEasingMode = null;

        /// <summary>
        /// A single red outline reused for whichever numeric parameter box last failed to parse, so
        /// at most one box is marked at a time.
        /// </summary>
        Border doubleinvalidBorder = new Border();
        /// <summary>
        /// The same kind of single red outline for the animation duration box.
        /// </summary>
        Border durationinvalidBorder = new Border();

        /// <summary>
        /// Name of the loaded layout file inside the EventTriggerViewer folder; also handed to each
        /// PageComponent created from the menu.
        /// </summary>
        string fileName = null;

        /// <summary>
        /// Drag state of the edit panel: start is the last pointer position on mainCanvas, diff the
        /// movement since then, and current the panel's position before the move.
        /// </summary>
        Point editActionC_diffP, editActionC_currentP, editActionC_startP;

        /// <summary>
        /// Last zoom factor, kept so the context menu rebuilt after adding a page is scaled to
        /// match.
        /// </summary>
        double zoom = 1.0;
        /// <summary>
        /// Builds and draws everything for the default layout file. The element-list tracker is
        /// created first because the hover handlers registered during drawing use it.
        /// </summary>
        public DrawingManager(Canvas c)
        {
            mainCanvas = c;

            mouseEnteredTriActCompListsOfElement = new List<List<TriggerActionComponent>>();
            
            // With no path, the first *.LFD file in the application data folder is loaded. If none
            // is found, pageCompList stays null and CreateDrawingDataAndDraw only logs.
            DrawFromFile(mainCanvas); //load default LFD file

            CreateDrawingDataAndDraw();
        }
       
        /// <summary>
        /// Loads a layout file and rebuilds the page data, page components and action config. path
        /// is appended to the EventTriggerViewer folder, so it is a file name inside that folder,
        /// not a full path. drawingDataList is emptied first, so after a failed lookup the list is
        /// empty while the earlier pages remain. Drawing is a separate step.
        /// </summary>
        public void DrawFromFile(Canvas c, string path = null)
        {
            drawingDataList = new List<DrawingData>();
            // Folder named EventTriggerViewer under Environment.SpecialFolder.ApplicationData;
            // both the default lookup and an explicit file name resolve inside it.
            string eventViewerPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EventTriggerViewer";
            if (path == null)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(eventViewerPath);
                // GetFiles throws when the folder is missing, and indexing throws when no file
                // matches; both cases land in the catch, which logs and returns. With several
                // matches, the first one in the order GetFiles returns them is used.
                try
                {
                    FileInfo[] lfdFile = directoryInfo.GetFiles("*.LFD");
                    fileName = lfdFile[0].Name;
                }
                catch
                {
                    UserLog.GetInstance().ErrorLog("DrawingManager - LoadLFDFile() : Failed !! The LFD file does not exist.");
                    return;
                }
            }else
            {
                fileName = path;
            }

            string fullPath = eventViewerPath + "\\" + fileName;
            pageMgr = new PageDataManager(fullPath);

            List<PageData> pages = pageMgr.GetPageDataList();
            pageCompMgr = new PageComponentManager(pages, fileName);
            pageCompList = pageCompMgr.GetPageCompList();

            // Player type and version choose the action configuration file that later drives the
            // action lists and parameter inputs.
            string type = pageMgr.GetPlayerType();
            string version = pageMgr.GetPlayerVersion();

            LoadConfigFile(type, version);
        }

        /// <summary>
        /// Turns the loaded components into drawing data and draws them. Order matters: drawing
        /// data must exist before DrawLines walks it, and curveMgr must exist before any curve is
        /// drawn. Pages need their size and position before the first draw, and handlers come last
        /// so no callback meets half-built state.
        /// </summary>
        void CreateDrawingDataAndDraw()
        {
            if (pageCompList == null)
            {
                UserLog.GetInstance().ErrorLog("DrawingManager - CreateDrawingDataAndDraw() : pageComponent list is null ");
                return;
            }

            SetSelectedPageComp();

            CreateDrawingData();

            curveMgr = new CubicCurveManager(mainCanvas);

            // Pages clamp their positions to this size, so it is handed on before the first layout.
            foreach (PageComponent pageComp in pageCompList)
            {
                pageComp.SetMainCanvasWidthAndHeight(mainCanvas.Width, mainCanvas.Height);
            }
            // The starting circle set before the size was known was clamped to (0,0); set it again.
            pageCompMgr.SetPageComponentPosition();

            DrawLines();
            pageCompMgr.DrawPageComponent(mainCanvas);

            RegisterUpdateCurveEventHandler();
        }

        /// <summary>
        /// Selects the page component whose linked index equals the application-wide
        /// SelectedPageIndex property. A missing property becomes 0 through Convert.ToInt32(null).
        /// When no component has that index, the current selection is left as it is.
        /// </summary>
        void SetSelectedPageComp()
        {
            int index = Convert.ToInt32(Application.Current.Properties["SelectedPageIndex"]);
            if (pageCompList.Count == 0)
            {
                return;
            }
            PageComponent selectedPageComp = pageCompList.Find(d => d.GetLinkedPageCompIndex() == (index));
            if (selectedPageComp != null)
            {
                pageCompMgr.SelectedPageComp = selectedPageComp;
            }
        }

        /// <summary>
        /// Maps the player type to a device name and loads
        /// EventTriggerConfig_&lt;device&gt;_&lt;version&gt;.xml from the EventTrigger folder under
        /// the current directory. Example: SPLAYER with version 2.0 gives
        /// EventTriggerConfig_Soc_2.0.xml. An unknown type leaves device null, which adds nothing
        /// to the name.
        /// </summary>
        void LoadConfigFile(string playerType, string version)
        {
            string device = null;
            if (playerType == "iPLAYER")
            {
                device = "MiP";
            }else if (playerType == "SPLAYER")
            {
                device = "Soc";
            }else if (playerType == "APLAYER")
            {
                device = "MiP";
            }

            string path = Environment.CurrentDirectory + "\\EventTrigger\\" + "EventTriggerConfig_" + device + "_" + version + ".xml";
            
            // Read the config file of the version; fall back to the default file if it does not exist
            if( !System.IO.File.Exists(path))
            {
                path = Environment.CurrentDirectory + "\\" + "EventTrigger" + "\\" + "EventTriggerConfig_MiP_1.0.xml";
            }

            eventTriggerConfigMgr = new EventTriggerConfigManager(path);
        }

        /// <summary>
        /// Walks every page and its elements and adds one DrawingData per resolvable trigger
        /// action. Each page's own triggers are handled before its element triggers, and the count
        /// keys depend on this order because each one builds on the entries already in the list.
        /// </summary>
        void CreateDrawingData()
        {
            List<TriggerActionComponent> pageTriActCompList, eleTriActCompList;
            foreach (PageComponent pageComp in pageCompList)
            {
                if (pageComp != null)
                {
                    pageTriActCompList = pageComp.GetTriggerObjectList();
                    // Passing no element and the default bElement false marks these as page
                    // triggers, whose trigger object becomes the curve source.
                    CreateDrawingDataOfElement(pageComp, null, pageTriActCompList);

                    if (pageComp.GetElementComponentList() != null)
                    {
                        foreach (ElementComponent elementComp in pageComp.GetElementComponentList())
                        {
                            if (elementComp != null)
                            {
                                eleTriActCompList = elementComp.GetTriggerActionCompList();
                                CreateDrawingDataOfElement(pageComp, elementComp, eleTriActCompList, true);
                            }
                        }
                    }
                }
            }
        }
        //edited comp != null, delete comp is removed, added comp = null
        public bool CheckEditingTriggerActionEvent()
        {
            // True when either change list holds at least one entry, that is, when some link has
            // been saved with changes or deleted.
            bool ret = false;
            if (EditedTriggerActionDataList != null && EditedTriggerActionDataList.Count > 0)
            {
                ret = true;
            }
            
            if (DeletedTriggerActionDataList != null && DeletedTriggerActionDataList.Count > 0)
            {
                ret = true;
            }
          
            return ret;
        }
        /// <summary>
        /// Builds records for the host: every edited link as type 1 first, then every deleted link
        /// as type 0. Returns null when neither list has been created yet, and an empty list when
        /// both exist but are empty.
        /// </summary>
        public List<EditData> CreateEditDataList()
        {
            List<EditData> dataList = null;
            if (EditedTriggerActionDataList != null)
            {
                if (dataList == null)
                {
                    dataList = new List<EditData>();
                }
                foreach (TriggerActionData editTAD in EditedTriggerActionDataList)
                {
                    EditData ed = CreateEditData(1, editTAD);
                    dataList.Add(ed);      
                }
            }
           
            if (DeletedTriggerActionDataList != null)
            {
                if (dataList == null)
                {
                    dataList = new List<EditData>();
                }
                foreach (TriggerActionData editTAD in DeletedTriggerActionDataList)
                {
                    EditData ed = CreateEditData(0, editTAD);
                    dataList.Add(ed);    
                }
            }
            return dataList;
        }
        /// <summary>
        /// Copies one link into an EditData record. For MovePage the record's target page becomes
        /// the source page, and the real destination travels as the single parameter. Example: a
        /// link on P1 moving to P3 gives targetPageName P1 and actionParams "P3#". Other actions
        /// write as many parameters as the action config declares for them.
        /// </summary>
        EditData CreateEditData(int editType, TriggerActionData editTAD)
        {
            EditData ed;
            ed = new EditData();
            ed.type = editType;

            ed.functionName = editTAD.GetTriggerActionName();
            ed.pageName = editTAD.GetSourcePageName();
            ed.elementName = editTAD.GetSourceElementName();
            ed.triggerName = editTAD.GetTriggerName();
            ed.triggerType = GetTriggerEventType(editTAD.GetTriggerActionType());
            ed.targetPageName = editTAD.GetTargetPageName();
            ed.targetElementName = editTAD.GetTargetElementName();
            ed.actionName = editTAD.GetActionName();

            if (editTAD.GetActionName().Equals("MovePage", StringComparison.OrdinalIgnoreCase)) //MovePage action
            {
                ed.targetPageName = editTAD.GetSourcePageName(); //change source page
            }

            ed.bDataReceived = editTAD.GetbDataReceived();
            if(!ed.bDataReceived)
            {
                if (editTAD.GetActionName().Equals("MovePage", StringComparison.OrdinalIgnoreCase)) //MovePage action
                {
                    ed.actionParamCount = 1;
                    ed.actionParams = GetActionParams(editTAD.GetActionParams(), ed.actionParamCount, editTAD.GetTargetPageName());
                }else
                {
                    int actionParamCount = 0;
                    // The config's parameter count, not the stored list's length, decides how many
                    // values are written; an action missing from the config writes none.
                    ActionInfo aInfo = eventTriggerConfigMgr.GetActionInfo(editTAD.GetActionName());
                    if (aInfo != null && aInfo.GetParams() != null)
                    {
                        actionParamCount = aInfo.GetParams().Count;
                    }
                    ed.actionParamCount = actionParamCount;
                   
                    ed.actionParams = GetActionParams(editTAD.GetActionParams(), ed.actionParamCount);
                }
                
            }
            else
            {
                // Data received at run time carries no fixed parameters, and actionParamCount
                // keeps its default 0.
                ed.actionParams = null;
            }

            ed.bAnimation = editTAD.GetbAnimation();
            if (ed.bAnimation)
            {
                // Duration goes out as text; easing and duration stay null when animation is off.
                ed.animationDuration = editTAD.GetAnimationDuration().ToString();
                ed.animationEasingMode = editTAD.GetAnimationEasing();
            }
            else
            {
                ed.animationDuration = null;
                ed.animationEasingMode = null;
            }

            return ed;
        }
        /// <summary>
        /// Maps the trigger type string to the numeric code stored in EditData.triggerType. Any
        /// other string, null included, falls to the default and gives 99.
        /// </summary>
        int GetTriggerEventType(string type)
        {
            switch (type)
            {
                case "EXT_EVT_SERIAL": return 0;
                case "EXT_EVT_NETWORK": return 1;
                case "INT_EVENT": return 2;
                default: return 99;
            }
        }
        /// <summary>
        /// Joins parameters with a '#' after each one. With actionParams ["50", "1"] and count 3
        /// the result is "50#1#", because indexes past the list are skipped. With count 0 or a null
        /// list the result is null. A non-null movePageParams takes precedence and gives, for
        /// example, "P3#".
        /// </summary>
        string GetActionParams(List<string> actionParams, int count, string movePageParams = null)
        {
            string retParams = null;

            if (movePageParams != null)
            {
                retParams += (movePageParams + "#");
                return retParams;
            }

            if (actionParams != null)
            {
                for (int i = 0; i < count; i++)
                {
                    if (i < actionParams.Count)
                    {
                        retParams += actionParams[i] + "#";
                    }
                }
            }
            
            return retParams;
        }

        /// <summary>
        /// Adds DrawingData for each trigger component in tacList. bElement says whether the
        /// triggers belong to element ec or to page pc. For element triggers, the source is the
        /// page name canvas plus the trigger object; for page triggers, the trigger object alone is
        /// the source. Triggers whose target page or element cannot be found are removed from their
        /// owner and get no curve. Triggers with an empty target page name stay but are not drawn.
        /// </summary>
        void CreateDrawingDataOfElement(PageComponent pc, ElementComponent ec, List<TriggerActionComponent> tacList, bool bElement = false)
        {
            for (int i = 0; i < tacList.Count; i++)
            {
                TriggerActionComponent tac = tacList[i];
              
                TriggerActionData tad = tac.GetLinkedTriggerAction();
                DrawingData dd;
                dd = new DrawingData();
                
                dd.triggerActionData = tad;
               
                if (bElement)
                {
                    dd.srcFwPage = pc.GetPageNameCanvas(); //Source is an element, so the page is shown
                    dd.srcFwElement = tac.GetTriggerObject();
                }
                else
                {
                    // For page triggers the trigger object itself is the source framework element.
                    dd.srcFwPage = tac.GetTriggerObject();
                    dd.srcFwElement = null;
                }
               
                if (!string.IsNullOrEmpty(tad.GetTargetPageName()))
                {
                    //Find Target Page
                    PageComponent ptPageComp = pageCompList.Find(c => c.GetLinkedCompName() == tad.GetTargetPageName());
                    if (ptPageComp == null)
                    {
                        if (bElement)
                        {
                            ec.RemoveTriggerActionComponent(tac);
                        }
                        else
                        {
                            pc.RemoveTriggerObjectList(tac);
                        }
                        // Stepping i back keeps the loop on the same slot when the removal
                        // shortens tacList, so the trigger that moves into this slot is still
                        // processed.
                        i--;
                        continue;
                    }

                    bool bSamePage = false;
                    if (tad.GetSourcePageName() == tad.GetTargetPageName())
                    {
                        bSamePage = true;
                    }
                    dd.bSameSrcAndTargetPage = bSamePage;
                    
                    // A null target element name means the link points at the page itself.
                    if (tad.GetTargetElementName() != null)//if ElementTarget
                    {
                        //Find Target Element
                        ElementComponent ptEleComp = null;
                        if (ptPageComp.GetElementComponentList() != null)
                        {
                            ptEleComp = ptPageComp.GetElementComponentList().Find(d => d.GetElementName() == tad.GetTargetElementName());
                        }
                        if (ptEleComp == null)
                        {
                            if (bElement)
                            {
                                ec.RemoveTriggerActionComponent(tac);
                            }
                            else
                            {
                                pc.RemoveTriggerObjectList(tac);
                            }
                            i--;
                            continue;
                        }

                        // Element targets record both the page name canvas and the element name
                        // canvas; both belong to the curve's key.
                        dd.targetFwPage = ptPageComp.GetPageNameCanvas();
                        dd.targetFwElement = ptEleComp.GetElementNameCanvas();
                    }
                    else//Target Page
                    {
                        dd.targetFwPage = ptPageComp.GetPageNameCanvas();
                        dd.targetFwElement = null;
                    }
                    
                    dd.actionNameForUser = GetActionNameForUser(tad.GetActionName());
                    
                    dd._color = tac.GetTriggerActionCompColor();
                    
                    // Finds the highest count among links already joining the same four endpoints.
                    // Example: existing A-to-B links with counts 5 and 10 make this one 15, so
                    // parallel curves get distinct keys. A first link gets 0 + 5 = 5.
                    int sameCount = 0;
                    for (int k = 0; k < drawingDataList.Count; k++)
                    {
                        if (drawingDataList[k].srcFwPage == dd.srcFwPage 
                            && drawingDataList[k].srcFwElement == dd.srcFwElement 
                            && drawingDataList[k].targetFwPage == dd.targetFwPage 
                            && drawingDataList[k].targetFwElement == dd.targetFwElement)
                        {
                            if (drawingDataList[k].count > sameCount)
                            {
                                    sameCount = drawingDataList[k].count;
                            }
                        }
                    }
                    dd.count = sameCount + 5;
                    
                    drawingDataList.Add(dd);
                }
            }
        }

        /// <summary>
        /// Turns an action name into its localized label through application resources;
        /// FindResource throws when a key is missing. Unlisted action names are shown unchanged.
        /// </summary>
        string GetActionNameForUser(string action)
        {
            string retAction = null;
            //Convert for User
            switch (action)
            {
                case "MovePage":
                    retAction = Application.Current.FindResource("MIA_SID_GO_TO_PAGE_KR_GO").ToString();
                    break;
                case "BroadCastEvent":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_BROADCAST_EVENT").ToString();
                    break;
                case "ReportInteraction":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_REPORT_INTERACTION").ToString();
                    break;
                case "Show":
                    retAction = Application.Current.FindResource("COM_TV_SID_SHOW").ToString();
                    break;
                case "Move":
                    retAction = Application.Current.FindResource("COM_IDS_EDIT_MOVE").ToString();
                    break;
                case "Scale":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_SCALE").ToString();
                    break;
                case "Opacity":
                    retAction = Application.Current.FindResource("COM_SID_OPAQUE").ToString();
                    break;
                case "Rotation":
                    retAction = Application.Current.FindResource("COM_IDS_LBL_ROTATE").ToString();
                    break;
                case "SetText":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_TEXT").ToString();
                    break;
                case "SetImage":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_IMAGE").ToString();
                    break;
                case "SetURL":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_SET_URL").ToString();
                    break;
                case "SetVideo":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_VIDEO").ToString();
                    break;
                case "StopVideo":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_STOP_VIDEO").ToString();
                    break;
                case "PauseVideo":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_PAUSE_VIDEO").ToString();
                    break;
                case "PlayVideo":
                    retAction = Application.Current.FindResource("MIA_SID_TRIGGERING_PLAY_VIDEO").ToString();
                    break;
                case "SetTop":
                    retAction = Application.Current.FindResource("COM_TEXT_BRING_ON_TOP_P").ToString();
                    break;
                case "SetBottom":
                    retAction = Application.Current.FindResource("COM_ID_ORDER_BACK").ToString();
                    break;

                default:
                    retAction = action;
                    break;
            }
            return retAction;
        }

        /// <summary>
        /// Hooks every page component present now; pages added later go through RegisterEvent
        /// directly in PageOfMenuItem_Click.
        /// </summary>
        void RegisterUpdateCurveEventHandler()
        {
            foreach (PageComponent pageComp in pageCompList)
            {
                RegisterEvent(pageComp);
            }
        }

        /// <summary>
        /// Connects one page, its triggers, its elements and their triggers to this manager's
        /// handlers. Elements register only a mouse-enter handler. Page triggers and element
        /// triggers get the same six handlers.
        /// </summary>
        void RegisterEvent(PageComponent pageComp)
        {
            //Register if space moved or zoom 
            pageComp.RegisterUpdateCubicCurveHandler(DrawLines);
          
            //Register if mouse enter page component
            pageComp.RegisterUpdateMouseEnterPageComponentHandler(SetMouseEnterPageComponentProperty);

            //Register if mouse leave page component
            pageComp.RegisterUpdateMouseLeavePageComponentHandler(SetMouseLeavePageComponentProperty);

            //Register if mouse click page component
            pageComp.RegisterUpdateSelectedPageComponentHandler(SetSelectPageComponentProperty);

            //Register if mouse click add page menu component
            pageComp.RegisterAddPageComponentHandler(SetMenuItemForAddPage);
           
            // Each trigger component reports hover, press, update, delete and edit back to this
            // class.
            foreach (TriggerActionComponent ta in pageComp.GetTriggerObjectList())
            {
                ta.RegisterUpdateMouseEnterTriggerObjectHandler(SetMouseEnterTriggerObjectProperty);
                ta.RegisterUpdateMouseLeaveTriggerObjectHandler(SetMouseLeaveTriggerObjectProperty);
                ta.RegisterUpdateMouseDownTriggerObjectHandler(SetMouseDownTriggerObjectProperty);
                ta.RegisterUpdateTriggerObjectHandler(UpdateTriggerObjectProperty);
                ta.RegisterDeleteTriggerObjectHandler(DeleteTriggerObject);
                ta.RegisterEditTriggerObjectHandler(EditTriggerObject);
            }

            if (pageComp.GetElementComponentList() == null)
            {
                return;
            }
            foreach (ElementComponent eleComp in pageComp.GetElementComponentList())
            {
                eleComp.RegisterUpdateMouseEnterElementComponentHandler(SetMouseEnterElementComponentProperty);
                foreach (TriggerActionComponent ta in eleComp.GetTriggerActionCompList())
                {
                    ta.RegisterUpdateMouseEnterTriggerObjectHandler(SetMouseEnterTriggerObjectProperty);
                    ta.RegisterUpdateMouseLeaveTriggerObjectHandler(SetMouseLeaveTriggerObjectProperty);
                    ta.RegisterUpdateMouseDownTriggerObjectHandler(SetMouseDownTriggerObjectProperty);
                    ta.RegisterUpdateTriggerObjectHandler(UpdateTriggerObjectProperty);
                    ta.RegisterDeleteTriggerObjectHandler(DeleteTriggerObject);
                    ta.RegisterEditTriggerObjectHandler(EditTriggerObject);
                }
            }
        }
           
        /// <summary>
        /// Repositions the pages, redraws every curve, and resets each curve to its own colour with
        /// the highlight off. It then keeps the edit marker on the edited curve's end. Registered
        /// as the pages' move and zoom callback, so it runs on every such change.
        /// </summary>
        void DrawLines()
        {
            // Page positions are refreshed first so the curves are drawn against the current
            // layout.
            pageCompMgr.UpdatePageCompPosition();
            foreach (DrawingData drawingData in drawingDataList)
            {
                //Cubic Curve
                curveMgr.Draw(drawingData.srcFwPage, drawingData.srcFwElement, drawingData.targetFwPage, drawingData.targetFwElement, drawingData.count, drawingData.actionNameForUser, drawingData.bSameSrcAndTargetPage);

                //Set All Color
                curveMgr.SetColor(drawingData._color, drawingData.srcFwPage, drawingData.srcFwElement, drawingData.targetFwPage, drawingData.targetFwElement, drawingData.count, false);
            }

            RepositionEditTargetRect();
        }

        /// <summary>
        /// Runs only while an edit is open. Places the 30x30 marker with its left edge at the curve
        /// end and its top half its height plus 2 above that point. Example: an end point at (400,
        /// 220) puts it at (400, 203).
        /// </summary>
        void RepositionEditTargetRect()
        {
            if (edit_cc == null || edit_targetRect == null)
            {
                return;
            }

            Point p;
            edit_cc.GetEndPointFromFrameworkElement(out p, false);

            Canvas.SetLeft(edit_targetRect, p.X);
            Canvas.SetTop(edit_targetRect, p.Y - edit_targetRect.Height / 2 - 2);
        }

        /// <summary>
        /// Highlights the hovered page. Everything is dimmed first. The page's own triggers come
        /// back to normal, and each link's target element, or its target page when no element
        /// matches, is marked targeted. The page's element triggers are restored and recorded for
        /// the leave handlers. Only curves belonging to the page or its elements keep their colour.
        /// </summary>
        void SetMouseEnterPageComponentProperty(PageComponent pageComp)
        {
            mouseEnteredTriActCompListOfPage = pageComp.GetTriggerObjectList();
         
            SetAllComponentStatusDim();

            foreach (TriggerActionComponent pageTA in mouseEnteredTriActCompListOfPage)
            {
                pageTA.SetTriggerStatusNormal();
               
                // Target pages are matched by name; a trigger whose target page is missing marks
                // nothing.
                PageComponent pe = pageCompList.Find(d => d.GetLinkedCompName() == pageTA.GetLinkedTriggerAction().GetTargetPageName());
                if (pe != null)
                {
                    ElementComponent ee = null;
                    // Targets are marked only when the target page has an element list; a page
                    // without one is not marked, even for page-level links.
                    if (pe.GetElementComponentList() != null)
                    {
                        ee = pe.GetElementComponentList().Find(d => d.GetElementName() == pageTA.GetLinkedTriggerAction().GetTargetElementName());
                        if (ee != null)
                        {
                            ee.SetElementStatusTargeted();
                        }
                        else
                        {
                            pe.SetPageComponentStatusTargeted();
                        }
                    }
                }
            }

            List<ElementComponent> eleCompList = pageComp.GetElementComponentList();
            if (eleCompList != null)
            {
                foreach (ElementComponent ele in eleCompList)
                {
                    // Passing true records each element's trigger list in
                    // mouseEnteredTriActCompListsOfElement for the colouring below and for
                    // SetMouseLeaveTriggerObjectProperty.
                    SetElementTriggerStatusNormal(ele, true);
                }
            }
            // Each curve is dimmed first, then recoloured with the highlight on when its trigger
            // action belongs to the page or to one of its elements. Matching is by reference to
            // the TriggerActionData object.
            foreach (DrawingData dd in drawingDataList)
            {
                curveMgr.SetColor(dimC, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, false);
                foreach (TriggerActionComponent ta in mouseEnteredTriActCompListOfPage)
                {
                    if (ta.GetLinkedTriggerAction() == dd.triggerActionData)
                    {
                        curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                    }
                }

                SetMouseEnteredTriActCompListsOfElementColor(mouseEnteredTriActCompListsOfElement, dd);
            }
        }

        /// <summary>
        /// Recolours the curve of data when any recorded element trigger list contains its trigger
        /// action, compared by reference.
        /// </summary>
        void SetMouseEnteredTriActCompListsOfElementColor(List<List<TriggerActionComponent>> list, DrawingData data)
        {
            if (list != null)
            {
                foreach (List<TriggerActionComponent> enteredCompList in list)
                {
                    foreach (TriggerActionComponent ta in enteredCompList)
                    {
                        if (ta.GetLinkedTriggerAction() == data.triggerActionData)
                        {
                            curveMgr.SetColor(data._color, data.srcFwPage, data.srcFwElement, data.targetFwPage, data.targetFwElement, data.count, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dims every page, element and trigger component; the hover handlers call this first and
        /// then restore the few that should stand out.
        /// </summary>
        void SetAllComponentStatusDim()
        {
            foreach (PageComponent pageComp in pageCompList)
            {
                pageComp.SetPageComponentStatusDim();
                
                List<TriggerActionComponent> pTriActCompList = pageComp.GetTriggerObjectList();
                if (pTriActCompList != null)
                {
                    foreach (TriggerActionComponent pTriActComp in pTriActCompList)
                    {
                        pTriActComp.SetTriggerStatusDim();
                    }
                }

                List<ElementComponent> eleCompList = pageComp.GetElementComponentList();
                if (eleCompList != null)
                {
                    foreach (ElementComponent eleComp in eleCompList)
                    {
                        eleComp.SetElementStatusDim();

                        List<TriggerActionComponent> eTriActCompList = eleComp.GetTriggerActionCompList();
                        if (eTriActCompList != null)
                        {
                            foreach (TriggerActionComponent eTriActComp in eTriActCompList)
                            {
                                eTriActComp.SetTriggerStatusDim();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes hover. All components return to normal and all curves to their own colour with
        /// the highlight off. The hover tracking is cleared, so SetMouseLeaveTriggerObjectProperty
        /// does nothing until the next page enter.
        /// </summary>
        void SetMouseLeavePageComponentProperty()
        {
            SetAllComponentStatusNormal();
           
            foreach (DrawingData drawingData in drawingDataList)
            {
                curveMgr.SetColor(drawingData._color, drawingData.srcFwPage, drawingData.srcFwElement, drawingData.targetFwPage, drawingData.targetFwElement, drawingData.count, false);
            }

            mouseEnteredTriActCompListOfPage = null;
            mouseEnteredTriActCompListsOfElement.Clear(); 
        }

        /// <summary>
        /// Mirror of SetAllComponentStatusDim: every page, element and trigger component goes back
        /// to normal.
        /// </summary>
        void SetAllComponentStatusNormal()
        {
            foreach (PageComponent pageComp in pageCompList)
            {
                pageComp.SetPageComponentStatusNormal();

                List<TriggerActionComponent> pTriActCompList = pageComp.GetTriggerObjectList();
                if (pTriActCompList != null)
                {
                    foreach (TriggerActionComponent pTriActComp in pTriActCompList)
                    {
                        pTriActComp.SetTriggerStatusNormal();
                    }
                }

                List<ElementComponent> eleCompList = pageComp.GetElementComponentList();
                if (eleCompList != null)
                {
                    foreach (ElementComponent eleComp in eleCompList)
                    {
                        eleComp.SetElementStatusNormal();

                        List<TriggerActionComponent> eTriActCompList = eleComp.GetTriggerActionCompList();
                        if (eTriActCompList != null)
                        {
                            foreach (TriggerActionComponent eTriActComp in eTriActCompList)
                            {
                                eTriActComp.SetTriggerStatusNormal();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click on a page selects it and asks the player to show that page. A null page, or the
        /// page with linked index 0, is ignored here.
        /// </summary>
        void SetSelectPageComponentProperty(PageComponent pc)
        {
            if (pc != null && pc.GetLinkedPageCompIndex() != 0)
            {
                pageCompMgr.SelectedPageComp = pc;

                SendMessageToPlayerPreview(false);
            }
        }

        /// <summary>
        /// Highlights one element. Everything is dimmed, then the element and its triggers are
        /// restored. Only curves whose source element canvas is the trigger object of one of its
        /// triggers keep their colour. Nothing is recorded for the leave handlers on this path.
        /// </summary>
        void SetMouseEnterElementComponentProperty(ElementComponent enteredEle)
        {
            SetAllComponentStatusDim();

            SetElementTriggerStatusNormal(enteredEle);
            foreach (DrawingData dd in drawingDataList)
            {
                curveMgr.SetColor(dimC, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, false);
                List<TriggerActionComponent> eleTaCompList = enteredEle.GetTriggerActionCompList();
                if (eleTaCompList != null)
                {
                    foreach (TriggerActionComponent ta in eleTaCompList)
                    {
                        if (ta.GetTriggerObject() == dd.srcFwElement)
                        {
                            curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Restores an element and its triggers to normal and marks what each trigger points at.
        /// Targets on the trigger's own source page are skipped, so same-page links leave their
        /// target unmarked. A target page with no element list is not marked either.
        /// </summary>
        void SetElementTriggerStatusNormal(ElementComponent ec, bool bEnteredPage = false)
        {
            ec.SetElementStatusNormal();

            List<TriggerActionComponent> eleTAList = ec.GetTriggerActionCompList();
            if (eleTAList != null)
            {
                if (bEnteredPage)
                {
                    mouseEnteredTriActCompListsOfElement.Add(eleTAList);
                }
               
                foreach (TriggerActionComponent eleTA in eleTAList)
                {
                    eleTA.SetTriggerStatusNormal();

                    PageComponent pe = pageCompList.Find(d => d.GetLinkedCompName() == eleTA.GetLinkedTriggerAction().GetTargetPageName());
                    if (pe != null)
                    {
                        if (eleTA.GetLinkedTriggerAction().GetSourcePageName() == pe.GetLinkedCompName())
                        {
                            continue;
                        }
                        ElementComponent ee = null;
                        if (pe.GetElementComponentList() != null)
                        {
                            ee = pe.GetElementComponentList().Find(d => d.GetElementName() == eleTA.GetLinkedTriggerAction().GetTargetElementName());
                            if (ee != null)
                            {
                                ee.SetElementStatusTargeted();
                            }
                            else
                            {
                               pe.SetPageComponentStatusTargeted();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Highlights one trigger. All pages, elements and triggers are dimmed. The source page or
        /// source element is then restored, the target page or target element is marked targeted,
        /// and the trigger gets its mouse-enter look. Only curves that start at canvas c keep their
        /// colour.
        /// </summary>
        void SetMouseEnterTriggerObjectProperty(Canvas c, TriggerActionData linkedTA)
        {
            //Set Page Dim
            foreach (PageComponent pageComp in pageCompList)
            {
                pageComp.SetPageComponentStatusDim();

                if (linkedTA.GetSourceElementName() == null && pageComp.GetLinkedCompName() == linkedTA.GetSourcePageName())
                {
                    pageComp.SetPageComponentStatusNormal();
                }
                if (linkedTA.GetTargetElementName() == null && pageComp.GetLinkedCompName() == linkedTA.GetTargetPageName())
                {
                    pageComp.SetPageComponentStatusTargeted();
                }

                List<TriggerActionComponent> pageTAList = pageComp.GetTriggerObjectList();
                if (pageTAList != null)
                {
                    foreach (TriggerActionComponent pageTA in pageTAList)
                    {
                        pageTA.SetTriggerStatusDim();
                        
                        if (pageTA.GetLinkedTriggerAction() == linkedTA)
                        {
                            pageTA.SetTriggerStatusMouseEnter();
                        }
                    }
                }

                List<ElementComponent> eleCompList = pageComp.GetElementComponentList();
                if (eleCompList != null)
                {
                    foreach (ElementComponent eleComp in eleCompList)
                    {
                        eleComp.SetElementStatusDim();

                        if (linkedTA.GetSourceElementName() != null && eleComp.GetElementName() == linkedTA.GetSourceElementName())
                        {
                            eleComp.SetElementStatusNormal();
                        }

                        // An element target is marked only when source and target pages differ; a
                        // same-page element target stays dimmed.
                        if (linkedTA.GetSourcePageName() != linkedTA.GetTargetPageName())
                        {
                            if (linkedTA.GetTargetElementName() != null && eleComp.GetElementName() == linkedTA.GetTargetElementName())
                            {
                                eleComp.SetElementStatusTargeted();
                            }
                        }

                        List<TriggerActionComponent> eleTAList = eleComp.GetTriggerActionCompList();
                        if (eleTAList != null)
                        {
                            foreach (TriggerActionComponent eleTA in eleTAList)
                            {
                                eleTA.SetTriggerStatusDim();
                                if (eleTA.GetLinkedTriggerAction() == linkedTA)
                                {
                                    eleTA.SetTriggerStatusMouseEnter();
                                }
                            }
                        }
                    }
                }
            }

            //Set TriggerObject and Line
            foreach (DrawingData dd in drawingDataList)
            {
                curveMgr.SetColor(dimC, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, false);
                // c is compared with both the page-side and the element-side source, so page
                // triggers and element triggers are both covered.
                if (c == dd.srcFwPage || c == dd.srcFwElement)
                {
                    curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                }
            }
        }

        /// <summary>
        /// After the pointer leaves a trigger while its page is still hovered, rebuilds that page's
        /// hover view. Each page trigger, its source page and that page's elements go back to
        /// normal, and its target is marked again. Curves of the page's triggers and of the
        /// recorded element triggers are recoloured; other curves are left as they are.
        /// </summary>
        void SetMouseLeaveTriggerObjectProperty() 
        {
            if (mouseEnteredTriActCompListOfPage == null)
            {
                return;
            }
           
            foreach (TriggerActionComponent ta in mouseEnteredTriActCompListOfPage)
            {
                ta.SetTriggerStatusNormal();
                PageComponent pageCompSrc = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetLinkedTriggerAction().GetSourcePageName());
                if (pageCompSrc != null)
                {
                    pageCompSrc.SetPageComponentStatusNormal();
                    if (pageCompSrc.GetElementComponentList() != null)
                    {
                        foreach (ElementComponent eComp in pageCompSrc.GetElementComponentList())
                        {
                            eComp.SetElementStatusNormal();
                        }
                    }
                    PageComponent pageCompTar = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetLinkedTriggerAction().GetTargetPageName());
                    if (pageCompTar != null)
                    {
                        ElementComponent eleComp = null;
                        if (pageCompTar.GetElementComponentList() != null)
                        {
                            eleComp = pageCompTar.GetElementComponentList().Find(d => d.GetElementName() == ta.GetLinkedTriggerAction().GetTargetElementName());
                            if (eleComp != null)
                            {
                                eleComp.SetElementStatusTargeted();
                            }
                            else
                            {
                                pageCompTar.SetPageComponentStatusTargeted();
                            }
                        }
                    }
                }
            }
          
            foreach (DrawingData dd in drawingDataList)
            {
                foreach (TriggerActionComponent ta in mouseEnteredTriActCompListOfPage)
                {
                    if (ta.GetTriggerObject() == dd.srcFwPage)
                    {
                        curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                    }
                }
                if (mouseEnteredTriActCompListsOfElement != null)
                {
                    foreach (List<TriggerActionComponent> enteredCompList in mouseEnteredTriActCompListsOfElement)
                    {
                        foreach (TriggerActionComponent ta in enteredCompList)
                        {
                            if (ta.GetTriggerObject() == dd.srcFwElement)
                            {
                                curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click on a trigger highlights its curves and then previews the link on the player.
        /// When the source page's index is not 0, the preview is sent only if that page is the
        /// selected one; otherwise the method returns after recolouring. The target page becomes
        /// selected before the script is sent.
        /// </summary>
        void SetMouseDownTriggerObjectProperty(Canvas c, TriggerActionData ta)
        {
            foreach (DrawingData dd in drawingDataList)
            {
                curveMgr.SetColor(dimC, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, false);
                if (c == dd.srcFwPage || c == dd.srcFwElement)
                {
                    curveMgr.SetColor(dd._color, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, true);
                }
            }

            string type = ta.GetTriggerActionType();
            string trigger = ta.GetTriggerName();

            PageComponent pcSrc = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetSourcePageName());
            PageComponent pcTgt = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetTargetPageName());
            if (pcSrc != null && pcSrc.GetLinkedPageCompIndex() != 0)
            {
                if (pageCompMgr.SelectedPageComp == null)
                {
                    return;
                }
                if (pageCompMgr.SelectedPageComp != pcSrc)
                {
                    return;
                }
            }
            if (pcTgt != null)
            {
                pageCompMgr.SelectedPageComp = pcTgt;
            }
            
            // The message is the marker text EXT_VIEWER_PreviewEvent, a newline, then the script
            // line. An unlisted action gives a null script, which concatenates as empty text.
            string strMSG = "EXT_VIEWER_PreviewEvent" + Environment.NewLine + CreateScriptMSGForPlayer(ta);
            SendMessageToPlayerPreview(true, strMSG);
        }

        /// <summary>
        /// Builds the object path of the target. Example: page P1 and element E1 give
        /// .GetPage("P1").GetElement("E1"). With no target page, the page part is left out; with
        /// neither name set, the result is null.
        /// </summary>
        string CreateTargetScriptMSG(TriggerActionData ta)
        {
            string retMSG = null;

            if (ta.GetTargetPageName() != null)
            {
                retMSG = ".GetPage(" + '"' + ta.GetTargetPageName() + '"' + ")";
            }
            if (ta.GetTargetElementName() != null)
            {
                retMSG += ".GetElement(" + '"' + ta.GetTargetElementName() + '"' + ")";
            }
            return retMSG;
        }
        /// <summary>
        /// Builds the one-line player script for a link's action. Most actions follow prefix plus
        /// target path plus call. Example: SetText with target P1/E1 and parameter Hi gives Call
        /// Contents.GetPage("P1").GetElement("E1").SetText("Hi"). Property-style forms (Show,
        /// non-animated Opacity and Rotation, SetVideo) start with Contents and no Call. Missing
        /// parameters leave the call part off, and an unlisted action returns null.
        /// </summary>
        string CreateScriptMSGForPlayer(TriggerActionData ta)
        {
            string retMSG = null;
            string targetMSG = null;
            string action = ta.GetActionName();

            switch (action)
            {

                // Move Page
                case "MovePage":
                    // MovePage names only the destination page; the target element is not part of
                    // the script.
                    retMSG = "Contents.MovePage(" + '"' + ta.GetTargetPageName() + '"' + ")";
                    break;
                // System
                case "BroadCastEvent":
                    retMSG = "Call Utility";
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        // The first parameter becomes the event text. The receiver name and the
                        // number in this call are literal and are passed exactly as written.
                        retMSG += (".SendCopyData(" + '"' + "MpEventReceiver" + '"' + ",1234," + '"' + ta.GetActionParams()[0] + '"' + ")");
                    }
                    break;
                case "SetTop": //Content.SetTop()
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    retMSG += ".SetTop()";
                    break;
                case "SetBottom": //Content.SetBottom()
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    retMSG += ".SetBottom()";
                    break;
                //Basic Action
                case "Show":  //Content.Visible = 
                    retMSG = "Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        retMSG += ".Visible = " + ta.GetActionParams()[0];
                    }
                    break;
                case "Opacity": //Content.AnimationOpacity(00, 0, 'Linear' )
                    if (ta.GetbAnimation())
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            // The animated form takes the value, the duration and the easing name.
                            // Example: 50 with duration 1 and EaseIn gives
                            // .AnimationOpacity(50,1,"EaseIn").
                            retMSG += (".AnimationOpacity(" + ta.GetActionParams()[0] + "," + ta.GetAnimationDuration() + "," + '"' + ta.GetAnimationEasing() + '"' + ")");
                        }
                    }
                    else
                    {
                        retMSG = "Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            retMSG += ".Opacity = " + ta.GetActionParams()[0];
                        }
                    }
                    break;
                case "Rotation": //Contents.AnimationRotation(90, 0, 'Linear')
                    if (ta.GetbAnimation())
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            retMSG += (".AnimationRotation(" + ta.GetActionParams()[0] + "," + ta.GetAnimationDuration() + "," + '"' + ta.GetAnimationEasing() + '"' + ")");
                        }
                    }
                    else
                    {
                        retMSG = "Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            retMSG += ".Rotation = " + ta.GetActionParams()[0];
                        }
                    }
                    break;
                case "Move": //Contents.AnimationMove(10,20,0, 'Linear')
                    if (ta.GetbAnimation())
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            // Move reads the first two parameters as its two coordinates.
                            retMSG += (".AnimationMove(" + ta.GetActionParams()[0] + "," + ta.GetActionParams()[1] + "," + ta.GetAnimationDuration() + "," + '"' + ta.GetAnimationEasing() + '"' + ")");
                        }
                    }
                    else
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            retMSG += ".Move(" + ta.GetActionParams()[0] + "," + ta.GetActionParams()[1]  + ")";
                        }
                    }
                    break;
                case "Scale": //Contents.AnimationScale(10,0, 'Linear')
                    if (ta.GetbAnimation())
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            retMSG += (".AnimationScale(" + ta.GetActionParams()[0] + "," + ta.GetAnimationDuration() + "," + '"' + ta.GetAnimationEasing() + '"' + ")");
                        }
                    }
                    else
                    {
                        retMSG = "Call Contents";
                        targetMSG = CreateTargetScriptMSG(ta);
                        if (targetMSG != null)
                        {
                            retMSG += targetMSG;
                        }
                        if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                        {
                            // Without animation, Scale is still sent as AnimationScale, but with
                            // duration 0 and the stored easing name.
                            retMSG += (".AnimationScale(" + ta.GetActionParams()[0] + "," + 0 + "," + '"' + ta.GetAnimationEasing() + '"' + ")");
                        }
                    }
                    break;

                //Gallery
                case "SetText":  //Contents.SetText('aaaaaa')
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        retMSG += (".SetText(" + '"' + ta.GetActionParams()[0] + '"' + ")");
                    }
                    break;
                case "SetImage": //Contents.SetImage('dir/image.png')
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        retMSG += (".SetImage(" + '"' + ta.GetActionParams()[0] + '"' + ")");
                    }
                    break;
                case "SetURL":   //Contents.SetURL('url')
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        retMSG += (".SetURL(" + '"' + ta.GetActionParams()[0] + '"' + ")");
                    }
                    break;

                //Video
                case "SetVideo":   //Contents.Reload('Movie/sample.mp4')
                    retMSG = "Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    if (ta.GetActionParams() != null && ta.GetActionParamsCount() > 0)
                    {
                        retMSG += (".Reload(" + '"' + ta.GetActionParams()[0] + '"' + ")");
                    }
                    break;
                case "StopVideo":    //Contents.Stop()
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    retMSG += ".Stop()";
                    break;
                case "PauseVideo": //Contents.Pause()
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    retMSG += ".Pause()";
                    break;
                case "PlayVideo" :  //Contents.Play()
                    retMSG = "Call Contents";
                    targetMSG = CreateTargetScriptMSG(ta);
                    if (targetMSG != null)
                    {
                        retMSG += targetMSG;
                    }
                    retMSG += ".Play()";
                    break;
               
                default:
                    break;
            }

            return retMSG;
        }

        /// <summary>
        /// Redraws every curve in place without changing colours; registered as the trigger
        /// components' update callback.
        /// </summary>
        void UpdateTriggerObjectProperty()
        {
            //Update
            foreach (DrawingData dd in drawingDataList)
            {
                curveMgr.Draw(dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, dd.actionNameForUser, dd.bSameSrcAndTargetPage);
            }
        }

        /// <summary>
        /// Deletes a link: its curve and drawing data are removed, the link is recorded as deleted,
        /// and the remaining curves are redrawn. A trigger with no linked action is left alone.
        /// </summary>
        void DeleteTriggerObject(TriggerActionComponent tac)
        {
            //if trigger is not linked action, skip delete
            TriggerActionData ta = tac.GetLinkedTriggerAction();
            if (ta == null)
            {
                return;
            }

            // When nothing matches, Find returns a default DrawingData with null references and
            // count 0.
            DrawingData dd = drawingDataList.Find(c => c.triggerActionData == ta);

            curveMgr.RemoveCurve(dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count);
            
            RemoveDrawingData(dd);
            
            AddDeletedTriggerActionData(ta);

            UpdateLines();
        }

        /// <summary>
        /// DrawingData is a struct, so Contains and Remove compare field by field through
        /// ValueType.Equals, and the first entry with equal fields is removed.
        /// </summary>
        void RemoveDrawingData(DrawingData dd)
        {
            if (drawingDataList.Contains(dd))
            {
                drawingDataList.Remove(dd);
            }
        }

        /// <summary>
        /// Switches every page into or out of edit mode and dims every curve. Colours come back
        /// through DrawLines, which UpdateLines calls, or through SetEditModeStatus for the edited
        /// curve.
        /// </summary>
        public void SetEditModeToPageComponent(bool bEdit)
        {
            foreach (PageComponent pageComp in pageCompList)
            {
                pageComp.SetEditMode(bEdit);
                foreach (DrawingData dd in drawingDataList)
                {
                    curveMgr.SetColor(dimC, dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count, false);
                }
            }
        }

        /// <summary>
        /// Opens an edit session for one link. It dims everything in edit mode and finds the link's
        /// curve, stopping if there is none. It then restores the source, target and curve colour,
        /// drops the draggable marker on the curve end, and opens the panel under the trigger
        /// object with its action list and trigger editor. editedTAC is set even when the method
        /// returns early.
        /// </summary>
        void EditTriggerObject(TriggerActionComponent tac)
        {
            editedTAC = tac;
           
            TriggerActionData editedTA = editedTAC.GetLinkedTriggerAction();
            if (editedTA == null)
            {
                return;
            }

            // Every curve is dimmed first. Only the edited curve is recoloured in
            // SetEditModeStatus.
            SetEditModeToPageComponent(true);

            //Create Edit Target Rect 
            DrawingData dd = drawingDataList.Find(c => c.triggerActionData == editedTA);

            // The curve is looked up by the same four endpoints and count it was drawn with.
            edit_cc = curveMgr.FindCurveFromList(dd.srcFwPage, dd.srcFwElement, dd.targetFwPage, dd.targetFwElement, dd.count);
            if (edit_cc == null)
            {
                return;
            }

            SetEditModeStatus(editedTAC, dd);

            bool bSamePage = false;
            if (editedTA.GetSourcePageName() == editedTA.GetTargetPageName())
            {
                bSamePage = true;
            }
            Point ArrowHeadPos;
            // End position of the curve, used to place the target marker.
            edit_cc.GetEndPointFromFrameworkElement(out ArrowHeadPos, bSamePage);

            edit_sourcePageName = editedTA.GetSourcePageName();
            edit_sourceEleName = editedTA.GetSourceElementName();
            edit_dataReceived = editedTA.GetbDataReceived();
            CreateEditTargetRect(ArrowHeadPos, dd._color);


            //Create Event Edit Canvas 
            PageComponent pageCompSrc = pageCompList.Find(e => e.GetLinkedCompName() == editedTA.GetSourcePageName());
            if (pageCompSrc == null)
            {
                return;
            }

            // Stays 0 when the source is a page or its source element is not found.
            double eleCompSrcTop = 0;
            if (pageCompSrc.GetElementComponentList() != null)
            {
                ElementComponent eleCompSrc = pageCompSrc.GetElementComponentList().Find(b => b.GetElementName() == edit_sourceEleName);
                if (eleCompSrc != null)
                {
                    eleCompSrcTop = Canvas.GetTop(eleCompSrc.GetElementCanvas());
                }
            }

            // Panel position in mainCanvas coordinates. Across: the trigger's left plus the page
            // background's left. Down: the page background's top, the source element's top, the
            // trigger's top and the trigger's height. Example: background top 50, element top 40,
            // trigger top 10 and height 20 give y = 120, just under the trigger.
            double x = Canvas.GetLeft(editedTAC.GetTriggerObject()) + Canvas.GetLeft(pageCompSrc.GetBackgroundCanvas());
            double y = Canvas.GetTop(pageCompSrc.GetBackgroundCanvas()) + eleCompSrcTop + Canvas.GetTop(editedTAC.GetTriggerObject()) + editedTAC.GetTriggerObject().Height;

            Point p = new Point(x, y);

            string eventType = editedTA.GetTriggerActionType();

            // The panel and its empty combo box must exist before CreateEditActionParam fills the
            // combo box. That fill raises SelectionChanged, which builds the inputs into the grids
            // made here.
            CreateEditActionCanvas(p, eventType);
           
            CreateEditActionParam(editedTAC);
           
            // The trigger component builds its own trigger editor from the event type and the
            // config.
            editedTAC.CreateEditTrigger(eventType, eventTriggerConfigMgr);
           
        }

        /// <summary>
        /// Copies the panel's choices into the link and reports whether anything differed. Each
        /// field is left untouched while its edit_ value is still at its reset state (null, empty,
        /// false or -1). For MovePage, the parameter list is forced to the single target page name
        /// after either the target or the parameters change.
        /// </summary>
        bool CheckEditingTriggerActionComp(TriggerActionData ta)
        {
            bool bEditing = false;

            if (edit_targetPageName != null && edit_targetPageName != ta.GetTargetPageName())
            {
                bEditing = true;
                ta.SetTargetPageName(edit_targetPageName);
                if (ta.GetActionName().Equals("MovePage", StringComparison.OrdinalIgnoreCase)) //MovePage action
                {
                    List<string> actionParams = new List<string>();
                    actionParams.Add(ta.GetTargetPageName());
                    ta.SetActionParams(actionParams);
                }
            }
            // Runs only when a target was picked by dragging: dropping on a page sets the target
            // element to null, and dropping on an element sets its name.
            if (edit_targetPageName != null && ta.GetTargetElementName() != edit_targetEleName)
            {
                bEditing = true;
                ta.SetTargetElementName(edit_targetEleName);
            }

            if (edit_actionName != null && edit_actionName != ta.GetActionName())
            {
                bEditing = true;
                ta.SetActionName(edit_actionName);
                // The curve's label takes the raw action name right away.
                edit_cc.SetActionNameText(edit_actionName);
            }

            if (ta.GetbDataReceived() != edit_dataReceived)
            {
                bEditing = true;
                ta.SetbDataReceived(edit_dataReceived);
            }

            // The comparison is by reference. SetEditActionParams fills a list of its own, so any
            // non-empty gathered list counts as a change.
            if (edit_actionParams != null && edit_actionParams.Count > 0 && ta.GetActionParams() != edit_actionParams)
            {
                bEditing = true;
                ta.SetActionParams(edit_actionParams);

                if (ta.GetActionName().Equals("MovePage", StringComparison.OrdinalIgnoreCase)) //MovePage action
                {
                    List<string> actionParams = new List<string>();
                    actionParams.Add(ta.GetTargetPageName());
                    ta.SetActionParams(actionParams);
                }
            }

            if (ta.GetbAnimation() != edit_Animation)
            {
                bEditing = true;
                ta.SetbAnimation(edit_Animation);
            }

            // -1 marks an untouched duration box; any recorded value, including 0 from unparsable
            // text, is compared and applied.
            if (edit_AniDuration != -1 && ta.GetAnimationDuration() != edit_AniDuration)
            {
                bEditing = true;
                ta.SetAnimationDuration(edit_AniDuration);
            }

            if (edit_AniEasingMode != null && ta.GetAnimationEasing() != edit_AniEasingMode)
            {
                bEditing = true;
                ta.SetAnimationEasing(edit_AniEasingMode);
            }

            return bEditing;
        }

        /// <summary>
        /// Clamps numeric parameters in place and returns the same list. Opacity is clamped to
        /// 0..100 (unparsable becomes 100) and Rotation to -360..360 (unparsable 0). Scale is
        /// clamped to 0.1..100 (unparsable 1), and Move only turns unparsable values into 0.
        /// Example: Opacity ["150"] becomes ["100"], Scale ["0.05"] becomes ["0.1"]. Other actions
        /// and null input pass through unchanged.
        /// </summary>
        List<string> CheckActionParamValue(string action, List<string> actionparams)
        {
            if (actionparams == null ||action == null)
            {
                return actionparams;
            }

            switch (action)
            {
                case "Opacity":
                    for (int i = 0; i < actionparams.Count; i++)
                    {
                        double opa = 0;
                        bool bTry = Double.TryParse(actionparams[i], out opa);
                        if (bTry)
                        {
                            if (opa < 0)
                            {
                                opa = 0;
                                actionparams[i] = opa.ToString();
                            }
                            else if (opa > 100)
                            {
                                opa = 100;
                                actionparams[i] = opa.ToString();
                            }
                        }else
                        {
                            actionparams[i] = "100";
                        }
                    }
                    break;
                 case "Rotation":
                    for (int i = 0; i < actionparams.Count; i++)
                    {
                        double angle = 0;
                        bool bTry = Double.TryParse(actionparams[i], out angle);
                        if (bTry)
                        {
                            if (angle < -360)
                            {
                                angle = -360;
                                actionparams[i] = angle.ToString();
                            }
                            else if (angle > 360)
                            {
                                angle = 360;
                                actionparams[i] = angle.ToString();
                            }
                        }
                        else
                        {
                            actionparams[i] = "0";
                        }
                    }
                    break;
                 case "Scale":
                    for (int i = 0; i < actionparams.Count; i++)
                    {
                        double scale = 0;
                        bool bTry = Double.TryParse(actionparams[i], out scale);
                        if (bTry)
                        {
                            if (scale < 0.1)
                            {
                                scale = 0.1;
                                actionparams[i] = scale.ToString();
                            }
                            else if (scale > 100)
                            {
                                scale = 100;
                                actionparams[i] = scale.ToString();
                            }
                        }
                        else
                        {
                            actionparams[i] = "1";
                        }
                    }
                    break;
                
                case "Move":
                    for (int i = 0; i < actionparams.Count; i++)
                    {
                        double pos = 0;
                        bool bTry = Double.TryParse(actionparams[i], out pos);
                        if (!bTry)
                        {
                            actionparams[i] = "0";
                        }
                    }
                    break;
                
                default:
                    break;
            }

            return actionparams;
        }

        /// <summary>
        /// Ends an edit session, switching edit mode off first. On a save with changes, the link's
        /// DrawingData is rebuilt for the new target, keeping its source, count and colour. The old
        /// curve is removed, the entry moves to the end of the list, the link is recorded as
        /// edited, and all curves are redrawn. On cancel, or a save without changes, the edited
        /// curve is refreshed through Update. InitEditMode always runs last.
        /// </summary>
        void SaveOrCancelEditedEvent(TriggerActionComponent tac, bool bSave)
        {
            TriggerActionData ta = tac.GetLinkedTriggerAction();

            SetEditModeToPageComponent(false);
            if (bSave)
            {
                bool bEditing = CheckEditingTriggerActionComp(ta);
                if (!bEditing)
                {
                    edit_cc.Update();
                }else
                {
                    for (int k = 0; k < drawingDataList.Count; k++)
                    {
                        if (drawingDataList[k].triggerActionData == ta)
                        {
                            // Parameters are clamped only on this path, when some change was
                            // found.
                            ta.SetActionParams(CheckActionParamValue(ta.GetActionName(), ta.GetActionParams()));

                            DrawingData dd;
                            dd = new DrawingData();
                            dd.triggerActionData = ta;
                            dd.srcFwPage = drawingDataList[k].srcFwPage;
                            dd.srcFwElement = drawingDataList[k].srcFwElement;

                            bool bSamePage = false;
                            if (ta.GetSourcePageName() == ta.GetTargetPageName())
                            {
                                bSamePage = true;
                            }
                           
                            FrameworkElement fePage, feEle;
                            // Looks up the new target's name canvases; each comes back null when
                            // its page or element is not found.
                            FindTargetFrameworkElement(ta.GetTargetPageName(), ta.GetTargetElementName(), bSamePage, out fePage, out feEle);

                            dd.targetFwPage = fePage;
                            dd.targetFwElement = feEle;
                           
                            // Keeping the old count and colour keeps the curve's key and look
                            // unchanged.
                            dd.count = drawingDataList[k].count;

                            dd.actionNameForUser = GetActionNameForUser(ta.GetActionName());
                           
                            dd._color = drawingDataList[k]._color;

                            dd.bSameSrcAndTargetPage = bSamePage;

                            // The old curve must be removed with its old endpoints before the
                            // entry is replaced, because the new entry no longer matches them.
                            curveMgr.RemoveCurve(drawingDataList[k].srcFwPage, drawingDataList[k].srcFwElement, drawingDataList[k].targetFwPage, drawingDataList[k].targetFwElement, drawingDataList[k].count);
                            drawingDataList.Remove(drawingDataList[k]);
                            drawingDataList.Add(dd);

                            AddEditedTriggerActionData(ta);
                        }
                    }

                    UpdateLines();
                }
            }
            else 
            {
                edit_cc.Update();
            }

            InitEditMode();
        }

        /// <summary>
        /// Records a deletion. AddEditedTriggerActionData keeps at most one entry per trigger
        /// action name, so removing the single name match drops any pending edit of the same link.
        /// </summary>
        void AddDeletedTriggerActionData(TriggerActionData ta)
        {
            if (DeletedTriggerActionDataList == null)
            {
                DeletedTriggerActionDataList = new List<TriggerActionData>();
            }

            if (EditedTriggerActionDataList != null)
            {
                TriggerActionData edited = null;
                foreach (TriggerActionData eTad in EditedTriggerActionDataList)
                {
                    if (eTad.GetTriggerActionName() == ta.GetTriggerActionName())
                    {
                        edited = eTad;
                    }
                }
                if(edited != null)
                {
                    EditedTriggerActionDataList.Remove(edited);
                }
            }
            
            DeletedTriggerActionDataList.Add(ta);
        }

        /// <summary>
        /// Records an edit, replacing an earlier entry with the same trigger action name so each
        /// link appears once with its latest data.
        /// </summary>
        void AddEditedTriggerActionData(TriggerActionData ta)
        {
            if (EditedTriggerActionDataList == null)
            {
                EditedTriggerActionDataList = new List<TriggerActionData>();
            }
            TriggerActionData hasEdited = null;
            foreach (TriggerActionData eTad in EditedTriggerActionDataList)
            {
                if (eTad.GetTriggerActionName() == ta.GetTriggerActionName())
                {
                    hasEdited = eTad;
                }
            }
            if (hasEdited != null)
            {
                EditedTriggerActionDataList.Remove(hasEdited);
            }
            EditedTriggerActionDataList.Add(ta);
        }

        
        /// <summary>
        /// Clears the edit session. The marker and panel leave the canvas, the grids are emptied,
        /// and every edit_ value returns to the reset state that CheckEditingTriggerActionComp
        /// reads as no change. edit_AnimationCheckCanvas is kept and reused by the next session.
        /// Clearing the animation grid here detaches it, which has to happen before WPF lets it
        /// join a new grid.
        /// </summary>
        void InitEditMode()
        {
            edit_cc = null;
            RemoveEditTargetRect();
            RemoveEditActionCanvas();
            InitActionParamGrid();
            InitActionAnimationGrid();

            editedTAC = null;
            edit_sourcePageName = null;
            edit_sourceEleName = null;
            edit_targetPageName = null;
            edit_targetEleName = null;
            edit_targetEleType = null;
            edit_actionName = null;
            edit_dataReceived = false;
            edit_actionParams = null;
            edit_Animation = false;
            edit_AniDuration = -1;
            edit_AniEasingMode = null;
        }

        /// <summary>
        /// Finds the name canvas of a page and, optionally, of one of its elements by name; each
        /// output stays null when not found.
        /// </summary>
        void FindTargetFrameworkElement(string targetPageName, string targetEleName, bool bSamePage, out FrameworkElement pageFe, out FrameworkElement eleFe)
        {
            pageFe = null;
            eleFe = null;

            foreach (PageComponent pageComp in pageCompList)
            {
                if (targetPageName != null && pageComp.GetLinkedCompName() == targetPageName)
                {
                    pageFe = pageComp.GetPageNameCanvas();
                    if (pageComp.GetElementComponentList() != null)
                    {
                        foreach (ElementComponent eleComp in pageComp.GetElementComponentList())
                        {
                            if (targetEleName != null && eleComp.GetElementName() == targetEleName)
                            {
                                eleFe = eleComp.GetElementNameCanvas();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Takes the marker off the canvas; the field keeps the old rectangle until
        /// CreateEditTargetRect replaces it.
        /// </summary>
        void RemoveEditTargetRect()
        {
            if (edit_targetRect == null)
            {
                return;
            }

            if (mainCanvas.Children.Contains(edit_targetRect))
            {
                mainCanvas.Children.Remove(edit_targetRect);
            }
        }
        /// <summary>
        /// Empties the panel and detaches it from mainCanvas.
        /// </summary>
        void RemoveEditActionCanvas()
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }

            edit_ActionCanvas.Children.Clear();

            if (mainCanvas.Children.Contains(edit_ActionCanvas))
            {
                mainCanvas.Children.Remove(edit_ActionCanvas);
            }
        }

        /// <summary>
        /// Lifts the edited link out of the dimmed edit view. The source element or page, the
        /// target element or page, and the trigger component go back to normal, and the edited
        /// curve gets its own colour.
        /// </summary>
        void SetEditModeStatus(TriggerActionComponent tac, DrawingData dd)
        {
            TriggerActionData ta = tac.GetLinkedTriggerAction();

            // Source Page and Component
            //find Page Component
            PageComponent pcSrc = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetSourcePageName());
            if (ta.GetSourceElementName() != null)
            {
                //find Element Component
                if (pcSrc != null && pcSrc.GetElementComponentList() != null)
                {
                    foreach (ElementComponent eleComp in pcSrc.GetElementComponentList())
                    {
                        if (eleComp != null && eleComp.GetElementName() == ta.GetSourceElementName())
                        {
                            eleComp.SetElementStatusNormal();
                        }
                    }
                }
            }
            else
            {
                if (pcSrc != null)
                {
                    pcSrc.SetPageComponentStatusNormal();
                }
            }

            // Target Page and Component
            //find Page Component
            PageComponent pcTgt = pageCompList.Find(d => d.GetLinkedCompName() == ta.GetTargetPageName());
            if (ta.GetTargetElementName() != null)
            {
                //find Element Component
                if (pcTgt != null && pcTgt.GetElementComponentList() != null)
                {
                    foreach (ElementComponent eleComp in pcTgt.GetElementComponentList())
                    {
                        if (eleComp.GetElementName() == ta.GetTargetElementName())
                        {
                            eleComp.SetElementStatusNormal();
                        }
                    }
                }
            }
            else
            {
                if (pcTgt != null)
                {
                    pcTgt.SetPageComponentStatusNormal();
                }
            }

            //trigger, option, line
            tac.SetTriggerStatusNormal();
            edit_cc.SetColor(dd._color);
        }

        /// <summary>
        /// Creates the 30x30 target marker from an image. It is rotated 45 degrees about its
        /// top-left corner, WPF's default RenderTransformOrigin, placed like
        /// RepositionEditTargetRect places it, and hooked up for dragging.
        /// </summary>
        void CreateEditTargetRect(Point p, Color c)
        {
            edit_targetRect = new Rectangle();
            edit_targetRect.Width = 30;
            edit_targetRect.Height = 30;

            edit_targetRect.Fill = new ImageBrush(UtilsFile.CreateBitmapImageFromPath(UtilsFile.GetResourcesPath(@"/Resources/Images/target_edit.png", null)));

            Canvas.SetLeft(edit_targetRect, p.X);
            Canvas.SetTop(edit_targetRect, p.Y - edit_targetRect.Height / 2 - 2);
            edit_targetRect.RenderTransform = new RotateTransform(45);
            edit_targetRect.Cursor = Cursors.Arrow;
            mainCanvas.Children.Add(edit_targetRect);

            edit_targetRect.MouseDown += _editTargetRect_MouseDown;
            edit_targetRect.MouseMove += _editTargetRect_MouseMove;
            edit_targetRect.MouseUp += _editTargetRect_MouseUp;
        }

        /// <summary>
        /// Marks the press handled so elements further up do not react to it. The marker then
        /// captures the mouse, so MouseMove and MouseUp keep arriving when the pointer leaves it.
        /// </summary>
        void _editTargetRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (edit_targetRect == null)
            {
                return;
            }
            e.Handled = true;
            edit_targetRect.CaptureMouse();
        }

        /// <summary>
        /// While the mouse is captured and the left button is down, finds what lies under the
        /// pointer. It then moves the curve end to the pointer with the found rectangle and
        /// same-page flag, and keeps the marker on the pointer.
        /// </summary>
        void _editTargetRect_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePos = e.GetPosition(mainCanvas);

                Rect rc = Rect.Empty;
                bool bSamePage = false;
                FindTargetCanvasRect(mousePos, out rc, out bSamePage);

                if (edit_cc != null)
                {
                    edit_cc.UpdateCubicCurveEndPoint(mousePos, rc, bSamePage);

                    Canvas.SetLeft(edit_targetRect, mousePos.X);
                    Canvas.SetTop(edit_targetRect, mousePos.Y - edit_targetRect.Height / 2 - 2);
                }
            }
        }

        /// <summary>
        /// Hit-tests ep against the name canvases and records the result in edit_targetPageName,
        /// edit_targetEleName and edit_targetEleType, which are cleared on every call. Pages are
        /// tested in list order, each page name before its elements, and the first hit wins. While
        /// scanning, components are dimmed except the source page (for a page source) or the source
        /// element, and the hit is shown normal. rc ends with the last tested rectangle, hit or
        /// not.
        /// </summary>
        void FindTargetCanvasRect(Point ep, out Rect rc, out bool bSamePage)
        {
            rc = Rect.Empty;
            bSamePage = false;

            bool bTargetFound = false;
            edit_targetPageName = null;
            edit_targetEleName = null;
            edit_targetEleType = null;

            PageComponent editSrcPageComponent = pageCompList.Find(c => c.GetLinkedCompName() == edit_sourcePageName);
            ElementComponent editSrcEleComponent = null;
            if (edit_sourceEleName != null)//Source is Element
            {
                if (editSrcPageComponent != null)
                {
                    if (editSrcPageComponent.GetElementComponentList() != null)
                    {
                        editSrcEleComponent = editSrcPageComponent.GetElementComponentList().Find(c => c.GetElementName() == edit_sourceEleName);
                    }
                }
            }
            
            foreach (PageComponent pageComponent in pageCompList)
            {
                if (bTargetFound == true)
                {
                    break;//just one target page detection from starting point
                }
                if (editSrcEleComponent != null || (pageComponent != editSrcPageComponent && editSrcEleComponent == null))//if (source is Element) or if (except start page && soucre is Page)
                {
                    pageComponent.SetPageComponentStatusDim();
                }
                rc = GetTargetNameCanvasRect(pageComponent.GetPageNameCanvas());
                if (rc.Contains(ep))
                {
                    // From a source page whose index is not 0, the index 0 page is skipped as a
                    // target. The continue also skips that page's elements.
                    if (editSrcPageComponent != null && editSrcPageComponent.GetLinkedPageCompIndex() != 0 && pageComponent.GetLinkedPageCompIndex() == 0)
                    {
                        continue;//exclude main page
                    }
                    bTargetFound = true;
                    edit_targetPageName = pageComponent.GetLinkedCompName();
                    pageComponent.SetPageComponentStatusNormal();
                    edit_targetEleName = null;
                    edit_targetEleType = null;

                    if (edit_sourcePageName == edit_targetPageName)
                    {
                        bSamePage = true;
                    }
                    break;
                }
                if (pageComponent.GetElementComponentList() != null)
                {
                    foreach (ElementComponent eleComp in pageComponent.GetElementComponentList())
                    {
                        if (bTargetFound == true)
                        {
                            break;//just one target element detection from starting point
                        }
                        if (editSrcEleComponent == null || (editSrcEleComponent != null && editSrcEleComponent != eleComp))//except start element
                        {
                            eleComp.SetElementStatusDim();
                        }
                        rc = GetTargetNameCanvasRect(eleComp.GetElementNameCanvas(), pageComponent.GetPageNameCanvas());
                        if (rc.Contains(ep))
                        {
                            bTargetFound = true;
                            edit_targetPageName = pageComponent.GetLinkedCompName();
                            edit_targetEleName = eleComp.GetElementName();
                            eleComp.SetElementStatusNormal();
                            edit_targetEleType = eleComp.GetElementType();

                            if (edit_sourcePageName == edit_targetPageName)
                            {
                                bSamePage = true;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a name canvas to a rectangle in mainCanvas coordinates. It adds the offsets
        /// Curve.Utils reports for the parent canvas and, for elements, for the page canvas above
        /// it, and uses the canvas's own Width and Height. A parent whose Canvas.Left is NaN is
        /// passed on as null.
        /// </summary>
        Rect GetTargetNameCanvasRect(FrameworkElement fe, FrameworkElement fe_parent=null)
        {
            //Get Parent PageCanvas of "TargetElementName Canvas"
            Canvas targetNameCV = fe.Parent as Canvas;
            //if Parent is OptionCanvas of PageComponent, set null of targetNameCV
            if (targetNameCV != null && double.IsNaN(Canvas.GetLeft(targetNameCV)))
            {
                targetNameCV = null;
            }

            Rect rc;
            if (fe_parent == null)
            {
                rc = new Rect(
                    Canvas.GetLeft(fe) + Curve.Utils.GetLeftOfBaseCanvas(targetNameCV),
                    Canvas.GetTop(fe) + Curve.Utils.GetTopOfBaseCanvas(targetNameCV), fe.Width, fe.Height);
            }
            else
            {
                Canvas targetPageCV = fe_parent.Parent as Canvas;
                if (targetPageCV != null && double.IsNaN(Canvas.GetLeft(targetPageCV)))
                {
                    targetPageCV = null;
                }

                rc = new Rect(
                 Canvas.GetLeft(fe) + Curve.Utils.GetLeftOfBaseCanvas(targetNameCV) + Curve.Utils.GetLeftOfBaseCanvas(targetPageCV),
                 Canvas.GetTop(fe) + Curve.Utils.GetTopOfBaseCanvas(targetNameCV) + Curve.Utils.GetTopOfBaseCanvas(targetPageCV), fe.Width, fe.Height);
            }
            
            return rc;
        }

        /// <summary>
        /// Finishes a marker drag. With no target under the pointer, the curve is restored and the
        /// action list is rebuilt for the link's stored target; otherwise it is rebuilt for the new
        /// page or element. Because edit_actionName is already set by then, the rebuilt list's
        /// SelectionChanged starts from default inputs instead of the stored values.
        /// </summary>
        void _editTargetRect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            edit_targetRect.ReleaseMouseCapture();

            PageData pd = null;
            if (edit_targetPageName == null)
            {
                edit_cc.Update();
              
                if (editedTAC != null && editedTAC.GetLinkedTriggerAction() != null)
                {
                    pd = pageMgr.GetPageDataList().Find(c => c.GetPageName() == editedTAC.GetLinkedTriggerAction().GetTargetPageName());
                    if (editedTAC.GetLinkedTriggerAction().GetTargetElementName() == null)
                    {
                        bool bSamePage = false;
                        if (editedTAC.GetLinkedTriggerAction().GetSourcePageName() == editedTAC.GetLinkedTriggerAction().GetTargetPageName())
                        {
                            bSamePage = true;
                        }

                        int targetPageIndex = -1;
                        if (pd != null)
                        {
                            targetPageIndex = pd.GetPageIndex();
                        }
                        SetEditingActionComboBoxItem("Page", null, bSamePage, targetPageIndex);
                    }
                    else
                    {
                        if (pd == null)
                        {
                            // For a stored element target whose page data is missing, the method
                            // returns here, before the marker moves back to the curve end.
                            return;
                        }
                        ElementData ed = pd.GetElementDataList().Find(c => c.GetElementName() == editedTAC.GetLinkedTriggerAction().GetTargetElementName());
                        string type = null;
                        if (ed != null)
                        {
                            type = ed.GetElementType();
                        }
                        SetEditingActionComboBoxItem(type);
                    }
                }
            }else if(edit_targetPageName != null && edit_targetEleName == null)
            {
                bool bSamePage = false;
                if (edit_sourcePageName == edit_targetPageName)
                {
                    bSamePage = true;
                }

                pd = pageMgr.GetPageDataList().Find(c => c.GetPageName() == edit_targetPageName);

                int targetPageIndex = -1;
                if (pd != null)
                {
                    targetPageIndex = pd.GetPageIndex();
                }

                SetEditingActionComboBoxItem("Page", null, bSamePage, targetPageIndex);
            }
            else if (edit_targetPageName != null && edit_targetEleName != null)
            {
                SetEditingActionComboBoxItem(edit_targetEleType);
            }

            // The marker ends on the curve's arrow head whichever branch ran, apart from the early
            // return above.
            Point aPoint = edit_cc._arrowHead.GetArrowPos();
            Canvas.SetLeft(edit_targetRect, aPoint.X);
            Canvas.SetTop(edit_targetRect, aPoint.Y - edit_targetRect.Height / 2 - 2);
        }

        /// <summary>
        /// Stacks the panel contents at left 26 under a 29-unit top margin: combo box, parameter
        /// grid, animation grid, then OK and Cancel side by side. It then sizes the panel to fit.
        /// Example: combo 36, two parameters 92, animation shown 138 and buttons 46 give
        /// 29+36+92+138+46 = 341.
        /// </summary>
        void SetEditActionCanvasHeight()
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }
            double cbHeight = 0;
            if (edit_ActionComboBox != null)
            {
                cbHeight = edit_ActionComboBox.Height;
                Canvas.SetLeft(edit_ActionComboBox, 26);
                Canvas.SetTop(edit_ActionComboBox, 29);
            }

            double aGridHeight = 0;
            if (edit_ActionParamsGrid != null)
            {
                aGridHeight = edit_ActionParamsGrid.Height;
                Canvas.SetLeft(edit_ActionParamsGrid, 26);
                Canvas.SetTop(edit_ActionParamsGrid, 29 + cbHeight);
            }

            double agGridHeight = 0;
            if (edit_ActionAnimationGrid != null)
            {
                agGridHeight = edit_ActionAnimationGrid.Height;
                Canvas.SetLeft(edit_ActionAnimationGrid, 26);
                Canvas.SetTop(edit_ActionAnimationGrid, 29 + cbHeight + aGridHeight);
            }

            double height = 0;
            if (edit_CancelButton != null && edit_OkButton != null)
            {
                height = edit_OkButton.Height;
                Canvas.SetLeft(edit_OkButton, 26);
                Canvas.SetTop(edit_OkButton, 29 + cbHeight + aGridHeight + agGridHeight);
                Canvas.SetLeft(edit_CancelButton, 26 + edit_OkButton.Width);
                Canvas.SetTop(edit_CancelButton, 29 + cbHeight + aGridHeight + agGridHeight);
            }

            edit_ActionCanvas.Height = 29 + cbHeight + aGridHeight + agGridHeight + height;
        }

        /// <summary>
        /// Builds the 300-wide white panel at pos. The combo box, parameter grid, animation grid
        /// and buttons are added in that order. The height of 200 is only a start value;
        /// SetEditActionCanvasHeight resizes the panel once an action is selected. The mouse
        /// handlers let the user drag the panel.
        /// </summary>
        void CreateEditActionCanvas(Point pos, string eventType)
        {
            TriggerActionData ta = editedTAC.GetLinkedTriggerAction();
            edit_ActionCanvas = new Canvas();
            edit_ActionCanvas.Width = 300;
            edit_ActionCanvas.Height = 200;
            edit_ActionCanvas.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));

            //Added MouseMove event for Disappear issue
            edit_ActionCanvas.MouseEnter += Edit_actionCanvas_MouseEnter;
            edit_ActionCanvas.MouseDown += Edit_ActionCanvas_MouseDown;
            edit_ActionCanvas.MouseMove += Edit_ActionCanvas_MouseMove;
            edit_ActionCanvas.MouseUp += Edit_ActionCanvas_MouseUp;

            Canvas.SetLeft(edit_ActionCanvas, pos.X);
            Canvas.SetTop(edit_ActionCanvas, pos.Y);
            mainCanvas.Children.Add(edit_ActionCanvas);

            CreateEditActionComboBox(ta.GetActionName());

            CreateActionParamsGrid();
            CreateActionAnimationGrid();

            CreateEditOKButton();
            CreateEditCancelButton();

        }

        private void Edit_ActionCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }
            edit_ActionCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Moves the panel by the pointer's movement since the last event, while the mouse is
        /// captured and the left button is down. Example: last point (100, 100), now (110, 95), and
        /// panel at (50, 80) moves it to (60, 75).
        /// </summary>
        void Edit_ActionCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == null)
            {
                return;
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (e.Source.GetType().Name == "Canvas")//avoid this logic when changing drop down selected item
                {
                    editActionC_diffP.X = e.GetPosition(mainCanvas).X - editActionC_startP.X;
                    editActionC_diffP.Y = e.GetPosition(mainCanvas).Y - editActionC_startP.Y;

                    editActionC_startP = e.GetPosition(mainCanvas);

                    editActionC_currentP.X = Canvas.GetLeft(edit_ActionCanvas);
                    editActionC_currentP.Y = Canvas.GetTop(edit_ActionCanvas);

                    SetEdit_ActionCanvasLeft(editActionC_currentP.X + editActionC_diffP.X);
                    SetEdit_ActionCanvasTop(editActionC_currentP.Y + editActionC_diffP.Y);
                }
            }
        }

        /// <summary>
        /// Keeps the panel inside mainCanvas horizontally. A left below 0 becomes 0, and one past
        /// the right edge is pulled back: width 300 on a 1000-wide canvas caps left at 700. A NaN
        /// width skips the right-edge check.
        /// </summary>
        void SetEdit_ActionCanvasLeft(double l)
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }
            if (l < 0)
            {
                l = 0;
            }
            bool bNaN = double.IsNaN(edit_ActionCanvas.Width);
            if (!bNaN && l + edit_ActionCanvas.Width > mainCanvas.Width)
            {
                l = (mainCanvas.Width - edit_ActionCanvas.Width);
            }
            Canvas.SetLeft(edit_ActionCanvas, l);
        }

        /// <summary>
        /// Same clamp vertically, against mainCanvas.Height.
        /// </summary>
        void SetEdit_ActionCanvasTop(double t)
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }

            if (t < 0)
            {
                t = 0;
            }
            bool bNaN = double.IsNaN(edit_ActionCanvas.Height);
            if (!bNaN && t + edit_ActionCanvas.Height > mainCanvas.Height)
            {
                t = mainCanvas.Height - edit_ActionCanvas.Height;
            }
            Canvas.SetTop(edit_ActionCanvas, t);
        }

        /// <summary>
        /// Records the drag start point and captures the mouse so the panel keeps getting move
        /// events.
        /// </summary>
        void Edit_ActionCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (edit_ActionCanvas == null)
            {
                return;
            }
            
            //Prevent overlapping operation
            e.Handled = true; 

            editActionC_startP = e.GetPosition(mainCanvas);
            
            edit_ActionCanvas.CaptureMouse();
        }

        /// <summary>
        /// Shows a normal arrow over the panel, whatever cursor is set on the elements around it.
        /// </summary>
        void Edit_actionCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            edit_ActionCanvas.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The combo box starts empty; SetEditingActionComboBoxItem fills it, and its
        /// SelectionChanged builds the rest of the panel.
        /// </summary>
        void CreateEditActionComboBox(string actionName)
        {
            edit_ActionComboBox = new ComboBox();
            edit_ActionComboBox.Width = 248;
            edit_ActionComboBox.Height = 36;
            Canvas.SetLeft(edit_ActionComboBox, 26);
            Canvas.SetTop(edit_ActionComboBox, 29);
            
            edit_ActionComboBox.SelectionChanged += _editActionComboBox_SelectionChanged;
            edit_ActionCanvas.Children.Add(edit_ActionComboBox);
        }

        void CreateEditOKButton()
        {
            edit_OkButton = new TextBlock();
            edit_OkButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            edit_OkButton.Width = 124;
            edit_OkButton.Height = 46;
            edit_OkButton.Text = Application.Current.FindResource("COM_BUTTON_SAVE").ToString();
            edit_OkButton.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(edit_OkButton, 26);
            // The start top is the panel's initial height; SetEditActionCanvasHeight later moves
            // the buttons to their final place.
            Canvas.SetTop(edit_OkButton, edit_ActionCanvas.Height);
            edit_OkButton.PreviewMouseLeftButtonDown += Edit_okButton_PreviewMouseLeftButtonDown;
            edit_ActionCanvas.Children.Add(edit_OkButton);
        }

        /// <summary>
        /// Save. The trigger component applies its edited trigger name, and the link is recorded as
        /// edited when the name really changed. The panel's choices are then saved. The preview
        /// event runs before the bubbling mouse-down handlers.
        /// </summary>
        void Edit_okButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (editedTAC == null)
            {
                return;
            }
            string orgTriggerName = editedTAC.GetLinkedTriggerAction().GetTriggerName();
            editedTAC.SetEditedTriggerName();
            if (orgTriggerName != editedTAC.GetLinkedTriggerAction().GetTriggerName())
            {
                AddEditedTriggerActionData(editedTAC.GetLinkedTriggerAction());
            }
            SaveOrCancelEditedEvent(editedTAC, true);
        }

        void CreateEditCancelButton()
        {
            edit_CancelButton = new TextBlock();
            edit_CancelButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
            edit_CancelButton.Width = 124;
            edit_CancelButton.Height = 46;
            edit_CancelButton.Text = Application.Current.FindResource("COM_BUTTON_CANCEL").ToString();
            edit_CancelButton.TextAlignment = TextAlignment.Center;
            Canvas.SetLeft(edit_CancelButton, 150);
            Canvas.SetTop(edit_CancelButton, edit_ActionCanvas.Height);
            edit_CancelButton.PreviewMouseLeftButtonDown += Edit_cancelButton_PreviewMouseLeftButtonDown;
            edit_ActionCanvas.Children.Add(edit_CancelButton);
        }

        /// <summary>
        /// Cancel: the trigger component drops its pending name change, and the session ends
        /// without applying anything.
        /// </summary>
        void Edit_cancelButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (editedTAC == null)
            {
                return;
            }

            editedTAC.RemoveEditedTriggerName();
            
            SaveOrCancelEditedEvent(editedTAC, false);
        }

        //Combobox Event 
        void _editActionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the parameter and animation inputs for the chosen action. Items.Clear in
            // SetEditingActionComboBoxItem raises this event with no selection, which the null
            // check ignores.
            ComboBox cb = sender as ComboBox;
            if (cb == null || cb.SelectedItem == null)
            {
                return;
            }

            //Init Global Data
            bool bFirst = false;
            TriggerActionData ta = editedTAC.GetLinkedTriggerAction();
            // The first selection after the panel opens loads the link's stored action and values.
            // Later selections take the item's Name and start from default inputs.
            if (edit_actionName == null)
            {
                bFirst = true;
                edit_actionName = ta.GetActionName();
            }else
            {
                // ComboBoxItem.Name holds the action key; Content is only the localized label.
                edit_actionName = ((ComboBoxItem)cb.SelectedItem).Name;
            }

            cb.ToolTip = ((ComboBoxItem)cb.SelectedItem).Content.ToString();

            //if this action has parameter or animation behavior, then create UI
            InitActionParamGrid();
            InitActionAnimationGrid();

            ActionInfo ai = eventTriggerConfigMgr.GetActionInfo(edit_actionName);
            if (ai != null)
            {
                List<ActionParams> actParams = ai.GetParams();
                bool bShowGrid = false;//for dim 
                // MovePage gets no parameter inputs, because its only parameter is the target page
                // taken from the drag.
                if (edit_actionName.Equals("MovePage", StringComparison.OrdinalIgnoreCase)) //MovePage action
                {
                    bShowGrid = true;
                }
                if (actParams != null)
                {
                    if (bFirst)
                    {
                        if (ta != null)
                        {
                            List<string> actionParams = ta.GetActionParams();
                            bool dataReceived = ta.GetbDataReceived();
                            CreateActionParamInputUI(actParams, bShowGrid, dataReceived, actionParams);
                        }
                    }
                    else
                    {
                        CreateActionParamInputUI(actParams, bShowGrid);
                    }
                }

                if (ai.Animation())
                {
                    if (bFirst)
                    {
                        if (ta != null)
                        {
                            bool bAnimation = ta.GetbAnimation();
                            double aniduration = ta.GetAnimationDuration();
                            string eas = ta.GetAnimationEasing();
                            CreateActionAnimationInputUI(bAnimation, aniduration, eas);
                        }
                    }
                    else
                    {
                        CreateActionAnimationInputUI();
                    }
                }
            }

            SetEditActionCanvasHeight();
        }

        /// <summary>
        /// Empties the parameter grid and collapses it to height 0; the grid object stays for
        /// reuse.
        /// </summary>
        void InitActionParamGrid()
        {
            if (edit_ActionParamsGrid == null)
            {
                return;
            }

            edit_ActionParamsGrid.Height = 0;
            edit_ActionParamsGrid.Children.Clear();
        }

        void InitActionAnimationGrid()
        {
            if (edit_ActionAnimationGrid == null)
            {
                return;
            }

            edit_ActionAnimationGrid.Height = 0;
            edit_ActionAnimationGrid.Children.Clear();
        }

        /// <summary>
        /// Two columns of 110 and 138 make up the 248 width. CreateActionParamInputUI places inputs
        /// at row i + 1, leaving row 0 free.
        /// </summary>
        void CreateActionParamsGrid()
        {
            edit_ActionParamsGrid = new Grid();
            ColumnDefinition cd1 = new ColumnDefinition();
            cd1.Width = new GridLength(110);
            ColumnDefinition cd2 = new ColumnDefinition();
            cd2.Width = new GridLength(138);
            edit_ActionParamsGrid.ColumnDefinitions.Add(cd1);
            edit_ActionParamsGrid.ColumnDefinitions.Add(cd2);

            for (int i = 0; i < 4; i++)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = GridLength.Auto;
                edit_ActionParamsGrid.RowDefinitions.Add(rd);
            }
            edit_ActionParamsGrid.Width = 248;

            edit_ActionCanvas.Children.Add(edit_ActionParamsGrid);
        }
        void CreateActionAnimationGrid()
        {
            edit_ActionAnimationGrid = new Grid();
            ColumnDefinition cd1 = new ColumnDefinition();
            cd1.Width = new GridLength(110);
            ColumnDefinition cd2 = new ColumnDefinition();
            cd2.Width = new GridLength(138);
            edit_ActionAnimationGrid.ColumnDefinitions.Add(cd1);
            edit_ActionAnimationGrid.ColumnDefinitions.Add(cd2);

            for (int i = 0; i < 3; i++)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = GridLength.Auto;
                edit_ActionAnimationGrid.RowDefinitions.Add(rd);
            }
            edit_ActionAnimationGrid.Width = 248;

            edit_ActionCanvas.Children.Add(edit_ActionAnimationGrid);
        }

        /// <summary>
        /// Fills cb with one item per entry of actParamsList, using its Name as the value and
        /// GetNameLanguage as the label. The item whose Name equals initParam is selected, or the
        /// first one when none matches.
        /// </summary>
        void CreateActionParamsComboBoxItems(ComboBox cb, List<ActionParams> actParamsList, string initParam)
        {
            for (int i = 0; i < actParamsList.Count; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Width = 80;
                cbi.Height = 30;
                cbi.Name = actParamsList[i].GetName();
                cbi.Content = actParamsList[i].GetNameLanguage(); 
                cb.Items.Add(cbi);
                if (initParam != null)
                {
                     if (cbi.Name == initParam)
                     {
                         cb.SelectedItem = cbi;
                     }
                }
            }
            if (cb.SelectedItem == null)
            {
                cb.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds a label and an input for each action parameter by input type: 1 is a combo box, 2
        /// a True/False radio pair, 3 free text, and 4 a number. Stored values fill the inputs
        /// before the change hooks are attached, so they are not recorded. Defaults are set
        /// afterwards and reach edit_actionParams at once. Each parameter adds 46 to the grid
        /// height, so two give 92; bPage gives 0 and no inputs.
        /// </summary>
        void CreateActionParamInputUI(List<ActionParams> actParams, bool bPage, bool bDataRecv = false, List<string> initParamsData = null)
        {
            int height = 0;
            if (bPage)
            {
                // height is still 0 here, so the grid collapses.
                edit_ActionParamsGrid.Height = height * 46;
                return;
            }
            
            
            for (int i = 0; i < actParams.Count; i++)
            {
                if (edit_ActionParamsGrid == null)
                {
                    return;
                }
               
                height++;
                TextBlock tb = new TextBlock();
                tb.Width = 100;
                tb.Height = 36;
                tb.Text = actParams[i].GetNameLanguage();
                tb.Name = actParams[i].GetName();
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
                tb.ToolTip = tb.Text;

                Grid.SetRow(tb, i + 1);
                Grid.SetColumn(tb, 0);
                Canvas.SetLeft(tb, 10);
                Canvas.SetTop(tb, 5);
                edit_ActionParamsGrid.Children.Add(tb);

                string inputType = actParams[i].GetInputType();
                switch (inputType)
                {
                    case "1": //ComboBox
                        ComboBox cb = new ComboBox();
                        cb.Width = 128;
                        cb.Height = 36;
                        
                        cb.Name = tb.Name;
                        string initParam = null;
                        // A stored value is used only when the stored list has an entry at this
                        // index.
                        if (initParamsData != null && initParamsData.Count > i)
                        {
                            initParam = initParamsData[i];
                        }
                        CreateActionParamsComboBoxItems(cb, actParams, initParam);
                        cb.SelectionChanged += InputStringComboBox_SelectionChanged;

                        Grid.SetRow(cb, i + 1);
                        Grid.SetColumn(cb, 1);
                        Canvas.SetLeft(cb, 10);
                        Canvas.SetTop(cb, 5);
                        edit_ActionParamsGrid.Children.Add(cb);


                        if (initParam == null && cb.Items != null && cb.Items.Count > 0)
                        {
                            cb.SelectedIndex = 0;
                        }
                        break;
                    case "2": //Radio Button

                        StackPanel st = new StackPanel();
                        st.Width = 128;
                        st.Height = 36;
                        st.Orientation = Orientation.Horizontal;

                        RadioButton rb1 = new RadioButton();
                        rb1.Width = 50;
                        rb1.Height = 20;
                        rb1.Name = "true";
                        rb1.ToolTip = Application.Current.FindResource("COM_MIS_TEXT_TRUE_P").ToString();
                        rb1.Content = Application.Current.FindResource("COM_MIS_TEXT_TRUE_P").ToString();
                        rb1.GroupName = "rGroup";
                        Canvas.SetLeft(rb1, 20);
                        Canvas.SetTop(rb1, 8);
                        rb1.Checked += RadioButton1_Checked;
                        st.Children.Add(rb1);

                        RadioButton rb2 = new RadioButton();
                        rb2.Width = 50;
                        rb2.Height = 20;
                        rb2.Name = "false";
                        rb2.ToolTip = Application.Current.FindResource("COM_MIS_TEXT_FALSE_P").ToString();
                        rb2.Content = Application.Current.FindResource("COM_MIS_TEXT_FALSE_P").ToString();
                        rb2.GroupName = "rGroup";
                        rb2.Checked += RadioButton2_Checked;
                        Canvas.SetLeft(rb2, 10);
                        Canvas.SetTop(rb2, 8);
                        st.Children.Add(rb2);

                        if (initParamsData != null && initParamsData.Count > i)
                        {
                            string data = initParamsData[i];
                            // A stored True or False, in any case, checks the matching button; any
                            // other text leaves both unchecked.
                            if (data.Equals("True", StringComparison.OrdinalIgnoreCase))
                            {
                                rb1.IsChecked = true;
                            }
                            else if (data.Equals("False", StringComparison.OrdinalIgnoreCase))
                            {
                                rb2.IsChecked = true;
                            }
                        }

                        Grid.SetRow(st, i + 1);
                        Grid.SetColumn(st, 1);
                        Canvas.SetLeft(st, 10);
                        Canvas.SetTop(st, 5);
                        edit_ActionParamsGrid.Children.Add(st);

                        // Without stored data, True is checked, and its Checked handler records
                        // the value.
                        if (initParamsData == null)
                        {
                            rb1.IsChecked = true;
                        }
                        
                        break;
                    case "3":
                        TextBox tbox = new TextBox();
                        tbox.Width = 128;
                        tbox.Height = 36;
                        tbox.Name = tb.Name;
                        if (initParamsData != null && initParamsData.Count > i)
                        {
                            string data = initParamsData[i];
                            tbox.Text = data;
                        }
                        tbox.ToolTip = tbox.Text;
                        tbox.TextChanged += InputStringTextBox_TextChanged;
                        Grid.SetRow(tbox, i + 1);
                        Grid.SetColumn(tbox, 1);
                        Canvas.SetLeft(tbox, 10);
                        Canvas.SetTop(tbox, 5);
                        edit_ActionParamsGrid.Children.Add(tbox);

                        if (initParamsData == null)
                        {
                            // A single space as the default; it is set after the TextChanged hook,
                            // so SetEditActionParams runs.
                            tbox.Text = " ";
                        }
                        break;
                    case "4":
                        TextBox numberTbox = new TextBox();
                        numberTbox.Width = 128;
                        numberTbox.Height = 36;
                        numberTbox.Name = tb.Name;
                        if (initParamsData != null && initParamsData.Count > i)
                        {
                            string data = initParamsData[i];
                            double d = 0;
                            // Unparsable stored text shows as 0, because TryParse sets d to 0 on
                            // failure.
                            Double.TryParse(data, out d);
                            numberTbox.Text = d.ToString();
                        }
                        numberTbox.ToolTip = numberTbox.Text;
                        numberTbox.TextChanged += InputDoubleTextBox_TextChanged;
                        numberTbox.GotFocus += InputDoubleTextBox_LostFocus;
                        numberTbox.LostFocus += InputDoubleTextBox_LostFocus;
                       
                        Grid.SetRow(numberTbox, i + 1);
                        Grid.SetColumn(numberTbox, 1);
                        Canvas.SetLeft(numberTbox, 10);
                        Canvas.SetTop(numberTbox, 5);
                        edit_ActionParamsGrid.Children.Add(numberTbox);

                        // Range hints such as "0 - 100" do not parse, so the red outline shows
                        // until a number is typed. Focusing the box runs the same handler as
                        // leaving it, which replaces the hint with the default: 100 for Opacity, 0
                        // for Angle, 1 for Scale.
                        if (initParamsData == null)
                        {
                            if (tb.Name == "Opacity") { //Content.AnimationOpacity(00, 0, 'Linear' )
                                numberTbox.Text = "0 - 100";
                            } else if (tb.Name == "Angle") { //Contents.AnimationRotation(90, 0, 'Linear')
                                numberTbox.Text = "-360 - 360";
                            } else if (tb.Name == "Scale") { //Contents.AnimationScale(10,0, 'Linear')
                                numberTbox.Text = "0 - 100";
                            } else {
                                numberTbox.Text = "0";
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            
            edit_ActionParamsGrid.Height = height * 46;
        }

        void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            SetEditActionParams();
        }

        void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            SetEditActionParams();
        }

        /// <summary>
        /// Clamps a numeric box by its Name, with the same ranges as CheckActionParamValue. Opacity
        /// is 0..100 (bad text 100), Angle -360..360 (bad 0), and Scale 0.1..100 (bad 1); X and Y
        /// only fix bad text to 0. Changing Text raises TextChanged, which refreshes
        /// edit_actionParams. The shared red outline is then removed.
        /// </summary>
        void InputDoubleTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbox = sender as TextBox;
            if (tbox != null)
            {
                string name = tbox.Name;
                switch (name)
                {
                    case "Opacity":
                        {
                            double op;
                            bool isValid = Double.TryParse(tbox.Text, out op);
                            if (!isValid)
                            {
                                tbox.Text = "100";
                            }
                            else
                            {
                                if (op < 0)
                                {
                                    op = 0;
                                    tbox.Text = op.ToString();
                                }
                                else if (op > 100)
                                {
                                    op = 100;
                                    tbox.Text = op.ToString();
                                }
                            }
                            break;
                        }
                        
                    case "Angle":
                        {
                            double angle;
                            bool isValid = Double.TryParse(tbox.Text, out angle);
                            if (!isValid)
                            {
                                tbox.Text = "0";
                            }
                            else
                            {
                                if (angle < -360)
                                {
                                    angle = -360;
                                    tbox.Text = angle.ToString();
                                }
                                else if (angle > 360)
                                {
                                    angle = 360;
                                    tbox.Text = angle.ToString();
                                }
                            }
                            break;
                        }
                    case "Scale":
                        {
                            double scale;
                            bool isValid = Double.TryParse(tbox.Text, out scale);
                            if (!isValid)
                            {
                                tbox.Text = "1";
                            }
                            else
                            {
                                if (scale < 0.1)
                                {
                                    scale = 0.1;
                                    tbox.Text = scale.ToString();
                                }
                                else if (scale > 100)
                                {
                                    scale = 100;
                                    tbox.Text = scale.ToString();
                                }
                            }
                            break;
                        }
                           
                    case "X":
                    case "Y":
                        {
                            double pos;
                            bool isValid = Double.TryParse(tbox.Text, out pos);
                            if (!isValid)
                            {
                                tbox.Text = "0";
                            }
                            break;
                        }
                }
            }

            if (doubleinvalidBorder != null && edit_ActionParamsGrid.Children.Contains(doubleinvalidBorder))
            {
                edit_ActionParamsGrid.Children.Remove(doubleinvalidBorder);
            }
        }
        
        /// <summary>
        /// Reads every input in the parameter grid, in child order, into edit_actionParams. Combo
        /// boxes give the selected item's Name, text boxes their Text, and radio panels the Name of
        /// the checked button, or "false" when none is checked. Labels and the red outline are not
        /// inputs and are skipped. The list is cleared and reused within a session.
        /// </summary>
        void SetEditActionParams()
        {
            if (edit_ActionParamsGrid.Children == null)
            {
                return;
            }
            if (edit_actionParams == null)
            {
                edit_actionParams = new List<string>();
            }
            else
            {
                edit_actionParams.Clear();
            }
           
            for (int i = 0; i < edit_ActionParamsGrid.Children.Count; i++)
            {
                ComboBox cb = edit_ActionParamsGrid.Children[i] as ComboBox;
                TextBox tb = edit_ActionParamsGrid.Children[i] as TextBox;
                StackPanel st = edit_ActionParamsGrid.Children[i] as StackPanel;
                if (cb != null)
                {
                    string param = ((ComboBoxItem)cb.SelectedItem).Name;
                    edit_actionParams.Add(param);
                }
                else if (tb != null)
                {
                    edit_actionParams.Add(tb.Text);
                }
                else if (st != null)
                {
                    string param = "false";
                    foreach (FrameworkElement item in st.Children)
                    {
                        RadioButton rb = item as RadioButton;
                        if (rb != null)
                        {
                            if ((bool)rb.IsChecked)
                            {
                                param = rb.Name;
                            }
                        }
                    }
                    edit_actionParams.Add(param);
                }
            }
        }

        /// <summary>
        /// Handled stops this selection change from bubbling further up the element tree.
        /// </summary>
        void InputStringComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
            e.Handled = true;
            cb.ToolTip = ((ComboBoxItem)cb.SelectedItem).Content.ToString();
            SetEditActionParams();
        }
        void InputStringTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            tb.ToolTip = tb.Text;
            SetEditActionParams();
        }
        /// <summary>
        /// Checks number input on every change. Unparsable text puts the shared red outline over
        /// this box's grid cell, and parsable text removes it. The text is recorded either way;
        /// CheckActionParamValue clamps it on save.
        /// </summary>
        void InputDoubleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox numberTb = sender as TextBox;
            if (numberTb == null)
            {
                return;
            }

            double number = 0;
            bool isValid = Double.TryParse(numberTb.Text, out number);
            if (!isValid)
            {
                number = 0;

                if (!edit_ActionParamsGrid.Children.Contains(doubleinvalidBorder))//TextChanged is called many times
                {
                    doubleinvalidBorder.Width = numberTb.Width;
                    doubleinvalidBorder.Height = numberTb.Height;
                    Grid.SetRow(doubleinvalidBorder, Grid.GetRow(numberTb));
                    Grid.SetColumn(doubleinvalidBorder, Grid.GetColumn(numberTb));
                    doubleinvalidBorder.BorderBrush = Brushes.Red;
                    doubleinvalidBorder.BorderThickness = new Thickness(1);
                    edit_ActionParamsGrid.Children.Add(doubleinvalidBorder);
                }
            }else
            {
                if (edit_ActionParamsGrid.Children.Contains(doubleinvalidBorder))
                {
                    edit_ActionParamsGrid.Children.Remove(doubleinvalidBorder);
                }
            }
            numberTb.ToolTip = numberTb.Text;

           
            SetEditActionParams();
        }

        /// <summary>
        /// Builds the 248 by 46 checkbox row of the animation grid. It is built once and reused,
        /// since CreateActionAnimationInputUI calls this only while edit_AnimationCheckCanvas is
        /// null.
        /// </summary>
        Canvas CreateAnimationCheckBoxCanvas()
        {
            edit_AnimationCheckCanvas = new Canvas();
            edit_AnimationCheckCanvas.Width = 248;
            edit_AnimationCheckCanvas.Height = 46;

            edit_AnimationCheckBox = new CheckBox();
            edit_AnimationCheckBox.Width = 20;
            edit_AnimationCheckBox.Height = 20;
            Canvas.SetLeft(edit_AnimationCheckBox, 12);
            Canvas.SetTop(edit_AnimationCheckBox, 13);
            edit_AnimationCheckBox.Checked += AnimationCheckBox_Checked;
            edit_AnimationCheckBox.Unchecked += AnimationCheckBox_Unchecked;
            edit_AnimationCheckCanvas.Children.Add(edit_AnimationCheckBox);

            TextBlock tb = new TextBlock();
            tb.Width = 190;
            tb.Height = 20;
            tb.FontSize = 16;
            Canvas.SetLeft(tb, 42);
            Canvas.SetTop(tb, 13);
            tb.Text = Application.Current.FindResource("MIA_SID_TRIGGERING_ANIMATION_EFFECT").ToString();
            tb.TextTrimming = TextTrimming.CharacterEllipsis;
            tb.ToolTip = tb.Text;
            edit_AnimationCheckCanvas.Children.Add(tb);

            return edit_AnimationCheckCanvas;
        }

        /// <summary>
        /// Checked and Unchecked both pass the box's current state on.
        /// </summary>
        void AnimationCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb == null)
            {
                return;
            }
            bool bAni = (bool)cb.IsChecked;
            SetAnimationPropertyEnabled(bAni);
        }

        void AnimationCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb == null)
            {
                return;
            }
            bool bAni = (bool)cb.IsChecked;
            SetAnimationPropertyEnabled(bAni);
        }

        /// <summary>
        /// Records the animation choice and shows or hides every animation input except the
        /// checkbox row. When shown, the grid is 138 high (three rows of 46) and an empty duration
        /// box gets 0. When hidden, it is 46, the checkbox row only. The panel is then restacked.
        /// </summary>
        void SetAnimationPropertyEnabled(bool bAnimation)
        {
            edit_Animation = bAnimation;

            if (edit_ActionAnimationGrid == null)
            {
                return;
            }
            foreach (FrameworkElement fe in edit_ActionAnimationGrid.Children)
            {
                if (fe != edit_AnimationCheckCanvas)
                {
                    if (bAnimation)
                    {
                        fe.Visibility = System.Windows.Visibility.Visible;

                        TextBox tb = fe as TextBox;
                        if (tb != null)
                        {
                            if (string.IsNullOrEmpty(tb.Text))
                            {
                                tb.Text = "0";
                            }
                        }
                        edit_ActionAnimationGrid.Height = 138;
                    }
                    else
                    {
                        if (!bAnimation)
                        {
                            fe.Visibility = System.Windows.Visibility.Hidden;
                            edit_ActionAnimationGrid.Height = 46;
                        }
                    }
                }
            }

            SetEditActionCanvasHeight();
        }


        /// <summary>
        /// Fills the animation grid with the checkbox row, a duration box and an easing combo box,
        /// then applies bAni. Stored values are set before the change hooks, so they are not
        /// recorded as edits. edit_AniDuration is reset to -1 so an untouched duration counts as
        /// unchanged. With no stored easing, selecting Linear after the hook records it in
        /// edit_AniEasingMode.
        /// </summary>
        void CreateActionAnimationInputUI(bool bAni = false, double dura = -1, string easing = null)
        {
            if (edit_ActionAnimationGrid == null)
            {
                return;
            }

            if (edit_AnimationCheckCanvas == null)
            {
                CreateAnimationCheckBoxCanvas();
            }
            Grid.SetRow(edit_AnimationCheckCanvas, 0);
            Grid.SetColumn(edit_AnimationCheckCanvas, 0);
            Grid.SetColumnSpan(edit_AnimationCheckCanvas, 2);

            edit_ActionAnimationGrid.Children.Add(edit_AnimationCheckCanvas);

            //Duration
            TextBlock tbName = new TextBlock();
            tbName.Width = 100;
            tbName.Height = 36;
            tbName.Text = Application.Current.FindResource("COM_IDS_TIMELINE_DURATION").ToString();
            tbName.TextTrimming = TextTrimming.CharacterEllipsis;
            tbName.ToolTip = tbName.Text;
            Grid.SetRow(tbName, 1);
            Grid.SetColumn(tbName, 0);
            Canvas.SetLeft(tbName, 10);
            Canvas.SetTop(tbName, 5);
            edit_ActionAnimationGrid.Children.Add(tbName);

            TextBox tb = new TextBox();
            tb.Width = 128;
            tb.Height = 36;
            // -1 stands for no stored duration and leaves the box empty.
            if (dura != -1)
            {
                tb.Text = dura.ToString();
            }
           
            edit_AniDuration = -1;
            tb.ToolTip = tb.Text;
            tb.TextChanged += DurationTextBox_TextChanged;
            tb.LostFocus += DurationTextBox_LostFocus;

            Grid.SetRow(tb, 1);
            Grid.SetColumn(tb, 1);
            Canvas.SetLeft(tb, 10);
            Canvas.SetTop(tb, 5);
            edit_ActionAnimationGrid.Children.Add(tb);

            //Easing
            TextBlock easingtbName = new TextBlock();
            easingtbName.Width = 100;
            easingtbName.Height = 36;
            easingtbName.Text = Application.Current.FindResource("MIA_SID_TRIGGERING_EASING").ToString();
            easingtbName.TextTrimming = TextTrimming.CharacterEllipsis;
            easingtbName.ToolTip = easingtbName.Text;
            Grid.SetRow(easingtbName, 2);
            Grid.SetColumn(easingtbName, 0);
            Canvas.SetLeft(easingtbName, 10);
            Canvas.SetTop(easingtbName, 5);
            edit_ActionAnimationGrid.Children.Add(easingtbName);

            ComboBox cb = new ComboBox();
            cb.Width = 128;
            cb.Height = 36;
            
            ComboBoxItem cbi1 = new ComboBoxItem();
            cbi1.Width = 128;
            cbi1.Height = 40;
            cbi1.Name = "Linear";
            cbi1.Content = Application.Current.FindResource("MIA_SID_TRIGGERING_LINEAR").ToString(); 
            ComboBoxItem cbi2 = new ComboBoxItem();
            cbi2.Width = 128;
            cbi2.Height = 40;
            cbi2.Name = "EaseIn";
            cbi2.Content = Application.Current.FindResource("MIA_SID_TRIGGERING_EASE_IN").ToString();  
            ComboBoxItem cbi3 = new ComboBoxItem();
            cbi3.Width = 128;
            cbi3.Height = 40;
            cbi3.Name = "EaseOut";
            cbi3.Content = Application.Current.FindResource("MIA_SID_TRIGGERING_EASE_OUT").ToString(); 
            ComboBoxItem cbi4 = new ComboBoxItem();
            cbi4.Width = 128;
            cbi4.Height = 40;
            cbi4.Name = "EaseInOut";
            cbi4.Content = Application.Current.FindResource("MIA_SID_TRIGGERING_EASE_IN_OUT").ToString(); 
            
            
            cb.Items.Add(cbi1);
            cb.Items.Add(cbi2);
            cb.Items.Add(cbi3);
            cb.Items.Add(cbi4);
            if (easing != null)
            {
                for (int i = 0; i < cb.Items.Count; i++)
			    {
                     string name = ((ComboBoxItem)cb.Items[i]).Name;
                    if (name == easing)
                    {
                        cb.SelectedItem = cb.Items[i];
                        cb.ToolTip = ((ComboBoxItem)cb.SelectedItem).Content.ToString();
                    }
			    }
               
            }
            cb.SelectionChanged += EasingComboBox_SelectionChanged;
            if (easing == null)
            {
                cb.SelectedIndex = 0; 
            }
            Grid.SetRow(cb, 2);
            Grid.SetColumn(cb, 1);
            Canvas.SetLeft(cb, 10);
            Canvas.SetTop(cb, 5);
            edit_ActionAnimationGrid.Children.Add(cb);

            // Setting IsChecked raises Checked or Unchecked only when the value changes, so the
            // direct call applies the state in every case.
            edit_AnimationCheckBox.IsChecked = bAni;
            SetAnimationPropertyEnabled(bAni);
        }

        /// <summary>
        /// When the duration box loses focus, unparsable text becomes 0, since TryParse leaves dura
        /// at 0, and the red outline is removed.
        /// </summary>
        void DurationTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            
            if (tb != null)
            {
                double dura = 0;
                bool isValid = Double.TryParse(tb.Text, out dura);
                
                if (!isValid)
                {
                    tb.Text = dura.ToString();
                }
            }
           
            if (durationinvalidBorder != null && edit_ActionAnimationGrid.Children.Contains(durationinvalidBorder))
            {
                edit_ActionAnimationGrid.Children.Remove(durationinvalidBorder);
            }
        }

        /// <summary>
        /// Records the chosen easing Name, such as EaseIn, and shows its label as the tooltip.
        /// </summary>
        void EasingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
           
            edit_AniEasingMode = ((ComboBoxItem)cb.SelectedItem).Name;

            cb.ToolTip = ((ComboBoxItem)cb.SelectedItem).Content.ToString();
        }

        /// <summary>
        /// Records the typed duration in edit_AniDuration on every change. Unparsable text records
        /// 0 and shows the red outline in row 1, column 1. Example: "1.5" gives 1.5, and "abc"
        /// gives 0.
        /// </summary>
        void DurationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            tb.Focusable = true;

            double dura = 0;
            bool isValid = Double.TryParse(tb.Text, out dura);
            if (!isValid)
            {
                dura = 0;
                
                if (!edit_ActionAnimationGrid.Children.Contains(durationinvalidBorder))
                {
                    durationinvalidBorder.Width = tb.Width ;
                    durationinvalidBorder.Height = tb.Height;
                    Grid.SetRow(durationinvalidBorder, 1);
                    Grid.SetColumn(durationinvalidBorder, 1);
                    durationinvalidBorder.BorderBrush = Brushes.Red;
                    durationinvalidBorder.BorderThickness = new Thickness(1);
                    edit_ActionAnimationGrid.Children.Add(durationinvalidBorder);
                }
            }
            else
            {
                if (edit_ActionAnimationGrid.Children.Contains(durationinvalidBorder))
                {
                    edit_ActionAnimationGrid.Children.Remove(durationinvalidBorder);
                }
            }
            tb.ToolTip = tb.Text;
            edit_AniDuration = dura;
        }

        /// <summary>
        /// Chooses the action list for the link's stored target: Page for a page target, otherwise
        /// the target element's type from the page data. The stored action is selected. When the
        /// target page is not in the page data, the combo box stays empty and no inputs are built.
        /// </summary>
        void CreateEditActionParam(TriggerActionComponent tac)
        {
            TriggerActionData ta = tac.GetLinkedTriggerAction();
            string eventType = null;
            bool bSamePage = false;
            //target type check
            PageData targetPage = pageMgr.GetPageDataList().Find(c => c.GetPageName() == ta.GetTargetPageName());
            if (targetPage == null)
            {
                return;
            }
            if (ta.GetTargetElementName() == null)
            {
                eventType = "Page";
                if (ta.GetSourcePageName() == ta.GetTargetPageName())
                {
                    bSamePage = true;
                }
            }else
            {
                ElementData ed = targetPage.GetElementDataList().Find(c => c.GetElementName() == ta.GetTargetElementName());
                if (ed != null)
                {
                    eventType = ed.GetElementType();
                }
            }
            

            SetEditingActionComboBoxItem(eventType, ta.GetActionName(), bSamePage,targetPage.GetPageIndex());
       }

        /// <summary>
        /// Refills the action combo box from the config's list for type, leaving out actions that
        /// do not fit the target, and selects actionName or the first item. Clearing raises
        /// SelectionChanged with no selection, and the new selection raises it again to rebuild the
        /// inputs.
        /// </summary>
        void SetEditingActionComboBoxItem(string type = null, string actionName = null, bool bSamepage = false, int targetPageIndex = -1)
        {
            edit_ActionComboBox.Items.Clear();
            List<string> actions = eventTriggerConfigMgr.GetElementActionInfo(type).GetActionList();

            for (int i = 0; i < actions.Count; i++)
            {
                // A page target on another page drops BroadCastEvent and ReportInteraction. A
                // same-page target that is the index 0 page drops MovePage.
                if ( (type == "Page") && (bSamepage == false) && (actions[i] == "BroadCastEvent" || actions[i] == "ReportInteraction")) //MovePage is only No SamepPage
                { }
                else if ( (type == "Page") && (bSamepage == true) && (targetPageIndex == 0) && (actions[i] == "MovePage")) //no Main page movePage
                { }
                else 
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Width = 200;
                    cbi.Height = 30;
                    cbi.Name = actions[i];
                    //Get language
                    cbi.Content = eventTriggerConfigMgr.GetElementActionInfo(type).ConvertActionLanguage(actions[i]);
                    edit_ActionComboBox.Items.Add(cbi);

                    if (actionName != null)
                    {
                        if (actions[i] == actionName)
                        {
                            edit_ActionComboBox.SelectedItem = cbi;
                        }
                    }
                }
            }
            if (edit_ActionComboBox.SelectedItem == null)
            {
                edit_ActionComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Sends either a script (bEventMsg true, kind EXT_EVT_PROC_EVENT) or the selected page's
        /// linked index as text (kind EXT_EVT_PROC_PAGE) to the SendMessageToPlayer subscriber.
        /// With no selected page, the page message is not sent.
        /// </summary>
        private void SendMessageToPlayerPreview(bool bEventMsg, string eventMSG = null)
        {
            string msgStr = null;
            IntPtr dwData;

            if (bEventMsg)
            {
                msgStr = eventMSG;
                dwData = (IntPtr)WMCommunication.EXT_EVT_PROC_EVENT;
            }
            else
            {
                if (pageCompMgr.SelectedPageComp == null)
                {
                    return;
                }
                msgStr = pageCompMgr.SelectedPageComp.GetLinkedPageCompIndex().ToString();
                dwData = (IntPtr)WMCommunication.EXT_EVT_PROC_PAGE;
            }

            SendMessageToPlayer(dwData, msgStr);
        }

        /// <summary>
        /// Layout bounds of the page components, passed through from pageCompMgr.
        /// </summary>
        public Point GetMaxPosOfPageComponents()
        {
            return pageCompMgr.GetMaxPosOfPageComponents();
        }
        public Point GetMinPosOfPageComponents()
        {
            return pageCompMgr.GetMinPosOfPageComponents();
        }

        /// <summary>
        /// Public entry point for redrawing all curves; deletions and saves call it too.
        /// </summary>
        public void UpdateLines()
        {
            DrawLines();
        }

        /// <summary>
        /// Stores the zoom for the context menu and passes it to every page; before a file is
        /// loaded, only the value is kept.
        /// </summary>
        public void SetZoomValue(double z)
        {
            zoom = z;
            if (pageCompList == null)
            {
                return;
            }
            foreach (PageComponent item in pageCompList)
            {
                item.SetZoomValue(z);
            }
        }

        /// <summary>
        /// Builds the canvas context menu with an Add Page item whose sub-items are the pages that
        /// have no component yet. Pages that already have a component build their own menu instead.
        /// Returns null when no page data is loaded.
        /// </summary>
        public ContextMenu CreateContextMenu()
        {
            ContextMenu cm = new ContextMenu();

            MenuItem addPage = new MenuItem();
            TextBlock addpageMenu = new TextBlock();
            addpageMenu.Text = Application.Current.FindResource("COM_MIV_SID_PAGEADD").ToString();
            addpageMenu.TextTrimming = TextTrimming.CharacterEllipsis;
            addpageMenu.ToolTip = addpageMenu.Text;
            addPage.Header = addpageMenu;
            cm.Items.Add(addPage);
           
            if (pageMgr == null)
            {
                return null;
            }

            foreach(PageData pd in pageMgr.GetPageDataList())
            {
                PageComponent pc = pageCompList.Find(c => c.GetLinkedCompName() == pd.GetPageName());
                if (pc != null)
                {
                    pc.CreatePageCompContextMenu();
                }
                else
                {
                    MenuItem mi = new MenuItem();
                    TextBlock tb = new TextBlock();
                    tb.Width = 100;
                    tb.Height = 20;
                    tb.Text = pd.GetPageName();
                    tb.FontFamily = new FontFamily("Tahoma");
                    tb.TextAlignment = TextAlignment.Left;
                    tb.HorizontalAlignment = HorizontalAlignment.Left;
                    tb.FontSize = 16;
                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                    tb.ToolTip = pd.GetPageName();
                    mi.Header = tb;
                    mi.Click += PageOfMenuItem_Click;
                    addPage.Items.Add(mi);
                }
            }
           
            return cm;
        }

        /// <summary>
        /// Adds one sub-item to addPage for each page without a component; called back by a page
        /// component's add-page menu.
        /// </summary>
        void SetMenuItemForAddPage(MenuItem addPage)
        {
            foreach(PageData pd in pageMgr.GetPageDataList())
            {
                PageComponent pc = pageCompList.Find(c => c.GetLinkedCompName() == pd.GetPageName());
                if (pc == null)
                {
                    MenuItem mi = new MenuItem();
                    TextBlock tb = new TextBlock();
                    tb.Width =100;
                    tb.Height = 20;
                    tb.Text = pd.GetPageName();
                    tb.FontFamily = new FontFamily("Tahoma");
                    tb.TextAlignment = TextAlignment.Left;
                    tb.HorizontalAlignment = HorizontalAlignment.Left;
                    tb.FontSize = 16;
                    tb.TextTrimming = TextTrimming.CharacterEllipsis;
                    tb.ToolTip = pd.GetPageName();
                    mi.Header = tb;
                    mi.Click += PageOfMenuItem_Click;
                    addPage.Items.Add(mi);
                }
            }
        }

        void PageOfMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Create a page component from the page chosen in the page data list
            MenuItem mi = sender as MenuItem;
            // The chosen page is matched by the header TextBlock's text, so page names serve as
            // keys. The new component gets the canvas size before it is shown, and its handlers
            // are registered.
            if (mi != null)
            {
                foreach (PageData pd in pageMgr.GetPageDataList())
                {
                    if (((TextBlock)mi.Header).Text == pd.GetPageName())
                    {
                        PageComponent pc = new PageComponent(pd,fileName);
                        pc.SetMainCanvasWidthAndHeight(mainCanvas.Width, mainCanvas.Height);
                        pageCompList.Add(pc);
                        mainCanvas.Children.Add(pc.GetBackgroundCanvas());
                        RegisterEvent(pc);
                    }
                }
                // The menu is rebuilt so the added page drops out of Add Page, then scaled by the
                // current zoom.
                mainCanvas.ContextMenu = CreateContextMenu();
                if (mainCanvas.ContextMenu != null)
                {
                    mainCanvas.ContextMenu.LayoutTransform = new ScaleTransform(zoom, zoom);
                }
            }
        }
    }
}
