/*
 * Symbol carries one definition: its name, expression, value, array size, type, units, attributes
 * and comment. SymTab files symbols in a case-insensitive Hashtable keyed by name, and
 * SymbolNameComparer sorts those names through Utils.CompareSymbolName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElveRo.PG5.Build
{
    [Serializable()]
	public class Symbol
	{
		public string	Name;
		public string	Expression;
		public uint		Value;
		public uint		ArraySize;
		public DataType	Type;
		public DataUnits	Units;
		public ulong	Attributes;
		public string	Comment;
		public object	Scope;
		public object	CrossRefList;
		public object	ParamDefs;
		public object	TagGroups;
	}
	
	/// <summary>
	/// class that holds Symbols, looked up case-insensitively by name.
	/// </summary>
	[Serializable()]
	public class SymTab
	{
		protected Hashtable hashtable;
		
		public SymTab()
		{
			// Keys ignore case, so "Out1" and "OUT1" share one entry and the second Add fails.
			this.hashtable = CollectionsUtil.CreateCaseInsensitiveHashtable();
		}

		public bool Add(Symbol symbol)
		{
			try
			{
				// A duplicate key, or a null Name (ArgumentNullException derives from
				// ArgumentException), lands in the catch, so Add returns false and keeps the
				// existing entry.
				hashtable.Add(symbol.Name, symbol);
			}
			catch (ArgumentException)
			{
				return false;
			}

			return true;
		}

		public void Remove(string symbolName)
		{
			hashtable.Remove(symbolName);
		}

		public bool Modify(string CurrentSymbol, Symbol NewSymbol)
		{
			if (!hashtable.Contains(CurrentSymbol))
			{
				return false;
			}

			// The entry stays under CurrentSymbol even if NewSymbol.Name differs.
			hashtable[CurrentSymbol] =  NewSymbol;
			return true;
		}

		public void Clear()
		{
			hashtable.Clear();
		}

		public Symbol Find(string symbolName)
		{
			try
			{
				// A missing key yields null from the indexer rather than throwing.
				return (Symbol) hashtable[symbolName];
			}
			catch(Exception)
			{
				// a null symbolName throws an ArgumentNullException.
			}
			return null;
		}

		public System.Collections.IDictionaryEnumerator GetEnumerator()
		{
			return hashtable.GetEnumerator();
		}

		public System.Collections.ArrayList SortByName()
		{
			// The list holds name strings, not Symbol objects.
			System.Collections.ArrayList al = new System.Collections.ArrayList(hashtable.Keys);
			// Digit runs compare numerically, so "R9" sorts before "R10".
			al.Sort(new SymbolNameComparer());
			return al;
		}

		public System.Collections.ArrayList SortByType()
		{
			return null;
		}

		public bool SaveToFile(string path)
		{
			return false;
		}

		public bool LoadFromFile(string path)
		{
			return false;
		}
	}// SymTab

	public class SymbolNameComparer : System.Collections.IComparer
	{
		int IComparer.Compare(object a, object b)
		{
			return Utils.CompareSymbolName((string)a, (string)b);
		}
	}
}// namespace
