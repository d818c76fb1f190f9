/*
 * Snapshots the I/O symbol names of a device configuration, classifies how each one changed after
 * the document was edited, and records and applies those renames through an INI file.
 * SetOriginalSymbols fills two shared indexes from the enabled media mappings. One index is keyed
 * by original name, the other by object ID, media mapping index and symbol index.
 * CheckRenamedSymbol must follow it on the edited document: it pairs each current symbol with its
 * snapshot entry in CheckDicoID, cross-checks same-named symbols in CheckDicoName, and then
 * restores the snapshot. RenamingSymbolsSaveFile writes the RENAME results under a per-project
 * section, and RenamingSymbolsIntoSavedFile later rewrites whole-name matches from the other
 * projects' sections into a project file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using ElveRo.PG5.XMLTools;
using Lanverex;

namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Only SetOriginalSymbols and CheckRenamedSymbol use the instance state; the static members
	/// work on files and arguments alone.
	/// </summary>
	public class RenamingSymbolsManager
	{
		/// <summary>
		/// Snapshot symbols grouped by original name; a list holds several entries when the same
		/// name occurs in more than one object or media mapping.
		/// </summary>
		Dictionary<string, List<Symbol>> dicoSymbName2ListOrigSymb;
		/// <summary>
		/// The same snapshot symbols reached by object ID, then media mapping index (0 to 3), then
		/// symbol index, where -1 marks the base symbol.
		/// </summary>
		Dictionary<int, Dictionary<int, Dictionary<int, Symbol>>> dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb;

		/// <summary>
		/// Starting empty means a CheckRenamedSymbol call without a prior snapshot finds no
		/// originals and reports every symbol with a NEW stat.
		/// </summary>
		public RenamingSymbolsManager()
		{
			dicoSymbName2ListOrigSymb = new Dictionary<string, List<Symbol>>();
			dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Dictionary<int, Symbol>>>();
		}

		/// <summary>
		/// The first four values describe symbols found in the snapshot and the two NEW values
		/// those absent from it; RENAMEAGAIN is only set by CheckDicoName, never by CheckDicoID.
		/// </summary>
		public enum SymbolStat
		{
			NORENAME,
			EMPTYNAMEOREXTERNAL,
			RENAME,
			RENAMEAGAIN,
			NEWSYMBNAME,
			NEWEMPTYNAMEOREXTERNAL
		}

		/// <summary>
		/// Bit flags OR'd into statInter, so several can hold at once, e.g. MANYSYMBS2ONESYMB |
		/// SYMBRENTOEXITINGSYMB = 0x0A.
		/// </summary>
		public enum SymbolInterStat
		{
			NOTHING = 0x00,
			MIXPUBLICANDEXTERNAL = 0x01,
			MANYSYMBS2ONESYMB = 0x02,
			ONESYMB2MANYSYMBS = 0x04,
			SYMBRENTOEXITINGSYMB = 0x08,
			SPLITSYMBNAME = 0x10,
		}

		/// <summary>
		/// A value type, so every entry read from a list or dictionary is a copy; the code edits a
		/// local and assigns it back through the indexer for the change to stick.
		/// </summary>
		public struct Symbol
		{
			public int IDObject;
			/// <summary>
			/// Slot base address divided by 16, or -1 without a baseaddress attribute; snapshot
			/// entries leave it at 0.
			/// </summary>
			public int slotNumber;
			public int mediaMappingIndex;
			/// <summary>
			/// Position of the symbol's triple in the tab-separated list (field index / 3), or -1
			/// for the base symbol.
			/// </summary>
			public int symbolIndex;
			public bool originalMediaTypeRegister;
			public string originalName;

			/// <summary>
			/// Set only by CheckDicoID, so it stays null in snapshot entries; CheckDicoName relies
			/// on that null to spot copies not yet checked in the current pass.
			/// </summary>
			public string newName;
			public bool newMediaTypeRegister;

			public string moduleType;
			/// <summary>
			/// Third field of the symbol's address triple, such as "Public" or "External"; the base
			/// symbol is always given "Public".
			/// </summary>
			public string scope;

			public SymbolStat stat;
			public SymbolInterStat statInter;
		}

		/// <summary>
		/// Both indexes are replaced first, so an earlier snapshot is lost even when a gate below
		/// returns early and leaves them empty.
		/// </summary>
		public void SetOriginalSymbols(XmlDocument xmlDoc)
		{
			dicoSymbName2ListOrigSymb = new Dictionary<string, List<Symbol>>();
			dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Dictionary<int, Symbol>>>();
			// Three gates in turn: an iohandling category on the device's own slot,
			// iohandlingsupported equal to 1, then its sibling iohandlingenabled equal to 1.
			XmlNode xSlotOfConfig = xmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']//Category[@name='iohandling']");
			if (xSlotOfConfig == null)
				return;
			xSlotOfConfig = xSlotOfConfig.SelectSingleNode("./Item[@name='iohandlingsupported' and .='1']");
			if (xSlotOfConfig == null)
				return;
			xSlotOfConfig = xSlotOfConfig.SelectSingleNode("../Item[@name='iohandlingenabled' and .='1']");
			if (xSlotOfConfig == null)
				return;

			// Builds one predicate with four alternatives joined by " or ", matching mediamapping0
			// to mediamapping3 only when their enabledmediamappingN item is '1'.
			StringBuilder stb = new StringBuilder("//SlotList/Category[@name='onboardio' or @name='onboardslots']//Slot/Object/PropertyList/Category[");
			for (int i = 0; i < 4; ++i)
			{
				if (i != 0)
					stb.Append(" or ");
				stb.AppendFormat("(@name='mediamapping{0}' and Item[@name='enabledmediamapping{0}' and .='1'])", i.ToString());
			}
			stb.Append("]");
			string xpath = stb.ToString();
			foreach (XmlNode xMediaMapping in xmlDoc.SelectNodes(xpath))
			{
				// The trailing digit of the category name, e.g. "mediamapping2" gives "2", which
				// then suffixes every item name read for this mapping.
				string index = xMediaMapping.Attributes["name"].Value;
				index = index.Substring(index.Length - 1);
				int iMediaMappingIndex = int.Parse(index);

				string sbasesymbols = xMediaMapping.SelectSingleNode(string.Format("Item[@name='basesymbols{0}']", index)).FirstChild.Value.Trim();
				// The media type selects the item family, e.g. "register" reads registersymbols2
				// and registeraddress2; originalMediaTypeRegister is true only for "register".
				string sTypeMedia = xMediaMapping.SelectSingleNode(string.Format("Item[@name='typemedia{0}']", index)).FirstChild.Value.Trim();

				// Both lists are tab-separated with three fields per symbol; the name is the first
				// symbol field and the scope is the third address field of the same triple.
				string[] asSymbols = xMediaMapping.SelectSingleNode(string.Format("Item[@name='{1}symbols{0}']", index, sTypeMedia)).FirstChild.Value.Split('\t');
				string[] asAddress = xMediaMapping.SelectSingleNode(string.Format("Item[@name='{1}address{0}']", index, sTypeMedia)).FirstChild.Value.Split('\t');

				// The object ID comes from DevTool.GetObjectId on the Object node (two levels up
				// from the category) and is parsed as an int.
				int iIDObject = int.Parse(DevTool.GetObjectId(xmlDoc, xMediaMapping.ParentNode.ParentNode, true));
				Dictionary<int, Dictionary<int, Symbol>> dicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Symbol>>();
				Dictionary<int, Symbol> dicoSymbIndex2OrigSymb = new Dictionary<int, Symbol>();
				List<Symbol> listOrigSymb = null;

				// The base symbol is stored whenever it is non-empty, with no scope check, under
				// symbol index -1.
				if (!string.IsNullOrEmpty(sbasesymbols))
				{
					Symbol symb = new Symbol();
					symb.IDObject = iIDObject;
					symb.mediaMappingIndex = iMediaMappingIndex;
					symb.symbolIndex = -1;
					symb.originalMediaTypeRegister = (sTypeMedia == "register");
					symb.originalName = sbasesymbols;
					symb.stat = SymbolStat.NORENAME;
					if (!dicoSymbName2ListOrigSymb.TryGetValue(symb.originalName, out listOrigSymb))
					{
						listOrigSymb = new List<Symbol>();
						dicoSymbName2ListOrigSymb.Add(symb.originalName, listOrigSymb);
					}
					listOrigSymb.Add(symb);

					if (!dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.TryGetValue(symb.IDObject, out dicoMediaIndex2DicoSymbIndex2OrigSymb))
					{
						dicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Symbol>>();
						dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.Add(symb.IDObject, dicoMediaIndex2DicoSymbIndex2OrigSymb);
					}
					if (!dicoMediaIndex2DicoSymbIndex2OrigSymb.TryGetValue(symb.mediaMappingIndex, out dicoSymbIndex2OrigSymb))
					{
						dicoSymbIndex2OrigSymb = new Dictionary<int, Symbol>();
						dicoMediaIndex2DicoSymbIndex2OrigSymb.Add(symb.mediaMappingIndex, dicoSymbIndex2OrigSymb);
					}
					// Dictionary.Add throws if the same object ID, media index and symbol index
					// occur twice.
					dicoSymbIndex2OrigSymb.Add(symb.symbolIndex, symb);
				}

				// Example: symbols "A\tx\ty\tB\tx\ty" give i = 0 and 3, so symbol indexes 0 and 1,
				// whose scopes are read at address fields 2 and 5.
				for (int i = 0; i < asSymbols.Length; i += 3)
				{
					int j = i + 2;
					// When the address list runs out, the remaining symbols of this mapping are
					// skipped after logging.
					if (j >= asAddress.Length)
					{
						Program.Log("SetOriginalSymbols(): Symbol and address lists have different lengths");
						break;
					}

					// Only named Public symbols enter the snapshot; External or empty ones
					// reappear in CheckRenamedSymbol as NEW entries.
					if (asAddress[j] == "Public" &&
						!string.IsNullOrEmpty(asSymbols[i]))
					{
						Symbol symb = new Symbol();
						symb.IDObject = iIDObject;
						symb.mediaMappingIndex = iMediaMappingIndex;
						symb.symbolIndex = i/3;
						symb.originalMediaTypeRegister = (sTypeMedia == "register");
						symb.originalName = asSymbols[i];
						symb.stat = SymbolStat.NORENAME;

						if (!dicoSymbName2ListOrigSymb.TryGetValue(symb.originalName, out listOrigSymb))
						{
							listOrigSymb = new List<Symbol>();
							dicoSymbName2ListOrigSymb.Add(symb.originalName, listOrigSymb);
						}
						listOrigSymb.Add(symb);

						if (!dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.TryGetValue(symb.IDObject, out dicoMediaIndex2DicoSymbIndex2OrigSymb))
						{
							dicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Symbol>>();
							dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.Add(symb.IDObject, dicoMediaIndex2DicoSymbIndex2OrigSymb);
						}
						if (!dicoMediaIndex2DicoSymbIndex2OrigSymb.TryGetValue(symb.mediaMappingIndex, out dicoSymbIndex2OrigSymb))
						{
							dicoSymbIndex2OrigSymb = new Dictionary<int, Symbol>();
							dicoMediaIndex2DicoSymbIndex2OrigSymb.Add(symb.mediaMappingIndex, dicoSymbIndex2OrigSymb);
						}
						dicoSymbIndex2OrigSymb.Add(symb.symbolIndex, symb);
					}
				}
			}
		}

		/// <summary>
		/// Returns every current symbol with its new name, stat and statInter, grouped by new name.
		/// The snapshot indexes serve as scratch space and are restored at the end, so each call
		/// compares against the same snapshot.
		/// </summary>
		public List<Symbol> CheckRenamedSymbol(XmlDocument xmlDoc)
		{
			List<Symbol> listSymbols = new List<Symbol>();

			XmlNode xSlotOfConfig = xmlDoc.SelectSingleNode("//Category[@name='this']/Slot[@name='this']//Category[@name='iohandling']");
			if (xSlotOfConfig == null)
				return listSymbols;
			xSlotOfConfig = xSlotOfConfig.SelectSingleNode("./Item[@name='iohandlingsupported' and .='1']");
			if (xSlotOfConfig == null)
				return listSymbols;
			xSlotOfConfig = xSlotOfConfig.SelectSingleNode("../Item[@name='iohandlingenabled' and .='1']");
			if (xSlotOfConfig == null)
				return listSymbols;

			StringBuilder stb = new StringBuilder("//SlotList/Category[@name='onboardio' or @name='onboardslots']//Slot/Object/PropertyList/Category[");
			for (int i = 0; i < 4; ++i)
			{
				if (i != 0)
					stb.Append(" or ");
				stb.AppendFormat("(@name='mediamapping{0}' and Item[@name='enabledmediamapping{0}' and .='1'])", i.ToString());
			}
			stb.Append("]");
			string xpath = stb.ToString();
			XmlNodeList Nodes = xmlDoc.SelectNodes(xpath);

			// Copies are needed because CheckDicoID and CheckDicoName overwrite entries in the
			// live lists and dictionaries; copying Symbol values copies the whole struct.
			Dictionary<string, List<Symbol>> OldDicoSymbName2ListOrigSymb = new Dictionary<string, List<Symbol>>();
			foreach (KeyValuePair<string, List<Symbol>> kvp in dicoSymbName2ListOrigSymb)
			{
				List<Symbol> listoldSymb = new List<Symbol>();
				foreach (Symbol symb in kvp.Value)
				{
					listoldSymb.Add(symb);
				}
				OldDicoSymbName2ListOrigSymb.Add(kvp.Key, listoldSymb);
			}

			Dictionary<int, Dictionary<int, Dictionary<int, Symbol>>> OldDicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb = new Dictionary<int, Dictionary<int, Dictionary<int, Symbol>>>();
			foreach (KeyValuePair<int, Dictionary<int, Dictionary<int, Symbol>>> kvpID in dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb)
			{
				Dictionary<int, Dictionary<int, Symbol>> oldDicoMedia2SymbAndoSym = new Dictionary<int, Dictionary<int, Symbol>>();
				foreach (KeyValuePair<int, Dictionary<int, Symbol>> kvpMedia in kvpID.Value)
				{
					Dictionary<int, Symbol> oldDico = new Dictionary<int, Symbol>();
					foreach (KeyValuePair<int, Symbol> kvpSymb in kvpMedia.Value)
					{
						oldDico.Add(kvpSymb.Key, kvpSymb.Value);
					}
					oldDicoMedia2SymbAndoSym.Add(kvpMedia.Key, oldDico);
				}
				OldDicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.Add(kvpID.Key, oldDicoMedia2SymbAndoSym);
			}

			// Scratch grouping by new name; CheckDicoName compares each symbol only with those
			// added to its group before it.
			Dictionary<string, List<Symbol>> dicoNewSymbName2ListSymb = new Dictionary<string, List<Symbol>>();
			foreach (XmlNode xMediaMapping in Nodes)
			{
				string index = xMediaMapping.Attributes["name"].Value;
				index = index.Substring(index.Length - 1);
				int iMediaMappingIndex = int.Parse(index);

				XmlNode node = xMediaMapping.SelectSingleNode(string.Format("Item[@name='basesymbols{0}']", index));
				string sbasesymbols = node.FirstChild.Value.Trim();
				node = xMediaMapping.SelectSingleNode(string.Format("Item[@name='typemedia{0}']", index));
				string sTypeMedia = node.FirstChild.Value.Trim();
				bool symbolTypeRegister = (sTypeMedia == "register");
				node = xMediaMapping.SelectSingleNode(string.Format("Item[@name='{1}symbols{0}']", index, sTypeMedia));
				string[] asSymbols = node.FirstChild.Value.Split('\t');
				node = xMediaMapping.SelectSingleNode(string.Format("Item[@name='{1}address{0}']", index, sTypeMedia));
				string[] asAddress = node.FirstChild.Value.Split('\t');

				int iIDObject = int.Parse(DevTool.GetObjectId(xmlDoc, xMediaMapping.ParentNode.ParentNode, true));
				// Category, PropertyList, Object, Slot: the slot's baseaddress gives the slot
				// number by integer division, e.g. 48 / 16 = 3.
				node = xMediaMapping.ParentNode.ParentNode.ParentNode.Attributes["baseaddress"];
				int iSlotNumber = -1;
				if (node != null)
					iSlotNumber = int.Parse(node.Value) / 16;

				node = xMediaMapping.ParentNode.ParentNode.Attributes["name"];
				string sModuleType = node.Value;

				// The base symbol is always checked, even when empty, in which case it gets
				// EMPTYNAMEOREXTERNAL or NEWEMPTYNAMEOREXTERNAL.
				CheckDicoID(ref dicoNewSymbName2ListSymb,
							iIDObject, iMediaMappingIndex,
							-1, sbasesymbols, "Public", symbolTypeRegister, xMediaMapping, sModuleType, iSlotNumber);

				for (int i = 0; i < asSymbols.Length; i += 3)
				{
					int j = i + 2;
					if (j >= asAddress.Length)
					{
						Program.Log("SetOriginalSymbols(): Symbol and address lists have different lengths");
						break;
					}

					// Unlike the snapshot pass, every triple is checked whatever its scope or
					// name, so External and empty entries are classified too.
					CheckDicoID(ref dicoNewSymbName2ListSymb,
						iIDObject, iMediaMappingIndex,
						i / 3, asSymbols[i], asAddress[j], symbolTypeRegister, xMediaMapping, sModuleType, iSlotNumber);
				}
			}

			// Lists are read only after all checks, so they include flags that later CheckDicoName
			// calls pushed back into earlier entries.
			foreach (KeyValuePair<string, List<Symbol>> kvp in dicoNewSymbName2ListSymb)
			{
				foreach (Symbol symb in kvp.Value)
				{
					listSymbols.Add(symb);
				}
			}

			// Restores the untouched copies, discarding every change made to the live indexes
			// during this pass.
			dicoSymbName2ListOrigSymb = OldDicoSymbName2ListOrigSymb;
			dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb = OldDicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb;

			return listSymbols;
		}

		/// <summary>
		/// Matches one current symbol against the snapshot by position (object, media mapping,
		/// symbol index), not by name.
		/// </summary>
		void CheckDicoID(ref Dictionary<string, List<Symbol>> dicoNewSymbName2ListSymb,
			int iIDObject, int iMediaIndex, int iSymbolIndex, string symbolName, string scope, bool symbolTypeRegister, XmlNode xMediaMapping, string sModuleType, int iSlotNumber)
		{
			Dictionary<int, Dictionary<int, Symbol>> dicoMedia2SymbAndSym;
			Dictionary<int, Symbol> dicoBase2Symb;
			Symbol tmpSymb;
			if (dicoID2DicoMediaIndex2DicoSymbIndex2OrigSymb.TryGetValue(iIDObject, out dicoMedia2SymbAndSym) &&
				dicoMedia2SymbAndSym.TryGetValue(iMediaIndex, out dicoBase2Symb) &&
				dicoBase2Symb.TryGetValue(iSymbolIndex, out tmpSymb))
			{
				// The original name and stat are kept, so a Public symbol with an unchanged name
				// stays NORENAME.
				tmpSymb.newName = symbolName;
				tmpSymb.moduleType = sModuleType;
				tmpSymb.slotNumber = iSlotNumber;
				tmpSymb.newMediaTypeRegister = symbolTypeRegister;
				tmpSymb.scope = scope;

				// Empty or non-Public takes precedence over a rename, e.g. "A" Public becoming "B"
				// External gives EMPTYNAMEOREXTERNAL, not RENAME.
				if (string.IsNullOrEmpty(tmpSymb.newName) ||
					scope != "Public")
				{
					tmpSymb.stat = SymbolStat.EMPTYNAMEOREXTERNAL;
				}
				else if (tmpSymb.originalName != tmpSymb.newName)
				{
					tmpSymb.stat = SymbolStat.RENAME;
				}

				CheckDicoName(ref dicoNewSymbName2ListSymb, ref tmpSymb);

				// Writes the updated copy back into the working index; CheckRenamedSymbol restores
				// the snapshot afterwards.
				dicoBase2Symb[iSymbolIndex] = tmpSymb;
				return;
			}
			// A position absent from the snapshot gets an empty original name; its NEW stat makes
			// CheckDicoName skip the original-name lookup.
			tmpSymb = new Symbol();
			tmpSymb.IDObject = iIDObject;
			tmpSymb.mediaMappingIndex = iMediaIndex;
			tmpSymb.symbolIndex = iSymbolIndex;
			tmpSymb.originalMediaTypeRegister = false;
			tmpSymb.originalName = string.Empty;
			tmpSymb.newName = symbolName;
			tmpSymb.moduleType = sModuleType;
			tmpSymb.slotNumber = iSlotNumber;
			tmpSymb.newMediaTypeRegister = symbolTypeRegister;
			tmpSymb.scope = scope;
			if (string.IsNullOrEmpty(tmpSymb.newName) ||
				scope != "Public")
			{
				tmpSymb.stat = SymbolStat.NEWEMPTYNAMEOREXTERNAL;
			}
			else
			{
				tmpSymb.stat = SymbolStat.NEWSYMBNAME;
			}

			CheckDicoName(ref dicoNewSymbName2ListSymb, ref tmpSymb);
		}

		/// <summary>
		/// Sets newSymb's statInter from the symbols already grouped under its new name and from
		/// the other copies of its original name, pushes the flags back to them, then appends
		/// newSymb to its group.
		/// </summary>
		void CheckDicoName(ref Dictionary<string, List<Symbol>> dicoNewSymbName2ListSymb, ref Symbol newSymb)
		{
			// These two flags (0x14) describe one original name spreading over several new names,
			// so they come from the original-name group, not from symbols sharing the new name.
			SymbolInterStat Stat2Copy = SymbolInterStat.ONESYMB2MANYSYMBS | SymbolInterStat.SPLITSYMBNAME;

			List<Symbol> listSymb;

			if (dicoNewSymbName2ListSymb.TryGetValue(newSymb.newName, out listSymb))
			{
				for (int i = 0; i < listSymb.Count; ++i)
				{
					Symbol Symb = listSymb[i];
					// Inherits every flag of the earlier symbol except the two split flags.
					newSymb.statInter |= (Symb.statInter & ~Stat2Copy);

					// Pairwise table: e.g. an existing NORENAME "A" and a new RENAME "B" to "A"
					// give SYMBRENTOEXITINGSYMB, and Public mixed with empty or External gives
					// MIXPUBLICANDEXTERNAL; pairs not listed add nothing.
					switch (Symb.stat)
					{
						case SymbolStat.NORENAME:
							switch (newSymb.stat)
							{
								case SymbolStat.NORENAME:
									break;
								case SymbolStat.EMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.RENAME:
									newSymb.statInter |= SymbolInterStat.SYMBRENTOEXITINGSYMB;
									break;
								case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
							}
							break;
						case SymbolStat.EMPTYNAMEOREXTERNAL:
							switch (newSymb.stat)
							{
								case SymbolStat.NORENAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.EMPTYNAMEOREXTERNAL:
									break;
								case SymbolStat.RENAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
									break;
								case SymbolStat.NEWSYMBNAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
							}
							break;
						case SymbolStat.RENAME:
						case SymbolStat.RENAMEAGAIN:
							switch (newSymb.stat)
							{
								case SymbolStat.NORENAME:
									newSymb.statInter |= SymbolInterStat.SYMBRENTOEXITINGSYMB;
									break;
								case SymbolStat.EMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.RENAME:
									// Same original renamed twice to the same name, e.g. "A" to
									// "B" in two mappings, becomes RENAMEAGAIN; different
									// originals, e.g. "A" and "B" both to "C", flag
									// MANYSYMBS2ONESYMB.
									if (Symb.originalName == newSymb.originalName)
									{
										newSymb.stat = SymbolStat.RENAMEAGAIN;
									}
									else
									{
										newSymb.statInter |= SymbolInterStat.MANYSYMBS2ONESYMB;
									}
									break;
								case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
							}
							break;
						case SymbolStat.NEWSYMBNAME:
							switch (newSymb.stat)
							{
								case SymbolStat.NORENAME:
									break;
								case SymbolStat.EMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
							}
							break;
						case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
							switch (newSymb.stat)
							{
								case SymbolStat.NEWEMPTYNAMEOREXTERNAL:
									break;
								case SymbolStat.NORENAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.RENAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
								case SymbolStat.NEWSYMBNAME:
									newSymb.statInter |= SymbolInterStat.MIXPUBLICANDEXTERNAL;
									break;
							}
							break;
					}
					// change newly Symb Stat
					Symb.statInter |= newSymb.statInter;
					// Assigned back because Symb is a copy of the list element.
					listSymb[i] = Symb;
				}

				//on met à jour tout les symboles originaux avec les nouvelles status en cas de besoin symbRen2ExitingSymbStat
				for (int i = 0; i < listSymb.Count; ++i)
				{
					// Flags gathered later in the first loop have not yet reached earlier entries;
					// the scan stops at the first entry already carrying exactly newSymb's flags
					// outside the split bits.
					Symbol Symb = listSymb[i];
					if ((Symb.statInter & ~Stat2Copy) == newSymb.statInter)
						break;
					Symb.statInter |= (newSymb.statInter);
					listSymb[i] = Symb;
				}
			}
			else
			{
				// First symbol under this new name; it is added at the end of the method.
				listSymb = new List<Symbol>();
				dicoNewSymbName2ListSymb.Add(newSymb.newName, listSymb);
			}

			// Only symbols paired with a snapshot entry have an original name to look up.
			if (newSymb.stat != SymbolStat.NEWEMPTYNAMEOREXTERNAL &&
				newSymb.stat != SymbolStat.NEWSYMBNAME)
			{
				List<Symbol> listOldStbols;
				if (dicoSymbName2ListOrigSymb.TryGetValue(newSymb.originalName, out listOldStbols))
				{
					// Once both split flags are set, nothing more can be added, so the scan below
					// is skipped.
					newSymb.statInter |= (listOldStbols[0].statInter & Stat2Copy);
					if ((newSymb.statInter & Stat2Copy) != Stat2Copy)
					{
						// copy statInter if not already in stat
						newSymb.statInter |= (listOldStbols[0].statInter & Stat2Copy);
						if ((newSymb.statInter & Stat2Copy) != Stat2Copy)
						{
							// test if one Symbol(original) To many Symbols (new) names for setting the flag ONESYMB2MANYSYMBS
							// may already contain the flag MANYSYMBS2ONESYMB
							for (int i = 0; i < listOldStbols.Count; ++i)
							{
								Symbol OldSymb = listOldStbols[i];
								if (newSymb.IDObject != OldSymb.IDObject ||
									newSymb.mediaMappingIndex != OldSymb.mediaMappingIndex ||
									newSymb.symbolIndex != OldSymb.symbolIndex)
								{
									// A null newName marks a copy not yet checked in this pass,
									// and the scan stops there.
									if (OldSymb.newName == null)
										break;

									if (OldSymb.newName != newSymb.newName)
									{
										// E.g. "A" kept in one mapping and renamed "B" in another
										// gives SPLITSYMBNAME; "A" renamed to "B" and to "C" gives
										// ONESYMB2MANYSYMBS.
										if (OldSymb.stat == SymbolStat.NORENAME || newSymb.stat == SymbolStat.NORENAME)
										{
											newSymb.statInter |= SymbolInterStat.SPLITSYMBNAME;
										}
										else
										{
											newSymb.statInter |= SymbolInterStat.ONESYMB2MANYSYMBS;
										}
									}
								}
								else
								{
									// Replacing its own snapshot entry gives it a new name, so
									// copies checked later can compare against it.
									listOldStbols[i] = newSymb;
								}
							}

							// A difference from the first entry means new split flags, which are
							// spread to every copy of the original name.
							if (listOldStbols[0].statInter != newSymb.statInter)
							{
								// update all differents stats in other differnet Symbols
								for (int i = 0; i < listOldStbols.Count; ++i)
								{
									Symbol OldSymb = listOldStbols[i];
									OldSymb.statInter |= (newSymb.statInter & Stat2Copy);
									listOldStbols[i] = OldSymb;

									if (OldSymb.newName != null)
									{
										// A copy with a new name has already been through
										// CheckDicoName, which created this group, so the indexer
										// finds it.
										List<Symbol> listNewSymb = dicoNewSymbName2ListSymb[OldSymb.newName];
										for (int j = 0; j < listNewSymb.Count; ++j)
										{
											Symbol symb = listNewSymb[j];
											if (symb.IDObject == OldSymb.IDObject &&
												symb.mediaMappingIndex == OldSymb.mediaMappingIndex &&
												symb.symbolIndex == OldSymb.symbolIndex)
											{
												// The matching entry in the new-name group is
												// replaced by the updated snapshot copy.
												listNewSymb[j] = OldSymb;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Added only after all comparisons, so a symbol is never compared with itself.
			listSymb.Add(newSymb);
		}


		/// <summary>
		/// Prefix of the command-line switch tested by IsRenamingCommand.
		/// </summary>
		public static string CommandLineArg = @"/renamesymbols=";

		/// <summary>
		/// Stores one project's RENAME results in an INI section named after the project path, as
		/// originalName=newName. Returns true after deleting an empty file, otherwise the result of
		/// Write.
		/// </summary>
		public static bool RenamingSymbolsSaveFile(List<Symbol> renamingSymbols, FileInfo fiSymbolsRenamingFilePath, string sProjectFilePath)
		{
			if (!fiSymbolsRenamingFilePath.Directory.Exists)
				fiSymbolsRenamingFilePath.Directory.Create();

			IniFile ini = new IniFile();
			ini.Read(fiSymbolsRenamingFilePath.FullName);

			int iSectionIndex = ini.GetSectionIndex(sProjectFilePath);
			if (iSectionIndex < 0)
			{
				iSectionIndex = ini.AddSection(sProjectFilePath);
			}

			foreach (Symbol symb in renamingSymbols)
			{
				// Only RENAME is written; RENAMEAGAIN and all other stats are left out.
				if (symb.stat == RenamingSymbolsManager.SymbolStat.RENAME)
				{
					// search if symbol is already present; else create a new one or replace old one
					int iEntryIndex = ini.GetEntryIndex(iSectionIndex, symb.originalName);
					if (iEntryIndex < 0)
					{
						ini.SetEntryValue(iSectionIndex, symb.originalName, symb.newName);
					}
					else
					{
						ini.SetEntryValue(iSectionIndex, iEntryIndex, symb.newName);
					}
				}
			}
			// The section is dropped only when it has no entries at all, counting those read from
			// the file.
			if (ini.GetNumEntries(iSectionIndex) == 0)
				ini.RemoveSection(iSectionIndex);

			if (ini.GetNumSections() == 0)
			{
				// FileInfo.Delete does not throw when the file does not exist.
				new FileInfo(fiSymbolsRenamingFilePath.FullName).Delete();
			}
			else
				return ini.Write(fiSymbolsRenamingFilePath.FullName);

			return true;
		}

		/// <summary>
		/// True only for exactly two arguments whose second begins with the prefix, e.g. { x,
		/// "/renamesymbols=..." }.
		/// </summary>
		public static bool IsRenamingCommand(string[] args)
		{
			return (args.Length == 2 && args[1].StartsWith(CommandLineArg));
		}

		/// <summary>
		/// Merges renames from every section except "SymbolChanges" and the project's own. On a
		/// repeated key the first section read wins, and entries with an empty key or value, or a
		/// value equal to its key, are skipped. Any exception stops reading and returns what was
		/// gathered.
		/// </summary>
		static public Dictionary<string, string> CreateDicoToRenamingSymbols(string projectFile, string renameFile)
		{
			Dictionary<string, string> dicoToRenamingSymbols = new Dictionary<string, string>();
			try
			{
				IniFile ini = new IniFile();
				ini.Read(renameFile);
				int nSections = ini.GetNumSections();
				for (int s = 0; s < nSections; ++s)
				{
					string sSectionName = ini.GetSectionName(s);
					if (sSectionName == "SymbolChanges")
						continue;
					if (sSectionName == projectFile)
						continue;

					int nEntries = ini.GetNumEntries(s);
					for (int e = 0; e < nEntries; ++e)
					{
						string sKey = ini.GetEntryName(s, e);
						string sValue = ini.GetEntryValue(s, e);

						if (!string.IsNullOrEmpty(sKey) && (!string.IsNullOrEmpty(sValue) && sKey != sValue) && !dicoToRenamingSymbols.ContainsKey(sKey))
							dicoToRenamingSymbols.Add(sKey, sValue);
					}
				}
			}
			catch (System.Exception)
			{			
			}
			return dicoToRenamingSymbols;
		}
		/// <summary>
		/// Applies renames recorded by other projects to this project file, saving it only when
		/// something changed.
		/// </summary>
		static public void RenamingSymbolsIntoSavedFile(string projectFile, string renameFile)
		{
			Dictionary<string, string> dicoToRenamingSymbols = CreateDicoToRenamingSymbols(projectFile, renameFile);

			if (dicoToRenamingSymbols.Count == 0)
				return;

			XmlDocument xdocProject = new XmlDocument();
			// With no resolver, loading fetches no external DTDs or entities; a load failure
			// returns without change.
			xdocProject.XmlResolver = null;
			try
			{
				xdocProject.Load(projectFile);
			}
			catch
			{
				return;
			}

			// Unlike the enabled-only XPath above, this matches all four mapping categories.
			StringBuilder stb = new StringBuilder("//SlotList/Category[@name='onboardio' or @name='onboardslots']//Slot/Object/PropertyList/Category[");
			for (int i = 0; i < 4; ++i)
			{
				if (i != 0)
					stb.Append(" or ");
				stb.AppendFormat("@name='mediamapping{0}'", i.ToString());
			}
			stb.Append("]");
			string xpath = stb.ToString();
			XmlNodeList Nodes = xdocProject.SelectNodes(xpath);

			bool bIsChanged = false;
			for(int j = 0; j < Nodes.Count; ++j)
			{
				XmlNode xMediaMapping = Nodes[j];

				string index = xMediaMapping.Attributes["name"].Value;
				index = index.Substring(index.Length - 1);

				// The media address is one expression, scanned for whole-name matches.
				XmlNode xAddressMedia = xMediaMapping.SelectSingleNode(string.Format("Item[@name='addressmedia{0}']", index));
				if (xAddressMedia != null && xAddressMedia.FirstChild != null)
				{
					string AddressMedia = xAddressMedia.FirstChild.Value;

					bIsChanged |= RenameSymbolsIntoExpression(ref AddressMedia, ref dicoToRenamingSymbols);

					xAddressMedia.FirstChild.Value = AddressMedia;
				}

				// symbols for PRG Op - need also the address for replacement
				XmlNode xSymbols = xMediaMapping.SelectSingleNode(string.Format("Item[@name='registersymbols{0}']", index));
				if (xSymbols != null)
				{
					XmlNode xAdress = xMediaMapping.SelectSingleNode(string.Format("Item[@name='registeraddress{0}']", index));
					bIsChanged |= RenameSymbolsToSymbols(ref xSymbols, ref xAdress, ref dicoToRenamingSymbols);
				}

				xSymbols = xMediaMapping.SelectSingleNode(string.Format("Item[@name='flagsymbols{0}']", index));
				if (xSymbols != null)
				{
					XmlNode xAdress = xMediaMapping.SelectSingleNode(string.Format("Item[@name='flagaddress{0}']", index));
					bIsChanged |= RenameSymbolsToSymbols(ref xSymbols, ref xAdress, ref dicoToRenamingSymbols);
				}
			}
			if (bIsChanged)
				xdocProject.Save(projectFile);
		}

		/// <summary>
		/// A symbol name is replaced only where its triple's scope is External; the first address
		/// field of every triple is scanned for whole names regardless of scope. Example: "Old"
		/// with address "Old+1" and External becomes "New" with "New+1".
		/// </summary>
		public static bool RenameSymbolsToSymbols(ref XmlNode xsymbols, ref XmlNode xaddress, ref Dictionary<string, string> dicoRename)
		{
			bool bIsChanged = false;
			string[] asSymbols = xsymbols.FirstChild.Value.Split('\t');
			string[] asAddress = xaddress.FirstChild.Value.Split('\t');
			for (int i = 0; i < asSymbols.Length; i += 3)
			{
				if (asAddress[i + 2] == "External" && dicoRename.ContainsKey(asSymbols[i]))
				{
					asSymbols[i] = dicoRename[asSymbols[i]];
					bIsChanged = true;
				}
				bIsChanged |= RenameSymbolsIntoExpression(ref asAddress[i], ref dicoRename);
			}
			// Joined back with tabs, so the three-field layout is preserved.
			if (bIsChanged)
			{
				xsymbols.FirstChild.Value = string.Join("\t", asSymbols);
				xaddress.FirstChild.Value = string.Join("\t", asAddress);
			}
			return bIsChanged;
		}

		/// <summary>
		/// Replaces whole-name occurrences of each key and returns true when any replacement is
		/// made. Keys are applied one after another, so a value inserted by one key can be matched
		/// again by a later key, depending on the dictionary's enumeration order.
		/// </summary>
		public static bool RenameSymbolsIntoExpression(ref string Expression, ref Dictionary<string, string> dicoRename)
		{
			if (string.IsNullOrEmpty(Expression))
				return false;

			bool bIsChanged = false;

			foreach (KeyValuePair<string, string> symb in dicoRename)
			{
				// The scan runs from the end, so a replacement at index leaves the text before it,
				// still to be scanned, unchanged.
				int index = Expression.Length - 1;
				while (index >= 0 && (index = Expression.LastIndexOf(symb.Key, index)) >= 0)
				{
					// A match counts only if it is not bordered by a letter, digit, '.' or '_'.
					// Example: "A+AB" with key "A" rejects index 2 (followed by 'B') and accepts
					// index 0, giving "X+AB".
					bool bIsWholeName = true;
					if (index > 0)
					{
						char c = Expression[index - 1];
						if (char.IsLetterOrDigit(c) || c == '.' || c == '_')
							bIsWholeName = false;
					}
					if (bIsWholeName && index < (Expression.Length - symb.Key.Length))
					{
						char c = Expression[index + symb.Key.Length];
						if (char.IsLetterOrDigit(c) || c == '.' || c == '_')
							bIsWholeName = false;
					}
					if (bIsWholeName)
					{
						// At index 0 nothing earlier remains, so the scan for this key ends.
						if (index == 0)
						{
							Expression = string.Format("{0}{1}", symb.Value, Expression.Substring(index + symb.Key.Length));
							bIsChanged = true;
							break;
						}
						if (index == (Expression.Length - symb.Key.Length))
							Expression = string.Format("{0}{1}", Expression.Substring(0, index), symb.Value);
						else
							Expression = string.Format("{0}{1}{2}", Expression.Substring(0, index), symb.Value, Expression.Substring(index + symb.Key.Length));

						bIsChanged = true;
					}
					// Stepping back one character lets LastIndexOf look for an earlier occurrence;
					// on a rejected match this skips the current one, and one rejected at the start ends the scan.
					--index;
				}
			}

			return bIsChanged;
		}
	}
}
