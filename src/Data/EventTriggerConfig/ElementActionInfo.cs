/*
 * Pairs an element type name with the list of action names that element supports. It also converts
 * a single action name to its display label using the same resource keys as the action labels in
 * ActionInfo. Unlike ActionInfo, no label is stored: each call performs the resource lookup again.
 */
using System;
using System.Collections.Generic;

namespace TriggerActionsViewer.Data.EventTriggerConfig
{
    // EventTriggerConfig.xml 에서 읽어온 객체 지원 액션 목록
    public class ElementActionInfo
    {
        /// <summary>
        /// Element type name, compared exactly against the requested type by
        /// EventTriggerConfigManager, with "Common" used there as the fallback entry.
        /// </summary>
        private String _name;
        /// <summary>
        /// Action names in display order. For ordinary elements, the shared Common actions have
        /// already been placed ahead of the element's own actions by the loader.
        /// </summary>
        private List<String> _actionList;

        public ElementActionInfo(String name, List<String> actionList)
        {
            _name = name;
            _actionList = actionList;
        }

        public String GetName()
        {
            return _name;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes made by a caller affect this
        /// object.
        /// </summary>
        public List<String> GetActionList()
        {
            return _actionList;
        }
        /// <summary>
        /// Resolves the label at call time through FindResource, which throws if the key is
        /// missing, so a running WPF Application is required. For example, "PlayVideo" resolves
        /// MIA_SID_TRIGGERING_PLAY_VIDEO, while an unknown name comes back unchanged and null
        /// returns null.
        /// </summary>
        public String ConvertActionLanguage(String action)
        {
            String result = null;
            switch (action)
            {
                case "MovePage":
                    // Keep these keys in step with ActionInfo.ConvertNameLanguage so an action
                    // shows the same label in both places.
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
                // Any name without a mapping is shown as its raw configuration text.
                default:
                    result = action;
                    break;
            }
            return result;
        }
    }
}
