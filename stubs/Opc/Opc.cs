// Stand-in for the OPC DA client library (Opc, Opc.Da, OpcCom) together with the OPC DA server
// that it writes to: neither can be had here. It holds only what 911Health calls, and a write
// prints the server's URL, the item name and the value written on standard output.
using System;

namespace Opc
{
    public class URL
    {
        private readonly string _url;

        public URL(string url)
        {
            _url = url;
        }

        public override string ToString()
        {
            return _url;
        }
    }
}

namespace OpcCom
{
    /// <summary>
    /// Stand-in for the COM factory; the stand-in server needs nothing from it.
    /// </summary>
    public class Factory
    {
    }
}

namespace Opc.Da
{
    public class ItemValue
    {
        internal readonly string ItemName;

        public ItemValue(string itemName)
        {
            ItemName = itemName;
        }

        public object Value { get; set; }
    }

    public class Server
    {
        private readonly URL _url;
        private bool _connected;

        public Server(OpcCom.Factory factory, URL url)
        {
            _url = url;
        }

        public void Connect()
        {
            _connected = true;
        }

        public void Disconnect()
        {
            _connected = false;
        }

        /// <summary>
        /// An enum value reaches the tag as its number, as the library would marshal it.
        /// </summary>
        public void Write(ItemValue[] items)
        {
            if (!_connected)
                throw new InvalidOperationException("The server is not connected.");
            foreach (var item in items)
            {
                object value = item.Value is Enum ? Convert.ToInt32(item.Value) : item.Value;
                Console.WriteLine("OPC DA write {0} {1} = {2}", _url, item.ItemName, value);
            }
        }
    }
}
