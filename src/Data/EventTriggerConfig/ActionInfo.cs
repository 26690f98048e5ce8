/*
 * Describes trigger actions as read from the configuration. ActionParams holds one input parameter
 * of an action: its name, input type, unit and limits. ActionInfo holds an action's name, its
 * parameter list and whether it animates. Both look up a display label once, in the constructor,
 * by mapping known names to keys in the running WPF application's resources, and keep the raw name
 * when it is not mapped. Because the label is stored, later changes to the resource dictionaries
 * do not reach objects that already exist.
 */
using System;
using System.Collections.Generic;

namespace TriggerActionsViewer.Data.EventTriggerConfig
{
    // action 별 정보를 가지는 클래스(뭘 해야할지, 필요한 변수가 뭔지)
    public class ActionParams
    {
        /// <summary>
        /// Raw name as written in the configuration, kept for matching and logic, separate from the
        /// display label below.
        /// </summary>
        private String _name;
        /// <summary>
        /// Display label, resolved once at construction. It is null when the name is null.
        /// </summary>
        private String _nameLanguage;

        private String _inputType;
        private String _unit; // px, %
        /// <summary>
        /// Limits are kept as the raw configuration text and are not parsed or checked here. Each
        /// is null when the configuration omits it.
        /// </summary>
        private String _min;
        private String _max;

