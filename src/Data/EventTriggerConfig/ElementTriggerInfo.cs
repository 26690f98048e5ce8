using System;
using System.Collections.Generic;

namespace TriggerActionsViewer.Data.EventTriggerConfig
{
   /// <summary>
   /// EventTriggerConfig.xml 에서 파싱 결과 - 지원 Trigger 목록
   /// </summary>
    public class ElementTriggerInfo
    {
        /// <summary>
        /// Element 이름
        /// </summary>
        private String _name;

        /// <summary>
        /// 입력 방법(Add : callback 함수 방식 , Broadcast : 프로퍼티 이벤트 방식)
        /// </summary>
        private String _inputType;

        /// <summary>
        /// 지원 목록
        /// </summary>
        private List<String> _triggerList;

        /// <summary>
        /// triggerList is never null when built by the config manager; inputType is null when the
        /// TriggerInputType element is absent.
        /// </summary>
        public ElementTriggerInfo(String name ,String inputType ,List<String> triggerList)
        {
            _name = name;
            _inputType = inputType;
            // For ordinary elements the list starts with the Common triggers that are not
            // excluded.
            _triggerList = triggerList;
        }

        public String GetName()
        {
            return _name;
        }

        public String GetInputType()
        {
            return _inputType;
        }

        public List<String> GetTriggerList()
        {
            return _triggerList;
        }
    }
}
