/*
 * Two members with default numbering: Value is 0, Watchdog is 1.
 */
namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    public enum Condition {Value, Watchdog} 
}
