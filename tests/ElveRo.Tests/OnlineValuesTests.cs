/*
 * Tests for the online values window that the main window opens for a saved PCD3 with a PCD3.A400
 * in slot 0 and a PCD3.W600 in slot 1. Each test runs on its own temporary folder, which holds the
 * device file, a .5hw file with go-online settings and a .pcd built program listing each symbol's
 * flag or register address. A separate SymbolManager on a PcdConnection reads and writes those
 * flags and registers as another program would. Its values are compared with the view's rows while
 * WaitFor pumps window messages. Dispose closes the windows, restores the earlier synchronization
 * context and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CyclicComm;
using CyclicComm.entities;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues;
using TreeListView;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The online values of a device: its media-mapping symbols, with their addresses from the built
    /// program, polled from the stand-in controller and written to it, as the main window opens them.
    /// </summary>
    [Collection("DevTool")]
    public class OnlineValuesTests : IDisposable
    {
        // the slot rows: onboard inputs, then the modules in slots 0 and 1
        private const int A400 = 1, W600 = 2;
        /// <summary>
        /// Kept so Dispose can put back whatever context was current before the test.
        /// </summary>
        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;
        /// <summary>
        /// Each test instance gets its own folder, deleted in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i12-" + Guid.NewGuid().ToString("N"));
        private readonly MainForm mainForm;
        private readonly ViewForm device;
        // the controller as another program sees it
        private readonly SymbolManager controller;

        /// <summary>
        /// A saved PCD3 with 8 flag outputs (F 2000..2007) and 4 register outputs (R 500..503),
        /// its go-online settings and its built program.
        /// </summary>
        public OnlineValuesTests()
        {
            // the context Application.Run gives the program's window thread
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Directory.CreateDirectory(folder);
            mainForm = ProgramStart.MainWindow();
            string path = Path.Combine(folder, "Plant.saiadev");
            device = mainForm.NewFile("pcd3.controller.pcd3m5540", path);
            device.SelectedSlotFullPath = "onboardslots.slot0";
            device.InsertModule("pcd3.module.pcd3a400");
            device.SelectedSlotFullPath = "onboardslots.slot1";
            device.InsertModule("pcd3.module.pcd3w600");
            // The device is saved first, and the .5hw and .pcd files that follow share its base
            // name.
            device.Document.Save(false, false);
            // Appends a go-online section to the .5hw file, which names the channel and station.
            File.AppendAllText(Path.ChangeExtension(path, ".5hw"), "[GoOnline]\r\nChannel=PGU\r\nStation=10\r\n");
            // Produces lines such as "IO.Slot1.Output0 F 2000" through "IO.Slot2.AnalogOutput3 R
            // 503", which give the rows their addresses.
            File.WriteAllText(Path.ChangeExtension(path, ".pcd"), "; built program\n" +
                string.Concat(Enumerable.Range(0, 8).Select(i => string.Format("IO.Slot1.Output{0} F {1}\n", i, 2000 + i))) +
                string.Concat(Enumerable.Range(0, 4).Select(i => string.Format("IO.Slot2.AnalogOutput{0} R {1}\n", i, 500 + i))));
            Application.DoEvents();
            // Uses the same folder and .5hw file as the view, so both reach the same controller.
            controller = new SymbolManager(new PcdConnection(folder, Path.ChangeExtension(path, ".5hw")));
        }

        public void Dispose()
        {
            // Windows owned by the main form, such as the online values window, are closed before
            // the main form.
            foreach (Form form in mainForm.OwnedForms)
            {
                form.Close();
            }
            ProgramStart.Close(mainForm);
            SynchronizationContext.SetSynchronizationContext(previousContext);
            Directory.Delete(folder, true);
        }

        private static TreeListView.TreeListView Tree(Control view)
        {
            return view.Controls.OfType<TreeListView.TreeListView>().Single();
        }

        private static Node Row(Control view, string symbol)
        {
            // Only the children of the slot nodes are searched, and Single throws if the symbol is
            // missing or appears twice.
            return Tree(view).Nodes.SelectMany(slot => slot.ChildNodes).Single(n => n.Text == symbol);
        }

        /// <summary>
        /// Selects the row and runs a command of the view's context menu, found by its name.
        /// </summary>
        private static void Command(Control view, string symbol, string command)
        {
            TreeListView.TreeListView tree = Tree(view);
            tree.FocusedNode = Row(view, symbol);
            // Looks one level down, in each top item's drop-down, for an item whose name ends in
            // ".WriteOneCmd" or a similar name.
            tree.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripMenuItem>())
                .Single(i => i.Name.EndsWith("." + command)).PerformClick();
            Application.DoEvents();
        }

        /// <returns>the seconds the condition took to hold, pumping the window's messages</returns>
        private static double WaitFor(Func<bool> condition, double seconds = 5)
        {
            // The elapsed time is returned even when the time runs out, so callers compare it with
            // a limit; WaitFor(() => false, n) is simply a pause that keeps pumping messages.
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return watch.Elapsed.TotalSeconds;
        }

        private uint Read(PcdSymbol.Type type, uint address)
        {
            var symbols = new PcdSymbolCollection();
            // The value 0 is only a placeholder in the collection, since this is a read.
            symbols.Add(address, type, 0);
            return controller.ReadSymbolsSync(symbols).Symbols[0].Value;
        }

        private void Write(PcdSymbol.Type type, uint address, uint value)
        {
            var symbols = new PcdSymbolCollection();
            symbols.Add(address, type, value);
            var done = new ManualResetEventSlim();
            // Waits at most 5 seconds for the controller to report that the write is done.
            controller.WriteCompleted += (s, e) => done.Set();
            controller.Write(symbols);
            WaitFor(() => done.IsSet);
        }

        private Control Open()
        {
            Form form = mainForm.ShowOnlineValues(device);
            Assert.NotNull(form);
            return form.Controls.OfType<OnlineValueView>().Single();
        }

        [Fact]
        public void TheViewOfADeviceShowsItsSymbolsPolledAboutOnceASecond()
        {
            Control view = Open();
            TreeListView.TreeListView tree = Tree(view);
            string cpu = Path.ChangeExtension(device.Document.FilePath, ".5hw");
            // Opening the view takes the controller online.
            Assert.True(SloadWrapper.PcdIsOnline(cpu));
            // Row 0 holds the onboard inputs, and A400 and W600 index the two module rows.
            Assert.Equal(new[] { "4 digital inputs on the CPU", "PCD3.A400, 8 digital outputs", "PCD3.W600, 4 analogue outputs" }, tree.Nodes.Select(n => n.Text));
            tree.Nodes[A400].Expanded = true;
            Node row = Row(view, "IO.Slot1.Output3");
            // the address comes from the built program
            Assert.Equal("2003", row.Cells[2].Text);

            Write(PcdSymbol.Type.Flag, 2003, 1);
            // A value that is polled about once a second should show within 2.5 seconds.
            Assert.InRange(WaitFor(() => row.Cells[3].Text == "1"), 0, 2.5);
            Write(PcdSymbol.Type.Flag, 2003, 0);
            Assert.InRange(WaitFor(() => row.Cells[3].Text == "0"), 0, 2.5);

            view.FindForm().Close();
            // Closing the window takes the controller offline and empties the tree.
            Assert.False(SloadWrapper.PcdIsOnline(cpu));
            Assert.Equal(0, tree.Nodes.Count);
        }

        [Fact]
        public void ZeroOneToggleAndATypedValueAreWrittenToTheController()
        {
            Control view = Open();
            Tree(view).Nodes[A400].Expanded = true;
            Tree(view).Nodes[W600].Expanded = true;

            Command(view, "IO.Slot1.Output5", "WriteOneCmd");
            Assert.True(WaitFor(() => Read(PcdSymbol.Type.Flag, 2005) == 1) < 5);
            Command(view, "IO.Slot1.Output5", "WriteZeroCmd");
            Assert.True(WaitFor(() => Read(PcdSymbol.Type.Flag, 2005) == 0) < 5);
            Command(view, "IO.Slot1.Output5", "WriteToggleCmd");
            Assert.True(WaitFor(() => Read(PcdSymbol.Type.Flag, 2005) == 1) < 5);

            Node register = Row(view, "IO.Slot2.AnalogOutput1");
            Tree(view).FocusedNode = register;
            object typed = "1234";
            // A null result means the typed text was accepted and written, here to R 501.
            Assert.Null(register.Cells[4].ValidateMethod(ref typed, null, 4, true));
            Assert.True(WaitFor(() => Read(PcdSymbol.Type.Register, 501) == 1234) < 5);
            typed = "12x";
            Assert.NotNull(register.Cells[4].ValidateMethod(ref typed, null, 4, true));
            // Rejected input gets an error back and the typed text is cleared to an empty string.
            Assert.Equal("", typed);
            Assert.True(WaitFor(() => register.Cells[3].Text == "1234") < 5);
            Command(view, "IO.Slot2.AnalogOutput1", "DecPointTwoCmd");
            typed = "0.29";
            Assert.Null(register.Cells[4].ValidateMethod(ref typed, null, 4, true));
            // With two decimal places, "0.29" is written as 29, that is 0.29 × 100.
            Assert.True(WaitFor(() => Read(PcdSymbol.Type.Register, 501) == 29) < 5);
        }

        [Fact]
        public void ValuesAreShownInDecimalHexOrBinaryWithZeroToThreeDecimalPlaces()
        {
            // Writing before the view opens means the first poll already shows 1234.
            Write(PcdSymbol.Type.Register, 502, 1234);
            Control view = Open();
            Tree(view).Nodes[W600].Expanded = true;
            Node row = Row(view, "IO.Slot2.AnalogOutput2");
            Assert.True(WaitFor(() => row.Cells[3].Text == "1234") < 5);

            // Select is lazy, so the commands run in this order only when ToArray enumerates them.
            var shown = new[] { "FormatHexCmd", "FormatBinCmd", "FormatDecCmd", "DecPointOneCmd", "DecPointTwoCmd", "DecPointThreeCmd", "DecPointZeroCmd" }
                .Select(command => { Command(view, "IO.Slot2.AnalogOutput2", command); return row.Cells[3].Text; });

            // 1234 is 4d2 in hex and 10011010010 in binary; one to three decimal places give
            // 123.4, 12.34 and 1.234.
            Assert.Equal(new[] { "4d2", "10011010010", "1234", "123.4", "12.34", "1.234", "1234" }, shown.ToArray());
        }

        [Fact]
        public void OnlyTheSymbolsOfExpandedSlotsArePolled()
        {
            Control view = Open();
            Node slot = Tree(view).Nodes[A400];
            slot.Expanded = true;
            Node row = Row(view, "IO.Slot1.Output6");
            Write(PcdSymbol.Type.Flag, 2006, 1);
            Assert.True(WaitFor(() => row.Cells[3].Text == "1") < 5);

            slot.Expanded = false;
            // The pause lets a poll already under way finish, so the write below happens only
            // after polling of the collapsed slot has stopped.
            WaitFor(() => false, 1.5);
            Write(PcdSymbol.Type.Flag, 2006, 0);
            WaitFor(() => false, 2.5);
            // The row still holds the old value because the collapsed slot was not polled.
            Assert.Equal("1", row.Cells[3].Text);

            slot.Expanded = true;
            Assert.True(WaitFor(() => row.Cells[3].Text == "0") < 5);
        }

        [Fact]
        public void StoppedPollingShowsNoMoreChanges()
        {
            // The view and presenter are built without the main window, so cycling is started and
            // stopped by hand.
            var view = new OnlineValueView();
            view.SetLanguage();
            var presenter = new OnlineSymbolPresenter(view, device.Document);
            // Symbols are loaded before the slot can be expanded and before cycling starts.
            presenter.LoadSymbols();
            Tree(view).Nodes[A400].Expanded = true;
            presenter.StartCycling();
            Node row = Row(view, "IO.Slot1.Output7");
            Write(PcdSymbol.Type.Flag, 2007, 1);
            Assert.True(WaitFor(() => row.Cells[3].Text == "1") < 5);

            presenter.StopCycling();
            WaitFor(() => false, 1.5);
            Write(PcdSymbol.Type.Flag, 2007, 0);
            WaitFor(() => false, 2.5);
            // After StopCycling, the later write of 0 never reaches the row.
            Assert.Equal("1", row.Cells[3].Text);
        }
    }
}
