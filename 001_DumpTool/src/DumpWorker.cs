/*
 * Runs a device memory dump on a BackgroundWorker thread. It picks a DeviceConfig by template
 * index or by the USB serial, reads each slot over USB into a temp file in chunks, zips those
 * files and moves the archive into the target folder. Progress is first the bytes read out of the
 * config's total slot size, then the share of zip entries written. Cancellation is checked between
 * chunks and while saving and ends with e.Cancel set. The fields are reset at the start of each
 * run and read by the helper methods, and the device is disposed when the run ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Ionic.Zip;
using MadWizard.WinUSBNet;

namespace DumpTool
{
    internal class DumpWorker : BackgroundWorker
    {
        internal class DumpWorkerArguments
        {
            internal USBDevice Device { get; set; }
            internal string TargetPath { get; set; }
            /// <summary>
            /// A negative value selects the config by matching the serial; otherwise it indexes
            /// ConfigList directly.
            /// </summary>
            internal int Template { get; set; }
        }
		private const int REQ_VENDOR_WRITE = 0x40; // 64
		private const int REQ_VENDOR_LANVEREX_DUMP_EP1 = 0xFE; // 254
		private ConfigLoader _configLoader;
		private int _totalDumpSize;
		private int _currentProgress;
		private USBDevice _device;

        internal DumpWorker(ConfigLoader configLoader)
        {
            _configLoader = configLoader;
			WorkerReportsProgress = true;
			WorkerSupportsCancellation = true;
        }

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			e.Result = DumpPCD(e, (DumpWorkerArguments)e.Argument);
		}

		private object DumpPCD(DoWorkEventArgs e, DumpWorkerArguments args)
		{
            _device = args.Device;
            var serial = _device.Descriptor.SerialNumber;
            var config = args.Template < 0 ? _configLoader.GetConfigForAsn(serial) : _configLoader.ConfigList[args.Template];
		    _totalDumpSize = config.GetTotalSlotsSize();
		    _currentProgress = 0;

            // Only the text before the first space names the output, so "ABC123 rev2" gives
            // "ABC123_" plus a timestamp and ".zip".
            var filename = serial.Split(' ')[0];
            filename = filename + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture) + ".zip";
			// The archive is built in the temp folder and reaches the target only after Save
			// returns without cancellation.
			var tempFilePath = Path.Combine(Path.GetTempPath(), filename);
		    var targetPath = Path.Combine(args.TargetPath, filename);
            var generatedFiles = new List<string>();
            try
			{
				// AddRange enumerates the Select, so the slots are dumped in order inside the try,
				// where cancellation and USB errors are caught.
				generatedFiles.AddRange(config.Slots.Select(DumpMemoryToFile));
				
				using (var zip = new ZipFile())
				{
					zip.SaveProgress += SaveProgress;
					zip.ParallelDeflateThreshold = -1; // not compatible with winzip
					foreach (var file in generatedFiles)
					{
						zip.AddFile(file, "");
					}

					zip.Comment = string.Format("This zip archive was created by Lanverex Dump Tool");
					zip.Save(tempFilePath);
					// A cancel requested through SaveProgress is turned into the cancel path here,
					// before anything is moved.
					if (CancellationPending)
					{
						throw new OperationCanceledException();
					}
					// File.Move fails if the target exists, so any earlier archive with the same
					// name is removed first.
					File.Delete(targetPath);
					File.Move(tempFilePath, targetPath);
				}
			}
			catch (OperationCanceledException)
			{
				e.Cancel = true;
				ReportProgress(0, "Operation canceled");
				return null;
			}
			catch (USBException)
			{
				// BackgroundWorker passes this exception to RunWorkerCompleted as Error; the
				// USBException itself is not kept.
				throw new Exception("USB Error! Can't read from device.");
			}
            finally
            {
                // This runs on success, cancel and error alike, so the same USBDevice cannot be
                // used for another run.
                _device.Dispose();
            }

			return null;
		}

		private void SaveProgress(object sender, SaveProgressEventArgs e)
		{
			if (CancellationPending)
			{
				e.Cancel = true;
			}
			switch (e.EventType)
			{
				case ZipProgressEventType.Saving_Started:
					ReportProgress(0, "Creating zip file");
					break;
				case ZipProgressEventType.Saving_BeforeWriteEntry:
					// Two of four entries saved gives 50.
					ReportProgress((int)((double)e.EntriesSaved / (double) e.EntriesTotal * 100), "Creating zip file");
					break;
				case ZipProgressEventType.Saving_AfterWriteEntry:
					break;
				default:
					return;
			}
		}

		private string DumpMemoryToFile(MemorySlot slot)
		{
		    var serial = _device.Descriptor.SerialNumber.Split(' ')[0];
			// The file is named from the serial prefix, the slot name and the lowercased type,
			// e.g. "ABC123_flash.bin".
			var filePath = serial + '_' + slot.Name + '.' + slot.Type.ToString().ToLower();
			filePath = Path.Combine(Path.GetTempPath(), filePath);
		    var message = _device.Descriptor.SerialNumber.Split(' ')[0];
		    message = "Dumping " + message + " " + slot.Name + "...";

		    // Create truncates, so a longer file of an earlier dump keeps none of its trailing bytes.
		    var fs = new FileStream(filePath, FileMode.Create);
			var w = new BinaryWriter(fs);
			int sizeToRead = (int)slot.Size;
			int addr = (int)slot.Address;
			while (sizeToRead > 0)
			{
				int readSize = 0x10000; // 64kB
				if (readSize > sizeToRead)
				{
					readSize = sizeToRead;
				}

				// The partial file is closed and deleted before unwinding, so a cancelled slot
				// leaves no file behind.
				if (CancellationPending)
				{
					w.Close();
					fs.Close();
					File.Delete(filePath);
					throw new OperationCanceledException();
				}

				// vendor request
				var addrBytes = BitConverter.GetBytes(addr); // little-endian
				var sizeBytes = BitConverter.GetBytes(readSize);
				// The 8-byte payload is a big-endian address followed by a big-endian length, e.g.
				// address 0x10000 and size 0x10000 give 00 01 00 00 00 01 00 00.
				Array.Reverse(addrBytes); // to big-endian
				Array.Reverse(sizeBytes);
				var req = addrBytes.Concat(sizeBytes).ToArray();
				_device.ControlTransfer(REQ_VENDOR_WRITE, REQ_VENDOR_LANVEREX_DUMP_EP1, 0, 0, req, req.Count());

				// read from device
				var iface = _device.Interfaces[0];
				var buffer = new byte[readSize];
				// Read may return fewer bytes than were asked for; the address and the remaining
				// size advance by the actual count, so the rest is requested on the next pass.
				readSize = iface.InPipe.Read(buffer);
				if (slot.Type == MemorySlot.MemoryType.Bin)
				{
					w.Write(buffer, 0, readSize);
				}
				else // MemorySlot.MemoryType.Blk
				{
					BlkWrite(w, buffer, addr, readSize);                    
				}
				addr += readSize;
				sizeToRead -= readSize;
			    AddProgress(readSize, message);
			}
			w.Close();
			fs.Close();
			return filePath;
		}

        /// <summary>
        /// Splits a chunk into records of up to 512 bytes, each with an 8-byte header of
        /// little-endian address and little-endian length; 1100 bytes at address A give records at
        /// A, A+512 and A+1024 with lengths 512, 512 and 76.
        /// </summary>
        private static void BlkWrite(BinaryWriter w, byte[] buffer, int addr, int readSize)
        {
            int i = 0;
            int size = readSize;
            while (size > 0)
            {
                int blockSize = 0x200; // 512B
                if (blockSize > size)
                    blockSize = size;
                var addrBytes = BitConverter.GetBytes(addr); // little-endian
                var sizeBytes = BitConverter.GetBytes(blockSize);
                var header = addrBytes.Concat(sizeBytes).ToArray();
                w.Write(header);
                w.Write(buffer, i, blockSize);
                i += blockSize;
                addr += blockSize;
                size -= blockSize;
            }            
        }

        /// <summary>
        /// Progress is cumulative bytes over the total slot size, e.g. 32768 of 131072 reports 25.
        /// </summary>
        private void AddProgress(int progress, string message)
		{
            _currentProgress += progress;
			double p = ((double)_currentProgress / (double)_totalDumpSize) * 100.0;
            ReportProgress((int)p, message);
		}
    }
}
