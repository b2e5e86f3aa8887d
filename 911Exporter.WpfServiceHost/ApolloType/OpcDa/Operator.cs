/*
 * Six members with default numbering, LessThan 0 through GreaterThanEqualTo 5.
 */
namespace _911Exporter.WpfServiceHost.ApolloType.OpcDa
{
    public enum Operator { LessThan, LessThanEqualTo,EqualTo,NotEqualTo, GreaterThan, GreaterThanEqualTo }
}