        /// <summary>
        /// Unit and both limits are optional and default to null. Constructing requires a running
        /// WPF Application, because the label lookup goes through Application.Current.
        /// </summary>
        public ActionParams(String name, String inputType, String unit = null, String min = null, String max = null)
        {
            _name = name;
            _nameLanguage = ConvertNameLanguage(name);
            _inputType = inputType;
            _unit = unit;
            _min = min;
            _max = max;
            
        }
        /// <summary>
        /// Maps a parameter name to a localized label through FindResource, which throws if the key
        /// is missing. Unmapped names come back unchanged; for example, "Width" returns "Width". A
        /// null name reaches the default branch and yields null.
        /// </summary>
        private String ConvertNameLanguage(String n)
        {
            String result = null;
            switch (n)
            {
                case "Page":
                    result = System.Windows.Application.Current.FindResource("IDS_PAGE_MAMAIN").ToString();
                    break;
                case "Event":
                    result = System.Windows.Application.Current.FindResource("COM_IDS_EVENT_MAMAIN").ToString();
                    break;
                case "Data":
                    result = System.Windows.Application.Current.FindResource("COM_IDS_DLG_DATA").ToString();
                    break;
                case "Comment":
                    result = System.Windows.Application.Current.FindResource("COM_MIS_SID_20_COMMENT").ToString();
                    break;
                case "Show":
                    result = System.Windows.Application.Current.FindResource("COM_TV_SID_SHOW").ToString();
                    break;
                case "Scale":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SCALE").ToString();
                    break;
                case "Opacity":
                    // Parameter labels use their own key here: an "Opacity" parameter resolves to
                    // a different resource than the "Opacity" action in ActionInfo, while "Show"
                    // and "Scale" share keys with the actions.
                    result = System.Windows.Application.Current.FindResource("COM_IDS_CONTENTS_WIZARD_FILLCOLOR_OPACITY").ToString();
                    break;
                case "Angle":
                    result = System.Windows.Application.Current.FindResource("COM_MIS_SID_20_ANGLE").ToString();
                    break;
                case "Text":
                    result = System.Windows.Application.Current.FindResource("IDS_TEXT_TEXT").ToString();
                    break;
                case "File":
                    result = System.Windows.Application.Current.FindResource("COM_TEXT_FILE_P").ToString();
                    break;
                case "URL":
                    result = System.Windows.Application.Current.FindResource("IDS_PDF_URL").ToString();
                    break;
                default:
                    result = n;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The getters below return the stored values as they are, including nulls.
        /// </summary>
        public String GetInputType()
        {
            return _inputType;
        }

        public String GetName()
        {
            return _name;
        }

        public String GetNameLanguage()
        {
            return _nameLanguage;
        }

        public String GetUnit()
        {
            return _unit;
        }

        /// <summary>
        /// Returned as text, so callers must parse it and handle null themselves.
        /// </summary>
        public String GetMinValue()
        {
            return _min;
        }

        public String GetMaxValue()
        {
            return _max;
        }
        
    }

    // Action 별 정보 Class
    public class ActionInfo
    {
        /// <summary>
        /// Raw action name, matched exactly by EventTriggerConfigManager.GetActionInfo.
        /// </summary>
        private String _name;
        private String _nameLanguage;
        /// <summary>
        /// The list is stored as passed, not copied, and may be null. Later changes to it by any
        /// holder of the reference show up here.
        /// </summary>
        private List<ActionParams> _actionParamsList;
        /// <summary>
        /// Defaults to false when the constructor is not given a value.
        /// </summary>
        private Boolean _animation;

        public ActionInfo(String name, List<ActionParams> actionParams, Boolean animation = false)
        {
            _name = name;
            _nameLanguage = ConvertNameLanguage(name);
            _actionParamsList = actionParams;
            _animation = animation;
        }

        public String GetNameLanguage()
        {
            return _nameLanguage;
        }

        /// <summary>
        /// Maps an action name to a localized label through FindResource, which throws if a key is
        /// missing. For example, "SetTop" resolves the COM_TEXT_BRING_ON_TOP_P resource, while an
        /// unmapped name such as "Custom" is returned unchanged and null yields null.
        /// </summary>
        private String ConvertNameLanguage(String name)
        {
            String result = null;

            switch (name)
            {
                case "MovePage":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_GO_TO_PAGE_KR_GO").ToString();
                    break;
                case "BroadCastEvent":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_BROADCAST_EVENT").ToString();
                    break;
                case "ReportInteraction":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_REPORT_INTERACTION").ToString();
                    break;
                case "Show":
                    result = System.Windows.Application.Current.FindResource("COM_TV_SID_SHOW").ToString();
                    break;
                case "Move":
                    result = System.Windows.Application.Current.FindResource("COM_IDS_EDIT_MOVE").ToString();
                    break;
                case "Scale":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SCALE").ToString();
                    break;
                case "Opacity":
                    result = System.Windows.Application.Current.FindResource("COM_SID_OPAQUE").ToString();
                    break;
                case "Rotation":
                    result = System.Windows.Application.Current.FindResource("COM_IDS_LBL_ROTATE").ToString();
                    break;
                case "SetText":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_TEXT").ToString();
                    break;
                case "SetImage":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_IMAGE").ToString();
                    break;
                case "SetURL":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SET_URL").ToString();
                    break;
                case "SetVideo":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_SHOW_VIDEO").ToString();
                    break;
                case "StopVideo":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_STOP_VIDEO").ToString();
                    break;
                case "PauseVideo":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_PAUSE_VIDEO").ToString();
                    break;
                case "PlayVideo":
                    result = System.Windows.Application.Current.FindResource("MIA_SID_TRIGGERING_PLAY_VIDEO").ToString();
                    break;
                case "SetTop":
                    result = System.Windows.Application.Current.FindResource("COM_TEXT_BRING_ON_TOP_P").ToString();
                    break;
                case "SetBottom":
                    result = System.Windows.Application.Current.FindResource("COM_ID_ORDER_BACK").ToString();
                    break;
                default:
                    result = name;
                    break;
            }
            return result;
        }

        public String GetName()
        {
            return _name;
        }

        /// <summary>
        /// Returns the stored reference itself, which can be null, so callers should check before
        /// iterating.
        /// </summary>
        public List<ActionParams> GetParams()
        {
            return _actionParamsList;
        }
        public Boolean Animation()
        {
            return _animation;
        }
    }
}
