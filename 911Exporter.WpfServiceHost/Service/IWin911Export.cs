/*
 * WCF contract in namespace urn:WPFServiceHost. Items and blocks are requested with an index and a
 * count, and the block count comes from its own operation. Changing the namespace changes the
 * contract that clients see.
 */
using System.Collections.Generic;
using System.ServiceModel;
using _911Exporter.WpfServiceHost.ApolloType.iFIX;
using _911Exporter.WpfServiceHost.ApolloType.OpcDa;

namespace _911Exporter.WpfServiceHost.Service
{
    [ServiceContract(Namespace = "urn:WPFServiceHost")]
    public interface IWin911Export
    {
        [OperationContract]
        List<Source> RequestOpcDa1Sources();
        [OperationContract]
        List<Item> RequestOpcDa1Items(string sourceName, int index, int count);
        [OperationContract]
        List<Block> RequestiFIXBlocks(int index, int count);
        [OperationContract]
        int GetiFIXBlockCount();
    }
}
