/*
 * Connects the online symbol view to cyclic reading and writing of device symbols. Construction
 * derives the .pcd and .5hw paths from the document path and subscribes to the view's command
 * event and to the manager's read and write completion events. LoadSymbols fills _slots from the
 * reader and the tree, and StartCycling registers the symbols of expanded slots for reading. Each
 * completed read or write copies values into the slot symbols and refreshes the view. Menu
 * commands arrive as type names, are instantiated, and are run against the selected symbols.
 */
using System;
using CyclicComm;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    /// <summary>
    /// The presenter handles dispatching of symbols, the model and the view.
    /// </summary>
    public class OnlineSymbolPresenter
    {
        private readonly IOnlineSymbolView _view;
        private readonly SymbolManager _symMgr;
        private readonly SymbolReader _symReader;
        private readonly SymbolTranslator _translator;
        private SlotCollection _slots;

        internal event EventHandler ConnectionInterrupted;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="devDoc"></param>
        internal OnlineSymbolPresenter(IOnlineSymbolView view, DevDocument devDoc)
        {
            // Replaces everything from the last dot onward, e.g. "a.b.dev" becomes "a.b.pcd"; a
            // path without a dot makes Substring throw.
            string projectPcdFilePath = devDoc.FilePath.Substring(0, devDoc.FilePath.LastIndexOf(".", StringComparison.Ordinal)) + ".pcd";
            string matTableFilePath = devDoc.FilePath.Substring(0, devDoc.FilePath.LastIndexOf(".", StringComparison.Ordinal)) + ".5hw";

            _view = view;
            _view.SymbolCommand += ViewOnSymbolCommand;
            _symReader = new SymbolReader(projectPcdFilePath, devDoc);
            _translator = new SymbolTranslator();

            _symMgr = new SymbolManager(new PcdConnection(LanverexLib.GetLanverexPG5ApplicationDirectory(), matTableFilePath));
            _symMgr.ReadCompleted += ReadWriteCompleted;
            _symMgr.WriteCompleted += ReadWriteCompleted;

            _slots = new SlotCollection();
        }

        /// <summary>
        /// Shared by ReadCompleted and WriteCompleted; an error raises ConnectionInterrupted and
        /// skips the update.
        /// </summary>
        private void ReadWriteCompleted(object sender, SymbolAccessEventArgs e)
        {
            if (e.HasError)
            {
                OnConnectionInterrupted();
                return;
            }

            // Results are matched against all symbols of the current _slots, not only the visible
            // ones registered for reading.
            _translator.UpdateSymbols(e.Symbols, _slots.GetAllSymbols());

            _view.UpdateSymbols();
        }

        internal void LoadSymbols()
        {
            _slots = _symReader.GetMediaMappingSymbols();
            _view.FillTree(_slots);
        }

        internal void ClearSymbols()
        {
            _slots.Clear();
            _view.FillTree(_slots);
        }

        internal void StartCycling()
        {
            // Only symbols of expanded slots are registered, so collapsed slots are not read.
            var symCol = _translator.ToSymbolCollection(_slots.GetVisibleSymobls());

            _symMgr.RegisterRead(symCol);
            _symMgr.StartInforming();
        }

        internal void StopCycling()
        {
            _symMgr.ClearReadRegistration();
            _symMgr.StopInforming();
        }

        private void ViewOnSymbolCommand(object sender, string cmd)
        {
            NodeSelection selection = _view.GetSelectedNodes();

            // cmd is a command type's full name as set in the context menu; a name that cannot be
            // resolved yields null, and the command is ignored.
            var type = Type.GetType(cmd);
            if (type == null)
                return;

            var obj = Activator.CreateInstance(type);
            if (obj is AbstractWriteCmd)
            {
                (obj as AbstractWriteCmd).Excecute(selection.GetSelectedSymbols(), _symMgr);
            }
            else if (obj is AbstractFormatCmd)
            {
                (obj as AbstractFormatCmd).Excecute(selection.GetSelectedSymbols(), null);
                // These commands get no symbol manager, so the view is refreshed here directly to
                // show their effect.
                _view.UpdateSymbols();
            }
            else if (obj is AbstractDecPointCmd)
            {
                (obj as AbstractDecPointCmd).Excecute(selection.GetSelectedSymbols(), null);
                _view.UpdateSymbols();
            }
            else if (obj is VisibleSymbolsChangedCmd)
            {
                (obj as VisibleSymbolsChangedCmd).Excecute(_slots.GetVisibleSymobls(), _symMgr);
            }
        }

        private void OnConnectionInterrupted()
        {
            if (ConnectionInterrupted != null)
            {
                ConnectionInterrupted(this, new EventArgs());
            }
        }
    }
}
