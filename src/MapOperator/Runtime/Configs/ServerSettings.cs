using System;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// One map server: its base URL and how many requests may run on it at once.
    /// </summary>
    [Serializable]
    public class ServerSettings
    {
        public string Url = "http://localhost:8080";
        public int MaxRequests = 4;
        public float TimeoutSeconds = 30f;
    }
}
