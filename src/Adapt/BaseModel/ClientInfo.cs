/*
 * Client version and environment that ApiClientBaseClass sends as request headers.
 */
namespace Brimerel.Adapt.BaseModel
{
    public class ClientInfo
    {
         public const string ClientAgentName = "Alm";
        
        public string ClientVersion { get; set; }
        public string ClientEnv { get; set; }        
    }
}
