/*
 * Converts a device's hardware configuration between three forms: the XML Item elements of a
 * device description, a binary file of numbered records of dwords, and an INI file. The
 * constructor gathers every Item carrying section and attrib attributes into a section → attribute
 * → text map. Write walks that map in a fixed order, writing one leading dword and then one record
 * per block, with the time zone record built by ProcessTimeZone. Read reverses this and rebuilds
 * the same section and attribute names from the records, and UpdateIniFile pushes such a map into
 * an INI file. Write and Read must agree on block numbers, field order and dwords per channel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using SBDevice = ElveRo.PG5.XMLTools.DevTool;
using ElveRo.PG5.SourceCodeCreater;
using Lanverex;

namespace ElveRo.PG5.DeviceConfigurator.ConfigurationConversion.SourceCodeCreator
	{
    public class IrmFileGenerator
        {
        /*
		 * IRM atributes
		 */ 
		private readonly XmlElement device;
        /// <summary>
        /// Section name → (attribute name → inner text) of the device's Item elements; Write reads
        /// every value it emits from here.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> attributesDictionary;

        /// <summary>
        /// Builds attributesDictionary once; if the XPath query throws XPathException, the
        /// exception is swallowed and the dictionary is left unassigned.
        /// </summary>
        public IrmFileGenerator(XmlElement device)
            {
            this.device = device;
            try
                {
                // A path starting with "//" is evaluated from the document root, so Items anywhere
                // in the owner document are matched, not only those under device.
                var hwConfigElements = this.device.SelectNodes("//Item[@section and @attrib]");
                if (hwConfigElements == null) return;

                var allConfigAttribs =
                    from XmlElement x in hwConfigElements
                    select new Tuple<string, string, string>(
                        x.Attributes["section"].Value,
                        x.Attributes["attrib"].Value,
                        x.InnerText
                        );

                attributesDictionary = new Dictionary<string, Dictionary<string, string>>();
                // Grouping by section gives one inner dictionary per section name.
                foreach (var g in allConfigAttribs.GroupBy(x => x.Item1))
                    {
                    var sectionKey = g.Key;
                    attributesDictionary[sectionKey] = new Dictionary<string, string>();
                    foreach (var xn in g)
                        {
                        // If two Items share the same section and attrib, the one later in
                        // document order overwrites the earlier value.
                        attributesDictionary[sectionKey][xn.Item2] = xn.Item3;
                        }
                    }

                }
            catch (XPathException)
                {
                }
            }

        /// <summary>
        /// Lenient integer parse: null, empty, non-numeric or out-of-range text yields 0 instead of
        /// an exception, e.g. "12" → 12, "abc" → 0.
        /// </summary>
        private int intParse(string s)
            {
            int res;

            if (!int.TryParse(s, out res))
                res = 0;

            return res;
            }

        /// <summary>
        /// Emits the record file; a missing section or attribute key throws KeyNotFoundException
        /// from the dictionary indexer, while a present but unparsable value is written as 0.
        /// </summary>
        public void Write(string outputFileName)
            {
            const int BLK_SERIAL = 801;
            const int BLK_SECUR = 880;
            const int BLK_SBUS = 817;
            const int BLK_SAFE = 851;
            const int BLK_RELAY = 1073;
            const int BLK_TRIAC = 1122;
            const int BLK_ANAOUT = 1089;
            const int BLK_UNIIN = 1057;
            const int BLK_TZ = 1217;

        SBDevice.GetDeviceName();
        RecWriter fp = new RecWriter(outputFileName);

            // The device type is the only value written outside a record, as the first dword; Read
            // consumes it before it starts reading record headers.
            fp.WrDword(intParse(attributesDictionary["Pcd"]["IRMType"]));

            fp.BeginRecord(BLK_SBUS);
            fp.WrDword(intParse(attributesDictionary["SerialSbus"]["Address"]));
            fp.EndRecord();

            fp.BeginRecord(BLK_SAFE);
            fp.WrDword(intParse(attributesDictionary["Pcd"]["SafeStateEnable"]));
            fp.EndRecord();

			// The time zone record always holds 11 dwords, which Read relies on when it skips ten
			// and reads the eleventh as the zone key.
			fp.BeginRecord(BLK_TZ);
			var tz = attributesDictionary["Rtc"]["TimeZone"];
			ProcessTimeZone(fp, tz);
			fp.EndRecord();

			fp.BeginRecord(BLK_SECUR);
			var atts = attributesDictionary["ProgPassword"];

			// Password text is hexadecimal, e.g. "1A2B" → 6699; Read writes it back with
			// ToString("X") so the value round-trips.
			int pw;
			try
				{
				pw = int.Parse(atts["Password"],
					  NumberStyles.HexNumber,
					  CultureInfo.CurrentCulture);
				}
			catch
				{
				pw = 0;
				}

			// A zero or unparsable password forces the enabled flag to 0, whatever PasswordEnabled
			// says.
			fp.WrDword(intParse((pw == 0) ? "0" : atts["PasswordEnabled"]));
			fp.WrDword(pw);
			fp.WrDword(intParse(atts["PasswordTimeout"]));
			fp.EndRecord();


            // Two port blocks of eight dwords each, port 0 then port 1; Read expects exactly this
            // order of 16 values.
            fp.BeginRecord(BLK_SERIAL);
			atts = attributesDictionary["SerialSbus"];

			fp.WrDword(intParse(atts["Protocol0"]));
			fp.WrDword(intParse(atts["Baudrate0"]));
			fp.WrDword(intParse(atts["TSDelay0"]));
			fp.WrDword(intParse(atts["TNDelay0"]));
			fp.WrDword(intParse(atts["Mode0"]));
			fp.WrDword(intParse(atts["GWResponseTimeOut0"]));
			fp.WrDword(intParse(atts["FirstStation0"]));
			fp.WrDword(intParse(atts["LastStation0"]));
			fp.WrDword(intParse(atts["Protocol1"]));
			fp.WrDword(intParse(atts["Baudrate1"]));
			fp.WrDword(intParse(atts["TSDelay1"]));
			fp.WrDword(intParse(atts["TNDelay1"]));
			fp.WrDword(intParse(atts["Mode1"]));
			fp.WrDword(intParse(atts["GWResponseTimeOut1"]));
			fp.WrDword(intParse(atts["FirstStation1"]));
			fp.WrDword(intParse(atts["LastStation1"]));

			fp.EndRecord();

            fp.BeginRecord(BLK_RELAY);
			int numberMedia;
			atts = attributesDictionary["relayoutputs"];
			numberMedia = intParse(atts["NumberMedia"]);
			// Each relay channel takes two dwords; Read recovers NumberMedia by dividing the
			// record length by 8, so the channel count itself is never stored. A NumberMedia of 0
			// or less writes an empty record.
			for (int channel = 0; channel < numberMedia; ++channel)
				{
				fp.WrDword(intParse(atts[string.Format("SafeStateEnabled{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("SafeState{0}", channel)]));

				}
			fp.EndRecord();

            fp.BeginRecord(BLK_TRIAC);
			atts = attributesDictionary["triacoutputs"];
			numberMedia = intParse(atts["NumberMedia"]);
			for (int channel = 0; channel < numberMedia; ++channel)
				{
				fp.WrDword(intParse(atts[string.Format("SafeStateEnabled{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("SafeState{0}", channel)]));
				}
			fp.EndRecord();

            // Analogue outputs take four dwords per channel, matching the divisor 16 in Read.
            fp.BeginRecord(BLK_ANAOUT);
			atts = attributesDictionary["analogueoutputs"];
			numberMedia = intParse(atts["NumberMedia"]);

			for (int channel = 0; channel < numberMedia; ++channel)
				{
				fp.WrDword(intParse(atts[string.Format("SafeStateEnabled{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("SafeState{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("MinScale{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("MaxScale{0}", channel)]));
				}
			fp.EndRecord();
            
            // Universal inputs take three dwords per channel, matching the divisor 12 in Read; the
            // attribute names here start with a lowercase "min"/"max".
            fp.BeginRecord(BLK_UNIIN);
			atts = attributesDictionary["universalinputs"];
			numberMedia = intParse(atts["NumberMedia"]);
			for (int channel = 0; channel < numberMedia; ++channel)
				{
				fp.WrDword(intParse(atts[string.Format("Mode{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("minScale{0}", channel)]));
				fp.WrDword(intParse(atts[string.Format("maxScale{0}", channel)]));
				}
			fp.EndRecord();

			// Every record above is opened and closed in strict pairs before the writer is closed.
			fp.Close();
			}

		/// <summary>
		/// Writes 11 dwords describing timezoneId; an empty or null id, or one
		/// FindSystemTimeZoneById cannot resolve, falls back to the machine's local zone.
		/// </summary>
		private void ProcessTimeZone(RecWriter fp, string timezoneId)
			{
			DateTime nowdate = DateTime.Now.Date;

			TimeZoneInfo currentTimeZone = TimeZoneInfo.Local;
			if (!string.IsNullOrEmpty(timezoneId))
				{
				try
					{
					currentTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
					}
				catch
					{
					currentTimeZone = TimeZoneInfo.Local;
					}
				}

			// The zone is stored as the hash of its Id string, not the Id itself; TimeZomeMatch
			// maps it back by hashing each system zone Id.
			int timezoneKey = currentTimeZone.Id.GetHashCode();

			int dstEndMonth = 0;
			int dstEndWeek = 0;
			int dstEndWeekday = 0;
			int dstEndHour = 0;
			// Base offset in minutes, e.g. UTC+01:00 → 60; biasInMinutes starts equal to it so
			// zones without daylight time write the same value twice.
			int baseUtcOffset = Convert.ToInt32(currentTimeZone.BaseUtcOffset.TotalMinutes);
			int biasInMinutes = Convert.ToInt32(currentTimeZone.BaseUtcOffset.TotalMinutes); 
			int dstStartMonth = 0;
			int dstStartWeek = 0;
			int dstStartWeekday = 0;
			int dstStartHour = 0;

			// Only the first adjustment rule whose date range contains today is used; with no such
			// rule every transition field stays 0.
			if (currentTimeZone.SupportsDaylightSavingTime)
				{

				/*
				 * GetAdjustmentRules()
				 * An array of adjustment rules, each of which is valid for a range of years, and which together indicate the time or times
				 * that a particular time zone deviates from its standard time offset.
				 */

				foreach (TimeZoneInfo.AdjustmentRule r in currentTimeZone.GetAdjustmentRules())
					{
					DateTime ruleStartDate = r.DateStart.Date;
					DateTime ruleEndDate = r.DateEnd.Date;
					// A rule start of DateTime.MinValue or an end of DateTime.MaxValue is treated
					// as open-ended on that side.
					if (ruleStartDate == DateTime.MinValue.Date || nowdate >= ruleStartDate)
						{
						if (ruleEndDate == DateTime.MaxValue.Date || nowdate <= ruleEndDate)
							{
							// Daylight bias is delta plus base offset, e.g. delta 60 and base 60
							// give 120.
							biasInMinutes = Convert.ToInt32(r.DaylightDelta.TotalMinutes);
							biasInMinutes += baseUtcOffset;

							// td7 is the wall clock time of the first transition of a given year to a period in which daylight saving time is in effect.
							var td7 = r.DaylightTransitionStart;
							dstEndMonth = td7.Month;
							dstEndWeek = td7.Week;
							dstEndWeekday = (int)td7.DayOfWeek;
							// Only the hour of the transition time is kept; minutes and seconds
							// are dropped, and DayOfWeek is cast with Sunday as 0.
							dstEndHour = td7.TimeOfDay.Hour;

							// tdStd is the wall clock time of the first transition of a given year to a period in which standard time is in effect.
							var tdStd = r.DaylightTransitionEnd;
							dstStartMonth = tdStd.Month;
							dstStartWeek = tdStd.Week;
							dstStartWeekday = (int)tdStd.DayOfWeek;
							dstStartHour = tdStd.TimeOfDay.Hour;

							break;
							}
						}
					}
				}

			// Field order: base offset, the four fields taken from DaylightTransitionEnd, daylight
			// bias, the four fields taken from DaylightTransitionStart, then the zone key.
			fp.WrDword(baseUtcOffset);
			fp.WrDword(dstStartMonth);
			fp.WrDword(dstStartWeek);
			fp.WrDword(dstStartWeekday);
			fp.WrDword(dstStartHour);
			fp.WrDword(biasInMinutes);
			fp.WrDword(dstEndMonth);
			fp.WrDword(dstEndWeek);
			fp.WrDword(dstEndWeekday);
			fp.WrDword(dstEndHour);
			fp.WrDword(timezoneKey);
			}

		/// <summary>
		/// Rebuilds a section → attribute map from a record file using the same section and
		/// attribute names the constructor produces, so the result can feed UpdateIniFile.
		/// </summary>
		public static Dictionary<string, Dictionary<string, string>> Read(string cfgPath)
			{
			const int BLK_SERIAL = 801;
			const int BLK_SECUR = 880;
			const int BLK_SBUS = 817;
			const int BLK_SAFE = 851;
			const int BLK_RELAY = 1073;
			const int BLK_TRIAC = 1122;
			const int BLK_ANAOUT = 1089;
			const int BLK_UNIIN = 1057;

			const int BLK_TZ = 1217;

			Dictionary<string, Dictionary<string, string>> ret = new Dictionary<string, Dictionary<string, string>>();
			RecReader reader = new RecReader(cfgPath);
			Dictionary<string, string> atts;

			atts = new Dictionary<string, string>();
			ret["Pcd"] = atts;

			// Mirrors the unframed leading dword written first by Write.
			atts["IRMType"] = reader.RdDword().ToString();
			int blockId;
			do
				{
				// Reads record headers until RdHeader returns -1, which ends the loop.
				blockId = reader.RdHeader();
				switch (blockId)
					{
					case -1:
						break;

					case BLK_SBUS:
						// Sections shared by several blocks (SerialSbus from the SBUS and serial
						// blocks, Pcd from the leading dword and the safe block) reuse the
						// existing inner dictionary, so their attributes merge; a repeated block
						// overwrites same-named keys.
						atts = (ret.ContainsKey("SerialSbus") ? ret["SerialSbus"] : new Dictionary<string, string>());
						ret["SerialSbus"] = atts;
						atts["Address"] = reader.RdDword().ToString();
						break;

					case BLK_SAFE:
						atts = (ret.ContainsKey("Pcd") ? ret["Pcd"] : new Dictionary<string, string>());
						ret["Pcd"] = atts;
						atts["SafeStateEnable"] = reader.RdDword().ToString();
						break;

					case BLK_SECUR:
						atts = (ret.ContainsKey("ProgPassword") ? ret["ProgPassword"] : new Dictionary<string, string>());
						ret["ProgPassword"] = atts;
						atts["PasswordEnabled"] = reader.RdDword().ToString();
						// Stored as uppercase hex text, matching the HexNumber parse in Write.
						atts["Password"] = reader.RdDword().ToString("X");
						atts["PasswordTimeout"] = reader.RdDword().ToString();
						break;

					case BLK_SERIAL:
						atts = (ret.ContainsKey("SerialSbus") ? ret["SerialSbus"] : new Dictionary<string, string>());
						ret["SerialSbus"] = atts;
						atts["Protocol0"] = reader.RdDword().ToString();
						atts["Baudrate0"] = reader.RdDword().ToString();
						atts["TSDelay0"] = reader.RdDword().ToString();
						atts["TNDelay0"] = reader.RdDword().ToString();
						atts["Mode0"] = reader.RdDword().ToString();
						atts["GWResponseTimeOut0"] = reader.RdDword().ToString();
						atts["FirstStation0"] = reader.RdDword().ToString();
						atts["LastStation0"] = reader.RdDword().ToString();
						atts["Protocol1"] = reader.RdDword().ToString();
						atts["Baudrate1"] = reader.RdDword().ToString();
						atts["TSDelay1"] = reader.RdDword().ToString();
						atts["TNDelay1"] = reader.RdDword().ToString();
						atts["Mode1"] = reader.RdDword().ToString();
						atts["GWResponseTimeOut1"] = reader.RdDword().ToString();
						atts["FirstStation1"] = reader.RdDword().ToString();
						atts["LastStation1"] = reader.RdDword().ToString();
						break;

					case BLK_RELAY:
						{
						atts = (ret.ContainsKey("relayoutputs") ? ret["relayoutputs"] : new Dictionary<string, string>());
						ret["relayoutputs"] = atts;
						// The channel count comes from the bytes left in the record: two dwords
						// per channel, so 24 bytes → 3 channels.
						int numberMedia = reader.RemainingLength / 8;

						atts["NumberMedia"] = numberMedia.ToString();

						for (int channel = 0; channel < numberMedia; ++channel)
							{
							atts[string.Format("SafeStateEnabled{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("SafeState{0}", channel)] = reader.RdDword().ToString();
							}
						}

						break;

					case BLK_TRIAC:
						{
						atts = (ret.ContainsKey("triacoutputs") ? ret["triacoutputs"] : new Dictionary<string, string>());
						ret["triacoutputs"] = atts;
						int numberMedia = reader.RemainingLength / 8;

						atts["NumberMedia"] = numberMedia.ToString();

						for (int channel = 0; channel < numberMedia; ++channel)
							{
							atts[string.Format("SafeStateEnabled{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("SafeState{0}", channel)] = reader.RdDword().ToString();
							}
						}

						break;

					case BLK_ANAOUT:
						{
						atts = (ret.ContainsKey("analogueoutputs") ? ret["analogueoutputs"] : new Dictionary<string, string>());
						ret["analogueoutputs"] = atts;
						// Four dwords per analogue channel, so 32 bytes → 2 channels.
						int numberMedia = reader.RemainingLength / 16;
						atts["NumberMedia"] = numberMedia.ToString();

						for (int channel = 0; channel < numberMedia; ++channel)
							{
							atts[string.Format("SafeStateEnabled{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("SafeState{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("MinScale{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("MaxScale{0}", channel)] = reader.RdDword().ToString();
							}
						}

						break;

					case BLK_UNIIN:
						{
						atts = (ret.ContainsKey("universalinputs") ? ret["universalinputs"] : new Dictionary<string, string>());
						ret["universalinputs"] = atts;
						// Three dwords per universal input, so 36 bytes → 3 channels.
						int numberMedia = reader.RemainingLength / 12;
						atts["NumberMedia"] = numberMedia.ToString();

						for (int channel = 0; channel < numberMedia; ++channel)
							{
							atts[string.Format("Mode{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("minScale{0}", channel)] = reader.RdDword().ToString();
							atts[string.Format("maxScale{0}", channel)] = reader.RdDword().ToString();
							}
						}

						break;


					case BLK_TZ:
						{
						atts = (ret.ContainsKey("Rtc") ? ret["Rtc"] : new Dictionary<string, string>());
						ret["Rtc"] = atts;
						// The ten offset and transition dwords are discarded; only the eleventh,
						// the zone key, is turned back into an Id.
						for (int channel = 0; channel < 10; ++channel)
							reader.RdDword();

						int intTz = reader.RdDword();
						atts["TimeZone"] = TimeZomeMatch(intTz);
						}
						break;

					// Blocks with unknown numbers are skipped whole, so extra records do not shift
					// the reads of later ones.
					default:
						reader.SkipRecord();
						break;
					}
				} while (blockId != -1);

			reader.Close();
			return ret;
			}

		/// <summary>
		/// Returns the first system zone whose Id hash equals id, or an empty string when none
		/// matches, which ProcessTimeZone treats as the local zone.
		/// </summary>
		private static string TimeZomeMatch(int id)
			{
			foreach (TimeZoneInfo tz in TimeZoneInfo.GetSystemTimeZones())
				{
				if (tz.Id.GetHashCode() == id)
					{
					return tz.Id;
					}
				}
			return String.Empty;
			}

		/// <summary>
		/// Loads the INI file at cfgPath, sets every section/key/value pair from dictionary (outer
		/// key as section name) and writes the result back to the same path.
		/// </summary>
		public static void UpdateIniFile(string cfgPath, Dictionary<string, Dictionary<string, string>> dictionary)
			{
			IniFile iniFile = new IniFile();
			iniFile.Read(cfgPath);

			//Set Parameters and write file
			foreach (var attr1 in dictionary)
				foreach (var attr2 in attr1.Value)
					{
					iniFile.SetEntryValue(attr1.Key, attr2.Key, attr2.Value);
					}

			iniFile.Write(cfgPath);
			}
		}
	}
