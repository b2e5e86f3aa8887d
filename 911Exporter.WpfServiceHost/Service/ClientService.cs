/*
 * Serves the data held in MainWindow to WCF clients: the OPC DA sources whole, and their items and
 * the blocks in pages. The behavior makes one service instance handle one call at a time. Calls do
 * not run on the UI thread, so status text changes go through the window's SyncContext and
 * Dispatcher, both of which wait until the UI thread has run them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;
using _911Exporter.WpfServiceHost.ApolloType.iFIX;
using _911Exporter.WpfServiceHost.ApolloType.OpcDa;

namespace _911Exporter.WpfServiceHost.Service
{
    [ServiceBehavior( ConcurrencyMode = ConcurrencyMode.Single, InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false )]
    public class ClientService : IWin911Export
    {
        private readonly MainWindow _mainWindow;

        public ClientService( MainWindow window )
        {
            _mainWindow = window;
        }

        public List<Source> RequestOpcDa1Sources()
        {
            _mainWindow._SyncContext.Send( (state) =>
                {
                    _mainWindow.StatusText.Text = "Exporting to OPC DA Client...";
                }, null );

            _mainWindow._SyncContext.Send( (state) =>
                {
                    _mainWindow.DetailText.Text = "Client Version 1.0";
                }, null );

            _mainWindow.StatusText.Dispatcher.Invoke( DispatcherPriority.Normal, new Action(
                () =>
                {
                    _mainWindow.StatusText.UpdateLayout();  
                } ) ); 
            // ItemCount is refreshed from Items before returning, so a client knows how many items
            // to page through with RequestOpcDa1Items.
            foreach( var source in _mainWindow._SourcesOpcda )
                source.ItemCount = source.Items.Count;

            return _mainWindow._SourcesOpcda;
        }

        /// <summary>
        /// An unknown source name gives null, an index at or past the end gives an empty list, and
        /// count is clipped to what remains. With 10 items, index 8 and count 5 return items 8 and
        /// 9. Index and count must not be negative, or GetRange throws.
        /// </summary>
        public List<Item> RequestOpcDa1Items( string sourceName, int index, int count )
        {
            var source = _mainWindow._SourcesOpcda.FirstOrDefault( o => o.Name == sourceName );
            if( source == null )
                return null;

            if( index >= source.Items.Count )
                return new List<Item>();

            if( count > source.Items.Count - index )
                count = source.Items.Count - index;

            return source.Items.GetRange( index, count );
        }

        public List<Block> RequestiFIXBlocks( int index, int count )
        {
            _mainWindow._SyncContext.Send( (state) =>
                {
                    _mainWindow.StatusText.Text = "Exporting to iFIX Client...";
                }, null );

            _mainWindow._SyncContext.Send( (state) =>
                {
                    _mainWindow.DetailText.Text = "Client Version 1.0";
                }, null );

            _mainWindow.StatusText.Dispatcher.Invoke( DispatcherPriority.Normal, new Action(
                () =>
                {
                    _mainWindow.StatusText.UpdateLayout();
                } ) );

            // Null means there are no blocks at all, while an empty list means the index is past
            // the end.
            if( _mainWindow._IFIXBlocks.Count == 0 )
                return null;

            if( index >= _mainWindow._IFIXBlocks.Count )
                return new List<Block>();

            if( count > _mainWindow._IFIXBlocks.Count - index )
                count = _mainWindow._IFIXBlocks.Count - index;

            return _mainWindow._IFIXBlocks.GetRange( index, count );
        }

        /// <summary>
        /// Gives a client the total to size its paging over RequestiFIXBlocks.
        /// </summary>
        public int GetiFIXBlockCount()
        { 
            return _mainWindow._IFIXBlocks.Count;
        }
    }
}
