/*
 * Stores eight strings describing one trigger-to-action link, all set once in the constructor and
 * never changed afterward. It exposes the trigger object name, source and target UUIDs, trigger
 * name and action name through getters.
 */
namespace TriggerActionsViewer.Data
{
    class TriggerAction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="triName">trigger object name</param>
        /// <param name="triUUID">trigger object UUID</param>
        /// <param name="srcName">source name</param>
        /// <param name="srcUUID">source UUID</param>
        /// <param name="tarName">target name</param>
        /// <param name="tarUUID">target UUID</param>
        /// <param name="tri">trigger name</param>
        /// <param name="act">action name</param>
        public TriggerAction(
            string triName, 
            string triUUID,
            string srcName, 
            string srcUUID,
            string tarName, 
            string tarUUID,
            string tri,
            string act)
        {
            this.triggerObjectName = triName;
            this.triggerObjectUUID = triUUID;
            this.sourceName = srcName;
            this.sourceUUID = srcUUID;
            this.targetName = tarName;
            this.targetUUID = tarUUID;
            this.triggerName = tri;
            this.actionName = act;
        }

        /// <summary>
        /// TriggerObject compares this value with "EXT_EVT_SERIAL" and "EXT_EVT_NETWORK" to choose
        /// its type icon.
        /// </summary>
        public string GetTriggerObjectName()
        {
            return triggerObjectName;
        }

        public string GetSourceUUID()
        {
            return sourceUUID;
        }

        public string GetTargetUUID()
        {
            return targetUUID;
        }

        /// <summary>
        /// TriggerObject shows this value as its text label.
        /// </summary>
        public string GetTriggerName()
        {
            return triggerName;
        }

        public string GetActionName()
        {
            return actionName;
        }

        /// <summary>
        /// The constructor assigns these fields without checks, so null or empty arguments are
        /// stored as given and returned by the getters unchanged.
        /// </summary>
        private string triggerObjectName;
        private string triggerObjectUUID;
        private string sourceName;
        private string sourceUUID;
        private string targetName;
        private string targetUUID;
        private string triggerName;
        private string actionName;
    }
}
