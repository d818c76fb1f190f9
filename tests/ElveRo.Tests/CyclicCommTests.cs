/*
 * Checks a SymbolManager built on a PcdConnection in three ways. Flag and register values written
 * are read back synchronously. A registered set is reported through ReadCompleted again and again
 * until informing stops. A hardware file whose GoOnline section is empty gives an errored read
 * with no symbols. Each test builds its own manager through Connect, and writes go through
 * WriteAndWait, which turns the asynchronous WriteCompleted event into a blocking call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyclicComm;
using CyclicComm.entities;
using Xunit;

namespace ElveRo.Tests
{
    public class CyclicCommTests
    {
        /// <summary>
        /// The default lines name channel PGU and station 0; passing "" leaves the [GoOnline]
        /// header with no keys under it.
        /// </summary>
        private static SymbolManager Connect(string goOnline = "Channel=PGU\r\nStation=0\r\n")
        {
            var hwFile = Path.GetTempFileName();
            File.WriteAllText(hwFile, "[GoOnline]\r\n" + goOnline);
            return new SymbolManager(new PcdConnection(Path.GetTempPath(), hwFile));
        }

        private static SymbolAccessEventArgs WriteAndWait(SymbolManager manager, PcdSymbolCollection symbols)
        {
            SymbolAccessEventArgs result = null;
            var done = new ManualResetEventSlim();
            // The handler is attached before Write, so a completion raised at once is not missed;
            // result is set before Set, so it can be read once Wait returns.
            manager.WriteCompleted += (s, e) => { result = e; done.Set(); };
            manager.Write(symbols);
            // Five seconds without WriteCompleted fails the test instead of hanging it.
            Assert.True(done.Wait(5000));
            return result;
        }

        [Fact]
        public void WrittenFlagsAndRegistersAreReadBack()
        {
            var manager = Connect();
            var symbols = new PcdSymbolCollection();
            symbols.AddFlag(100, true);
            symbols.AddFlag(101, false);
            symbols.AddRegister(200, 0xFFFFFFFF);
            symbols.AddRegister(201, 1234);
            Assert.False(WriteAndWait(manager, symbols).HasError);

            var query = new PcdSymbolCollection();
            query.AddFlag(100, false);
            query.AddFlag(101, true);
            query.AddRegister(200, 0);
            query.AddRegister(201, 0);
            var read = manager.ReadSymbolsSync(query);

            Assert.False(read.HasError);
            // Flags come back as 1 or 0, and the query's own values are replaced by the written
            // ones: flag 101, queried as true, reads 0, and 0xFFFFFFFF survives the round trip on
            // register 200.
            Assert.Equal(new uint[] { 1, 0, 0xFFFFFFFF, 1234 }, read.Symbols.Select(s => s.Value));
            // the caller's collection keeps its own values
            Assert.Equal(0u, query[0].Value);
        }

        [Fact]
        public void CyclicReadingReportsCurrentValuesUntilStopped()
        {
            var manager = Connect();
            var registers = new PcdSymbolCollection();
            registers.AddRegister(300, 7);
            Assert.False(WriteAndWait(manager, registers).HasError);

            var rounds = new List<uint>();
            // Two reports are needed; the IsSet check stops later rounds from signalling past
            // zero, which CountdownEvent answers with an exception.
            var twoRounds = new CountdownEvent(2);
            manager.ReadCompleted += (s, e) =>
            {
                // The handler runs off the test thread, so the list is only touched under its
                // lock.
                lock (rounds) rounds.Add(e.Symbols[0].Value);
                if (!twoRounds.IsSet) twoRounds.Signal();
            };
            manager.RegisterRead(registers);
            manager.StartInforming();
            Assert.True(twoRounds.Wait(10000));
            Assert.True(manager.IsInforming());

            manager.StopInforming();
            // The pause lets a round already under way finish before the count is taken; the next
            // 1.5 s must then add nothing.
            Thread.Sleep(2500);
            Assert.False(manager.IsInforming());
            int count;
            lock (rounds) count = rounds.Count;
            Thread.Sleep(1500);
            lock (rounds) Assert.Equal(count, rounds.Count);
            Assert.All(rounds, v => Assert.Equal(7u, v));
        }

        [Fact]
        public void ChannelThatCannotOpenIsReportedAsError()
        {
            var manager = Connect(goOnline: "");
            var symbols = new PcdSymbolCollection();
            symbols.AddFlag(1, false);
            var read = manager.ReadSymbolsSync(symbols);
            Assert.True(read.HasError);
            Assert.Null(read.Symbols);
        }
    }
}
