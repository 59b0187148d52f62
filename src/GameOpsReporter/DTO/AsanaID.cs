using System;

namespace GameOpsReporter.DTO
{
    /// <summary>
    /// Where in the task tracker a report is filed.
    /// </summary>
    [Serializable]
    public class AsanaID
    {
        public string workspace;
        public string project;
        public string section;
    }
}
